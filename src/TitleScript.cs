using UnityEngine;

/// <summary>
/// The title scene. A black cover stays over the title until the opening movie plays; at the
/// movie's end (or skip) the title menu shows, and a click on its region 1 starts the game.
/// </summary>
public class TitleScript : MonoBehaviour
{
	public static TitleScript instanse;
	public bool blsw;
	Texture2D bgblack;

	void Awake()
	{
		instanse = this;
	}

	void Start()
	{
		blsw = true;
		bgblack = ClickableMapScript.LoadTexture2D("bgimage", "black");
		TitleMovie.instanse.PlayOpMovie("op");
		// TitleMovie plays nothing without the file, so the title shows at once.
		if (!System.IO.File.Exists(Application.dataPath + "/../../GameMaterial/video/op.ogv"))
		{
			EndOfMovie();
		}
	}

	public void EndOfMovie()
	{
		blsw = false;
		ClickableMapScript.instanse.SetClicMap("system", "title");
	}

	void Update()
	{
		// Starts the game as FirstScript's editor-jump path does.
		if (Input.GetMouseButtonDown(0) && ClickableMapScript.instanse.RetMapnum() == 1)
		{
			PlayerPrefs.SetString("from", "GameTitle");
			PlayerPrefs.SetString("base", "GameTitle");
			PlayerPrefs.SetString("jumptarget", string.Empty);
			LoadScenarioScript.StnBring("First");
			Application.LoadLevel("GameMain");
		}
	}

	void OnGUI()
	{
		GUI.depth = 1;
		if (blsw)
		{
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bgblack);
		}
	}
}
