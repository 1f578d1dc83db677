/*
 * Plays whole scenarios through the start and checks the printed log and the save files. Read
 * removes the opening movie, can swap in its own First.txt, and clicks from the title into
 * GameMain before any extra input. Tests that read twice reuse one Game, so flags saved by the
 * first run are seen by the second.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class ScenarioTests
{
    // From boot through the title (no opening movie) to GameMain.
    static readonly string[] ToGameMain = { "wait 0.5", "move 600 180", "wait 0.2", "click" };

    /// <summary>Starts the game on the given First.txt (the shipped one when null) and clicks on.</summary>
    static string Read(Game game, string[] first, int clicks, params string[] more)
    {
        // With no op.ogv, the title goes straight on without a movie.
        File.Delete(game.Material("video/op.ogv"));
        if (first != null)
        {
            File.WriteAllLines(game.Material("Scenario/First.txt"), first);
        }
        // ToGameMain comes first, then the extra clicks, then the test's own lines.
        return game.Play(ToGameMain.Concat(Enumerable.Repeat("click", clicks)).Concat(more).ToArray());
    }

    /// <summary>True when the parts stand in the text in this order.</summary>
    static void InOrder(string text, params string[] parts)
    {
        int at = 0;
        foreach (string part in parts)
        {
            // Each search starts where the last part was found, not after it, so two equal parts
            // in a row both match the same place.
            at = text.IndexOf(part, at, StringComparison.Ordinal);
            Assert.True(at >= 0, "missing in order: " + part);
        }
    }

    /// <summary>Shown text begins so: the scenario's spaces are shown full-width.</summary>
    static string Shown(string text)
    {
        return "text \"" + Words(text);
    }

    static string Words(string text)
    {
        // U+3000 is the ideographic (full-width) space.
        return text.Replace(' ', '\u3000');
    }

    [Fact]
    public void ShippedScenarioReadsFromTheTitleToTheEnding()
    {
        Game game = new Game();
        string log = Read(game, null, 0,
            "wait 0.3", "screen", "click", "screen", "click", "click", "screen",
            "click", "wait 0.7", "screen", "click", "screen", "click", "wait 3.2", "screen",
            "click", "click", "screen", "move 100 100", "click", "screen", "move 640 540", "click", "screen",
            "click", "screen", "click", "screen", "click", "wait 0.2");
        InOrder(log,
            "sound play bgm/bgm01.ogg loop", "sound play voice/v001.ogg",
            Shown("Good morning.\nIt is a fine day.\""), "text \"Aki\"",
            Shown("The name showed for one line only.\""), "sound play se/se01.ogg",
            "depth 9 at 320,180 size 640x360", "depth 7 at 0,0 size 1280x90", Shown("The street, letterboxed"),
            "sound play se/se02.ogg loop", "sound stop se/se02.ogg", Shown("After the wait.\""),
            "movie ev01.ogv", Shown("An event movie"),
            "sound stop bgm/bgm01.ogg", "sound play bgm/bgm02.ogg loop", Shown("After the movie.\""),
            "text \"Left\"", "text \"Right\"", "text \"Left\"", "jump t=*left", Shown("You went left.\""),
            Shown("Love is 3 or more.\""), Shown("The second file.\""), "scene EndingScene: Dontdestroy");
        Assert.DoesNotContain("Exception", log);
        Assert.DoesNotContain("error :", log);
        Assert.Equal("1 v001 OnNametAkiOnMes" + Words("Good morning.It is a fine day."), game.Lines("SaveData/BackLog")[0]);
        // The backlog's line after its 100 entries reads 11 once the scenario has been read.
        Assert.Equal("11", game.Lines("SaveData/BackLog")[100]);
        Assert.Equal(new[] { "room", "street", "ev01" }, game.Lines("SaveData/DidCG"));
        Assert.Equal("1", game.Lines("SaveData/DidScene")[0]);
        Assert.Equal(new[] { "storage Second", "text_num 3", "nowtext " + Words("The second file.") }, game.Lines("SaveData/autosave").Take(3));
        Assert.Equal("1", game.Lines("SaveData/First_read")[5]);
        Assert.Equal("0", game.Lines("SaveData/First_read")[49]); // the "Right" branch was not read
    }

    [Fact]
    public void IfAndEvalOperatorsBranchBothWays()
    {
        // f becomes 3, then 5, then 4. So f==4, f<=4 and f>3 hold; f>=5 and f<4 do not. The
        // single-equals test f=5 shows no text, and neither does g>=0 with g never set.
        string log = Read(new Game(), new[] {
            "[eval exp=\"f=3\"]", "[eval exp=\"f+=2\"]", "[eval exp=\"f-=1\"]",
            "[if exp=\"f==4\"]", "T1", "[endif]", "[if exp=\"f<=4\"]", "T2", "[endif]",
            "[if exp=\"f>=5\"]", "F1", "[endif]", "[if exp=\"f<4\"]", "F2", "[endif]",
            "[if exp=\"f>3\"]", "T3", "[endif]", "[if exp=\"f=5\"]", "F3", "[endif]",
            "[if exp=\"g>=0\"]", "F4", "[endif]", "[end]" }, 4);
        InOrder(log, "t=T1", "t=T2", "t=T3", "scene EndingScene");
        Assert.DoesNotContain("t=F", log);
    }

    [Fact]
    public void EndingFlagsDriveClifAndEndingsChangeTheScene()
    {
        Game game = new Game();
        string[] script = { "[clif name=\"end1\"]", "Seen", "[endif]", "Start", "[Ending_SetUp name=\"end1\"]" };
        // On the first run, end1 is not yet set, so the clif block is skipped.
        string log = Read(game, script, 2, "wait 0.2");
        InOrder(log, "t=Start", "scene EndingScene");
        Assert.DoesNotContain("t=Seen", log);
        // The same game folder now carries end1 from the first run, so Seen shows.
        InOrder(Read(game, script, 2, "wait 0.2"), "t=Seen", "t=Start", "scene EndingScene");
        // A bad end in another file returns to the title; a new game from there starts at First.
        File.WriteAllLines(game.Material("Scenario/Second.txt"), new[] { "*start", "Bad", "[badend]" });
        // After the bad end, the extra input walks the title into GameMain again.
        log = Read(game, new[] { "Start", "[jump storage=\"Second\"]" }, 2, ToGameMain.Append("wait 0.2").ToArray());
        InOrder(log, "scene GameMain", "t=Bad", "scene GameTitle", "scene GameMain", "Read Scenario = First", "t=Start");
    }

    /// <summary>A .dsm scenario, encrypted with the code's own key derivation.</summary>
    static string Encrypt(string text)
    {
        // Invoke writes the out parameters back into the array: the key into slot 2 and the IV
        // into slot 4.
        object[] args = { "pass", 256, null, 128, null };
        typeof(LoadScenarioScript).GetMethod("GenerateKeyFromPassword", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        using Aes aes = Aes.Create();
        byte[] plain = Encoding.UTF8.GetBytes(text);
        // .NET's Aes defaults to CBC with PKCS7 padding; the ciphertext is stored as Base64 text.
        return Convert.ToBase64String(aes.CreateEncryptor((byte[])args[2], (byte[])args[4]).TransformFinalBlock(plain, 0, plain.Length));
    }

    [Fact]
    public void EncryptedScenarioIsReadWithoutTxtAndPatchFolderWins()
    {
        Game game = new Game();
        File.Delete(game.Material("Scenario/First.txt"));
        // Jumps into Second at the *b label, so *a is never read.
        File.WriteAllText(game.Material("Scenario/First.dsm"), Encrypt("Encrypted\n[jump storage=\"Second\" target=\"*b\"]"));
        Directory.CreateDirectory(Path.Combine(game.Folder, "p001/Scenario"));
        // The patch folder's Second.txt replaces the shipped one, and the unknown nosuch tag is
        // reported as an error while reading goes on.
        File.WriteAllLines(Path.Combine(game.Folder, "p001/Scenario/Second.txt"), new[] { "*a", "Skipped", "*b", "[nosuch x=1]", "B", "[end]" });
        string log = Read(game, null, 2);
        InOrder(log, "t=Encrypted", "error : nosuch x 1", "t=B", "scene EndingScene");
        Assert.DoesNotContain("t=Skipped", log);
        Assert.DoesNotContain("second file", log);
        Assert.True(File.Exists(game.Material("SaveData/First_read"))); // the .dsm keeps its scenario's name
    }
}
