/*
 * Checks the start and the album screen by playing the game from its screen. It covers the splash,
 * the album rows and their pictures, row and list drags, and the All view that More opens, with
 * its tabs and swipes. It also builds a one-page All view by hand. Items are matched by path end
 * and info text in Host.ListScreen, and Player reports the first of them as the top panel. The
 * first three tests run through a Player, whose Dispose resets the Host and fails on any logged
 * error.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 1 to 3: the start and the album screen.</summary>
public class AlbumScreenTests
{
    [Fact]
    public void StartShowsTheSplashThenEveryAlbumWithItsPictures()
    {
        using Player player = new Player(1);
        // Player(1) runs only one second, so the splash is still on top; the further 1.5 seconds
        // make up the default 2.5-second start and bring up the album list.
        Assert.Equal("SplashPanel(Clone)", player.TopPanel);
        Assert.NotNull(player.Find("text_Title", "填色画册"));

        player.Wait(1.5f);
        Assert.Equal("SelectionPanel(Clone)", player.TopPanel);
        Assert.Equal(new[] { "动物", "花卉", "水果" }, Host.ListScreen().Where(i => i.path.EndsWith("text_AlbumName")).Select(i => Label(i.gameObject.transform.parent)));
        foreach (string name in new[] { "cat", "dog", "fish", "rose", "tulip", "apple", "pear" }) Assert.NotNull(player.Picture(name));
        // bird belongs to the first album but has no item on screen until its row is dragged.
        Assert.Null(player.Picture("bird"));
        Assert.False(player.Picture("rose").Find("img_ColoringProgressBg").gameObject.activeSelf);
        // A malformed command answers with the command list instead of failing the test.
        Assert.StartsWith("commands:", player.Scene.Run("tap 1x 2"));
    }

    [Fact]
    public void DraggingARowShowsAndHidesItsPicturesAndDraggingTheListMovesTheRows()
    {
        using Player player = new Player();
        Transform cat = player.Picture("cat");
        // bird is shown and leaves the view in one frame, before its history is read
        TextureItem bird = GlobalControl.Instance.GetAlbumDict()["动物"].Dict_TextureItem["bird"];
        bird.TextureItemShow(SelectionPanelEnum.Main);
        bird.TextureItemHide(SelectionPanelEnum.Main);
        player.Wait(0.1f);
        // A 600-pixel drag to the left along the first row brings bird's item in and sends cat out
        // of view, which deactivates cat's object.
        player.Scene.Drag(900, 1350, 300, 1350);

        Assert.NotNull(player.Picture("bird"));
        Assert.Null(player.Picture("cat"));
        Assert.False(cat.gameObject.activeSelf);

        float rowY = player.Find("text_AlbumName", "花卉").rect.y;
        player.Scene.Drag(500, 1000, 500, 1300);
        Assert.Equal(rowY + 200, player.Find("text_AlbumName", "花卉").rect.y);
        // The vertical list drag leaves the first row's own scroll where it was, so bird stays
        // shown.
        Assert.NotNull(player.Picture("bird"));
    }

    [Fact]
    public void MoreOpensTheAllViewAtItsAlbumWhereTabsAndSwipesTurnThePages()
    {
        using Player player = new Player();
        player.Tap(Host.ListScreen().Last(i => i.path.EndsWith("btn_More") && Label(i.gameObject.transform.parent) == "花卉"));
        Assert.Equal("花卉", SelectedTab());
        Assert.NotNull(player.Picture("tulip"));
        Assert.Null(player.Picture("cat"));

        // Tapping a tab turns the All view to that album; the one-second wait lets the slide
        // finish before the selected tab is read.
        player.Tap(player.Find("btn_Album(Clone)/text_AlbumName", "水果"));
        player.Wait(1);
        Assert.Equal("水果", SelectedTab());
        Assert.NotNull(player.Picture("pear"));
        Assert.Null(player.Picture("tulip"));

        player.Scene.Drag(300, 900, 600, 900);
        player.Wait(1);
        Assert.Equal("花卉", SelectedTab());
        Assert.NotNull(player.Picture("tulip"));

        player.Tap("btn_GoBack");
        Assert.NotNull(player.Picture("cat"));
        Assert.Null(player.Find("btn_Album(Clone)/text_AlbumName"));
    }

    /// <summary>The All view of album data with one album: a page and its tab.</summary>
    [Fact]
    public void AnAllViewOfOnePageStaysOnIt()
    {
        Host.Reset();
        VHScrollRect all = Node<VHScrollRect>(null);
        all.content = Node<RectTransform>(all.transform);
        VHScrollRect page = Node<VHScrollRect>(all.content);
        ScrollRect tabs = Node<ScrollRect>(null);
        tabs.content = Node<RectTransform>(tabs.transform);
        Node<Button>(tabs.content);
        all.SetAsParent(SelectionPanelEnum.All, true);
        all.SetBtn_Scroll(tabs);
        page.SetAsChildren(SelectionPanelEnum.All, all);
        page.InjectScroll_ChildrenDragEvent(panelEnum => { });

        // With only one page, both the instant and the animated slide leave the content and the
        // tab strip at x = 0, with no error logged.
        all.SlideToPage(page, false);
        Assert.Equal(0, all.content.anchoredPosition.x);
        all.SlideToPage(page);
        Host.Frame();
        Assert.Equal((0f, 0f), (all.content.anchoredPosition.x, tabs.content.anchoredPosition.x));
        Assert.Empty(Host.Errors);
    }

    private static T Node<T>(Transform parent) where T : Component
    {
        GameObject node = new GameObject("node", typeof(RectTransform));
        node.transform.SetParent(parent, false);
        // Each node is made with a RectTransform, so asking for RectTransform returns that one,
        // and any other type is added; a null parent leaves the node at the scene root.
        return node.GetComponent<T>() ?? node.AddComponent<T>();
    }

    private static string Label(Transform parent) => parent.Find("text_AlbumName").GetComponent<Text>().text;

    private static string SelectedTab() => Label(Host.ListScreen().Last(i => i.path.EndsWith("img_Selected")).gameObject.transform.parent);
}
