/*
 * Fetches text and textures for albums and pictures, each in a coroutine on GlobalControl that
 * reports through a callback. Album and picture lists come straight from a URL. TextureInfo JSON
 * and line drafts try three sources in order: a Resources asset at path_local, then a cache file
 * in persistentDataPath/Cache named by the MD5 hex of path_Server, then the server URL, whose
 * response is written to that cache file. On a WWW error the error is logged and the callback is
 * not called.
 */
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>   资源加载器
/// 管理 服务器 和 本地的资源  应该有相册本身 和 服务器发售的Texture
/// 
/// 
/// </summary>
public class ResourceLoaderManager : BaseManager
{
    public ResourceLoaderManager(GlobalControl globalControl) : base(globalControl)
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

    /// <summary>   加载服务器相册
    /// 
    /// </summary>
    /// <param name="path"></param>
    /// <param name="callBack"></param>
    public void LoadServerAlbumData(string path, System.Action<string> callBack) 
    {
        globalControl.StartCoroutine(LoadServerAlbumDataIEnumerator(path, callBack));
    }

    private IEnumerator LoadServerAlbumDataIEnumerator(string path, System.Action<string> callBack)
    {
        yield return new WaitForEndOfFrame();
        // path goes to WWW unchanged, so it must be a complete URL; the raw response text is
        // passed to the callback.
        WWW www = new WWW(path);
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        if (www.error != null)
        {
            Debug.LogError(www.error);
            yield break;
        }
        callBack(www.text);
        yield break;
    }

    /// <summary>   加载服务器的相册TextureItem
    /// 
    /// </summary>
    /// <param name="path"></param>
    /// <param name="album"></param>
    /// <param name="callBack"></param>
    public void LoadServerTextureItem(string path, Album album, System.Action<string, Album> callBack)
    {
        globalControl.StartCoroutine(LoadServerTextureItemIEnumerator(path, album, callBack));
    }

    private IEnumerator LoadServerTextureItemIEnumerator(string path, Album album, System.Action<string, Album> callBack)
    {
        yield return new WaitForEndOfFrame();
        WWW www = new WWW(path);
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        if (www.error != null)
        {
            Debug.LogError(www.error);
            yield break;
        }
        // The album is passed back together with the text, so one callback can tell apart several
        // albums loading at once.
        callBack(www.text, album);
        yield break;
    }

    /// <summary>   加载TextureInfo
    /// 
    /// </summary>
    /// <param name="path_local"></param>
    /// <param name="path_Server"></param>
    /// <param name="callBack"></param>
    public void LoadTextureInfo(string path_local, string path_Server, System.Action<string> callBack)
    {
        globalControl.StartCoroutine(LoadTextureInfoIEnumerator(path_local, path_Server, callBack));
    }

    private IEnumerator LoadTextureInfoIEnumerator(string path_local, string path_Server, System.Action<string> callBack)
    {
        yield return new WaitForEndOfFrame();

        // The Resources path is relative to a Resources folder and has no extension. A hit returns
        // at once, with no disk or network access.
        TextAsset textAsset = Resources.Load<TextAsset>(path_local);

        if (textAsset != null)
        {
            callBack(textAsset.text);
            yield break;
        }

        yield return new WaitForEndOfFrame();

        // The same server URL always hashes to the same 32-character file name, which is what
        // links a later load to this cache entry.
        string md5Str = GetMd5String(path_Server);
        string cachePath = Application.persistentDataPath + "/Cache/";

        yield return new WaitForEndOfFrame();

        if (File.Exists(Path.Combine(cachePath, md5Str)))
        {
            string filePath = "file:///" + Path.Combine(cachePath, md5Str);

            WWW www = new WWW(filePath);
            while (!www.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            if (www.error != null)
            {
                Debug.LogError(www.error);
                yield break;
            }
            callBack(www.text);
        }
        else
        {
            // On a cache miss the callback gets the downloaded text before it is written. If the
            // write does not happen, the next load goes to the server again.
            WWW www = new WWW(path_Server);
            while (!www.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (www.error != null)
            {
                Debug.LogError(www.error);
                yield break;
            }
            callBack(www.text);
            if (!Directory.Exists(cachePath))
            {
                Directory.CreateDirectory(cachePath);
            }
            // TextInfo JSON is cached as text, while line drafts below are cached as raw response
            // bytes.
            File.WriteAllText(Path.Combine(cachePath, md5Str), www.text);
        }
    }

    /// <summary>   加载线稿
    /// 
    /// </summary>
    /// <param name="path_local"></param>
    /// <param name="path_Server"></param>
    /// <param name="callBack"></param>
    public void LoadLineDraft(string path_local, string path_Server, System.Action<Texture2D> callBack)
    {
        globalControl.StartCoroutine(LoadLineDraftIEnumerator(path_local, path_Server, callBack));
    }

    private IEnumerator LoadLineDraftIEnumerator(string path_local, string path_Server, System.Action<Texture2D> callBack)
    {
        yield return new WaitForEndOfFrame();

        Texture2D texture = Resources.Load<Texture2D>(path_local);

        if (texture != null)
        {
            callBack(texture);
            yield break;
        }

        yield return new WaitForEndOfFrame();

        string md5Str = GetMd5String(path_Server);
        string cachePath = Application.persistentDataPath + "/Cache/";
        yield return new WaitForEndOfFrame();

        if (File.Exists(Path.Combine(cachePath, md5Str)))
        {
            string filePath = "file:///" + Path.Combine(cachePath, md5Str);

            WWW www = new WWW(filePath);
            while (!www.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            if (www.error != null)
            {
                Debug.LogError(www.error);
                yield break;
            }
            callBack(www.texture);
        }
        else
        {
            WWW www = new WWW(path_Server);
            while (!www.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (www.error != null)
            {
                Debug.LogError(www.error);
                yield break;
            }
            callBack(www.texture);
            if (!Directory.Exists(cachePath))
            {
                Directory.CreateDirectory(cachePath);
            }
            File.WriteAllBytes(Path.Combine(cachePath, md5Str), www.bytes);
        }
    }


    /// <summary>
    /// Same hashing as HistoricalManager: the lowercase hex MD5 of the UTF-8 string, where a byte
    /// of 255 becomes "ff".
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

}
