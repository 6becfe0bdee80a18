using System.Collections.Generic;
using UnityEngine;

/// <summary>   全局控制器
/// 单例
/// </summary>
public class GlobalControl : MonoBehaviour
{
    //通过定义一个静态成员变量来保存唯一实例
    private static GlobalControl _instance;
    /// <summary>
    /// Awake assigns it, so it stays null until some GlobalControl has awoken.
    /// </summary>
    public static GlobalControl Instance
    {
        get
        {
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    #region Manager

    /// <summary>   池子管理器
    /// 管理【控制】游戏对象
    /// 注意不是对象池
    /// </summary>
    PoolManager poolManager;

    /// <summary>   Json解析管理器
    /// 管理【解读】 相册 记录
    /// 
    /// </summary>
    JsonParserManager jsonParserManager;

    /// <summary>   游戏场景数据管理器
    /// 管理【选中的内容】 丢失场景可能报错
    /// </summary>
    GameFieldManager gameFieldManager;

    /// <summary>   历史记录管理器
    /// 管理【图鉴的保存读取】
    /// 这个负责报存上色图片，
    /// 这个负责保存Historical到Json中，
    /// </summary>
    HistoricalManager historicalManager;

    /// <summary>   资源加载器
    /// 管理【服务器，本地资源】的加载
    /// </summary>
    ResourceLoaderManager resourceLoaderManager;

    /// <summary>   UI管理器
    /// 管理【界面的加载】
    /// 负责页面的穿插，推出
    /// </summary>
    UIManager uIManager;

    /// <summary>   更新管理器
    /// 管理【更新】
    /// </summary>
    UMManger uMManger;

    /// <summary>   声音管理器
    /// 管理【声音的播放】
    /// </summary>
    AudioManager audioManager;
    #endregion


    /// <summary>
    /// Only the managers' Awake is called from this class; their Start and Update hooks are never
    /// driven from here.
    /// </summary>
    void Awake()
    {
        // A newer GlobalControl replaces the existing one. The old object's GameObject is
        // destroyed and this becomes the instance. Destroy is deferred to the end of the frame, so
        // the old one still exists briefly.
        if (_instance != null)
        {
            GameObject.Destroy(_instance.gameObject);
        }
        _instance = this;

        // Every manager gets this MonoBehaviour because managers are plain classes and start their
        // coroutines through it.
        poolManager = new PoolManager(this);
        poolManager.Awake();

        jsonParserManager = new JsonParserManager(this);
        jsonParserManager.Awake();


        gameFieldManager =  new GameFieldManager(this);
        gameFieldManager.Awake();

        historicalManager = new HistoricalManager(this);
        historicalManager.Awake();

        resourceLoaderManager = new ResourceLoaderManager(this);
        resourceLoaderManager.Awake();

        // UIManager.Awake pushes the splash panel, and its PanelInit and OnEnter run right away.
        // At that moment uMManger and audioManager are still null, so only the managers created
        // above are usable from there.
        uIManager = new UIManager(this);
        uIManager.Awake();

        uMManger= new UMManger(this);
        uMManger.Awake();

        audioManager = new AudioManager(this);
        audioManager.Awake();
    }

    // Start is called before the first frame update
    void Start()
    {
    }





    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>   
    /// 创建游戏物体
    /// </summary>
    /// <param name="fullName"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    public GameObject Spawn(string fullName, Transform parent = null) 
    {
        // Pools are keyed by fullName and created on first use.
        return poolManager.Spawn(fullName, parent);
    }

    /// <summary>
    /// 回收游戏物体
    /// </summary>
    /// <param name="go"></param>
    public void UnSpawn(GameObject go)
    {
        // go must be an object handed out by Spawn. If no pool holds it, the lookup stays null and
        // this throws.
        poolManager.UnSpawn(go);
    }

    /// <summary>
    /// 回收全部游戏物体
    /// </summary>
    public void UnSpawnAll() 
    {
        poolManager.UnSpawnAll();
    }

    /// <summary>
    /// 按名字回收游戏物体
    /// </summary>
    public void UnSpawnAll(string fullName) 
    {
        // Throws if nothing was ever spawned under fullName, because that pool does not exist yet.
        poolManager.UnSpawnAll(fullName);
    }

    /// <summary>   解析相册保存的版本
    /// 
    /// </summary>
    /// <param name="json"></param>
    /// <param name="dict_Album"></param>
    public void ParseAlbumData(string json, Dictionary<string, Album> dict_Album) 
    {
        // Albums whose name is already a key in dict_Album are skipped, so the same data can be
        // parsed again to add only new albums.
        jsonParserManager.ParseAlbumData(json, dict_Album);
    }

    /// <summary>   解析相册里面内容的版本
    /// 
    /// </summary>
    /// <param name="json"></param>
    /// <param name="album"></param>
    public void ParseImagesData(string json, Album album) 
    {
        jsonParserManager.ParseImagesData(json, album);
    }

    /// <summary>   解析图片对象的Json
    /// 
    /// </summary>
    /// <param name="json"></param>
    /// <returns></returns>
    public TextureInfo ParseTextureInfo(string json) 
    { 
       return jsonParserManager.ParseTextureInfo(json);
    }

    /// <summary>   解析图片对象的Json
    /// 
    /// </summary>
    /// <param name="json"></param>
    /// <param name="callBack"></param>
    public void ParseTextureInfoAsyn(string json, System.Action<TextureInfo> callBack)
    {
        // The callback runs at the end of the frame, not inside this call.
        jsonParserManager.ParseTextureInfoAsyn(json, callBack);
    }

    /// <summary>   解析历史记录的Json
    /// 
    /// </summary>
    /// <param name="json"></param>
    /// <returns></returns>
    public HistoricalObject ParseHistoricalObject(string json)
    {
        return jsonParserManager.ParseHistoricalObject(json);
    }

    /// <summary>
    /// 获取场景数据管理器的数据 相册容器
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, Album> GetAlbumDict()
    {
        // Always the same dictionary, created on the first call; changes made by one caller are
        // seen by all.
        return gameFieldManager.GetAlbumDict();
    }

    /// <summary>
    /// 获取场景数据管理器数据 选中的图片
    /// </summary>
    /// <returns></returns>
    public TextureInfo GetSelectedTextureInfo()
    {
        return gameFieldManager.GetSelectedTextureInfo();
    }

    /// <summary>
    /// 设置场景数据管理器数据 选中的图片
    /// </summary>
    /// <param name="textureInfo"></param>
    public void SetSelectedTextureInfo(TextureInfo textureInfo) 
    { 
        gameFieldManager.SetSelectedTextureInfo(textureInfo);
    }

    public HistoricalObject GetSelectedHistoricalObject()
    {
        return gameFieldManager.GetSelectedHistoricalObject();
    }

    public void SetSelectedHistoricalObject(HistoricalObject historicalObject) 
    {
        gameFieldManager.SetSelectedHistoricalObject(historicalObject);
    }

    public Texture2D GetSelectedLineDraft() 
    {
        return gameFieldManager.GetSelectedLineDraft();
    }

    public void SetSelectedLineDraft(Texture2D selectedLineDraft) 
    {
        gameFieldManager.SetSelectedLineDraft(selectedLineDraft);
    }

    public void GameFieldManagerClear()
    {
        // Clears the three selections only; the album dictionary is kept.
        gameFieldManager.GameFieldManagerClear();
    }

    /// <summary>   保存历史记录
    /// 
    /// </summary>
    /// <param name="textureInfoName"></param>
    /// <param name="json"></param>
    public void SaveHistoricalObject(string textureInfoName, string json)
    {
        historicalManager.SaveHistoricalObject(textureInfoName,json);
    }

    /// <summary>   加载历史
    /// 
    /// </summary>
    /// <param name="textureInfoName"></param>
    /// <param name="callBack"></param>
    public void LoadHistoricalObject(string textureInfoName, System.Action<string> callBack)
    { 
        // The callback receives null when no record was saved under that name.
        historicalManager.LoadHistoricalObject(textureInfoName, callBack);
    }
    /// <summary>   加载相册的所有历史
    /// 
    /// </summary>
    /// <param name="textureInfoNames"></param>
    /// <param name="callBack"></param>
    public void LoadAlbumAllTextureItemHistoricalObject(string[] textureInfoNames,System.Action<Dictionary<string,string>> callBack)
    {
        // A repeated name in textureInfoNames makes the dictionary Add throw inside the coroutine,
        // and the callback is then never called.
        historicalManager.LoadAlbumAllTextureItemHistoricalObject(textureInfoNames, callBack);
    }


    /// <summary>   保存上色后的图片 
    /// 
    /// </summary>
    /// <param name="textureInfoName"></param>
    /// <param name="texture2D"></param>
    public void SaveHistoricalColoring(string textureInfoName, Texture2D texture2D)
    {
        historicalManager.SaveHistoricalColoring(textureInfoName, texture2D);
    }

    /// <summary>   加载上色后的图片
    /// 
    /// </summary>
    /// <param name="textureInfoName"></param>
    /// <param name="callBack"></param>
    public void LoadHistoricalColoring(string textureInfoName, System.Action<Texture2D> callBack)
    {
        historicalManager.LoadHistoricalColoring(textureInfoName, callBack);
    }

    /// <summary>   加载全部历史  
    /// 
    /// </summary>
    public void LoadAllHistorical(System.Action<List<HistoricalObject>> callBack)
    {
        // If nothing has been saved yet the history folder is missing and the callback is never
        // called.
        historicalManager.LoadAllHistorical(callBack);
    }

    /// <summary>   删除历史记录
    /// 
    /// </summary>
    /// <param name="textureInfoName"></param>
    public void DeleteHistoricalObject(string textureInfoName)
    {
        historicalManager.DeleteHistoricalObject(textureInfoName);
    }

    /// <summary>   服务器相册
    /// 
    /// </summary>
    /// <param name="path"></param>
    /// <param name="callBack"></param>
    public void LoadServerAlbumData(string path,System.Action<string> callBack)
    {
        // On a load error only a log is written; the callback is not called.
        resourceLoaderManager.LoadServerAlbumData(path, callBack);
    }

    /// <summary>   服务器图片
    /// 
    /// </summary>
    /// <param name="path"></param>
    /// <param name="album"></param>
    /// <param name="callBack"></param>
    public void LoadServerTextureItem(string path, Album album, System.Action<string, Album> callBack)
    {
        resourceLoaderManager.LoadServerTextureItem(path, album, callBack);
    }

    /// <summary>   加载textureInfo
    /// 
    /// </summary>
    /// <param name="path_local"></param>
    /// <param name="path_Server"></param>
    /// <param name="callBack"></param>
    public void LoadTextureInfo(string path_local, string path_Server, System.Action<string> callBack)
    {
        // Tried in order: Resources at path_local, then the local cache keyed by path_Server, then
        // the server.
        resourceLoaderManager.LoadTextureInfo(path_local,path_Server, callBack);
    }

    /// <summary>   加载线稿
    /// 
    /// </summary>
    /// <param name="path_local"></param>
    /// <param name="path_Server"></param>
    /// <param name="callBack"></param>
    public void LoadLineDraft(string path_local, string path_Server, System.Action<Texture2D> callBack)
    {
        resourceLoaderManager.LoadLineDraft(path_local, path_Server, callBack);
    }

    /// <summary>   推入
    /// 
    /// </summary>
    /// <param name="panelType"></param>
    public void PushPanel(PanelType panelType)
    {
        // The current top panel is paused before the new one enters.
        uIManager.PushPanel(panelType);
    }

    /// <summary>   弹出
    /// 
    /// </summary>
    public void PopPanel()
    {
        // Does nothing when no panel is open.
        uIManager.PopPanel();
    }

    /// <summary>   播放背景音乐
    /// 
    /// </summary>
    /// <param name="clipName"></param>
    public void PlayBackgroundSound(string clipName)
    {
        // clipName is a Resources path. The clip loops at full volume and replaces whatever was
        // playing.
        audioManager.PlayBackgroundSound(clipName);
    }


}
