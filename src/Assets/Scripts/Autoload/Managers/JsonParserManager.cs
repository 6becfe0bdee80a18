/*
 * Turns JSON text into game data with LitJson. ParseAlbumData adds one Album for each
 * "AlbumCategory" entry to a dictionary the caller supplies. ParseImagesData adds one TextureItem
 * for each "TextureItems" entry to an album and works out where that item sits in two scroll
 * views. The other parsers map a whole document onto TextureInfo or HistoricalObject, and the
 * async variant runs that parse at end of frame in a coroutine on GlobalControl.
 */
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
            // Names already present are skipped, so parsing the same album list again only adds
            // albums that are new.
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

        // i counts every entry, skipped or new, so each new item takes the slot that matches its
        // position in the JSON.
        int i = 0;
        foreach (JsonData item in jsonData["TextureItems"])
        {
            if (album.Dict_TextureItem.ContainsKey(item["name"].ToString()))
            {
                i++;
                continue;
            }
            // The main view is one horizontal row: item i sits at x = 220 + i*(main_Size +
            // main_Spacing), so each step moves by one item plus one gap.
            Vector2 anchoredPosition_Main = new Vector2(220 + i * (TextureItem.main_Size + TextureItem.main_Spacing), 0);

            // A pooled item is spawned and anchored only to read the localPosition those anchors
            // produce. It then goes straight back to the pool, and the TextureItem keeps both
            // positions for later.
            GameObject itemGameObject_Main = globalControl.Spawn("SelectionPrefabs/item_Texture", album.Main_Scroll_AlbumChildren.content);
            (itemGameObject_Main.transform as RectTransform).anchorMin = TextureItem.main_anchors;
            (itemGameObject_Main.transform as RectTransform).anchorMax = TextureItem.main_anchors;
            (itemGameObject_Main.transform as RectTransform).anchoredPosition = anchoredPosition_Main;
            Vector3 initPosition_Main = (itemGameObject_Main.transform as RectTransform).localPosition;

            globalControl.UnSpawn(itemGameObject_Main);

            // The All view is a two-column grid with column i%2 and row i/2. For i = 3 that is
            // column 1, row 1, giving x = 280 + (all_Size + all_Spacing) and y = -(280 + (all_Size
            // + all_Spacing)).
            Vector2 anchoredPosition_All = new Vector2(280 + (i % 2) * (TextureItem.all_Size + TextureItem.all_Spacing), -(280 + (i / 2) * (TextureItem.all_Size + TextureItem.all_Spacing)));
            GameObject itemGameObject_All = globalControl.Spawn("SelectionPrefabs/item_Texture", album.All_Scroll_AlbumChildren.content);
            (itemGameObject_All.transform as RectTransform).anchorMin = TextureItem.all_anchors;
            (itemGameObject_All.transform as RectTransform).anchorMax = TextureItem.all_anchors;
            (itemGameObject_All.transform as RectTransform).anchoredPosition = anchoredPosition_All;
            Vector3 initPosition_All = (itemGameObject_All.transform as RectTransform).localPosition;

            globalControl.UnSpawn(itemGameObject_All);

            TextureItem textureItem = new TextureItem(album.albumName,    //相册名字
                                                          item["name"].ToString(),  //图片名字
                                                          album.albumFolderName, //该图片所在相册的存放位置
                                                          album.Main_Scroll_AlbumChildren.content,     //主界面图鉴的父节点
                                                          anchoredPosition_Main,  //生成主界面图鉴应该在的锚点
                                                          initPosition_Main,  //生成的主界面的图鉴在图鉴里的位置

                                                          album.All_Scroll_AlbumChildren.content,  //全部界面图鉴的父节点
                                                          anchoredPosition_All,   //生成的全部界面图鉴应该在的锚点
                                                          initPosition_All //生成的全部界面的图鉴在图鉴里的位置
                                            );
            album.Dict_TextureItem.Add(textureItem.textureInfoName, textureItem);

            i++;
        }

        // Width is 40 plus i items and the i-1 gaps between them; for i = 3 that is 40 +
        // 3*main_Size + 2*main_Spacing.
        album.Main_Scroll_AlbumChildren.content.sizeDelta = new Vector2(40 + i * TextureItem.main_Size + (i - 1) * TextureItem.main_Spacing, album.Main_Scroll_AlbumChildren.content.sizeDelta.y);

        // Height is 60 plus ceil(i/2) rows and one gap fewer than rows. For i = 5: 60 + 3*all_Size
        // + 2*all_Spacing. For i = 4: 60 + 2*all_Size + all_Spacing.
        album.All_Scroll_AlbumChildren.content.sizeDelta = new Vector2(album.All_Scroll_AlbumChildren.content.sizeDelta.x,
                (
                i % 2 == 0 ? 60 + (i / 2) * TextureItem.all_Size + (((i / 2) - 1) * TextureItem.all_Spacing) : 60 + ((i / 2) + 1) * TextureItem.all_Size + (((i / 2) + 1 - 1) * TextureItem.all_Spacing)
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
        // The callback runs after end of frame, not within ParseTextureInfoAsyn; the parse itself
        // still happens on the main thread in one step.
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
