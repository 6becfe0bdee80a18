using System.Collections.Generic;

/// <summary>   相册
/// 存放相册里的图鉴，以及它在两个视图里的滚动列表
/// </summary>
public class Album
{
    public readonly AlbumCategory albumCategory;
    public readonly string albumName;
    public readonly string albumFolderName;

    /// <summary>   图鉴容器 图片名字 对应 图鉴
    /// 
    /// </summary>
    public readonly Dictionary<string, TextureItem> Dict_TextureItem = new Dictionary<string, TextureItem>();

    /// <summary>   主界面里该相册的横向滚动列表
    /// 
    /// </summary>
    public VHScrollRect Main_Scroll_AlbumChildren;

    /// <summary>   全部界面里该相册的纵向滚动列表
    /// 
    /// </summary>
    public VHScrollRect All_Scroll_AlbumChildren;

    /// <summary>
    /// Both scroll lists start null and are set from outside. Dict_TextureItem keys must be picture
    /// names, as CompletedPanel looks items up by TextureInfoName.
    /// </summary>
    public Album(AlbumCategory albumCategory, string albumName, string albumFolderName)
    {
        this.albumCategory = albumCategory;
        this.albumName = albumName;
        this.albumFolderName = albumFolderName;
    }
}
