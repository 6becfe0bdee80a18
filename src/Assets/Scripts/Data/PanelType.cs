/// <summary>   界面类型
/// 名字即 Resources/UIPanelPrefabs 下的预制体名
/// </summary>
public enum PanelType
{
    SplashPanel,
    SelectionPanel,
    GamePanel,
    CompletedPanel
}

/// <summary>   相册界面的视图
/// Main 主界面，All 全部界面
/// </summary>
public enum SelectionPanelEnum
{
    /// <summary>
    /// Main and All select TextureItem's two layouts and VHScrollRect's paging rules.
    /// </summary>
    Main,
    All
}

/// <summary>   相册类别
/// 
/// </summary>
public enum AlbumCategory
{
    Normal
}
