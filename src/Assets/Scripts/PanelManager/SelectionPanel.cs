/*
 * Builds and drives the album selection screen. After Start loads the album list from
 * StreamingAssets, each album gets a row in the main view, a page in the paged All view and a tab,
 * and then its picture list is loaded. Dragging a parent scroll or an album's own scroll calls
 * RefreshAlbum, which shows only the items whose rect overlaps both viewports and hides the rest.
 * Switching views, going back and resuming all hide the items of the current view first. Choosing
 * an item stores the picture, its history and its line draft on GlobalControl, then pushes the
 * game or completed panel.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>   相册界面
/// 主界面：每个相册一行，横向滑动；全部界面：每个相册一页，标签切换
/// 只显示视口里的图鉴，离开视口的图鉴回收
/// </summary>
public class SelectionPanel : BasePanel
{
    private GameObject view_Main;
    private GameObject view_All;
    private VHScrollRect main_Scroll_AlbumParent;
    private VHScrollRect all_Scroll_AlbumParent;
    private ScrollRect scroll_Tab;
    /// <summary>
    /// The view whose items are hidden when the view switches or the panel resumes.
    /// </summary>
    private SelectionPanelEnum currentPanelEnum = SelectionPanelEnum.Main;

    public override void Awake()
    {
        base.Awake();
        // The prefab must have each of these child paths; for a missing one Find returns null and
        // the line throws.
        view_Main = transform.Find("view_Main").gameObject;
        view_All = transform.Find("view_All").gameObject;
        main_Scroll_AlbumParent = transform.Find("view_Main/scroll_AlbumMain").GetComponent<VHScrollRect>();
        all_Scroll_AlbumParent = transform.Find("view_All/scroll_AlbumAll").GetComponent<VHScrollRect>();
        scroll_Tab = transform.Find("view_All/scroll_Tab").GetComponent<ScrollRect>();
        transform.Find("view_All/btn_GoBack").GetComponent<Button>().onClick.AddListener(GoBack);

        //主界面纵向，全部界面横向翻页
        main_Scroll_AlbumParent.SetAsParent(SelectionPanelEnum.Main, false);
        // Both parents refresh every album, because dragging the outer list moves all items in or
        // out of the parent viewport at once.
        main_Scroll_AlbumParent.InjectScroll_ParentDragEvent(RefreshAllAlbums);
        all_Scroll_AlbumParent.SetAsParent(SelectionPanelEnum.All, true);
        all_Scroll_AlbumParent.InjectScroll_ParentDragEvent(RefreshAllAlbums);
        all_Scroll_AlbumParent.SetBtn_Scroll(scroll_Tab);

        // Static hooks let every TextureItem reach this panel without holding a reference. They
        // are set in Awake, before Start begins loading the albums whose items call them.
        TextureItem.playGame = (textureInfo, historicalObject, lineDraft) => OpenPanel(PanelType.GamePanel, textureInfo, historicalObject, lineDraft);
        TextureItem.showCompletedPanel = (textureInfo, historicalObject, lineDraft) => OpenPanel(PanelType.CompletedPanel, textureInfo, historicalObject, lineDraft);
    }

    public override void Start()
    {
        base.Start();
        globalControl.LoadServerAlbumData("file://" + Path.Combine(Application.streamingAssetsPath, "AlbumData.json"), LoadAlbumDataCallBack);
    }

    public override void OnResume()
    {
        base.OnResume();
        //隐藏显示中的图鉴 再次显示时重新读取历史
        HideAllTextureItems(currentPanelEnum);
    }

    public override void GoBack()
    {
        base.GoBack();
        // Wired to btn_GoBack, this takes the All view back to the main view.
        SwitchView(SelectionPanelEnum.Main);
    }

    /// <summary>   相册加载完成 生成每个相册 再加载相册里的图片
    /// 
    /// </summary>
    /// <param name="json"></param>
    private void LoadAlbumDataCallBack(string json)
    {
        // ParseAlbumData fills the shared dictionary in place, so HideAllTextureItems and
        // RefreshAllAlbums later walk the same albums.
        Dictionary<string, Album> dict_Album = globalControl.GetAlbumDict();
        globalControl.ParseAlbumData(json, dict_Album);
        int index = 0;
        foreach (Album album in dict_Album.Values)
        {
            // index follows the dictionary's enumeration order and places the album's row, its
            // page and its tab.
            SpawnAlbum(album, index++);
            // For a folder name F, this is <streamingAssets>/Album/F/TextureItems.json, and
            // ParseImagesData handles the loaded text for that album.
            string path = "file://" + Path.Combine(Application.streamingAssetsPath, "Album", album.albumFolderName, "TextureItems.json");
            globalControl.LoadServerTextureItem(path, album, globalControl.ParseImagesData);
        }
    }

    /// <summary>   生成相册的主界面行、全部界面页 和 标签
    /// 
    /// </summary>
    /// <param name="album"></param>
    /// <param name="index"></param>
    private void SpawnAlbum(Album album, int index)
    {
        RectTransform item_AlbumMain = globalControl.Spawn("SelectionPrefabs/item_AlbumMain", main_Scroll_AlbumParent.content).transform as RectTransform;
        // Rows stack downward: with a row height of 300, index 2 sits at y = -600, and the content
        // grows to 900 so the scroll covers all rows.
        item_AlbumMain.anchoredPosition = new Vector2(0, -index * item_AlbumMain.sizeDelta.y);
        main_Scroll_AlbumParent.content.sizeDelta = new Vector2(0, (index + 1) * item_AlbumMain.sizeDelta.y);
        item_AlbumMain.Find("text_AlbumName").GetComponent<Text>().text = album.albumName;
        item_AlbumMain.Find("btn_More").GetComponent<Button>().onClick.AddListener(() => ShowAll(album));
        album.Main_Scroll_AlbumChildren = item_AlbumMain.Find("scroll_Album").GetComponent<VHScrollRect>();
        album.Main_Scroll_AlbumChildren.SetAsChildren(SelectionPanelEnum.Main, main_Scroll_AlbumParent);
        album.Main_Scroll_AlbumChildren.InjectScroll_ChildrenDragEvent(panelEnum => RefreshAlbum(album, panelEnum));

        RectTransform item_AlbumAll = globalControl.Spawn("SelectionPrefabs/item_AlbumAll", all_Scroll_AlbumParent.content).transform as RectTransform;
        // Pages sit side by side: with a page width of 1080, index 1 sits at x = 1080, and the
        // content widens to 2160.
        item_AlbumAll.anchoredPosition = new Vector2(index * item_AlbumAll.sizeDelta.x, 0);
        all_Scroll_AlbumParent.content.sizeDelta = new Vector2((index + 1) * item_AlbumAll.sizeDelta.x, 0);
        album.All_Scroll_AlbumChildren = item_AlbumAll.GetComponent<VHScrollRect>();
        album.All_Scroll_AlbumChildren.SetAsChildren(SelectionPanelEnum.All, all_Scroll_AlbumParent);
        album.All_Scroll_AlbumChildren.InjectScroll_ChildrenDragEvent(panelEnum => RefreshAlbum(album, panelEnum));

        GameObject btn_Album = globalControl.Spawn("SelectionPrefabs/btn_Album", scroll_Tab.content);
        btn_Album.transform.Find("text_AlbumName").GetComponent<Text>().text = album.albumName;
        // The lambda captures btn_Album, so each tab passes itself on to SelectTab for
        // highlighting.
        btn_Album.GetComponent<Button>().onClick.AddListener(() => SelectTab(btn_Album.transform, album));
    }

    /// <summary>   打开全部界面 到该相册的页
    /// 
    /// </summary>
    /// <param name="album"></param>
    private void ShowAll(Album album)
    {
        SwitchView(SelectionPanelEnum.All);
        all_Scroll_AlbumParent.SlideToPage(album.All_Scroll_AlbumChildren, false);
    }

    /// <summary>   选中标签 滑到该相册的页
    /// 
    /// </summary>
    /// <param name="tab"></param>
    /// <param name="album"></param>
    private void SelectTab(Transform tab, Album album)
    {
        for (int i = 0; i < scroll_Tab.content.childCount; i++)
        {
            // Only the clicked tab keeps img_Selected active, so every tab needs an img_Selected
            // child.
            scroll_Tab.content.GetChild(i).Find("img_Selected").gameObject.SetActive(scroll_Tab.content.GetChild(i) == tab);
        }
        all_Scroll_AlbumParent.SlideToPage(album.All_Scroll_AlbumChildren);
    }

    /// <summary>   切换视图 隐藏原视图的图鉴
    /// 
    /// </summary>
    /// <param name="panelEnum"></param>
    private void SwitchView(SelectionPanelEnum panelEnum)
    {
        // This must run before currentPanelEnum is reassigned, so the items of the view being left
        // are hidden rather than those of the new one.
        HideAllTextureItems(currentPanelEnum);
        currentPanelEnum = panelEnum;
        view_Main.SetActive(panelEnum == SelectionPanelEnum.Main);
        view_All.SetActive(panelEnum == SelectionPanelEnum.All);
    }

    private void HideAllTextureItems(SelectionPanelEnum panelEnum)
    {
        // Every item of every album is hidden for that view, whether it is shown or not.
        foreach (Album album in globalControl.GetAlbumDict().Values)
        {
            foreach (TextureItem textureItem in album.Dict_TextureItem.Values)
            {
                textureItem.TextureItemHide(panelEnum);
            }
        }
    }

    private void RefreshAllAlbums(SelectionPanelEnum panelEnum)
    {
        foreach (Album album in globalControl.GetAlbumDict().Values)
        {
            RefreshAlbum(album, panelEnum);
        }
    }

    /// <summary>   显示 与相册视口 和 父视口 都相交的图鉴，隐藏其它的
    /// 
    /// </summary>
    /// <param name="album"></param>
    /// <param name="panelEnum"></param>
    private void RefreshAlbum(Album album, SelectionPanelEnum panelEnum)
    {
        bool isMain = panelEnum == SelectionPanelEnum.Main;
        VHScrollRect scroll_Children = isMain ? album.Main_Scroll_AlbumChildren : album.All_Scroll_AlbumChildren;
        // Both viewports and every item are compared as world-space rects, so the nested scrolls
        // share one coordinate system.
        Rect rect_Children = GetWorldRect(scroll_Children.viewport);
        Rect rect_Parent = GetWorldRect((isMain ? main_Scroll_AlbumParent : all_Scroll_AlbumParent).viewport);
        foreach (TextureItem textureItem in album.Dict_TextureItem.Values)
        {
            // The item's stored local center under the content is moved to world space. Its stored
            // min and max offsets are then added unscaled: a center at (500, 800) with x offsets
            // of -100 and 100 gives x from 400 to 600.
            Vector3 center = scroll_Children.content.TransformPoint(isMain ? textureItem.main_LocalPosition : textureItem.all_LocalPosition);
            Rect rect_Item = isMain
                ? Rect.MinMaxRect(center.x + textureItem.main_rectXMin, center.y + textureItem.main_rectYMin, center.x + textureItem.main_rectXMax, center.y + textureItem.main_rectYMax)
                : Rect.MinMaxRect(center.x + textureItem.all_rectXMin, center.y + textureItem.all_rectYMin, center.x + textureItem.all_rectXMax, center.y + textureItem.all_rectYMax);
            // Rect.Overlaps needs real overlap, so an item whose edge only touches a viewport edge
            // is hidden.
            if (rect_Item.Overlaps(rect_Children) && rect_Item.Overlaps(rect_Parent))
            {
                textureItem.TextureItemShow(panelEnum);
            }
            else
            {
                textureItem.TextureItemHide(panelEnum);
            }
        }
    }

    private Rect GetWorldRect(RectTransform rectTransform)
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so corners 0
        // and 2 give the min and max.
        return Rect.MinMaxRect(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
    }

    /// <summary>   选中图片 打开游戏界面或完成界面
    /// 
    /// </summary>
    private void OpenPanel(PanelType panelType, TextureInfo textureInfo, HistoricalObject historicalObject, Texture2D lineDraft)
    {
        // The selections are set before PushPanel, so the pushed panel can read them when it
        // enters.
        globalControl.SetSelectedTextureInfo(textureInfo);
        globalControl.SetSelectedHistoricalObject(historicalObject);
        globalControl.SetSelectedLineDraft(lineDraft);
        globalControl.PushPanel(panelType);
    }
}
