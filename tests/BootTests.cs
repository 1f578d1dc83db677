/*
 * Boots a fresh copy of the game and checks what the first boot writes under SaveData and how
 * system files change the window and the first scene. Each Game has its own folder, but Screen and
 * PlayerPrefs are static and shared between tests.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootWritesSaveDataAndMapBoxesThenGoesToTheTitle()
    {
        Game game = new Game();
        // data/corner.png: 4x4 of region 0's colour, region 1 at (0,3) and (2,1), its top in an earlier column.
        Directory.CreateDirectory(game.Material("menu"));
        File.Copy(ClickableMapTests.Data("corner.png"), game.Material("menu/corner_p.png"));
        // Half a second is enough for the boot to finish and reach the title.
        string log = game.Play("wait 0.5");

        // One hundred empty backlog entries, then a last line of 1.
        Assert.Equal(Enumerable.Repeat("0 empty empty", 100).Append("1"), game.Lines("SaveData/BackLog"));
        Assert.Equal(13, game.Lines("SaveData/SystemData").Length);
        Assert.Equal(Enumerable.Repeat("0", 20), game.Lines("SaveData/DidScene"));
        Assert.True(File.Exists(game.Material("SaveData/DidCG")));
        string[] boxes = game.Lines("SaveData/map/title_m");
        Assert.Equal(50, boxes.Length);
        Assert.Equal(new[] { "0 0 1279 719", "540 150 199 79", "1280 720 0 0" }, boxes.Take(3));
        // Region 0 fills the whole 4x4, so its box is 0 0 3 3. Region 1 has pixels at x 0 and 2
        // and y 1 and 3, giving a least corner of 0,1 and a span of 2 by 2.
        Assert.Equal(new[] { "0 0 3 3", "0 1 2 2" }, game.Lines("SaveData/map/corner_m").Take(2));
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Contains("scene GameTitle: Dontdestroy", log);

        // A map file already there is kept: boxes are only computed when missing.
        File.WriteAllText(game.Material("SaveData/map/title_m"), "kept");
        // A second boot in the same folder still finds the file, so it leaves it unchanged.
        game.Play("wait 0.5");
        Assert.Equal("kept", File.ReadAllText(game.Material("SaveData/map/title_m")));
    }

    [Fact]
    public void ProjectSizeTwoSetsTheWindowTo800x600()
    {
        Game game = new Game();
        // A first line of 2 selects the 800x600 window.
        File.WriteAllText(game.Material("system/system"), "2\n");
        game.Play("wait 0.5");
        Assert.Equal((800, 600), (Screen.width, Screen.height));
        Assert.Equal(2, PlayerPrefs.GetInt("prj_size"));
    }

    [Fact]
    public void EditorFlagIsConsumedAndJumpsToGameMain()
    {
        Game game = new Game();
        // The flag is read once and written back as false.
        File.WriteAllText(game.Material("system/ed"), "true\n");
        string log = game.Play("wait 0.5");
        Assert.Equal(new[] { "false" }, game.Lines("system/ed"));
        Assert.Equal(("GameTitle", "GameTitle"), (PlayerPrefs.GetString("from"), PlayerPrefs.GetString("base")));
        Assert.Contains("scene GameMain", log);
        Assert.DoesNotContain("scene GameTitle", log);
    }
}
