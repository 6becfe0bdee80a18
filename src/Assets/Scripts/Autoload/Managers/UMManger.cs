/// <summary>   更新管理器
/// 管理【更新】
/// </summary>
public class UMManger : BaseManager
{
    /// <summary>
    /// This manager only passes globalControl on to BaseManager.
    /// </summary>
    public UMManger(GlobalControl globalControl) : base(globalControl)
    {
    }
}
