/*
 * Plays a title-screen movie from GameMaterial/video over a 1280x720 area, with a black image as
 * backdrop and the offsets winaspx and winaspy centring it in fullscreen. PlayOpMovie loads the
 * clip, starts it and begins a 0.9-second grace period. Update then watches playback, lets Return
 * or a left click cut it short, and reports the end to TitleScript.instanse through EndOfMovie.
 * ChackFullScreen recomputes the offsets when fullscreen mode changes, and OnGUI draws the movie
 * or the black frame.
 */
using UnityEngine;

public class TitleMovie : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the latest instance, so other scripts reach the player through it.
	/// </summary>
	public static TitleMovie instanse;
	string file_name = string.Empty;
	Texture2D bgblack;
	bool blsw;
	bool oldFscreen;
	bool movie_sw;
	bool movie_rady_sw;
	float movie_cnt;
	float flash_cnt;
	bool whiteflash;
	bool loadwait;
	bool OnShotMoviesw;
	bool look_play;
	static string url;
	static string url2;
	float winaspx;
	float winaspy;
	bool endsw;
	MovieTexture movieTexture;
	MovieTexture movieNext;
	WWW www;
	WWW www2;

	void Awake()
	{
		Camera.main.orthographicSize = 360;
		instanse = this;
		oldFscreen = Screen.fullScreen;
		if (Screen.fullScreen)
		{
			// A display taller than 16:9 gets a vertical offset: at 1920x1200 the 1280-wide area
			// spans 800 rows, so winaspy = (800-720)/2 = 40.
			if (Screen.currentResolution.height * 16 > Screen.currentResolution.width * 9)
			{
				float TargetAsp = 1280 * Screen.currentResolution.height;
				float newheight = TargetAsp / Screen.currentResolution.width;
				winaspy = (newheight - 720) / 2;
			}
			else
			{
				float TargetAsp = 720 * Screen.currentResolution.width;
				float newwidth = TargetAsp / Screen.currentResolution.height;
				winaspx = (newwidth - 1280) / 2;
			}
		}
	}

	void Start()
	{
		OnShotMoviesw = false;
		endsw = false;
		bgblack = new Texture2D(0, 0);
		bgblack = ClickableMapScript.LoadTexture2D("bgimage", "black");
	}

	void Update()
	{
		if (OnShotMoviesw)
		{
			if(movieTexture.isPlaying)
			{
				look_play = true;
			}
			else if(look_play && !movieTexture.isPlaying)
			{
				look_play = false;
				OnShotMoviesw = false;
			}

			// No skip or end check happens during the first 0.9 seconds after PlayOpMovie.
			if (movie_cnt != 0)
			{
				movie_cnt -= Time.deltaTime;
				if (movie_cnt < 0)
				{
					movie_cnt = 0;
				}
			}
			else
			{
				// After the grace period, a stopped clip is started again until it has been seen
				// playing, which sets endsw; after that, a stop ends the movie.
				if(movieTexture.isPlaying)
				{
					if (Input.GetKeyDown(KeyCode.Return) || Input.GetMouseButtonUp(0))
					{
						movieTexture.Stop();
						TitleScript.instanse.EndOfMovie();
						OnShotMoviesw = false;
					}
					endsw = true;
					TitleScript.instanse.blsw = false;
				}
				else if(!endsw)
				{
					movieTexture.Play();
				}
                else
                {
                    OnShotMoviesw = false;
                    Debug.Log("end of movie");
                    TitleScript.instanse.EndOfMovie();
                }
            }
        }
        // X toggles playback whenever a clip has been loaded, even outside OnShotMoviesw.
        if (Input.GetKeyDown(KeyCode.X) && movieTexture != null)
        {
            if (movieTexture.isPlaying)
            {
                movieTexture.Stop();
            }
            else
            {
                movieTexture.Play();
            }
        }
        ChackFullScreen();
	}

	void ChackFullScreen()
	{
		// Acts only when the mode changes; windowed mode clears both offsets.
		if (oldFscreen != Screen.fullScreen)
        {
			oldFscreen = Screen.fullScreen;
			if (Screen.fullScreen)
			{
				if (Screen.currentResolution.height * 16 > Screen.currentResolution.width * 9)
				{
					float TargetAsp = 1280 * Screen.currentResolution.height;
					float newheight = TargetAsp / Screen.currentResolution.width;
					winaspy = (newheight - 720) / 2;
				}
				else
				{
					float TargetAsp = 720 * Screen.currentResolution.width;
					float newwidth = TargetAsp / Screen.currentResolution.height;
					winaspx = (newwidth - 1280) / 2;
				}
			}
			else
			{
				winaspx = 0;
				winaspy = 0;
			}
		}
	}

	public void PlayOpMovie(string fn)
	{
		movie_rady_sw = false;
		movie_sw = false;
		file_name = fn;
		Resources.UnloadUnusedAssets();

        url = Application.dataPath + "/../../GameMaterial/video/" + file_name + ".ogv";
        // A missing file leaves all playback flags as they were and starts nothing.
        if (!System.IO.File.Exists(url))
        {
            url = string.Empty;
        }
        if (url != string.Empty)
        {
            url = "file://" + url;
            OnShotMoviesw = true;
            www = new WWW(url);
            movieTexture = www.movie;
            movieTexture.loop = false;
            movieTexture.Play();
            movie_rady_sw = true;
            movie_cnt = 0.9f;
        }
	}

    //ムービー再生
	void OnGUI()
	{
		GUI.depth = 3;
		if (OnShotMoviesw)
		{
			if(movieTexture.isPlaying)
			{
				GUI.DrawTexture(new Rect(winaspx, winaspy, 1280, 720), movieTexture);	// 0～1280*720にムービーを再生(16:9時)
			}
			else
			{
                // The black frame fills the area only until playback has been observed.
                if (!look_play)
                {
                    GUI.DrawTexture(new Rect(winaspx, winaspy, 1280, 720), bgblack);
                }
			}
		}
	}
}
