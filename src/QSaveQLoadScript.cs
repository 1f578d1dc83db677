using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;

/// <summary>
/// The save records in GameMaterial/SaveData that FirstScript prepares: read marks per scenario,
/// seen CGs (DidCG), seen scenes (DidScene), reached endings and the autosave.
/// </summary>
public class QSaveQLoadScript : MonoBehaviour
{
    public static QSaveQLoadScript instanse;
    string url;
    string lastText = string.Empty;
    // The last command line of each command name, in the order the names first came.
    List<string> commandNames = new List<string>();
    Dictionary<string, string> commandLines = new Dictionary<string, string>();

    void Awake()
    {
        instanse = this;
        url = Application.dataPath + "/../../GameMaterial/SaveData/";
    }

    string[] ReadLines(string name)
    {
        if (!File.Exists(url + name))
        {
            return new string[0];
        }
        return File.ReadAllText(url + name, Encoding.UTF8).Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    void WriteLines(string name, IEnumerable<string> lines)
    {
        File.WriteAllLines(url + name, lines, Encoding.UTF8);
    }

    /// <summary>The read marks go to a file named after the current scenario.</summary>
    public void SaveDidRead()
    {
        WriteLines(LoadScenarioScript.StnReturn() + "_read", LoadScenarioScript.SenddidreadNum());
    }

    /// <summary>A missing file reads as no lines, so the marks stay as they are.</summary>
    public void LoadDidRead()
    {
        LoadScenarioScript.SendDidLoadData(ReadLines(LoadScenarioScript.StnReturn() + "_read"));
    }

    public void SaveDidCG(string name)
    {
        string[] cg = ReadLines("DidCG");
        if (System.Array.IndexOf(cg, name) == -1)
        {
            WriteLines("DidCG", cg.Append(name));
        }
    }

    /// <summary>Scene n (1 to 20) is line n of DidScene, set to 1 once seen.</summary>
    public void SaveDidScene(string num)
    {
        string[] scene = ReadLines("DidScene");
        scene[int.Parse(num) - 1] = "1";
        WriteLines("DidScene", scene);
    }

    public void EndingFlgSave(string name)
    {
        if (!ChackEndingFlg(name))
        {
            WriteLines("Ending", ReadLines("Ending").Append(name));
        }
    }

    public bool ChackEndingFlg(string name)
    {
        return System.Array.IndexOf(ReadLines("Ending"), name) != -1;
    }

    public void SendLastText(string text)
    {
        lastText = text;
        WriteAutoSave();
    }

    public void AutoSave(string[] command)
    {
        if (!commandLines.ContainsKey(command[0]))
        {
            commandNames.Add(command[0]);
        }
        commandLines[command[0]] = string.Join(" ", command);
        WriteAutoSave();
    }

    void WriteAutoSave()
    {
        List<string> lines = new List<string>();
        lines.Add("storage " + LoadScenarioScript.StnReturn());
        lines.Add("text_num " + LoadScenarioScript.ReturnTextNum());
        lines.Add("nowtext " + lastText);
        foreach (string name in commandNames)
        {
            lines.Add(commandLines[name]);
        }
        WriteLines("autosave", lines);
    }
}
