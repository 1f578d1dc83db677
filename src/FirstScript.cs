/*
 * Runs at startup behind a black screen: it reads the project size, then prepares the save
 * folders, map box files and default data files, and then picks the next scene. Update drives this
 * as a state machine on cfwcnt. State 12 waits briefly and 11 runs the file checks. After that, -1
 * and -2 lead to GameMain when the edit flag is set; otherwise 100 sets the resolution and 0 loads
 * GameTitle. The map step needs ResetColor to fill colorval first, because each palette index
 * names a box and an output line. Several methods share texts and url as scratch.
 */
using UnityEngine;
using System.IO;
using System.Text;

public class FirstScript : MonoBehaviour
{
    /// <summary>
    /// Scratch buffer of split, non-empty file lines, overwritten in turn by ChackProjectSize,
    /// ChackSystemDatas and ChackEdit.
    /// </summary>
    string[] texts;
    /// <summary>
    /// Scratch path reused by the file-check methods; each one sets it before use.
    /// </summary>
    string url;
    static Texture2D bgblack;
    Texture2D t2d;
    float timer;
    bool ChackEditStart;
    /// <summary>
    /// Starts at 12, so the first frames only add to timer.
    /// </summary>
    int cfwcnt = 12;
    /// <summary>
    /// ChackProjectSize may change these to 800x600 and prj_size to 2 before Update uses them for
    /// the resolution.
    /// </summary>
    int prj_sizex = 1280;
    int prj_sizey = 720;
    int prj_size = 1;
    GUIStyle style = new GUIStyle();
    /// <summary>
    /// Palette read from the basecolor image; index k names maprct[k] and line k of every map file,
    /// and unused slots stay Color.clear.
    /// </summary>
    Color[] colorval = new Color[50];
    string GameFrom = string.Empty;

    void Start()
    {
        style = new GUIStyle();
        style.fontSize = 22;
        style.normal.textColor = Color.white;
        bgblack = new Texture2D(1, 1);
        bgblack.SetPixel(0, 0, new Color(0f, 0f, 0f, 1f));
        bgblack.Apply();
        // Reset to 1 here, so the stored value is 2 only if ChackProjectSize writes it again on
        // this run.
        PlayerPrefs.SetInt("prj_size", 1);
        // Must run before the size prefs below are written, since it may change prj_sizex and
        // prj_sizey.
        ChackProjectSize();
        // Read here because the stored value is overwritten with First two lines below.
        GameFrom = PlayerPrefs.GetString("from");
        ChackEditStart = false;
        PlayerPrefs.SetString("from", "First");
        PlayerPrefs.SetString("base", "First");
        PlayerPrefs.SetInt("SLPageN", 1);
        PlayerPrefs.SetInt("prj_sizex", prj_sizex);
        PlayerPrefs.SetInt("prj_sizey", prj_sizey);
    }

    void Update()
    {
        if (cfwcnt == -2)
        {
            // The state never changes here, so the load is requested again on any frame before the
            // scene switches.
            Application.LoadLevel("GameMain");
        }
        else if (cfwcnt == -1)
        {
            cfwcnt = -2;
            // These prefs are written one frame before state -2 loads GameMain.
            PlayerPrefs.SetString("from", "GameTitle");
            PlayerPrefs.SetString("base", "GameTitle");
            PlayerPrefs.SetString("jumptarget", string.Empty);
        }
        else if (cfwcnt == 11)
        {
            // Order matters: ChackSaveData creates the SaveData folders the later checks write
            // into, and CreateBackLog then overwrites the BackLog file written there.
            ChackSaveData();
            ChackSystemDatas();
            ChackCg();
            ChackScene();
            CreateBackLog();
            ChackEdit();
            if (ChackEditStart)
            {
                cfwcnt = -1;
            }
            else
            {
                cfwcnt = 100;
            }
        }
        else if (cfwcnt == 12)
        {
            timer += Time.deltaTime;
            // Moves to the file checks once more than 0.1 seconds of frame time have passed.
            if (timer > 0.1f)
            {
                cfwcnt = 11;
            }
        }
        else if (cfwcnt == 100)
        {
            if (Screen.fullScreen)
            {
                if (prj_size == 1)
                {
                    // Compares aspect ratios without division: height*16 > width*9 means the
                    // display is taller than 16:9. For 1920x1200, 19200 > 17280, so width stays
                    // 1280 and height becomes 1280*1200/1920 = 800. For 2560x1080 the else branch
                    // keeps height 720 and gives width 720*2560/1080 = 1706 after truncation.
                    if (Screen.currentResolution.height * 16 > Screen.currentResolution.width * 9)
                    {
                        float TargetAsp = prj_sizex * Screen.currentResolution.height;
                        float newheight = TargetAsp / Screen.currentResolution.width;
                        Screen.SetResolution(prj_sizex, (int)newheight, true);
                    }
                    else
                    {
                        float TargetAsp = prj_sizey * Screen.currentResolution.width;
                        float newwidth = TargetAsp / Screen.currentResolution.height;
                        Screen.SetResolution((int)newwidth, prj_sizey, true);
                    }
                }
                else if (prj_size == 2)
                {
                    // Same scheme against 4:3 with the 800x600 size: for 1920x1080, 4320 is not
                    // greater than 5760, so height stays 600 and width is 600*1920/1080 = 1066.
                    if (Screen.currentResolution.height * 4 > Screen.currentResolution.width * 3)
                    {
                        float TargetAsp = prj_sizex * Screen.currentResolution.height;
                        float newheight = TargetAsp / Screen.currentResolution.width;
                        Screen.SetResolution(prj_sizex, (int)newheight, true);
                    }
                    else
                    {
                        float TargetAsp = prj_sizey * Screen.currentResolution.width;
                        float newwidth = TargetAsp / Screen.currentResolution.height;
                        Screen.SetResolution((int)newwidth, prj_sizey, true);
                    }
                }
            }
            else
            {
                // Windowed mode uses the project size exactly.
                Screen.SetResolution(prj_sizex, prj_sizey, false);
            }
            cfwcnt = 0;
        }
        else if (cfwcnt == 0)
        {
            Application.LoadLevel("GameTitle");
        }
        else if (cfwcnt == 1)
        {
            cfwcnt = 2;
        }
        else if (cfwcnt == 2)
        {
            cfwcnt = 0;
        }
    }

    void OnGUI()
    {
        // Covers the whole screen in black on every GUI pass while this scene runs.
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bgblack);
    }

    void ChackEdit()
    {
        // Like every GameMaterial path here, this one is resolved two folders above the data
        // folder.
        url = Application.dataPath + "/../../GameMaterial/system/ed";
        try
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(url);
            using (System.IO.StreamReader sr = new System.IO.StreamReader(fi.OpenRead(), Encoding.UTF8)) {
                texts = sr.ReadToEnd().Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            }
            if (texts != null && texts.Length > 0) {
                // Only the first non-empty line counts, and only in these two spellings; the file
                // is then rewritten as false, so the flag triggers one start.
                if (texts[0] == "True" || texts[0] == "true") {
                    ChackEditStart = true;
                    System.IO.StreamWriter sww = new System.IO.StreamWriter(url, false, Encoding.UTF8);
                    sww.WriteLine("false");
                    sww.Flush();
                    sww.Close();
                }
            }
        }
        catch (FileNotFoundException)
        {
            Debug.Log("ファイルが見つかりません。");
        }
    }

    void ChackSaveData()
    {
        url = Application.dataPath + "/../../GameMaterial/SaveData";
        if (!System.IO.File.Exists(url))
        {
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(url);
            // Creating a directory that already exists does nothing.
            di.Create();
            System.IO.StreamWriter backlogdirect = new System.IO.StreamWriter(Application.dataPath + "/../../GameMaterial/SaveData/BackLog", false, Encoding.UTF8);
            backlogdirect.WriteLine(string.Empty);
            backlogdirect.Flush();
            backlogdirect.Close();
        }
        url = Application.dataPath + "/../../GameMaterial/SaveData/map";
        if (!System.IO.File.Exists(url))
        {
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(url);
            di.Create();
        }
        // Runs after the map folder is ensured, since it writes its output files there.
        SarchMaps();
    }

    void ResetColor()
    {
        // Pixels are scanned row by row from the bottom, as GetPixel counts, so colorval keeps
        // colours in the order they first appear.
        t2d = ClickableMapScript.LoadTexture2D("system", "basecolor");
        int marker = 0;
        int colorcnt = 1;
        Color c2d;
        for (int i = 0; i < colorval.Length; i++)
        {
            colorval[i] = Color.clear;
        }
        for (int h = 0; h < t2d.height; ++h)
        {
            for (int w = 0; w < t2d.width; ++w)
            {
                c2d = t2d.GetPixel(w, h);
                // marker counts the held slots, plus the next empty one, that differ from the
                // pixel, so it reaches colorcnt only for a new colour that is not Color.clear.
                // Trace: pixels red, red, blue store red at index 0. The second red matches it
                // (marker 1, colorcnt 2), and then blue goes to index 1.
                for (int i = 0; i < colorcnt && i < colorval.Length; i++)
                {
                    if (c2d != colorval[i])
                    {
                        marker++;
                    }
                }
                if (colorcnt == marker)
                {
                    // Once 50 colours are held, marker stops at 50 and no further colour is kept.
                    colorval[colorcnt - 1] = c2d;
                    colorcnt++;
                }
                marker = 0;
            }
        }
    }

    void SarchMaps()
    {
        // Fills colorval, which the box search below matches pixels against.
        ResetColor();
        Rect[] maprct = new Rect[50];
        for (int i = 0; i < 50; i++)
        {
            maprct[i] = new Rect(0, 0, 0, 0);
        }
        string pth = Application.dataPath + "/../../GameMaterial";
        // The scan is recursive, so the generated _m files under SaveData/map are listed too and
        // found by the check below.
        string[] pa = System.IO.Directory.GetFiles(pth, "*", System.IO.SearchOption.AllDirectories);
        if (pa != null)
        {
            for (int c = 0; c < pa.Length; c++)
            {
                // Any path containing _p enters here, but only _p.png and _p.psm files are decoded
                // and processed.
                if (pa[c].IndexOf("_p") != -1)
                {
                    Texture2D mp = new Texture2D(0, 0);
                    bool kc = false;
                    if (pa[c].IndexOf("_p.png") != -1)
                    {
                        mp.LoadImage(LoadBytes(pa[c]));
                        kc = true;
                    }
                    else if (pa[c].IndexOf("_p.psm") != -1)
                    {
                        // psm files are passed through LoadBytesDec before image decoding.
                        mp.LoadImage(LoadBytesDec(pa[c]));
                        kc = true;
                    }
                    string fne = string.Empty;
                    if (kc)
                    {
                        fne = pa[c].Replace("_p.png", string.Empty);
                        fne = fne.Replace("_p.psm", string.Empty);
                        // Base name with the suffix and folders removed; for maps/town_p.png this
                        // gives town.
                        fne = Path.GetFileNameWithoutExtension(fne);
                        kc = false;
                        // A map is skipped when any listed path contains name_m, so its box file
                        // is generated only while none exists.
                        for (int mp1 = 0; mp1 < pa.Length; mp1++)
                        {
                            if (pa[mp1].IndexOf(fne + "_m") != -1)
                            {
                                kc = true;
                                mp1 = pa.Length;
                            }
                        }
                        if (!kc)
                        {
                            mp.wrapMode = TextureWrapMode.Repeat;
                            mp.filterMode = FilterMode.Point;
                            // Each box starts at x = width, y = height, size 0, a corner past
                            // every pixel so the first match moves it; colours never found keep
                            // these values.
                            for (int mpx = 0; mpx < 50; mpx++)
                            {
                                maprct[mpx] = new Rect(mp.width, mp.height, 0, 0);
                            }
                            // p counts rows from the bottom, matching GetPixel.
                            for (int i = 0; i < mp.width; i++)
                            {
                                for (int p = 0; p < mp.height; p++) {
                                    for (int k = 0; k < colorval.Length; k++) {
                                        // Trace for one colour matched at (3,5) and then (7,2): x
                                        // becomes 3 and y 5; then width grows to 7-3 = 4, and
                                        // height grows by 5-2 = 3 as y drops to 2, giving 3 2 4 3.
                                        if (colorval[k] == mp.GetPixel(i, p))
                                        {
                                            if (maprct[k].x > i)
                                            {
                                                maprct[k].x = i;
                                            }
                                            // Width is the span from leftmost to rightmost match,
                                            // so a one-pixel region has width 0.
                                            if (maprct[k].width + maprct[k].x < i)
                                            {
                                                maprct[k].width = i - maprct[k].x;
                                            }
                                            if (maprct[k].y > p)
                                            {
                                                // Moving y down keeps the bottom found so far;
                                                // the first match has none yet.
                                                if (maprct[k].y < mp.height)
                                                {
                                                    maprct[k].height += maprct[k].y - p;
                                                }
                                                maprct[k].y = p;
                                            }
                                            if (maprct[k].height + maprct[k].y < p)
                                            {
                                                maprct[k].height = p - maprct[k].y;
                                            }
                                        }
                                    }
                                }
                            }
                            // The output name is the base name plus _m, which the skip check above
                            // looks for.
                            TextOutColor(maprct, fne + "_m");
                        }
                    }
                }
            }
        }
    }

    void TextOutColor(Rect[] acr, string filename)
    {
        // Overwrites the file; line i holds box i as x y width height, one line per entry of acr.
        string fs = Application.dataPath + "/../../GameMaterial/SaveData/map/" + filename;
        System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, false, Encoding.UTF8);
        for (int i = 0; i < acr.Length; i++)
        {
            sw.WriteLine(acr[i].x + " " + acr[i].y + " " + acr[i].width + " " + acr[i].height);
        }
        sw.Flush();
        sw.Close();
    }

    private static byte[] LoadBytes(string path)
    {
        // Reads the whole file; closing the reader also closes the stream.
        System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open);
        System.IO.BinaryReader bin = new System.IO.BinaryReader(fileStream);
        byte[] values = bin.ReadBytes((int)bin.BaseStream.Length);
        bin.Close();
        return values;
    }

    private static byte[] LoadBytesDec(string path)
    {
        System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open);
        System.IO.BinaryReader bin = new System.IO.BinaryReader(fileStream);
        byte[] values = bin.ReadBytes((int)bin.BaseStream.Length);
        bin.Close();
        // The first byte is lowered by 100, wrapping below zero, and the rest is returned
        // unchanged; the file must hold at least one byte.
        values[0] = (byte)(values[0] - 100);
        return values;
    }

    void ChackSystemDatas()
    {
        System.IO.FileInfo fi = new System.IO.FileInfo(
            Application.dataPath + "/../../GameMaterial/SaveData/SystemData");
        try
        {
            // Only opening the file matters here; an existing file is left as it is.
            using (System.IO.StreamReader sr = new System.IO.StreamReader(fi.OpenRead(), Encoding.UTF8))
            {
                texts = sr.ReadToEnd().Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            }
        }
        catch (FileNotFoundException)
        {
            Debug.Log("シナリオファイルが見つかりません。");
            // A missing file is replaced by thirteen default lines in this fixed order.
            System.IO.StreamWriter swsd = new System.IO.StreamWriter(
                Application.dataPath + "/../../GameMaterial/SaveData/SystemData", false, Encoding.UTF8);
            swsd.WriteLine("True");
            swsd.WriteLine("True");
            swsd.WriteLine("2");
            swsd.WriteLine("2");
            swsd.WriteLine("True");
            swsd.WriteLine("False");
            swsd.WriteLine("True");
            swsd.WriteLine("0.7");
            swsd.WriteLine("1");
            swsd.WriteLine("1");
            swsd.WriteLine("False");
            swsd.WriteLine("False");
            swsd.WriteLine("False");
            swsd.Flush();
            swsd.Close();
        }
    }

    void ChackCg()
    {
        url = Application.dataPath + "/../../GameMaterial/SaveData/DidCG";
        // Created once with one empty line; an existing file is kept.
        if (!System.IO.File.Exists(url))
        {
            System.IO.StreamWriter swc = new System.IO.StreamWriter(
                Application.dataPath + "/../../GameMaterial/SaveData/DidCG", false, Encoding.UTF8);
            swc.WriteLine(string.Empty);
            swc.Flush();
            swc.Close();
        }
    }

    void ChackScene()
    {
        url = Application.dataPath + "/../../GameMaterial/SaveData/DidScene";
        if (!System.IO.File.Exists(url))
        {
            System.IO.StreamWriter swc = new System.IO.StreamWriter(
                Application.dataPath + "/../../GameMaterial/SaveData/DidScene", false, Encoding.UTF8);
            // Twenty zero lines, written only when the file is first created.
            for (int i = 0; i < 20; i++)
            {
                swc.WriteLine("0");
            }
            swc.Flush();
            swc.Close();
        }
    }

    void CreateBackLog()
    {
        // Rewritten on every startup, unlike the other save files: 100 placeholder entries
        // followed by a final 1.
        System.IO.StreamWriter swb = new System.IO.StreamWriter(
            Application.dataPath + "/../../GameMaterial/SaveData/BackLog", false, Encoding.UTF8);

        for (int i = 0; i < 100; i++)
        {
            swb.WriteLine("0 empty empty");
        }
        swb.WriteLine("1");
        swb.Flush();
        swb.Close();
    }

    void ChackProjectSize()
    {
        System.IO.FileInfo fi = ClickableMapScript.Filepathinfo("system", "system");
        try
        {
            using (System.IO.StreamReader sr = new System.IO.StreamReader(fi.OpenRead(), Encoding.UTF8))
            {
                texts = sr.ReadToEnd().Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            }
            // An empty file keeps the 1280x720 defaults.
            if (texts.Length == 0)
            {
                return;
            }
            // Any first line other than 1 or 2 also keeps the defaults.
            if (texts[0] == "1")
            {
                prj_sizex = 1280;
                prj_sizey = 720;
            }
            else if (texts[0] == "2")
            {
                prj_sizex = 800;
                prj_sizey = 600;
                prj_size = 2;
                PlayerPrefs.SetInt("prj_size", 2);
            }
        }
        catch (FileNotFoundException)
        {
            Debug.Log("system not found");
        }
    }
}
