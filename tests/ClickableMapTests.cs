/*
 * Drives ClickableMapScript frame by frame without the start's loop. A test boots a game so the
 * map box files exist, makes the script, points it at a map set, calls Start, and then feeds mouse
 * positions and frame times through Update. Results are read back from the pick number, the alpha
 * of the t2d[1] overlay, and what OnGUI draws into GUI.drawn.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public class ClickableMapTests
{
    // data/pick.png: 64x64 of region 0's colour; region k (1-39) is a 6x6 block in its colour at
    // x = 8*(k%8)+1, y = 8*(k/8)+1, so the boot writes its box as "x y 5 5".
    internal static string Data(string file, [CallerFilePath] string me = "")
    {
        // CallerFilePath is this source file's path at compile time, so the data folder is found
        // beside the tests whatever the working directory is.
        return Path.Combine(Path.GetDirectoryName(me), "data", file);
    }

    static void Put(Game game, string data, string to)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(to));
        // Overwrite is on, so a picture a test already put there is replaced.
        File.Copy(Data(data), to, true);
    }

    /// <summary>Boots a game with the menu/box pictures, then makes the menu as a scene does.</summary>
    static ClickableMapScript Menu(Game game)
    {
        Put(game, "pick.png", game.Material("menu/box_p.png"));
        Put(game, "white.png", game.Material("menu/box_t.png"));
        Put(game, "red.png", game.Material("menu/box_l.png"));
        // box.png is added only when no box.psm is there, so the psm test has to read the psm.
        if (!File.Exists(game.Material("menu/box.psm")))
        {
            Put(game, "white.png", game.Material("menu/box.png"));
        }
        // Booting first writes the SaveData/map box files that the script reads.
        game.Play("wait 0.5");
        // AddComponent runs Awake at once; Start is left for each test to call after choosing the
        // map set.
        return new GameObject("Map").AddComponent<ClickableMapScript>();
    }

    static void Frames(ClickableMapScript m, int n, float x = 0, float y = 0, float dt = 0.1f)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        Time.deltaTime = dt;
        for (int i = 0; i < n; i++)
        {
            MonoBehaviour.Call(m, "Update");
        }
    }

    /// <summary>Points at region k's block, long enough for one pick-map sample.</summary>
    static void Hover(ClickableMapScript m, int k, float dy = 0)
    {
        // Adding 3 lands inside the 6x6 block. For k = 9 that is 8*1+3 = 11 on both axes. Two 0.1
        // s frames give the sampler its interval.
        Frames(m, 2, 8 * (k % 8) + 3, 8 * (k / 8) + 3 + dy);
    }

    static int[] Where(ClickableMapScript m, float alpha)
    {
        Texture2D t = m.t2d[1];
        // Scans all 64x64 overlay pixels and keeps the indices (y*64+x) whose alpha equals the
        // value exactly.
        return Enumerable.Range(0, 64 * 64).Where(i => t.GetPixel(i % 64, i / 64).a == alpha).ToArray();
    }

    static int[] Boxes(params int[] regions)
    {
        // The 5x5 interior that the boot records as each region's box. For k = 2 that is x 17..21
        // and y 1..5, so the first index is 1*64+17 = 81.
        return regions.SelectMany(k => Enumerable.Range(0, 25).Select(j => (8 * (k / 8) + 1 + j / 5) * 64 + 8 * (k % 8) + 1 + j % 5)).OrderBy(i => i).ToArray();
    }

    static GUI.Drawn[] Gui(ClickableMapScript m)
    {
        // drawn is static, so it is cleared before each OnGUI to keep only this call's draws.
        GUI.drawn.Clear();
        MonoBehaviour.Call(m, "OnGUI");
        return GUI.drawn.ToArray();
    }

    [Fact]
    public void HoverGivesTheRegionAndClearsItsBoxThroughTheLetterbox()
    {
        Game game = new Game();
        ClickableMapScript m = Menu(game);
        // Before any map set is chosen, pointing at region 2 gives no pick.
        Frames(m, 2, 19, 3);
        Assert.Equal(0, m.RetMapnum());
        m.SetClicMap("menu", "box");
        MonoBehaviour.Call(m, "Start");
        Hover(m, 2);
        Assert.Equal(2, m.RetMapnum());
        Assert.Equal(Boxes(2), Where(m, 0));
        Hover(m, 9);
        Assert.Equal(9, m.RetMapnum());
        Assert.Equal(Boxes(9), Where(m, 0));
        // Over region 0 the pick and every cleared box go at once.
        Frames(m, 1, 0, 0, 0.05f);
        Assert.Equal(0, m.RetMapnum());
        Assert.Empty(Where(m, 0));
        // The pick map is sampled every 0.1 s.
        Frames(m, 2, 19, 3, 0.05f);
        Assert.Equal(0, m.RetMapnum());
        Frames(m, 1, 19, 3, 0.05f);
        Assert.Equal(2, m.RetMapnum());
        // x = 100 lies beyond the 64-wide pick picture, so it picks 0.
        Frames(m, 2, 100, 3);
        Assert.Equal(0, m.RetMapnum());
        m.GetParsent(7);
        GUI.Drawn[] d = Gui(m);
        Assert.Equal(new Texture[] { m.t2d[3], m.t2d[1], null }, d.Select(x => x.texture));
        Assert.Equal((0f, 0f, 64f), (d[1].rect.x, d[1].rect.y, d[1].rect.width));
        // GUI y counts from the top, hence 720 minus an offset.
        Assert.Equal(("7", 25f, 720f - 33 - 50), (d[2].text, d[2].rect.x, d[2].rect.y));

        // Full screen on a 16:10 screen: 40 rows of letterbox, applied 0.8 s after the change.
        Screen.currentResolution = new Resolution { width = 1920, height = 1200 };
        Screen.fullScreen = true;
        // Three 0.3 s frames still show the old layout; the fourth applies the new one.
        Frames(m, 3, 0, 0, 0.3f);
        Assert.Equal(0f, Gui(m)[0].rect.y);
        Frames(m, 1, 0, 0, 0.3f);
        // Screen is static and shared with later tests, so the resolution is put back; the layout
        // already applied keeps its 40.
        Screen.currentResolution = new Resolution { width = 1920, height = 1080 };
        Assert.Equal(40f, Gui(m)[0].rect.y);
        // The mouse moves down by the 40 letterbox rows to hit the same block.
        Hover(m, 2, 40);
        Assert.Equal(2, m.RetMapnum());
        Assert.Equal(Boxes(2), Where(m, 0));
        m.StopAllMap();
        Assert.Equal(0, m.RetMapnum());
    }

    [Fact]
    public void ConfigClearsTheCellOfEachSetting()
    {
        ClickableMapScript m = Menu(new Game());
        m.SetconfClicMap("menu", "box");
        MonoBehaviour.Call(m, "Start");
        // Each of the seven settings clears one cell chosen by its value. Setting 2 at 3 clears
        // region 11, and at 4 it clears region 12.
        m.GetConflg(new[] { 1, 0, 3, 2, 1, 0, 1 });
        Assert.Equal(Boxes(5, 8, 11, 14, 17, 20, 21), Where(m, 0));
        m.GetConflg(new[] { 0, 1, 4, 4, 0, 1, 0 });
        Assert.Equal(Boxes(6, 7, 12, 16, 18, 19, 22), Where(m, 0));
        Hover(m, 2);
        // A hover clears its own box on top of the setting cells.
        Assert.Equal(Boxes(2, 6, 7, 12, 16, 18, 19, 22), Where(m, 0));
    }

    [Fact]
    public void RecallDarkensFlaggedEntriesOfThePage()
    {
        ClickableMapScript m = Menu(new Game());
        m.SetRecallClicMap("menu", "box");
        MonoBehaviour.Call(m, "Start");
        int[] flags = new int[200];
        flags[3] = flags[21] = flags[40] = 1;
        flags[25] = 2;
        // Flags of 1 darken their entries' boxes to alpha 0.4.
        m.GetThumSet(flags, 2);
        // The first repaint comes on the fifth frame.
        Frames(m, 4);
        Assert.Empty(Where(m, 0.4f));
        Frames(m, 1);
        Assert.Equal(Boxes(15, 19, 34), Where(m, 0.4f));
        // Hovering a darkened entry clears it fully, and the rest stay dark.
        Hover(m, 19);
        Assert.Equal(Boxes(15, 34), Where(m, 0.4f));
        Assert.Equal(Boxes(19), Where(m, 0));
        // Entry 16 is not darkened, and hovering it clears nothing.
        Hover(m, 16);
        Assert.Equal(Boxes(15, 19, 34), Where(m, 0.4f));
        Assert.Empty(Where(m, 0));
        Hover(m, 2);
        Assert.Equal(Boxes(2), Where(m, 0));
    }

    [Fact]
    public void SaveLoadShowsSlotsAndCutsLongTextsAndCgAndSliders()
    {
        ClickableMapScript m = Menu(new Game());
        m.SetLoad(false);
        m.SetSaveLoadClicMap("menu", "box");
        MonoBehaviour.Call(m, "Start");
        // Six texts but only four thumbnails; only four slots are drawn.
        string[] texts = { new string('a', 60), new string('b', 59), "c", "d", "e", "f" };
        Texture2D[] thums = { new Texture2D(1, 1), new Texture2D(2, 2), new Texture2D(3, 3), new Texture2D(4, 4) };
        m.GetSavedataSet(texts, thums);
        GUI.Drawn[] d = Gui(m);
        Assert.Equal(thums, d.Skip(3).Where((x, i) => i % 2 == 0).Select(x => x.texture));
        // 60 characters are cut to 58 plus an ellipsis, while 59 are kept whole.
        Assert.Equal(new[] { new string('a', 58) + "…", new string('b', 59), "c", "d" }, d.Skip(4).Where((x, i) => i % 2 == 0).Select(x => x.text));
        // Slot 15 (box 57 9 5 5): thumbnail and text placed from the box in GUI coordinates.
        Assert.Equal((57f + 190, 720f - 9 - 5 + 25), (d[3].rect.x, d[3].rect.y));
        Assert.Equal((57f + 30, 720f - 9 - 5 + 140), (d[4].rect.x, d[4].rect.y));
        // The save side shows box_t, which is white.
        Assert.Equal(Color.white, m.t2d[1].GetPixel(0, 0));

        Texture2D cg = new Texture2D(1, 1), cg2 = new Texture2D(1, 1);
        m.GetCGSet(cg, cg2);
        Assert.Equal(new Texture[] { cg, cg2 }, Gui(m).Skip(3).Take(2).Select(x => x.texture));
        m.CGend();
        Assert.DoesNotContain(Gui(m), x => x.texture == cg || x.texture == cg2);
        Assert.Equal(new[] { (1f, 690f), (25f, 690f), (49f, 690f), (0f, 0f) }, new[] { 1, 2, 3, 0 }.Select(i => (m.Getsliderpos(i).x, m.Getsliderpos(i).y)));

        // The load side shows box_l, and regions 2 and 3 get no highlight there.
        m.SetLoad(true);
        m.SetSaveLoadClicMap("menu", "box");
        // The load side shows the red box_l.
        Assert.Equal(new Color(1, 0, 0), m.t2d[1].GetPixel(0, 0));
        Hover(m, 2);
        Assert.Equal(2, m.RetMapnum());
        Assert.Empty(Where(m, 0));
        Hover(m, 4);
        Assert.Equal(Boxes(4), Where(m, 0));
    }

    [Fact]
    public void PatchFolderWinsAndPsmIsReadWhereNoPng()
    {
        Game game = new Game();
        // box.psm is white.png with its first byte stored +100; p001 holds a red box.png, p002 is empty.
        byte[] psm = File.ReadAllBytes(Data("white.png"));
        // Adding 100 to a byte wraps within byte range.
        psm[0] += 100;
        Directory.CreateDirectory(game.Material("menu"));
        File.WriteAllBytes(game.Material("menu/box.psm"), psm);
        // p002 has no box_t.png, so the red one in p001 is used over the material folder's white.
        Directory.CreateDirectory(Path.Combine(game.Folder, "p002"));
        Put(game, "red.png", Path.Combine(game.Folder, "p001/menu/box_t.png"));
        ClickableMapScript m = Menu(game);
        m.SetClicMap("menu", "box");
        MonoBehaviour.Call(m, "Start");
        // Reading the psm gives back white.png's pixels and its 64-pixel width.
        Assert.Equal((Color.white, 64), (m.t2d[1].GetPixel(5, 5), m.t2d[1].width));
        Assert.Equal(new Color(1, 0, 0), m.t2d[3].GetPixel(5, 5));
        // A missing picture gives a zero-width texture rather than null.
        Assert.Equal(0, ClickableMapScript.LoadTexture2D("menu", "none").width);
        Hover(m, 2);
        Assert.Equal(2, m.RetMapnum());
        // A screen missing a picture stays hidden.
        m.SetClicMap("menu", "none");
        Assert.Equal(0, m.RetMapnum());
    }
}
