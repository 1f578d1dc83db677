using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reads a choice block, from "[SQ]" to "[s]": each choice is a line
/// [DQ text="…" target="*label"]. Keeps the texts for the message window's buttons.
/// </summary>
public class CreateDialogScript : MonoBehaviour
{
    public static CreateDialogScript instanse;
    public string[] texts = new string[0];

    void Awake()
    {
        instanse = this;
    }

    /// <summary>Returns the choices' targets, in the order of their texts.</summary>
    public string[] CreateDialog(int count, string[] lines)
    {
        List<string> text = new List<string>();
        List<string> target = new List<string>();
        for (int i = 0; i < count; i++)
        {
            if (lines[i].StartsWith("[DQ"))
            {
                // [DQ text="Go" target="*go"] splits on the quotes into "[DQ text=", "Go", " target=", "*go", "]".
                string[] str_array = lines[i].Split('"');
                text.Add(str_array[1]);
                target.Add(str_array[3]);
            }
        }
        texts = text.ToArray();
        return target.ToArray();
    }
}
