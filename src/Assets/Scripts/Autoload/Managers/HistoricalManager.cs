using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>   历史记录管理器
/// 管理【图鉴的保存读取】
/// 这个负责报存上色图片，
/// 这个负责保存Historical到Json中，
/// </summary>
public class HistoricalManager : BaseManager
{
    public HistoricalManager(GlobalControl globalControl) : base(globalControl)
    {

    }
    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }

    /// <summary>   保存HistoricalObject到本地
    /// 
    /// </summary>
    /// <param name="textureInfoName"></param>
    /// <param name="json"></param>
    public void SaveHistoricalObject(string textureInfoName, string json)
    {
        // The hash input includes persistentDataPath and the folder, so one picture name produces
        // different file names in the Json and Picture folders.
        string fullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, textureInfoName);

        string md5Name = GetMd5String(fullName);

        string md5FullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, md5Name);

        // The folder is created on the first save. WriteAllText replaces any earlier record saved
        // under the same picture name.
        if (!Directory.Exists(string.Format("{0}/Historical/Json/", Application.persistentDataPath)))
        {
            Directory.CreateDirectory(string.Format("{0}/Historical/Json/", Application.persistentDataPath));
        }
        File.WriteAllText(md5FullName, json);
    }

    /// <summary>   读取历史记录
    /// 
    /// </summary>
    /// <param name="textureInfoName"></param>
    /// <param name="callBack"></param>
    public void LoadHistoricalObject(string textureInfoName,Action<string> callBack) 
    { 
        // The coroutine runs on GlobalControl because this class is not a MonoBehaviour. The
        // callback fires on a later frame, not inside this call.
        globalControl.StartCoroutine(LoadHistoricalObjectIEnumerator(textureInfoName, callBack));
    }

    private IEnumerator LoadHistoricalObjectIEnumerator(string textureInfoName,Action<string> callBack)
    {
        yield return new WaitForEndOfFrame();

        string fullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, textureInfoName);

        string md5Name = GetMd5String(fullName);
        string md5FullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, md5Name);

        // A missing record is not logged. The caller gets null, the same value it receives on a
        // read error.
        if (!File.Exists(md5FullName))
        {
            callBack(null);
            yield break;
        }

        WWW www = new WWW("file:///" + md5FullName);
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        if (www.error != null)
        {
            Debug.LogError(www.error);
            callBack(null);
            yield break;
        }
        callBack(www.text);
    }


    /// <summary>   加载相册的所有历史
    /// 
    /// </summary>
    /// <param name="textureInfoNames"></param>
    /// <param name="callBack"></param>
    public void LoadAlbumAllTextureItemHistoricalObject(string[] textureInfoNames, Action<Dictionary<string, string>> callBack)
    {
        globalControl.StartCoroutine(LoadAlbumAllTextureItemHistoricalObjectIEnumerator(textureInfoNames, callBack));
    }

    private IEnumerator LoadAlbumAllTextureItemHistoricalObjectIEnumerator(string[] textureInfoNames, Action<Dictionary<string, string>> callBack)
    {
        yield return new WaitForEndOfFrame();

        //用字典 可以 找到图片对应的 图鉴
        Dictionary<string, string> dict_texHistorical = new Dictionary<string, string>();

        // Each name gets one entry, null when its file is missing or unreadable. A name repeated
        // in the array makes Dictionary.Add throw, which ends the coroutine before the callback.
        foreach (string name in textureInfoNames) 
        {
            string fullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, name);

            string md5Name = GetMd5String(fullName);
     
            string md5FullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, md5Name);
          
            if (!File.Exists(md5FullName))
            {
                dict_texHistorical.Add(name, null);
               
                continue;
            }

            // Files are read one at a time, waiting for each to finish before the next starts; the
            // whole dictionary is delivered in a single callback.
            WWW www = new WWW("file:///" + md5FullName);
            while (!www.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (www.error != null)
            {
                Debug.LogError(www.error);
                dict_texHistorical.Add(name, null);
                continue;
            }
            dict_texHistorical.Add(name, www.text);
        }

        yield return new WaitForEndOfFrame();
        callBack(dict_texHistorical);
    }


    /// <summary>   保存上色图片
    /// 
    /// </summary>
    /// <param name="textureInfoName"></param>
    /// <param name="texture2D"></param>
    public void SaveHistoricalColoring(string textureInfoName, Texture2D texture2D)
    {
        // 此处我改成原图的四分之一大小存储
        string fullName = string.Format("{0}/Historical/Picture/{1}", Application.persistentDataPath, textureInfoName);

        string md5Name = GetMd5String(fullName);

        string md5FullName = string.Format("{0}/Historical/Picture/{1}", Application.persistentDataPath, md5Name);

        if (!Directory.Exists(string.Format("{0}/Historical/Picture/", Application.persistentDataPath)))
        {
            Directory.CreateDirectory(string.Format("{0}/Historical/Picture/", Application.persistentDataPath));
        }


        // Both sides are halved with integer division: a 1024x768 coloring is saved as 512x384,
        // and a 1025-wide source also gives 512.
        int width = texture2D.width / 2;
        int height = texture2D.height / 2;
        Texture2D targetTexture2D = new Texture2D(width, height, TextureFormat.ARGB32, false);

        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                // Normalized coordinates let GetPixelBilinear blend neighbouring source pixels.
                // For target column 256 of 512, u is 0.5, the middle of the source. The source
                // texture must be readable for this call.
                Color color = texture2D.GetPixelBilinear((float)j / width, (float)i / height);
                targetTexture2D.SetPixel(j, i, color);
            }
        }
        targetTexture2D.Apply();
        File.WriteAllBytes(md5FullName, targetTexture2D.EncodeToPNG());

        // Destroys only the temporary half-size copy once its PNG bytes are on disk; the caller's
        // texture2D is left alone.
        GameObject.Destroy(targetTexture2D);
    }

    /// <summary>   读取上色后的图片
    /// 
    /// </summary>
    /// <param name="textureInfoName"></param>
    /// <param name="callBack"></param>
    public void LoadHistoricalColoring(string textureInfoName, Action<Texture2D> callBack)
    {
        globalControl.StartCoroutine(LoadHistoricalColoringIEnumerator(textureInfoName, callBack));
    }

    private IEnumerator LoadHistoricalColoringIEnumerator(string textureInfoName, Action<Texture2D> callBack)
    {
        yield return new WaitForEndOfFrame();

        string fullName = string.Format("{0}/Historical/Picture/{1}", Application.persistentDataPath, textureInfoName);

        string md5Name = GetMd5String(fullName);

        string md5FullName = string.Format("{0}/Historical/Picture/{1}", Application.persistentDataPath, md5Name);

        if (!File.Exists(md5FullName))
        {
            callBack(null);

            yield break;
        }

        WWW www = new WWW("file:///" + md5FullName);
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        if (www.error != null)
        {
            Debug.LogError(www.error);
            callBack(null);
            yield break;
        }
        callBack(www.texture);
    }

    /// <summary>
    /// Produces the lowercase hex MD5 of the path's UTF-8 bytes, 32 characters long. "x2" pads each
    /// byte to two digits, so byte 10 becomes "0a". This string, not the picture name, is the name
    /// of the file on disk.
    /// </summary>
    private string GetMd5String(string fullName)
    {
        //创建MD5对象
        MD5 md5 = MD5.Create();

        //计算MD5哈希值
        byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(fullName));

        //将字节数组转换为字符串
        StringBuilder sb = new StringBuilder();
        foreach (byte b in hash)
        {
            sb.Append(b.ToString("x2"));
        }

        return sb.ToString();
    }



    /// <summary>   加载整个历史
    /// 用于在历史中显示出来
    /// </summary>
    /// <returns></returns>
    public void LoadAllHistorical(Action<List<HistoricalObject>> callBack)
    {
        globalControl.StartCoroutine(LoadAllHistoricalIEnumerator(callBack));
    }


    private IEnumerator LoadAllHistoricalIEnumerator(Action<List<HistoricalObject>> callBack)
    {
        yield return new WaitForFixedUpdate();
        string path = string.Format("{0}/Historical/Json/", Application.persistentDataPath);
        // The folder exists only after a first save. Without it the coroutine ends here without
        // invoking callBack.
        if (!Directory.Exists(path)) { yield break; }

        DirectoryInfo directoryInfo = new DirectoryInfo(path);

        List<HistoricalObject> list = new List<HistoricalObject>();

        // Every file in the folder is treated as a history record; because file names are hashes,
        // the picture a record belongs to is known only from its parsed JSON. Files that fail to
        // read are skipped, so the list can be shorter than the file count.
        foreach (FileInfo item in directoryInfo.GetFiles())
        {
            WWW www = new WWW("file:///" + item.FullName);
            while (!www.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (www.error != null)
            {
                Debug.LogError(www.error);
                continue;
            }

            string json = www.text;
            HistoricalObject histObj = globalControl.ParseHistoricalObject(json);

            list.Add(histObj);
        }

        callBack(list);
    }

    /// <summary>
    /// Rebuilds the hashed path in both folders and removes the JSON record and the coloring PNG;
    /// either file may already be absent.
    /// </summary>
    public void DeleteHistoricalObject(string textureInfoName) 
    { 
        string fullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, textureInfoName);

        string md5Name = GetMd5String(fullName);

        string md5FullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, md5Name);
        if (File.Exists(md5FullName))
        {
            File.Delete(md5FullName);
        }

        string fullName2 = string.Format("{0}/Historical/Picture/{1}", Application.persistentDataPath, textureInfoName);

        string md5Name2 = GetMd5String(fullName2);

        string md5FullName2 = string.Format("{0}/Historical/Picture/{1}", Application.persistentDataPath, md5Name2);

        if (File.Exists(md5FullName2))
        {
            File.Delete(md5FullName2);
        }

    }
}
