/*
 * Plays pictures through Player's helpers and checks the game panel. It covers the numbers, color
 * buttons, music and help shown on opening, then color selection, filling and mistaken taps. It
 * also covers FindPart and its prompts, pinch and pan, and saving on going back or on quit. The
 * mistaken-tap and button-removal tests show that rose has three parts: part 1 of color 1, and
 * parts 2 and 3 of color 2. A new game starts with three prompts.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Jobs 4 to 10 and 16: playing a picture.</summary>
public class GameTests
{
    [Fact]
    public void TappingAPictureOpensTheGameWithItsNumbersColorsAndMusic()
    {
        using Player player = new Player();
        player.OpenPicture("rose");

        Assert.Equal("GamePanel(Clone)", player.TopPanel);
        Assert.Equal(" texture=rose(1024x1024)", player.Info("rawImg_LineDraft"));
        // There is one number label per part and one button per color.
        Assert.Equal(3, Host.ListScreen().FindAll(i => i.path.EndsWith("text_Digital(Clone)")).Count);
        Assert.Equal(2, Host.ListScreen().FindAll(i => i.path.EndsWith("btn_Color(Clone)")).Count);
        Assert.Equal(" text=0%", player.Info("text_ColoringProgress"));
        Assert.Equal(" text=3", player.Info("text_NumberOfPrompts"));
        // Help shows on this first game; after a restart on the same data it does not.
        Assert.NotNull(player.Find("panel_Help/text_Help"));
        AudioSource music = GameObject.Find("AudioSourceGameObject").GetComponent<AudioSource>();
        Assert.Equal(("audioClip_GamePanelBackground", true, true), (music.clip.name, music.loop, music.isPlaying));

        player.Restart();
        player.OpenPicture("rose");
        Assert.Null(player.Find("panel_Help/text_Help"));

        // a tap on a picture, then More or a second tap, before its JSON arrives
        player.Restart();
        ScreenItem rose = player.Find("rawImg_LineDraft", "texture=rose(");
        // Two taps with no frame between them: More is handled while the picture has not loaded,
        // so SelectionPanel stays on top.
        player.QuickTap(rose);
        player.QuickTap(player.Find("btn_More"));
        player.Wait(0.5f);
        Assert.Equal("SelectionPanel(Clone)", player.TopPanel);
        player.Tap("btn_GoBack");
        player.QuickTap(rose);
        // A double tap still opens one game normally, with its three prompts.
        player.QuickTap(rose);
        player.Wait(0.5f);
        Assert.Equal(" text=3", player.Info("text_NumberOfPrompts"));
    }

    [Fact]
    public void SelectingAColorGrowsItsButtonAndGraysItsUncoloredParts()
    {
        using Player player = new Player();
        player.OpenPicture("rose");
        player.SelectColor(2);

        // The selected button grows to 1.3, and two parts of color 2 remain.
        Assert.Equal(1.3f, player.Find("btn_Color(Clone)/text_ColorId", "text=2").gameObject.transform.parent.localScale.x, 3);
        Assert.Equal(" text=2", player.Info("text_RemaingPart"));
        // On the prompt layer, uncolored parts of the selected color turn gray (100, 100, 100),
        // while part 1 of color 1 stays transparent.
        Assert.Equal(new Color32(100, 100, 100, 255), Player.Pixel(player.Layer("rawImg_Prompt"), player.Inside(player.Part(2))));
        Assert.Equal(0, Player.Pixel(player.Layer("rawImg_Prompt"), player.Inside(player.Part(1))).a);
    }

    [Fact]
    public void TappingAPartOfTheSelectedColorFillsItAndCountsIt()
    {
        using Player player = new Player();
        player.OpenPicture("rose");
        player.SelectColor(2);
        player.TapPixel(player.Inside(player.Part(3)));

        Assert.Equal(player.Part(3).PartColor, Player.Pixel(player.Layer("rawImg_Coloring"), player.Inside(player.Part(3))));
        Assert.True(player.Part(3).isColored);
        // One part of three colored shows as 33%, and the history records part 3.
        Assert.Equal(" text=33%", player.Info("text_ColoringProgress"));
        Assert.Equal(" text=1", player.Info("text_RemaingPart"));
        Assert.Equal(new[] { 3 }, player.History.List_HistoricalColoring);
    }

    [Fact]
    public void MistakenTapsChangeNothing()
    {
        using Player player = new Player();
        player.OpenPicture("rose");
        // First a tap with no color selected, then a tap on part 1 with color 2 selected, then a
        // tap at pixel (5, 5).
        player.TapPixel(player.Inside(player.Part(1)));
        player.SelectColor(2);
        player.TapPixel(player.Inside(player.Part(1)));
        player.TapPixel(new Vec2(5, 5));

        Assert.Empty(player.History.List_HistoricalColoring);
        Assert.Equal(" text=0%", player.Info("text_ColoringProgress"));
        Assert.Equal(0, Player.Pixel(player.Layer("rawImg_Coloring"), player.Inside(player.Part(1))).a);
    }

    [Fact]
    public void ColoringTheLastPartOfAColorRemovesItsButton()
    {
        using Player player = new Player();
        player.OpenPicture("rose");
        // Coloring part 2 still leaves part 3 in color 2, so the button stays until part 3 is
        // tapped with color 2 still selected.
        player.ColorPart(2);
        Assert.NotNull(player.Find("btn_Color(Clone)/text_ColorId", "text=2"));

        player.TapPixel(player.Inside(player.Part(3)));
        Assert.Null(player.Find("btn_Color(Clone)/text_ColorId", "text=2"));
        Assert.NotNull(player.Find("btn_Color(Clone)/text_ColorId", "text=1"));
    }

    [Fact]
    public void FindPartSpendsAPromptAndZoomsToAPartOfTheSelectedColor()
    {
        using Player player = new Player();
        player.OpenPicture("rose");
        // With no color selected, FindPart spends no prompt and does not zoom.
        player.Tap("btn_FindPart");
        player.Wait(1.2f);
        Assert.Equal((" text=3", 1f), (player.Info("text_NumberOfPrompts"), player.Board.localScale.x));

        player.SelectColor(2);
        player.Tap("btn_FindPart");
        player.Wait(1.2f);
        Assert.Equal(" text=2", player.Info("text_NumberOfPrompts"));
        Assert.True(player.Board.localScale.x > 1);
        // The tap on part 3 still lands on the zoomed board, because TapPixel maps the pixel
        // through the board's world corners.
        player.TapPixel(player.Inside(player.Part(3)));
        Assert.True(player.Part(3).isColored);

        player.Tap("btn_FindPart");
        player.Wait(1.2f);
        player.Tap("btn_FindPart");
        player.Wait(1.2f);
        player.Tap("btn_FindPart");
        player.Wait(1.2f);
        // Three more uses take the prompts from 2 down to 0, and they stay at 0 in both the label
        // and the history.
        Assert.Equal((" text=0", 0), (player.Info("text_NumberOfPrompts"), player.History.NumberOfPrompts));
    }

    [Fact]
    public void PinchZoomsTheBoardAndOneFingerThenPansItWithinTheBoard()
    {
        using Player player = new Player();
        player.OpenPicture("rose");
        // Pinching out zooms the board to about twice its size.
        player.Scene.Pinch(540, 960, 200, 300);
        Assert.Equal(2f, player.Board.localScale.x, 1);

        player.Scene.Drag(300, 960, 1000, 960);
        // The 700-pixel drag is clamped to half the board's overflow: at scale 2, 1024 × 1 / 2 =
        // 512.
        float clamp = 1024 * (player.Board.localScale.x - 1) / 2;
        Assert.Equal(clamp, player.Board.anchoredPosition.x, 1);

        player.Scene.Pinch(540, 960, 800, 100);
        // Pinching in far enough brings the scale back to 1, and no gesture colors a part.
        Assert.Equal(1f, player.Board.localScale.x);
        Assert.Empty(player.History.List_HistoricalColoring);
    }

    [Fact]
    public void GoingBackSavesTheHistoryWhichTheAlbumShowsAndReopeningRestores()
    {
        using Player player = new Player();
        player.OpenPicture("rose");
        player.ColorPart(1);
        player.Tap("btn_GoBack");
        player.Wait(0.5f);

        Assert.Single(Directory.GetFiles(Path.Combine(player.DataPath, "Historical", "Json")));
        string png = Assert.Single(Directory.GetFiles(Path.Combine(player.DataPath, "Historical", "Picture")));
        // Going back writes the history JSON and a 512 by 512 picture, which the album item then
        // shows along with 33%.
        Assert.Equal((512, 512), Player.PngSize(png));
        Transform rose = player.Picture("rose");
        Assert.Equal("33%", rose.Find("img_ColoringProgressBg/text_ColoringProgress").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(512, rose.Find("rawImg_HistoricalColoring").GetComponent<UnityEngine.UI.RawImage>().texture.width);

        player.Restart();
        player.OpenPicture("rose");
        Assert.Equal(" text=33%", player.Info("text_ColoringProgress"));
        // On reopening after a restart, the colored part's number is gone and its pixels are
        // filled again.
        Assert.Equal(2, Host.ListScreen().FindAll(i => i.path.EndsWith("text_Digital(Clone)")).Count);
        Assert.Equal(player.Part(1).PartColor, Player.Pixel(player.Layer("rawImg_Coloring"), player.Inside(player.Part(1))));
    }

    [Fact]
    public void QuittingDuringAGameSavesIt()
    {
        using Player player = new Player();
        player.OpenPicture("tulip");
        player.ColorPart(3);
        // The quit command alone writes the history, with part 3 colored.
        player.Scene.Run("quit");

        string json = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(player.DataPath, "Historical", "Json"))));
        Assert.Equal(new[] { 3 }, LitJson.JsonMapper.ToObject<HistoricalObject>(json).List_HistoricalColoring);
    }
}
