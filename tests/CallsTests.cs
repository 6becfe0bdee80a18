/*
 * Calls GlobalControl's history, texture-info and pool methods directly while a Player keeps the
 * game running. Each history is a JSON file plus a PNG under Historical. Loads report through
 * callbacks, so each test waits before reading what they set.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 17 to 19: GlobalControl's history, loading and pool calls.</summary>
public class CallsTests
{
    [Fact]
    public void LoadAllHistoricalReturnsEverySavedHistoryAndDeleteRemovesBothFiles()
    {
        using Player player = new Player();
        GlobalControl game = GlobalControl.Instance;
        foreach (string name in new[] { "rose", "tulip" })
        {
            game.SaveHistoricalObject(name, LitJson.JsonMapper.ToJson(new HistoricalObject("花卉", name, "Flowers")));
            game.SaveHistoricalColoring(name, new Texture2D(8, 8, TextureFormat.RGBA32, false));
        }
        List<HistoricalObject> all = null;
        game.LoadAllHistorical(list => all = list);
        player.Wait(0.2f);
        // Sorted, so the check does not depend on the order in which the callback lists the
        // histories.
        Assert.Equal(new[] { "rose", "tulip" }, all.ConvertAll(h => h.TextureInfoName).OrderBy(n => n));

        // Deleting one name removes both its JSON and its PNG, leaving one file in each folder.
        game.DeleteHistoricalObject("rose");
        Assert.Single(Directory.GetFiles(Path.Combine(player.DataPath, "Historical", "Json")));
        Assert.Single(Directory.GetFiles(Path.Combine(player.DataPath, "Historical", "Picture")));
        Dictionary<string, string> album = null;
        // The result maps each requested name to its history JSON, or to null when none is saved.
        game.LoadAlbumAllTextureItemHistoricalObject(new[] { "rose", "tulip" }, dict => album = dict);
        player.Wait(0.2f);
        Assert.Null(album["rose"]);
        Assert.Contains("tulip", album["tulip"]);
    }

    [Fact]
    public void LoadTextureInfoTakesResourcesThenAUrlItCachesThenTheCache()
    {
        using Player player = new Player();
        string source = Path.Combine(player.DataPath, "server.json");
        Directory.CreateDirectory(player.DataPath);
        File.WriteAllText(source, "{\"TexWidth\":1024}");
        string url = "file://" + source;
        List<string> loaded = new List<string>();

        // rose exists under Resources and comes back from there; none does not, so it is read from
        // the file URL and written to Cache.
        GlobalControl.Instance.LoadTextureInfo("Album/Flowers/Json/rose", url, loaded.Add);
        GlobalControl.Instance.LoadTextureInfo("Album/Flowers/Json/none", url, loaded.Add);
        player.Wait(0.2f);
        File.Delete(source);
        // With the source file gone, this third call can only be served from the Cache file.
        GlobalControl.Instance.LoadTextureInfo("Album/Flowers/Json/none", url, loaded.Add);
        player.Wait(0.2f);

        Assert.Contains("\"ColorHex\":\"EE5253\"", loaded[0]);
        Assert.Equal(new[] { "{\"TexWidth\":1024}", "{\"TexWidth\":1024}" }, loaded.GetRange(1, 2));
        // Reading from the cache wrote no second file.
        Assert.Single(Directory.GetFiles(Path.Combine(player.DataPath, "Cache")));
    }

    [Fact]
    public void ThePoolReusesAnUnspawnedObjectAndUnSpawnsAllByName()
    {
        using Player player = new Player();
        GlobalControl game = GlobalControl.Instance;
        Transform parent = GameObject.Find("Canvas").transform;
        GameObject first = game.Spawn("GamePrefabs/btn_Color", parent);
        game.UnSpawn(first);
        Assert.False(first.activeSelf);
        // Spawn after UnSpawn hands back the same object, placed under the given parent.
        Assert.Same(first, game.Spawn("GamePrefabs/btn_Color", parent));
        Assert.Same(parent, first.transform.parent);

        GameObject second = game.Spawn("GamePrefabs/btn_Color", parent);
        GameObject digit = game.Spawn("GamePrefabs/text_Digital", parent);
        // UnSpawnAll with a path deactivates only that prefab's objects; without a path it
        // deactivates every spawned object.
        game.UnSpawnAll("GamePrefabs/btn_Color");
        Assert.Equal((false, false, true), (first.activeSelf, second.activeSelf, digit.activeSelf));
        game.UnSpawnAll();
        Assert.False(digit.activeSelf);
    }
}
