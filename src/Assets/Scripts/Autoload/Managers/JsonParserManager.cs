using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary> 图片信息解析管理器
/// 管理【解读】 相册 记录
/// </summary>
public class JsonParserManager : BaseManager
{
    public JsonParserManager(GlobalControl globalControl) : base(globalControl)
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

    /// <summary>   相册解析
    /// 
    /// </summary>
    /// <param name="json"></param>
    /// <param name="dict_Album"></param>
    public void ParseAlbumData(string json, Dictionary<string, Album> dict_Album) 
    {
        JsonData jsonData = JsonMapper.ToObject(json);

        foreach (JsonData item in jsonData["AlbumCategory"])
        {
            if (dict_Album.ContainsKey(item["name"].ToString())) { continue; }

            Album album = new Album(AlbumCategory.Normal, item["name"].ToString(), item["folder"].ToString());
            dict_Album.Add(album.albumName, album);
        }
    }

    /// <summary>   解析图片文件
    /// 
    /// </summary>
    /// <param name="json"></param>
    /// <param name="album"></param>
    public void ParseImagesData(string json, Album album) 
    {
        JsonData jsonData = JsonMapper.ToObject(json);

        int i = 0;
        foreach (JsonData item in jsonData["TextureItems"])
        {
            if (album.Dict_TextureItem.ContainsKey(item["name"].ToString()))
            {
                i++;
                continue;
            }
            Vector2 influenceAnchorPosition_Main = new Vector2(220 + i * 430, 0);

            GameObject influenceGameObject_Main = globalControl.Spawn("SelectionPrefabs/item_Texture", album.Main_Scroll_AlbumChildren.content);
            (influenceGameObject_Main.transform as RectTransform).anchorMin = TextureItem.main_anchors;
            (influenceGameObject_Main.transform as RectTransform).anchorMax = TextureItem.main_anchors;
            (influenceGameObject_Main.transform as RectTransform).anchoredPosition = influenceAnchorPosition_Main;
            Vector3 initPosition_Main = (influenceGameObject_Main.transform as RectTransform).localPosition;

            globalControl.UnSpawn(influenceGameObject_Main);

            Vector2 influenceAnchorPosition_All = new Vector2(280 + (i % 2) * (500 + 20), -(280 + (i / 2) * (500 + 20)));
            GameObject influenceGameObject_All = globalControl.Spawn("SelectionPrefabs/item_Texture", album.All_Scroll_AlbumChildren.content);
            (influenceGameObject_All.transform as RectTransform).anchorMin = TextureItem.all_anchors;
            (influenceGameObject_All.transform as RectTransform).anchorMax = TextureItem.all_anchors;
            (influenceGameObject_All.transform as RectTransform).anchoredPosition = influenceAnchorPosition_All;
            Vector3 initPosition_All = (influenceGameObject_All.transform as RectTransform).localPosition;

            globalControl.UnSpawn(influenceGameObject_All);

            TextureItem tempTextureItem = new TextureItem(album.albumName,    //相册名字
                                                          item["name"].ToString(),  //图片名字
                                                          album.albumFolderName, //该图片所在相册的存放位置
                                                          album.Main_Scroll_AlbumChildren.content,     //主界面图鉴的父节点
                                                          influenceAnchorPosition_Main,  //生成主界面图鉴应该在的锚点
                                                          initPosition_Main,  //生成的主界面的图鉴在图鉴里的位置

                                                          album.All_Scroll_AlbumChildren.content,  //全部界面图鉴的父节点
                                                          influenceAnchorPosition_All,   //生成的全部界面图鉴应该在的锚点
                                                          initPosition_All //生成的全部界面的图鉴在图鉴里的位置
                                            );
            album.Dict_TextureItem.Add(tempTextureItem.textureInfoName, tempTextureItem);

            i++;
        }

        album.Main_Scroll_AlbumChildren.content.sizeDelta = new Vector2(40 + i * 400 + (i - 1) * 30, album.Main_Scroll_AlbumChildren.content.sizeDelta.y);

        album.All_Scroll_AlbumChildren.content.sizeDelta = new Vector2(album.All_Scroll_AlbumChildren.content.sizeDelta.x,
                (
                i % 2 == 0 ? 60 + (i / 2) * 500 + (((i / 2) - 1) * 20) : 60 + ((i / 2) + 1) * 500 + (((i / 2) + 1 - 1) * 20)
                )
        );

    }
    /// <summary>   解析图片对象的Json
    /// 
    /// </summary>
    /// <param name="json"></param>
    /// <returns></returns>
    public TextureInfo ParseTextureInfo(string json)
    {
        return JsonMapper.ToObject<TextureInfo>(json);
    }

    /// <summary>   解析图片对象的Json
    /// 
    /// </summary>
    /// <param name="json"></param>
    /// <param name="callBack"></param>
    public void ParseTextureInfoAsyn(string json,Action<TextureInfo> callBack)
    {
        globalControl.StartCoroutine(ParseTextureInfoAsynIEnumerator(json,callBack));
    }

    private IEnumerator ParseTextureInfoAsynIEnumerator(string json, Action<TextureInfo> callBack)
    {
        yield return new WaitForEndOfFrame();

        callBack(ParseTextureInfo(json));

        yield break;
    }

    /// <summary>   解析历史记录的Json
    /// 
    /// </summary>
    /// <param name="json"></param>
    /// <returns></returns>
    public HistoricalObject ParseHistoricalObject(string json)
    {
        return JsonMapper.ToObject<HistoricalObject>(json);
    }



}
