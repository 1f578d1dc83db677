using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A copy of the shipped game in a folder of its own, played through the start.</summary>
public class Game
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "vn-test-" + Guid.NewGuid().ToString("N"));

    public Game()
    {
        string shipped = Path.Combine(AppContext.BaseDirectory, "GameMaterial");
        foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
        {
            string to = Material(Path.GetRelativePath(shipped, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
    }

    public string Material(string relative)
    {
        return Path.Combine(Folder, "GameMaterial", relative);
    }

    public string[] Lines(string relative)
    {
        return File.ReadAllLines(Material(relative));
    }

    /// <summary>Boots the game afresh, plays the typed lines and returns what it printed.</summary>
    public string Play(params string[] input)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            // A fresh start begins with the first scenario, as a new process does.
            LoadScenarioScript.StnBring("First");
            Program.Run(Folder, new StringReader(string.Join("\n", input)));
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
