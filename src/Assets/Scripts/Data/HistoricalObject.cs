/*
 * Keeps one picture's coloring record, saved as Json: the album and picture it belongs to, prompts
 * left, a progress string, the area ids in coloring order and the last save time. The
 * three-argument constructor starts a fresh record, and the Set and Update methods change it in
 * place.
 */
using System;
using System.Collections.Generic;

/// <summary>   历史记录
/// 一张图片的上色进度，以 Json 保存
/// </summary>
public class HistoricalObject
{
    public string AlbumName { get; private set; }
    public string TextureInfoName { get; private set; }
    public string TextureInfoFolderName { get; private set; }

    /// <summary>   剩余提示次数
    /// 
    /// </summary>
    public int NumberOfPrompts { get; private set; }

    /// <summary>   上色进度 如 "35%"，新图片为空
    /// 
    /// </summary>
    public string ColoringProgress { get; private set; }

    /// <summary>   按上色顺序保存的区域id
    /// 
    /// </summary>
    public List<int> List_HistoricalColoring { get; private set; }

    /// <summary>   保存时间
    /// 
    /// </summary>
    public string StorageTime { get; private set; }

    public HistoricalObject()
    {
        List_HistoricalColoring = new List<int>();
    }

    public HistoricalObject(string albumName, string textureInfoName, string textureInfoFolderName) : this()
    {
        AlbumName = albumName;
        TextureInfoName = textureInfoName;
        TextureInfoFolderName = textureInfoFolderName;
        // A fresh record starts with three prompts, while the parameterless constructor leaves the
        // count at 0.
        NumberOfPrompts = 3;
    }

    public void SetNumberOfPrompts(int numberOfPrompts)
    {
        NumberOfPrompts = numberOfPrompts;
    }

    public void SetColoringProgress(string coloringProgress)
    {
        ColoringProgress = coloringProgress;
    }

    public void UpdateStorageTime()
    {
        // Local time in a fixed-width, largest-unit-first form, so comparing two of these strings
        // orders them by time.
        StorageTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }
}
