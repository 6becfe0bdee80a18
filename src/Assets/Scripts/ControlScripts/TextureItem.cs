/*
 * One thumbnail on a selection screen that can be shown in either the Main or the All panel, each
 * with its own parent, size, anchors and position. TextureItemShow takes a pooled item through
 * GlobalControl and requests the line draft, the saved coloring record and the coloring image
 * asynchronously. Their callbacks fill the item as replies arrive. A click proceeds only after all
 * three are in place. It then calls showCompletedPanel for a finished picture or playGame
 * otherwise, loading and caching the TextureInfo JSON on the first such click. Both static actions
 * are invoked directly, so they are expected to be set before any item is clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TextureItem
{
    /// <summary>
    /// Shared by all items; each receives the parsed info, the saved record and the line-draft
    /// texture shown on the item.
    /// </summary>
    public static Action<TextureInfo, HistoricalObject, Texture2D> playGame=null;
    public static Action<TextureInfo, HistoricalObject, Texture2D> showCompletedPanel=null;

    public const int main_Size = 400;
    public const int main_Spacing = 30;
    public const int main_Padding = 20;
    public readonly Transform main_Parent;
    public readonly Vector2 main_AnchoredPosition;
    public readonly Vector3 main_LocalPosition;
    /// <summary>
    /// Anchors each Main item to the left middle of its parent.
    /// </summary>
    public static readonly Vector2 main_anchors=new Vector2(0,0.5f);
    /// <summary>
    /// Bounds are centered on the item: with size 400 they run from -200 to 200 on both axes.
    /// </summary>
    public readonly float main_rectXMin;
    public readonly float main_rectXMax;
    public readonly float main_rectYMin;
    public readonly float main_rectYMax;
    /// <summary>
    /// True while the item is spawned in the Main panel.
    /// </summary>
    private bool main_IsTextureItemShow;

    public const int all_Size = 500;
    public const int all_Spacing = 20;
    public const int all_Padding = 30;
    public readonly Transform all_Parent;
    public readonly Vector2 all_AnchoredPosition;
    public readonly Vector3 all_LocalPosition;
    /// <summary>
    /// Anchors each All item to the top-left of its parent.
    /// </summary>
    public static readonly Vector2 all_anchors = new Vector2(0, 1f);
    /// <summary>
    /// With size 500 these bounds run from -250 to 250.
    /// </summary>
    public readonly float all_rectXMin;
    public readonly float all_rectXMax;
    public readonly float all_rectYMin;
    public readonly float all_rectYMax;
    private bool all_IsTextureItemShow;

    public readonly string albumName;
    public readonly string textureInfoName;
    public readonly string textureInfoFolderName;
    /// <summary>
    /// Parsed on the first click that needs it and reused on later clicks.
    /// </summary>
    private TextureInfo textureInfo = null;
    /// <summary>
    /// Saved coloring record; it is set to null once handed to playGame or showCompletedPanel, so
    /// the next show loads it again.
    /// </summary>
    private HistoricalObject historicalObject = null;

    /// <summary>
    /// Only one pooled object exists at a time, whichever panel it is in.
    /// </summary>
    private GameObject textureItemGameObject;

    private bool isLineDraftLoaded = false;
    private bool isHistoricalColoringLoaded = false;
    /// <summary>
    /// True only when the record's progress is exactly "100%".
    /// </summary>
    private bool isCompleted=false;

    public TextureItem(string albumName, string textureInfoName, string textureInfoFolderName, Transform main_Parent, Vector2 main_AnchoredPosition, Vector3 main_LocalPosition,
        Transform all_Parent, Vector2 all_AnchoredPosition, Vector3 all_LocalPosition)
    {
        this.albumName = albumName;
        this.textureInfoName = textureInfoName;
        this.textureInfoFolderName = textureInfoFolderName;

        this.main_Parent = main_Parent;
        this.main_AnchoredPosition = main_AnchoredPosition;
        this.main_LocalPosition = main_LocalPosition;
        this.main_rectXMin = -main_Size * 0.5f;
        this.main_rectXMax = main_Size * 0.5f;
        this.main_rectYMin = -main_Size * 0.5f;
        this.main_rectYMax = main_Size * 0.5f;

        this.all_Parent = all_Parent;
        this.all_AnchoredPosition = all_AnchoredPosition;
        this.all_LocalPosition = all_LocalPosition;
        this.all_rectXMin = -all_Size * 0.5f;
        this.all_rectXMax = all_Size * 0.5f;
        this.all_rectYMin = -all_Size * 0.5f;
        this.all_rectYMax = all_Size * 0.5f;
    }

    public void TextureItemShow(SelectionPanelEnum panelEnum)
    {
        // Returns if the item is already shown on this panel, or if its single object is currently
        // in use on the other panel.
        if (panelEnum == SelectionPanelEnum.Main && main_IsTextureItemShow) return;
        if (panelEnum == SelectionPanelEnum.All && all_IsTextureItemShow) return;
        if (textureItemGameObject != null) return;
        switch (panelEnum)
        {
            case SelectionPanelEnum.Main:
                main_IsTextureItemShow = true;
                // The pooled item is a UI prefab, so its transform is cast to RectTransform for
                // size and anchoring.
                textureItemGameObject = GlobalControl.Instance.Spawn("SelectionPrefabs/item_Texture", main_Parent);
                (textureItemGameObject.transform as RectTransform).sizeDelta = new Vector2(main_Size,main_Size);
                (textureItemGameObject.transform as RectTransform).anchorMin = main_anchors;
                (textureItemGameObject.transform as RectTransform).anchorMax = main_anchors;
                (textureItemGameObject.transform as RectTransform).anchoredPosition = main_AnchoredPosition;
                break;
            case SelectionPanelEnum.All:
                all_IsTextureItemShow = true;
                textureItemGameObject = GlobalControl.Instance.Spawn("SelectionPrefabs/item_Texture", all_Parent);
                (textureItemGameObject.transform as RectTransform).sizeDelta = new Vector2(all_Size, all_Size);
                (textureItemGameObject.transform as RectTransform).anchorMin = all_anchors;
                (textureItemGameObject.transform as RectTransform).anchorMax = all_anchors;
                (textureItemGameObject.transform as RectTransform).anchoredPosition = all_AnchoredPosition;
                break;
            default:
                break;
        }

        // Added on every show and removed on hide, because pooled objects are reused by other
        // items.
        textureItemGameObject.GetComponent<Button>().onClick.AddListener(TextureItemClick);
        string key = string.Format("Album/{0}/LineDraft/{1}", textureInfoFolderName, textureInfoName);
        string url = string.Format("https://coloring-assets.example/TextureInfoFolder/{0}/LineDraft/{1}.png", textureInfoFolderName, textureInfoName);
        // The line draft is requested on every show because hide clears the image.
        GlobalControl.Instance.LoadLineDraft(key, url, LoadLineDraftCallBack);
        // A record kept from an earlier show needs only the coloring image and can show progress
        // at once; otherwise the record's callback requests the image.
        if (historicalObject != null)
        {
            GlobalControl.Instance.LoadHistoricalColoring(textureInfoName, LoadHistoricalColoringCallBack);
            ShowColoringProgress();
        }
        else
        {
            GlobalControl.Instance.LoadHistoricalObject(textureInfoName, LoadHistoricalObjectCallBack);
        }
    }

    public void TextureItemHide(SelectionPanelEnum panelEnum)
    {
        if (panelEnum == SelectionPanelEnum.Main && !main_IsTextureItemShow) return;
        if (panelEnum == SelectionPanelEnum.All && !all_IsTextureItemShow) return;
        if (textureItemGameObject == null) return;
        // Reset so the callbacks of the next show can fill the images again.
        isLineDraftLoaded = false;
        isHistoricalColoringLoaded = false;
        // Textures are cleared before returning the object so a reused item does not show this
        // picture.
        textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture = null;
        textureItemGameObject.transform.Find("rawImg_HistoricalColoring").GetComponent<RawImage>().texture = null;
        textureItemGameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        GlobalControl.Instance.UnSpawn(textureItemGameObject);
        textureItemGameObject = null;
        // The record is kept across hide, so the next show can skip reloading it.
        switch (panelEnum)
        {
            case SelectionPanelEnum.Main:
                main_IsTextureItemShow = false;
                break;
            case SelectionPanelEnum.All:
                all_IsTextureItemShow = false;
                break;
            default:
                break;
        }
    }

    private void LoadLineDraftCallBack(Texture2D texture2D)
    {
        // Ignored while hidden or once the image is set.
        if (textureItemGameObject == null || isLineDraftLoaded) return;
        textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture = texture2D;
        isLineDraftLoaded = true;
    }

    private void LoadHistoricalObjectCallBack(string json)
    {
        // An empty reply means no saved coloring: a fresh record is made and the coloring counts
        // as loaded with no image, so a click can still proceed.
        if (string.IsNullOrEmpty(json))
        {
            historicalObject = new HistoricalObject(albumName, textureInfoName, textureInfoFolderName);
            isHistoricalColoringLoaded = true;
            isCompleted = false;
            ShowColoringProgress();
        }
        else
        {
            historicalObject = GlobalControl.Instance.ParseHistoricalObject(json);
            // Completion is matched against the exact string "100%".
            isCompleted = historicalObject.ColoringProgress.Equals("100%");
            ShowColoringProgress();
            // The coloring image is requested only when a saved record exists.
            GlobalControl.Instance.LoadHistoricalColoring(textureInfoName, LoadHistoricalColoringCallBack);
        }
    }

    private void LoadHistoricalColoringCallBack(Texture2D texture2D)
    {
        if (textureItemGameObject == null || isHistoricalColoringLoaded) return;
        textureItemGameObject.transform.Find("rawImg_HistoricalColoring").GetComponent<RawImage>().texture = texture2D;
        isHistoricalColoringLoaded = true;
    }

    private void ShowColoringProgress()
    {
        if (textureItemGameObject == null) return;
        // The progress badge is hidden when the progress string is empty.
        textureItemGameObject.transform.Find("img_ColoringProgressBg").gameObject.SetActive(!string.IsNullOrEmpty(historicalObject.ColoringProgress));
        textureItemGameObject.transform.Find("img_ColoringProgressBg/text_ColoringProgress").GetComponent<Text>().text = historicalObject.ColoringProgress;
        // For example, "45%" becomes 45 and then a fill of 0.45.
        textureItemGameObject.transform.Find("img_ColoringProgressBg/img_ColoringProgress").GetComponent<Image>().fillAmount = string.IsNullOrEmpty(historicalObject.ColoringProgress)? 0 : float.Parse(historicalObject.ColoringProgress.Replace("%", string.Empty)) * 0.01f;
        textureItemGameObject.transform.Find("img_ColoringProgressBg/img_Completed").gameObject.SetActive(isCompleted);
    }

    public void ClearHistoricalObject()
    {
        // With the record gone and the flags reset, clicks are ignored until a later show loads
        // the record again.
        historicalObject = null;
        if (textureItemGameObject != null)
            textureItemGameObject.transform.Find("rawImg_HistoricalColoring").GetComponent<RawImage>().texture = null;
        if(textureInfo!=null)
            textureInfo.ClearHistoricalColored();
        isHistoricalColoringLoaded = false;
        isCompleted = false;
    }

    private void TextureItemClick()
    {
        // All three pieces must be present: the line draft, the record and the coloring image.
        if (!isLineDraftLoaded || historicalObject == null || !isHistoricalColoringLoaded) return;
        if (isCompleted)
        {
            ShowCompletedPanel();
        }
        else
        {
            PlayGame();
        }
    }

    private void ShowCompletedPanel()
    {
        if (textureInfo != null)
        {
            // The RawImage holds a Texture, so it is cast back to the Texture2D it was given by
            // the line-draft callback.
            showCompletedPanel(textureInfo, historicalObject, (Texture2D)textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture);
            // Handing the record over and nulling it makes a repeated click do nothing until the
            // record is reloaded.
            historicalObject = null;
            return;
        }
        string key = string.Format("Album/{0}/Json/{1}", textureInfoFolderName, textureInfoName);
        string url= string.Format("https://coloring-assets.example/TextureInfoFolder/{0}/Json/{1}.json", textureInfoFolderName, textureInfoName);
        // With no cached info the JSON is fetched; the callback parses it, caches it and opens the
        // panel.
        GlobalControl.Instance.LoadTextureInfo(key, url, ShowCompletedPanelCallBack);
    }

    private void ShowCompletedPanelCallBack(string textureinfoJson)
    {
        // The reply is dropped if the item was hidden or its record was already handed off in the
        // meantime.
        if (textureItemGameObject == null || historicalObject == null) return;
        textureInfo = GlobalControl.Instance.ParseTextureInfo(textureinfoJson);
        showCompletedPanel(textureInfo, historicalObject, (Texture2D)textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture);
        historicalObject = null;
    }

    private void PlayGame()
    {
        // The guard is repeated because this runs from the click path after the same checks may
        // have changed.
        if (!isLineDraftLoaded || historicalObject == null || !isHistoricalColoringLoaded) return;
        if (textureInfo != null)
        {
            playGame(textureInfo, historicalObject, (Texture2D)textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture);
            historicalObject = null;
        }
        else
        {
            string key = string.Format("Album/{0}/Json/{1}", textureInfoFolderName, textureInfoName);
            string url = string.Format("https://coloring-assets.example/TextureInfoFolder/{0}/Json/{1}.json", textureInfoFolderName, textureInfoName);
            // The callback parses and caches the info, so later clicks call playGame directly.
            GlobalControl.Instance.LoadTextureInfo(key, url, PlayGameCallBack);
        }
    }

    private void PlayGameCallBack(string textureinfoJson)
    {
        // The reply is dropped if the item was hidden or its record handed off before it arrived.
        if (textureItemGameObject == null || historicalObject == null) return;
        textureInfo = GlobalControl.Instance.ParseTextureInfo(textureinfoJson);
        playGame(textureInfo, historicalObject, (Texture2D)textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture);
        historicalObject = null;
    }
}
