using System.Collections.Generic;

/// <summary>   图片信息
/// 由 Json 解析得到，图片的宽高 与 所有区域
/// </summary>
public class TextureInfo
{
    public int TexWidth;
    public int TexHeight;
    public List<Part> PartsList;

    /// <summary>   展开所有区域的像素
    /// 
    /// </summary>
    public void ParseParts()
    {
        // This must run before anything reads PixelsVectors. Each call rebuilds every list.
        foreach (Part part in PartsList)
        {
            part.ParsePixels();
        }
    }

    /// <summary>   释放所有区域的像素
    /// 
    /// </summary>
    public void ClearParts()
    {
        foreach (Part part in PartsList)
        {
            part.ClearPixels();
        }
    }

    /// <summary>   清除历史上色
    /// 
    /// </summary>
    public void ClearHistoricalColored()
    {
        // Only the flags are cleared; pixel lists are left as they are.
        foreach (Part part in PartsList)
        {
            part.isColored = false;
        }
    }
}
