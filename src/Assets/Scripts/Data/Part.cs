/*
 * Holds one area of a coloring picture as read from Json: its id, color number, hex color, number
 * position and rectangles. ParsePixels turns the hex into a color and expands the rectangles into
 * single pixels and a bounding box. ClearPixels drops the pixel list again.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>   图片里的一个区域
/// Json 里只有矩形，ParsePixels 展开成像素、边界和颜色
/// </summary>
public class Part
{
    public int PartId;
    public int ColorId;

    /// <summary>   区域颜色 十六进制 RRGGBB
    /// 
    /// </summary>
    public string ColorHex;

    /// <summary>   数字的位置 与 大小
    /// 
    /// </summary>
    public Vec2 CenterPoint;
    public float MaxR;

    /// <summary>   区域的像素 每个矩形为 [x, y, 宽, 高]，一行像素即高为1的矩形
    /// 
    /// </summary>
    public List<int[]> Rects;

    public Color32 PartColor;
    public List<Vec2> PixelsVectors;
    public int PosXMin;
    public int PosXMax;
    public int PosYMin;
    public int PosYMax;
    public Vec2 PartStartPoint;
    public int PartWidth;
    public int PartHeight;
    public bool isColored;

    /// <summary>   展开像素 计算边界和颜色
    /// 
    /// </summary>
    public void ParsePixels()
    {
        // For "FF8800", rgb is 0xFF8800, and the shifts and byte casts give r 255, g 136 and b 0,
        // with alpha always 255.
        int rgb = int.Parse(ColorHex, NumberStyles.HexNumber);
        PartColor = new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
        PixelsVectors = new List<Vec2>();
        PosXMin = PosYMin = int.MaxValue;
        PosXMax = PosYMax = int.MinValue;
        foreach (int[] rect in Rects)
        {
            for (int y = rect[1]; y < rect[1] + rect[3]; y++)
            {
                for (int x = rect[0]; x < rect[0] + rect[2]; x++)
                {
                    PixelsVectors.Add(new Vec2(x, y));
                }
            }
            PosXMin = Mathf.Min(PosXMin, rect[0]);
            PosYMin = Mathf.Min(PosYMin, rect[1]);
            // Max bounds are inclusive: a rect [2, 5, 3, 1] covers x 2 to 4 on row 5, so it gives
            // PosXMax 4 and PosYMax 5.
            PosXMax = Mathf.Max(PosXMax, rect[0] + rect[2] - 1);
            PosYMax = Mathf.Max(PosYMax, rect[1] + rect[3] - 1);
        }
        PartStartPoint = new Vec2(PosXMin, PosYMin);
        // For that one rect, the width is 4 - 2 + 1 = 3 and the height is 5 - 5 + 1 = 1.
        PartWidth = PosXMax - PosXMin + 1;
        PartHeight = PosYMax - PosYMin + 1;
    }

    /// <summary>   释放像素
    /// 
    /// </summary>
    public void ClearPixels()
    {
        PixelsVectors = null;
    }
}
