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
        Assert.Equal("SplashPanel(Clone)", player.TopPanel);
        Assert.NotNull(player.Find("text_Title", "填色画册"));

        player.Wait(1.5f);
        Assert.Equal("SelectionPanel(Clone)", player.TopPanel);
        Assert.Equal(new[] { "动物", "花卉", "水果" }, Host.ListScreen().Where(i => i.path.EndsWith("text_AlbumName")).Select(i => Label(i.gameObject.transform.parent)));
        foreach (string name in new[] { "cat", "dog", "fish", "rose", "tulip", "apple", "pear" }) Assert.NotNull(player.Picture(name));
        Assert.Null(player.Picture("bird"));
        Assert.False(player.Picture("rose").Find("img_ColoringProgressBg").gameObject.activeSelf);
    }

    [Fact]
    public void DraggingARowShowsAndHidesItsPicturesAndDraggingTheListMovesTheRows()
    {
        using Player player = new Player();
        Transform cat = player.Picture("cat");
        player.Scene.Drag(900, 1350, 300, 1350);

        Assert.NotNull(player.Picture("bird"));
        Assert.Null(player.Picture("cat"));
        Assert.False(cat.gameObject.activeSelf);

        float rowY = player.Find("text_AlbumName", "花卉").rect.y;
        player.Scene.Drag(500, 1000, 500, 1300);
        Assert.Equal(rowY + 200, player.Find("text_AlbumName", "花卉").rect.y);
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

    private static string Label(Transform parent) => parent.Find("text_AlbumName").GetComponent<Text>().text;

    private static string SelectedTab() => Label(Host.ListScreen().Last(i => i.path.EndsWith("img_Selected")).gameObject.transform.parent);
}
