/*
 * Shows a finished picture by replaying its stored coloring onto an empty texture laid over the
 * line draft, one part every few frames, and then offers saving, sharing, a next picture or going
 * back. DisplayProcess takes the selected texture info, history and line draft from globalControl
 * and starts the replay coroutine, which sets isDisplayed when it ends. The save and share
 * coroutines wait on that flag and then copy the screen area under the picture into a PNG.
 * NextPicture loads the histories of the album's other pictures, picks the least-colored
 * unfinished one, loads its line draft and texture info, then pops this panel and pushes the game
 * panel. The Android helpers call into Java to find and refresh the gallery folder and to open a
 * share chooser.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class CompletedPanel : BasePanel
{
    private RawImage rawImg_LineDraft;
    private RawImage rawImg_Coloring;
    private Text text_Message;
    private TextureInfo selected_TextureInfo;
    private HistoricalObject selected_HistoricalObject;
    /// <summary>
    /// Raw RGBA32 buffer with 4 bytes per pixel in row order, sized in DisplayProcess; it is kept
    /// across parts so earlier parts stay painted when later ones are added.
    /// </summary>
    private byte[] pixels_coloring;
    /// <summary>
    /// False while the replay runs; the save and share coroutines poll it so they never capture a
    /// half-colored picture.
    /// </summary>
    private bool isDisplayed = false;

    /// <summary>
    /// Kept so GoBack can stop a replay that is still running; the replay clears it itself when it
    /// finishes.
    /// </summary>
    private Coroutine DisplayProcessCoroutine = null;

    /// <summary>
    /// Children are found by fixed hierarchy paths, so renaming or moving them makes Find return
    /// null and these lines throw.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        rawImg_LineDraft = transform.Find("Picture/rawImg_LineDraft").GetComponent<RawImage>();
        rawImg_Coloring = transform.Find("Picture/rawImg_Coloring").GetComponent<RawImage>();
        text_Message = transform.Find("text_Message").GetComponent<Text>();
        transform.Find("btn_SaveAsPicture").GetComponent<Button>().onClick.AddListener(SaveAsPicture);
        transform.Find("btn_Share").GetComponent<Button>().onClick.AddListener(Share);
        transform.Find("btn_NextPicture").GetComponent<Button>().onClick.AddListener(NextPicture);
        transform.Find("btn_GoBack").GetComponent<Button>().onClick.AddListener(GoBack);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // The replay starts before the message is hidden, which also removes any text left showing
        // from an earlier save or share.
        DisplayProcess();
        text_Message.gameObject.SetActive(false);
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public override void RecyclingResources()
    {
        // Dropping the references to the textures and the pixel buffer lets UnloadUnusedAssets
        // free them.
        base.RecyclingResources();
        rawImg_LineDraft.texture = null;
        rawImg_Coloring.texture = null;
        selected_TextureInfo = null;
        selected_HistoricalObject = null;
        pixels_coloring = null;
        globalControl.GameFieldManagerClear();
        Resources.UnloadUnusedAssets();
    }

    public override void GoBack()
    {
        base.GoBack();
        // Presses are ignored while the panel is hidden or input is blocked, as during NextPicture
        // loading; callers that must leave set blocksRaycasts back to true first.
        if (canvasGroup.alpha == 0 || canvasGroup.blocksRaycasts == false)
            return;
        // Stopping the replay keeps it from writing to the coloring texture after the panel has
        // been popped.
        if (DisplayProcessCoroutine != null)
        {
            StopCoroutine(DisplayProcessCoroutine);
            DisplayProcessCoroutine = null;
        }
        uIManager.PopPanel();
    }

    private void DisplayProcess()
    {
        isDisplayed = false;
        selected_TextureInfo = globalControl.GetSelectedTextureInfo();
        selected_HistoricalObject = globalControl.GetSelectedHistoricalObject();
        // Four bytes per pixel, so a 512x512 picture needs 1,048,576 bytes; the new array is all
        // zero, so uncolored pixels have alpha 0.
        pixels_coloring = new byte[selected_TextureInfo.TexWidth * selected_TextureInfo.TexHeight * 4];
        rawImg_LineDraft.texture = globalControl.GetSelectedLineDraft();
        // RGBA32 with no mipmaps matches the buffer layout exactly, which LoadRawTextureData
        // requires.
        rawImg_Coloring.texture = new Texture2D(selected_TextureInfo.TexWidth, selected_TextureInfo.TexHeight, TextureFormat.RGBA32, false);
        // Must run before the replay, because the coroutine looks up parts in PartsList.
        selected_TextureInfo.ParseParts();
        DisplayProcessCoroutine = StartCoroutine(DisplayProcessIEnumerator());
    }

    private IEnumerator DisplayProcessIEnumerator()
    {
        yield return new WaitForEndOfFrame();
        // Ids are replayed in their recorded order, and each paints the whole part in its
        // PartColor, so an id listed twice paints the same pixels twice.
        foreach (int id in selected_HistoricalObject.List_HistoricalColoring)
        {
            Part part = null;
            // Linear search for the first part with this id.
            foreach (Part temp in selected_TextureInfo.PartsList)
            {
                if (temp.PartId.Equals(id))
                {
                    part = temp;
                    break;
                }
            }
            yield return new WaitForEndOfFrame();
            foreach (Vec2 v in part.PixelsVectors)
            {
                // Pixel offset in the buffer; with TexWidth 512 and v = (3, 2) the index is
                // (2*512+3)*4 = 4108, so bytes 4108 to 4111 get r, g, b, a.
                int index = (v.y * selected_TextureInfo.TexWidth + v.x) * 4;
                pixels_coloring[index] = part.PartColor.r;
                pixels_coloring[index + 1] = part.PartColor.g;
                pixels_coloring[index + 2] = part.PartColor.b;
                pixels_coloring[index + 3] = part.PartColor.a;
            }
            (rawImg_Coloring.texture as Texture2D).LoadRawTextureData(pixels_coloring);
            (rawImg_Coloring.texture as Texture2D).Apply();
            yield return new WaitForEndOfFrame();
        }
        // Set only after every recorded id has been painted.
        isDisplayed = true;
        DisplayProcessCoroutine = null;
    }

    private void SaveAsPicture()
    {
        StartCoroutine(SaveAsPictureIEnumerator());
    }

    private IEnumerator SaveAsPictureIEnumerator()
    {
        // Waiting for the end of the frame lets ReadPixels read a fully rendered frame.
        yield return new WaitForEndOfFrame();
        text_Message.gameObject.SetActive(true);
        text_Message.text = "保存中...";
        while (!isDisplayed)
        {
            yield return new WaitForEndOfFrame();
        }
        Rect rect = new Rect();
        Vector3[] corners = new Vector3[4];
        (rawImg_LineDraft.transform as RectTransform).GetWorldCorners(corners);
        // GetWorldCorners returns bottom-left, top-left, top-right and bottom-right; converted
        // through Camera.main, corners at screen (100,200), (100,700) and (600,700) give a rect at
        // (100,200) of size 500x500.
        Vector2 rectPos = new Vector2(Camera.main.WorldToScreenPoint(corners[0]).x, Camera.main.WorldToScreenPoint(corners[0]).y);
        Vector2 rectSize = new Vector2(Camera.main.WorldToScreenPoint(corners[2]).x - Camera.main.WorldToScreenPoint(corners[0]).x,
             Camera.main.WorldToScreenPoint(corners[1]).y - Camera.main.WorldToScreenPoint(corners[0]).y);
        rect.position = rectPos;
        rect.size = rectSize;
        // Width and height are truncated to whole pixels; RGB24 drops alpha, so the PNG holds
        // exactly what is on screen in that area.
        Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, true);
        tex.ReadPixels(rect, 0, 0, false);
        tex.Apply();
        string folder = Application.persistentDataPath;
        DateTime currentDateTime = DateTime.Now;
        // The name is made from local time parts joined without padding; outside Android the file
        // stays in persistentDataPath.
        string fileNameByDate = currentDateTime.Year.ToString() + currentDateTime.Month.ToString() + currentDateTime.Day.ToString() + "_" + currentDateTime.Hour.ToString() + currentDateTime.Minute.ToString() + currentDateTime.Second.ToString();
        string fullName = Path.Combine(Application.persistentDataPath, fileNameByDate + ".png");
        bool isError;
        try
        {
            // On Android the file goes into a subfolder of the gallery folder reported by the Java
            // helper, created if needed; any exception, such as missing storage permission, only
            // changes the message shown.
            if (Application.platform == RuntimePlatform.Android)
            {
                folder = Path.Combine(ReturnGalleryFolder(), "填色画册");
                fullName = Path.Combine(folder, fileNameByDate + ".png");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
            }
            File.WriteAllBytes(fullName, tex.EncodeToPNG());
            // Does nothing outside Android.
            RefreshGalleryFolder(fullName);
            isError = false;
        }
        catch (Exception)
        {
            isError = true;
        }
        text_Message.text = isError? "保存失败，请授予储存权限，然后重试！" : "保存成功！";
        // The result message stays for one second.
        yield return new WaitForSeconds(1f);
        text_Message.gameObject.SetActive(false);
    }

    private void Screenshot()
    {

    }


    private void Share()
    {
        StartCoroutine(ShareIEnumerator());
    }

    private IEnumerator ShareIEnumerator()
    {
        // Same capture as saving, but always into the same file in persistentDataPath, so each
        // share overwrites the last image.
        yield return new WaitForEndOfFrame();
        text_Message.gameObject.SetActive(true);
        text_Message.text = "等待分享...";
        while (!isDisplayed)
        {
            yield return new WaitForEndOfFrame();
        }
        Rect rect = new Rect();
        Vector3[] corners = new Vector3[4];
        (rawImg_LineDraft.transform as RectTransform).GetWorldCorners(corners);
        Vector2 rectPos = new Vector2(Camera.main.WorldToScreenPoint(corners[0]).x, Camera.main.WorldToScreenPoint(corners[0]).y);
        Vector2 rectSize = new Vector2(Camera.main.WorldToScreenPoint(corners[2]).x - Camera.main.WorldToScreenPoint(corners[0]).x,
             Camera.main.WorldToScreenPoint(corners[1]).y - Camera.main.WorldToScreenPoint(corners[0]).y);
        rect.position = rectPos;
        rect.size = rectSize;
        Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, true);
        tex.ReadPixels(rect, 0, 0, false);
        tex.Apply();
        string fullName = Path.Combine(Application.persistentDataPath, "shareImage.png");
        File.WriteAllBytes(fullName, tex.EncodeToPNG());
        ShareScreenshot(fullName);
        // The message is hidden as soon as the chooser has been asked to open; outside Android
        // only the file is written.
        text_Message.gameObject.SetActive(false);
    }

    private void NextPicture()
    {
        // Input stays blocked while the other pictures load; every exit path sets it back to true
        // before GoBack, which would otherwise return early.
        canvasGroup.blocksRaycasts = false;
        Dictionary<string, Album> dict_Album = globalControl.GetAlbumDict();
        if (!dict_Album.TryGetValue(selected_HistoricalObject.AlbumName, out Album selected_Album))
        {
            canvasGroup.blocksRaycasts = true;
            GoBack();
            return;
        }
        List<string> texInfoList = selected_Album.Dict_TextureItem.Keys.ToList();
        // The current picture is removed so it can't be picked again.
        texInfoList.Remove(selected_HistoricalObject.TextureInfoName);
        globalControl.LoadAlbumAllTextureItemHistoricalObject(texInfoList.ToArray(), LoadAlbumAllTextureItemHistoricalObjectCallBack);
    }

    /// <summary>
    /// Keys are texture names and values are saved history text; an empty value means the picture
    /// was never colored, so a fresh history is made with the current folder name.
    /// </summary>
    private void LoadAlbumAllTextureItemHistoricalObjectCallBack(Dictionary<string, string> dict_texHistorical)
    {
        List<HistoricalObject> list_historyObject = new List<HistoricalObject>();
        foreach (var item in dict_texHistorical)
        {
            if (string.IsNullOrEmpty(item.Value))
            {
                list_historyObject.Add(new HistoricalObject(selected_HistoricalObject.AlbumName, item.Key, selected_HistoricalObject.TextureInfoFolderName));
                continue;
            }
            list_historyObject.Add(GlobalControl.Instance.ParseHistoricalObject(item.Value));
        }
        HistoricalObject next_HistoricalObject = null;
        // Ascending by number of coloring entries, so the least-colored picture comes first;
        // List.Sort is not stable, so the order of ties is not fixed.
        list_historyObject.Sort((HistoricalObject left, HistoricalObject right) =>
        {
            if (left.List_HistoricalColoring.Count < right.List_HistoricalColoring.Count)
            {
                return -1;
            }
            else if (left.List_HistoricalColoring.Count == right.List_HistoricalColoring.Count)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        });
        // Takes the first entry whose progress isn't "100%"; with A at 12 entries, B at 0 and C at
        // 5 marked "100%", the order is B, C, A and B is picked.
        foreach (var item in list_historyObject)
        {
            if (item.ColoringProgress != null && item.ColoringProgress.Equals("100%"))
            {
                continue;
            }
            next_HistoricalObject = item;
            break;
        }

        // Every other picture in the album is complete, so the panel simply goes back.
        if (next_HistoricalObject == null)
        {
            canvasGroup.blocksRaycasts = true;
            GoBack();
            return;
        }

        globalControl.GetAlbumDict()[next_HistoricalObject.AlbumName].Dict_TextureItem[next_HistoricalObject.TextureInfoName].ClearHistoricalObject();
        StartCoroutine(PlayGameIEnumerator(next_HistoricalObject));
    }

    private IEnumerator PlayGameIEnumerator(HistoricalObject historicalObject)
    {
        yield return new WaitForEndOfFrame();
        // The two loads run one after the other; each callback fills a local that the loop below
        // checks once per frame.
        string path_localTexture2d = $"Album/{historicalObject.TextureInfoFolderName}/LineDraft/{historicalObject.TextureInfoName}";
        string path_serverTexture2d = $"https://assets.example/TextureInfoFolder/{historicalObject.TextureInfoFolderName}/LineDraft/{historicalObject.TextureInfoName}.png";
        Texture2D linedraft = null;
        globalControl.LoadLineDraft(path_localTexture2d, path_serverTexture2d, delegate (Texture2D texture2d)
        {
            linedraft = texture2d;
        });
        while (linedraft == null)
        {
            yield return new WaitForEndOfFrame();
        }
        string path_Local = $"Album/{historicalObject.TextureInfoFolderName}/Json/{historicalObject.TextureInfoName}";
        string path_Server = $"https://assets.example/TextureInfoFolder/{historicalObject.TextureInfoFolderName}/Json/{historicalObject.TextureInfoName}.json";
        TextureInfo textureInfo = null;
        globalControl.LoadTextureInfo(path_Local, path_Server, delegate (string textureinfoJson)
        {
            textureInfo = globalControl.ParseTextureInfo(textureinfoJson);
        });

        while (textureInfo == null)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        PlayGame(textureInfo, historicalObject, linedraft);
    }

    private void PlayGame(TextureInfo textureInfo, HistoricalObject historicalObject, Texture2D lineDraft)
    {
        // Raycasts are restored first because GoBack returns early while they are blocked; the
        // panel is popped before the new selection is set and the game panel is pushed.
        canvasGroup.blocksRaycasts = true;
        GoBack();
        globalControl.SetSelectedTextureInfo(textureInfo);
        globalControl.SetSelectedHistoricalObject(historicalObject);
        globalControl.SetSelectedLineDraft(lineDraft);
        uIManager.PushPanel(PanelType.GamePanel);
    }

    //获得图库文件夹路径
    private string ReturnGalleryFolder()
    {
        // Gets the current activity from UnityPlayer, gives it to the Java helper as context, and
        // returns the path it reports; outside Android it returns an empty string.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject activity;
            using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
            using (AndroidJavaClass javaClass = new AndroidJavaClass("com.webelinx.androidutils.Utils"))
            {
                if (javaClass != null)
                {
                    AndroidJavaObject instance = javaClass.CallStatic<AndroidJavaObject>("CreateInstance");
                    instance.Call("setContext", activity);
                    return instance.Call<string>("returnGalleryFolder");
                }
            }
        }
        return String.Empty;
    }

    //刷新图库
    private void RefreshGalleryFolder(string path)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject activity;
            using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
            using (AndroidJavaClass javaClass = new AndroidJavaClass("com.webelinx.androidutils.Utils"))
            {
                if (javaClass != null)
                {
                    AndroidJavaObject instance = javaClass.CallStatic<AndroidJavaObject>("CreateInstance");
                    instance.Call("setContext", activity);
                    // The gallery refresh is posted to the Android UI thread through
                    // runOnUiThread.
                    activity.Call("runOnUiThread", new AndroidJavaRunnable(delegate ()
                    {
                        instance.Call("RefreshGallery", path);
                    }));

                }
            }
        }
    }


    //分享图片
    private void ShareScreenshot(string destination)
    {
        // Builds an ACTION_SEND intent with the file URI, text and subject extras and type
        // image/png, wraps it in a chooser and starts it from the current activity.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObj = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObj);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Check out my new design!");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "DOLL HOUSE");
            intentObject.Call<AndroidJavaObject>("setType", "image/png");

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "SHARE IMAGE USING:");
            currentActivity.Call("startActivity", chooser);
        }
    }
}
