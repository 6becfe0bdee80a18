/*
 * Covers what happens once a picture's last part is colored. The zoom resets, the effect plays,
 * and CompletedPanel opens with its replay while a 100% history is saved. It also checks the
 * Save-as and Share images and the picture that Next chooses. Finally it reopens a finished
 * picture from the album screen, including one whose history names an album the data lacks.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 11 to 15: a completed picture.</summary>
public class CompletedTests
{
    [Fact]
    public void ColoringTheLastPartResetsTheZoomPlaysTheEffectSavesAndReplays()
    {
        using Player player = new Player();
        player.OpenPicture("tulip");
        player.ColorPart(1);
        player.ColorPart(2);
        player.SelectColor(2);
        // With parts 1 and 2 colored, FindPart zooms the board onto part 3 of the selected color,
        // so the last tap lands on a zoomed board.
        player.Tap("btn_FindPart");
        player.Wait(1.2f);
        Assert.True(player.Board.localScale.x > 1);
        player.TapPixel(player.Inside(player.Part(3)));
        player.Wait(1.5f);

        // Coloring the last part puts the board's scale back to 1.
        Assert.Equal(1f, player.Board.localScale.x);
        Assert.True(GameObject.Find("Canvas/GamePanel(Clone)/effects_Completed/ effects").GetComponent<ParticleSystem>().isPlaying);
        // CompletedPanel is waited for frame by frame, for up to 150 frames.
        for (int frame = 0; frame < 150 && player.TopPanel != "CompletedPanel(Clone)"; frame++) Host.Frame();
        Assert.Equal("CompletedPanel(Clone)", player.TopPanel);
        Assert.Contains("\"100%\"", File.ReadAllText(Directory.GetFiles(Path.Combine(player.DataPath, "Historical", "Json")).Single()));

        TextureInfo tulip = player.TextureInfo;
        Texture2D replay = (Texture2D)GameObject.Find("Canvas/CompletedPanel(Clone)/Picture/rawImg_Coloring").GetComponent<RawImage>().texture;
        // A part counts as shown when its first pixel is opaque in the replay texture; the replay
        // starts with at most one part shown and shows all three half a second later.
        int Shown() => tulip.PartsList.Count(p => Player.Pixel(replay, p.PixelsVectors[0]).a == 255);
        Assert.InRange(Shown(), 0, 1);
        player.Wait(0.5f);
        Assert.Equal(3, Shown());
    }

    [Fact]
    public void SaveAsPictureWritesADatedPngOfThePicturesScreenSize()
    {
        using Player player = new Player();
        player.CompletePicture("rose");
        player.Tap("btn_SaveAsPicture");
        player.Wait(0.5f);

        Assert.Equal(" text=保存成功！", player.Info("text_Message"));
        string png = Directory.GetFiles(player.DataPath, "*.png").Single();
        // The file name is two groups of digits joined by an underscore.
        Assert.Matches(@"\d{5,8}_\d{3,6}\.png$", png);
        // The size is read from the PNG header.
        Assert.Equal((900, 900), Player.PngSize(png));
        player.Wait(1);
        // The message is gone one second later.
        Assert.Null(player.Find("text_Message"));
    }

    [Fact]
    public void ShareWritesTheShareImage()
    {
        using Player player = new Player();
        player.CompletePicture("rose");
        player.Tap("btn_Share");
        player.Wait(0.5f);

        Assert.Equal((900, 900), Player.PngSize(Path.Combine(player.DataPath, "shareImage.png")));
    }

    [Fact]
    public void NextPictureOpensTheLeastColoredUnfinishedPictureOrGoesBack()
    {
        using Player player = new Player();
        // cat gets one colored part and dog two, and each is saved by going back.
        foreach ((string name, int parts) in new[] { ("cat", 1), ("dog", 2) })
        {
            player.OpenPicture(name);
            for (int id = 1; id <= parts; id++) player.ColorPart(id);
            player.Tap("btn_GoBack");
            player.Wait(0.5f);
        }
        // The first-row drag brings bird on screen; fish is completed after it.
        player.Scene.Drag(900, 1350, 300, 1350);
        player.CompletePicture("fish");
        player.Tap("btn_NextPicture");
        player.Wait(1);
        // Among the unfinished pictures, bird has no colored part, so Next opens it at 0%.
        Assert.Equal(("GamePanel(Clone)", " texture=bird(1024x1024)"), (player.TopPanel, player.Info("rawImg_LineDraft")));
        Assert.Equal(" text=0%", player.Info("text_ColoringProgress"));

        player.Tap("btn_GoBack");
        player.Wait(0.5f);
        player.CompletePicture("rose");
        player.Tap("btn_NextPicture");
        player.Wait(1);
        // After rose, Next opens tulip; once tulip is finished too, Next goes back to the album
        // screen.
        Assert.Equal(" texture=tulip(1024x1024)", player.Info("rawImg_LineDraft"));
        player.ColorTheRest();
        player.Tap("btn_NextPicture");
        player.Wait(1);
        Assert.Equal("SelectionPanel(Clone)", player.TopPanel);
    }

    [Fact]
    public void ACompletedPictureOnTheAlbumScreenOpensCompletedPanelAndGoesBack()
    {
        using Player player = new Player();
        player.CompletePicture("rose");
        player.Tap("btn_GoBack");
        player.Wait(0.5f);
        Assert.Equal("SelectionPanel(Clone)", player.TopPanel);
        // A completed picture's album item shows the completed mark.
        Assert.True(player.Picture("rose").Find("img_ColoringProgressBg/img_Completed").gameObject.activeSelf);

        player.OpenPicture("rose");
        // Opening a completed picture shows CompletedPanel with its line draft instead of a game.
        Assert.Equal(("CompletedPanel(Clone)", " texture=rose(1024x1024)"), (player.TopPanel, player.Info("Picture/rawImg_LineDraft")));
        player.Tap("btn_GoBack");
        Assert.Equal("SelectionPanel(Clone)", player.TopPanel);

        // its history names an album that the album data no longer has
        string history = Directory.GetFiles(Path.Combine(player.DataPath, "Historical", "Json")).Single();
        File.WriteAllText(history, File.ReadAllText(history).Replace("花卉", "旧相册"));
        player.Restart();
        // A quick tap on rose and then on More, before the JSON arrives, leaves the album screen
        // on top.
        player.QuickTap(player.Find("rawImg_LineDraft", "texture=rose("));
        player.QuickTap(player.Find("btn_More"));
        player.Wait(0.5f);
        Assert.Equal("SelectionPanel(Clone)", player.TopPanel);
        player.Tap("btn_GoBack");
        player.OpenPicture("rose");
        // Next from a picture whose album is unknown goes back to the album screen.
        player.Tap("btn_NextPicture");
        player.Wait(1);
        Assert.Equal("SelectionPanel(Clone)", player.TopPanel);
    }
}
