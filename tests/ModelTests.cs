/*
 * Checks the data models without running the game. It covers TextureInfo parsing and the expansion
 * of parts into pixels, a HistoricalObject round trip through LitJson, and ParseAlbumData merging
 * into an album dictionary. JsonParserManager is built with null for these calls.
 */
using System.Collections.Generic;
using LitJson;
using Xunit;

public class ModelTests
{
    [Fact]
    public void TextureInfoJsonParsesAndExpandsAPartOfTwoRuns()
    {
        string json = "{\"TexWidth\":1024,\"TexHeight\":1024,\"PartsList\":[{\"PartId\":7,\"ColorId\":2,\"ColorHex\":\"123456\",\"CenterPoint\":{\"x\":11,\"y\":20},\"MaxR\":1,\"Rects\":[[10,20,3,1],[9,21,5,1]]}]}";
        TextureInfo textureInfo = new JsonParserManager(null).ParseTextureInfo(json);
        textureInfo.ParseParts();
        Part part = textureInfo.PartsList[0];

        Assert.Equal((7, 2, 11, 20), (part.PartId, part.ColorId, part.CenterPoint.x, part.CenterPoint.y));
        // Each rect reads as x, y, width, height: [10,20,3,1] gives x 10 to 12 at y 20, and
        // [9,21,5,1] gives x 9 to 13 at y 21, eight pixels in all.
        Assert.Equal(new[] { (10, 20), (11, 20), (12, 20), (9, 21), (10, 21), (11, 21), (12, 21), (13, 21) }, part.PixelsVectors.ConvertAll(v => (v.x, v.y)));
        Assert.Equal((9, 13, 20, 21), (part.PosXMin, part.PosXMax, part.PosYMin, part.PosYMax));
        // The start point is the minimum corner and the size spans the bounds: 13 - 9 + 1 = 5 wide
        // and 21 - 20 + 1 = 2 high.
        Assert.Equal((9, 20, 5, 2), (part.PartStartPoint.x, part.PartStartPoint.y, part.PartWidth, part.PartHeight));
        // ColorHex is split into red, green and blue bytes, with full alpha.
        Assert.Equal((0x12, 0x34, 0x56, 255), (part.PartColor.r, part.PartColor.g, part.PartColor.b, part.PartColor.a));

        part.isColored = true;
        textureInfo.ClearHistoricalColored();
        textureInfo.ClearParts();
        // ClearHistoricalColored drops the colored flag, and ClearParts drops the pixel list.
        Assert.False(part.isColored);
        Assert.Null(part.PixelsVectors);
    }

    [Fact]
    public void HistoricalObjectKeepsEveryFieldThroughJsonMapper()
    {
        HistoricalObject saved = new HistoricalObject("花卉", "rose", "Flowers");
        // A new history starts with three prompts.
        Assert.Equal(3, saved.NumberOfPrompts);
        saved.SetNumberOfPrompts(1);
        saved.SetColoringProgress("66%");
        saved.List_HistoricalColoring.AddRange(new[] { 3, 1 });
        saved.UpdateStorageTime();

        HistoricalObject read = JsonMapper.ToObject<HistoricalObject>(JsonMapper.ToJson(saved));

        Assert.Equal(("花卉", "rose", "Flowers", 1, "66%", saved.StorageTime), (read.AlbumName, read.TextureInfoName, read.TextureInfoFolderName, read.NumberOfPrompts, read.ColoringProgress, read.StorageTime));
        Assert.Equal(new[] { 3, 1 }, read.List_HistoricalColoring);
        Assert.NotNull(read.StorageTime);
    }

    [Fact]
    public void ParseAlbumDataAddsNewAlbumsAndSkipsKnownOnes()
    {
        Album known = new Album(AlbumCategory.Normal, "花卉", "Flowers");
        Dictionary<string, Album> albums = new Dictionary<string, Album> { { "花卉", known } };

        new JsonParserManager(null).ParseAlbumData("{\"AlbumCategory\":[{\"name\":\"花卉\",\"folder\":\"Other\"},{\"name\":\"水果\",\"folder\":\"Fruits\"}]}", albums);

        // A known album keeps its instance even though the JSON gives it another folder; only the
        // new album is added.
        Assert.Same(known, albums["花卉"]);
        Assert.Equal(("水果", "Fruits"), (albums["水果"].albumName, albums["水果"].albumFolderName));
        Assert.Equal(2, albums.Count);
    }
}
