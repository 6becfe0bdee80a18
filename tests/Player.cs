using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as example/ does, on its own data folder, and plays it from the screen.</summary>
public sealed class Player : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "coloring-" + Guid.NewGuid().ToString("N"));
    public GameScene Scene;

    public Player(float seconds = 2.5f)
    {
        // This is set before the first start, and Restart keeps this folder, so saved progress
        // carries over.
        Application.persistentDataPath = DataPath;
        Restart(seconds);
    }

    /// <summary>A new start of the game on the same data.</summary>
    public void Restart(float seconds = 2.5f)
    {
        Scene = new GameScene();
        Scene.Wait(seconds);
    }

    public ScreenItem Find(string pathEnd, string info = "") => Host.ListScreen().FindLast(i => i.path.EndsWith(pathEnd) && i.info.Contains(info));
    public string Info(string pathEnd) => Find(pathEnd)?.info;
    public void Tap(ScreenItem item) => Scene.Tap(item.rect.center.x, item.rect.center.y);
    public void Tap(string name) => Assert.True(Scene.TapName(name), name);
    /// <summary>A tap that runs no frame, as two taps in one frame or before a load arrives.</summary>
    public void QuickTap(ScreenItem item)
    {
        Host.PointerDown(-1, item.rect.center);
        Host.PointerUp(-1);
    }
    public void Wait(float seconds) => Scene.Wait(seconds);
    public string TopPanel => Host.ListScreen()[0].path;

    /// <summary>The picture's item on the album screen.</summary>
    public Transform Picture(string name) => Find("rawImg_LineDraft", "texture=" + name + "(")?.gameObject.transform.parent;

    public void OpenPicture(string name)
    {
        // The "(" after the name keeps it from matching a longer name that starts with it.
        Tap(Find("rawImg_LineDraft", "texture=" + name + "("));
        Wait(0.5f);
    }

    public TextureInfo TextureInfo => GlobalControl.Instance.GetSelectedTextureInfo();
    public HistoricalObject History => GlobalControl.Instance.GetSelectedHistoricalObject();
    public RectTransform Board => GameObject.Find("ColoringBoard").transform as RectTransform;
    public Texture2D Layer(string name) => (Texture2D)Board.Find(name).GetComponent<RawImage>().texture;

    public void SelectColor(int colorId) => Tap(Find("btn_Color(Clone)/text_ColorId", "text=" + colorId));

    /// <summary>Taps the screen over a pixel of the board, wherever it is zoomed and panned.</summary>
    public void TapPixel(Vec2 pixel)
    {
        Vector3[] corners = new Vector3[4];
        Board.GetWorldCorners(corners);
        // Adding 0.5 aims at the pixel's centre; pixel 511 on a board 2048 units wide lands 1023
        // units right of its lower-left corner.
        Scene.Tap(corners[0].x + (pixel.x + 0.5f) / 1024 * (corners[2].x - corners[0].x) + 540, corners[0].y + (pixel.y + 0.5f) / 1024 * (corners[2].y - corners[0].y) + 960);
    }

    public Vec2 Inside(Part part) => part.PixelsVectors[part.PixelsVectors.Count / 2];
    public Part Part(int partId) => TextureInfo.PartsList.Find(p => p.PartId == partId);

    public void ColorPart(int partId)
    {
        SelectColor(Part(partId).ColorId);
        TapPixel(Inside(Part(partId)));
    }

    public void CompletePicture(string name)
    {
        OpenPicture(name);
        ColorTheRest();
    }

    /// <summary>Colors every uncolored part of the open picture and lets the ending run.</summary>
    public void ColorTheRest()
    {
        // ToList fixes the set of uncolored parts before the taps change isColored.
        foreach (Part part in TextureInfo.PartsList.Where(p => !p.isColored).ToList()) ColorPart(part.PartId);
        Wait(5);
        Assert.Equal("CompletedPanel(Clone)", TopPanel);
    }

    public static Color32 Pixel(Texture2D texture, Vec2 p) => texture.GetPixel(p.x, p.y);

    /// <summary>Width and height from a PNG's header.</summary>
    public static (int, int) PngSize(string file)
    {
        byte[] b = File.ReadAllBytes(file);
        // PNG stores width and height big-endian after the 8-byte signature and the IHDR length
        // and type, at bytes 16-19 and 20-23; bytes 00 00 04 00 give 1024.
        return ((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
    }

    public void Dispose()
    {
        // Errors are copied before the reset, and the folder is deleted before the assert, so a
        // failing assert still leaves the host reset and the data gone.
        List<string> errors = Host.Errors.ToList();
        Host.Reset();
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        Assert.Empty(errors);
    }
}
