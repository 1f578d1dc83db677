using UnityEngine;
using System.IO;
using System.Text;

/// <summary>
/// The message window. It shows the scenario's current text along the bottom and the speaker's
/// name above it, and drives LoadScenarioScript: a click or Return (or the end of a wait) moves
/// past the current line with ShowTextNumPlus and shows what GetShowText returns next.
/// </summary>
public class CreateMessageWindowGUIScript : MonoBehaviour
{
	public static CreateMessageWindowGUIScript instanse;
	public bool show_msg_window = true;
	public bool show_name_window;
	public bool show_skip = true;
	public int didc;
	string text = string.Empty;
	string name_text = string.Empty;
	bool first = true;
	bool stop;
	bool waiting;
	float waitcnt;
	string[] select_target;
	Texture2D window;
	GUIStyle style = new GUIStyle();

	void Awake()
	{
		instanse = this;
		window = new Texture2D(1, 1);
		window.SetPixel(0, 0, new Color(0f, 0f, 0f, 0.6f));
		window.Apply();
		style.fontSize = 24;
		style.wordWrap = true;
		style.normal.textColor = Color.white;
	}

	void Update()
	{
		if (first)
		{
			first = false;
			ShowText();
			return;
		}
		// While a choice shows or the scenario is stopped, neither clicks nor waits advance.
		if (stop || select_target != null)
		{
			return;
		}
		if (waiting)
		{
			waitcnt -= Time.deltaTime;
			if (waitcnt <= 0)
			{
				waiting = false;
				NextText();
			}
		}
		else if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Return))
		{
			NextText();
		}
	}

	void NextText()
	{
		// A name applies to one line; OnName shows it again.
		show_name_window = false;
		LoadScenarioScript.ShowTextNumPlus();
		ShowText();
	}

	void ShowText()
	{
		string stg = LoadScenarioScript.GetShowText();
		// An empty return (a wait, a movie, a choice) keeps the text shown.
		if (stg != string.Empty)
		{
			text = stg;
		}
	}

	/// <summary>After ms milliseconds the window advances by itself.</summary>
	public void WaitTime(string ms)
	{
		waitcnt = float.Parse(ms) / 1000f;
		waiting = true;
	}

	public void ShowName(string name)
	{
		name_text = name;
		show_name_window = true;
	}

	public void stopscenario()
	{
		stop = true;
	}

	/// <summary>One button per choice, with the texts CreateDialogScript kept.</summary>
	public void Callselectdialog(string[] targets)
	{
		select_target = targets;
	}

	/// <summary>Writes the backlog in the format FirstScript.CreateBackLog starts it with.</summary>
	public void callbk()
	{
		StreamWriter swb = new StreamWriter(Application.dataPath + "/../../GameMaterial/SaveData/BackLog", false, Encoding.UTF8);
		for (int i = 0; i < 100; i++)
		{
			swb.WriteLine(LoadScenarioScript.ShowLogi(i) + " " + LoadScenarioScript.ShowLogv(i) + " " + LoadScenarioScript.ShowLog(i));
		}
		swb.WriteLine(LoadScenarioScript.ShowLogLength());
		swb.Flush();
		swb.Close();
	}

	void OnGUI()
	{
		GUI.depth = 6;
		if (show_msg_window)
		{
			GUI.DrawTexture(new Rect(0, Screen.height - 200, Screen.width, 200), window);
			GUI.Label(new Rect(60, Screen.height - 180, Screen.width - 120, 160), text, style);
		}
		if (show_name_window)
		{
			GUI.DrawTexture(new Rect(40, Screen.height - 250, 300, 45), window);
			GUI.Label(new Rect(60, Screen.height - 245, 260, 35), name_text, style);
		}
		if (select_target != null)
		{
			string[] texts = CreateDialogScript.instanse.texts;
			for (int i = 0; i < select_target.Length; i++)
			{
				if (GUI.Button(new Rect(Screen.width / 2 - 300, 150 + i * 90, 600, 60), texts[i]))
				{
					string target = select_target[i];
					select_target = null;
					waiting = false;
					LoadScenarioScript.SenarioJump(target);
					NextText();
					break;
				}
			}
		}
	}
}
