/// <summary>   像素坐标
/// x 向右，y 向上
/// </summary>
public class Vec2
{
    public int x;
    public int y;

    /// <summary>
    /// Vec2 is a reference type, so holders of the same instance share changes.
    /// </summary>
    public Vec2()
    {
    }

    public Vec2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
