/*
 * Holds the selection state shared between screens: the album dictionary plus the currently
 * selected texture info, history record and line draft texture. Other code reads and writes these
 * through GlobalControl's pass-through getters and setters, so one screen can set a selection that
 * a later screen reads. The selection fields start null, and GameFieldManagerClear resets all
 * three of them but leaves the album dictionary and its albums in place.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>   游戏场景管理器
/// 管理【选中的内容】 丢失场景可能报错
/// </summary>
public class GameFieldManager : BaseManager
{
    /// <summary>
    /// 相册容器
    /// </summary>
    private Dictionary<string, Album> dict_Album;

    /// <summary>
    /// 选中的图片信息
    /// </summary>
    private TextureInfo selectedTextureInfo;

    /// <summary>
    /// 选中的历史记录
    /// </summary>
    private HistoricalObject selectedHistoricalObject;

    /// <summary>   选中的线稿
    /// 
    /// </summary>
    private Texture2D selectedLineDraft;   

    public GameFieldManager(GlobalControl globalControl) : base(globalControl)
    { 

    }
    public override void Awake()
    {
        
    }

    public override void Start()
    {
        
    }

    public override void Update()
    {
        
    }

    /// <summary>
    /// 获取相册容器
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, Album> GetAlbumDict() 
    {
        // Created lazily on first request, so every caller gets the same non-null dictionary and
        // can fill it in place, as ParseAlbumData does.
        if (dict_Album == null)
        {
            dict_Album = new Dictionary<string, Album>();
        }
        return dict_Album;
    }


    public TextureInfo GetSelectedTextureInfo()
    {
        return selectedTextureInfo;
    }

    public void SetSelectedTextureInfo(TextureInfo textureInfo)
    {
        // Stores the reference as given; passing null is allowed and simply reads back as null.
        selectedTextureInfo = textureInfo;
    }

    public HistoricalObject GetSelectedHistoricalObject()
    {
        return selectedHistoricalObject;
    }

    public void SetSelectedHistoricalObject(HistoricalObject historicalObject)
    {
        selectedHistoricalObject = historicalObject;
    }
    public Texture2D GetSelectedLineDraft()
    {
        return selectedLineDraft;
    }

    public void SetSelectedLineDraft(Texture2D selectedLineDraft)
    {
        this.selectedLineDraft = selectedLineDraft;
    }

    public void GameFieldManagerClear()
    {
        selectedTextureInfo = null;
        selectedHistoricalObject = null;
        selectedLineDraft = null;
    }
}
