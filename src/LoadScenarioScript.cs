/*
 * Loads a scenario script from disk, either plain UTF-8 text or an AES-encrypted Base64 file, and
 * steps through it one line at a time. It hands text lines to the message window and runs
 * bracketed commands for backgrounds, sprites, sound, voice, jumps, choices, branches and numeric
 * variables. Nearly all state is static: the line array, the current index, per-line read marks, a
 * 100-entry backlog and the variable tables, so other scripts reach it through the static
 * accessors. Awake clears counters and variables, Start clears the backlog and reads the file, and
 * the first Update calls LoadDidRead and, when entered from SceneMode, jumps to the stored label.
 * GetShowText drives everything: it skips prefixed lines, passes commands to CheckProgram, and
 * returns at the next text line or at a command that must pause. Scene changes are queued through
 * lebelname and acrossnow for Update to load, while OnGUI paints the screen black once a fade's
 * callback sets blsw.
 */
using UnityEngine;
using System.IO;
using System.Security;      //暗号化に必要
using System.Security.Cryptography; //暗号化に必要
using System.Text;          //暗号化に必要

public class LoadScenarioScript : MonoBehaviour {

    /// <summary>
    /// Base name of the scenario file that ReadFile searches for, tried with and without the .txt
    /// or .dsm extension. ReadFile overwrites it with "data" when only a data.txt or data.dsm file
    /// matched, and the jump storage= command and StnBring replace it.
    /// </summary>
    public static string SecnarioTextName="First";
    /// <summary>
    /// Index into texts of the line GetShowText examines next. GetShowText does not move it past a
    /// text line it returns, nor past a wait, movie or SceneEnd pause, so it stays on that line
    /// until something else changes it.
    /// </summary>
    private static int text_num;
    /// <summary>
    /// Non-empty lines of the loaded script. Splitting on CR and LF with empty entries removed
    /// drops blank lines, so every index refers to a line with at least one character.
    /// </summary>
    private static string[] texts;
    private static System.Text.StringBuilder did_asd;
    /// <summary>
    /// Slot in logs that the next text line fills, and so also the count of filled entries;
    /// GetShowText keeps it within 0–99 by shifting the arrays down when it would reach 100.
    /// </summary>
    public static int log_num;
    /// <summary>
    /// One mark per line of texts: 0 until GetShowText examines the line, then 1. ReadFile
    /// reallocates and zeroes it on every load, and SenddidreadNum and SendDidLoadData convert it
    /// to and from strings.
    /// </summary>
    public static int[] didreadnum;
    /// <summary>
    /// Speaker name from the last OnName command. It goes into the next text line's backlog entry
    /// and is then cleared, so a name applies to one line only.
    /// </summary>
    private static string LastName = string.Empty;
    /// <summary>
    /// Value of the "from" PlayerPref read in Start; the string "SceneMode" makes the first Update
    /// take the scenario name and label stored for that mode.
    /// </summary>
    private static string GameFrom;
    private int cfwcnt;
    private float feedcnt;
    /// <summary>
    /// Extra count added once to the length GetShowTextLength reports; that method zeroes it after
    /// reading it.
    /// </summary>
    private static int changenum = 0; //置換文字計算用

    /// <summary>
    /// Label read from PlayerPrefs in Start. While it is non-empty, any line containing SceneEnd
    /// ends the scenario and returns to the SceneMode scene instead of running as a command.
    /// </summary>
    private static string jumptarget = string.Empty;
    /// <summary>
    /// Scene that Update loads once acrossnow is set and acrosstimer drops below 0.5; an empty name
    /// means nothing is loaded.
    /// </summary>
    private static string lebelname = string.Empty;
    /// <summary>
    /// Countdown in seconds used by Update. From its value of 1, a SceneEnd pause loads after about
    /// half a second, while end, badend and Ending_SetUp set it to 0 so the load comes on the next
    /// Update.
    /// </summary>
    private static float acrosstimer = 1.0F;

    //ログ記録用
    public static string[] logs = new string[100];
    /// <summary>
    /// Parallel to logs: 1 when a pv command played a voice for that entry, with the voice name in
    /// log_voice at the same index. "empty" marks unused entries in logs and log_voice.
    /// </summary>
    public static int[] logs_vs = new int[100];
    public static string[] log_voice = new string[100];

    /// <summary>
    /// Values of script variables. Indices 0–199 pair with VariableName; VariableNamechack reports
    /// a new name as 200 plus a free slot, and VariableOperate subtracts 200 before storing, so its
    /// writes stay in the lower half.
    /// </summary>
    private static int[] VariableNum = new int[400];
    /// <summary>
    /// Names of script variables, with "empty" marking a free slot. A slot is claimed by the first
    /// eval that mentions a new name.
    /// </summary>
    private static string[] VariableName = new string[200];

    /// <summary>
    /// Result of CreateDialog for the current choice, passed straight on to the message window's
    /// Callselectdialog.
    /// </summary>
    private static string[] jumpstg = new string[100];

    /// <summary>
    /// Letterbox state set by the lbox command and read or restored through Lbox_sw.
    /// </summary>
    private static bool lb_switch = false;

    /// <summary>
    /// True until the first Update has run its one-time setup.
    /// </summary>
    private bool first = true;

    /// <summary>
    /// Set when a scene change is requested; Update then counts down acrosstimer and loads
    /// lebelname.
    /// </summary>
    private static bool acrossnow = false;

    /// <summary>
    /// 1×1 opaque black texture that OnGUI stretches over the whole screen.
    /// </summary>
    private Texture2D bgblack;
    /// <summary>
    /// Set by the completion callback of a fade to black, so that OnGUI keeps the screen black
    /// until the scene changes; Start clears it.
    /// </summary>
    private static bool blsw = false;

    // Use this for initialization
    void Awake () {
        text_num = 0;
        log_num = 0;
        ResetVariable();
    }

    void Start()
    {
        first = true;
        // These PlayerPrefs strings decide, in the first Update, whether this run replays a scene
        // from SceneMode and which label it starts at.
        GameFrom = PlayerPrefs.GetString("from");
        jumptarget = PlayerPrefs.GetString("jumptarget");
        // Clears the backlog in the same way as resetlog, with "empty" as the marker for an unused
        // entry.
        for (int i = 0; i < 100; i++)
        {
            logs_vs[i] = 0;
            logs[i] = "empty";
            log_voice[i] = "empty";
        }
        blsw = false;
        // Builds the black overlay; Apply is needed for the SetPixel change to take effect when
        // the texture is drawn.
        this.bgblack = new Texture2D(1, 1);
        this.bgblack.SetPixel(0, 0, new Color(0f, 0f, 0f, 1f));
        this.bgblack.Apply();
    //file読み込み
        ReadFile();
        // Clearing these after the read leaves no scene change pending when this scene begins.
        lebelname = string.Empty;
        acrossnow = false;
        acrosstimer = 1.0F;
    }

    void Update()
    {
        // One-time setup on the first frame, which comes after Start has already read the file.
        if (first)
        {
            // The scenario name is taken from the storagetarget PlayerPref after Start's ReadFile,
            // and no new read is made here, so the jump below searches the lines already loaded.
            if (GameFrom == "SceneMode") {
                SecnarioTextName=PlayerPrefs.GetString("storagetarget");
            }
            QSaveQLoadScript.instanse.LoadDidRead();
            first = false;
            if (GameFrom == "SceneMode") {
                // Moves text_num to the first line equal to the stored label, or leaves it at 0
                // when no line matches.
                SenarioJump(jumptarget);
            }
        }
        // Pending scene change: the timer falls by frame time, and the level loads once the timer
        // is below 0.5 and a scene name is set; the timer is then set back to 1.
        if (acrossnow) {
            acrosstimer-=Time.deltaTime;
            if (acrosstimer <0.5f&&lebelname!=string.Empty) {
                Application.LoadLevel(lebelname);
                acrosstimer = 1.0F;
            }
        }
    }
    //Fileの読み込み
    private static void ReadFile() 
    {
        string file = string.Empty; //dataフォルダのpath
        string sc = string.Empty;     //シナリオ格納場所
        bool fileflg = false;
        bool datafileflg = false;
        Debug.Log("Read Scenario = "+SecnarioTextName);

        // Search order: for each folder p999 down to p001, two levels above Application.dataPath,
        // try Scenario/<name>.txt, then Scenario/<name>, then data.txt; the first hit ends the
        // loop, so the highest-numbered folder wins. GameMaterial is tried only when no numbered
        // folder matches, and encrypted files only when no plain file exists anywhere.
        for (int i=999;i>0;--i) {
            if (i==0) {
                sc="GameMaterial";
            }
            else if (i<10) {
                sc="p00"+i;
            }
            else if (i<100) {
                sc="p0"+i;
            }
            else {
                sc="p"+i;
            }
            file = Application.dataPath + "/../../"+sc+"/Scenario/"+SecnarioTextName+".txt"; 
            if (!System.IO.File.Exists(file)) {
                file = Application.dataPath + "/../../"+sc+"/Scenario/"+SecnarioTextName;
                if (!System.IO.File.Exists(file)) {
                    file = Application.dataPath + "/../../"+sc+"/data.txt";
                    // The name becomes "data" only when data.txt is what was found.
                    if (System.IO.File.Exists(file)) {
                        SecnarioTextName="data";
                    }
                }
            }
            if (System.IO.File.Exists(file)) {
                fileflg = true;
                // Setting i to 0 ends the loop after this folder, because the loop runs only while
                // i > 0.
                i=0;
            }
        }

        // Fallback folder with the same three candidates; datafileflg records that only data.txt
        // matched, so the name must become "data".
        if (!fileflg) {
            file = Application.dataPath + "/../../GameMaterial/Scenario/"+SecnarioTextName+".txt"; 
            if (!System.IO.File.Exists(file)) {
                file = Application.dataPath + "/../../GameMaterial/Scenario/"+SecnarioTextName;
                if (!System.IO.File.Exists(file)) {
                    file = Application.dataPath + "/../../GameMaterial/data.txt";
                    datafileflg=System.IO.File.Exists(file);
                }
            }
        }

        // Plain text is decoded as UTF-8, split into non-empty lines, and didreadnum is sized to
        // the line count.
        if (System.IO.File.Exists(file))
        {
            if (datafileflg) {
                SecnarioTextName = "data";
            }
            System.IO.FileInfo fi = new System.IO.FileInfo(file);
            try
            {
                // Read the file
                using (StreamReader sr = new StreamReader(fi.OpenRead(), System.Text.Encoding.UTF8))
                {
                    // Example: "a\r\n\r\nb" becomes the two lines a and b, because CR and LF are
                    // separate separators and the empty pieces between them are dropped.
                    texts = sr.ReadToEnd().Split(new string[]{"\r","\n"},System.StringSplitOptions.RemoveEmptyEntries);
                    didreadnum = new int[texts.Length];
                }

            }
            catch (System.IO.FileNotFoundException)
            {
                Debug.Log("シナリオファイルが見つかりません。");
            }
        }
        else {
            // With no plain file anywhere, the same search runs again for encrypted .dsm files,
            // with data.dsm as each folder's last candidate.
            sc = string.Empty;     //シナリオ格納場所
            fileflg = false;
        for (int i=999;i>0;--i) {
            if (i<10) {
                sc="p00"+i;
            }
            else if (i<100) {
                sc="p0"+i;
            }
            else {
                sc="p"+i;
            }
            file = Application.dataPath + "/../../"+sc+"/Scenario/"+SecnarioTextName+".dsm"; 
            if (!System.IO.File.Exists(file)) {
                file = Application.dataPath + "/../../"+sc+"/Scenario/"+SecnarioTextName;
                if (!System.IO.File.Exists(file)) {
                    file = Application.dataPath + "/../../"+sc+"/data.dsm";
                    datafileflg=System.IO.File.Exists(file);
                }
            }
            if (System.IO.File.Exists(file)) {
                if (datafileflg) {
                    SecnarioTextName = "data";
                }
                fileflg = true;
                i=0;
            }
        }
            if (!fileflg) {
            // GameMaterial fallback for the encrypted file, using the same three candidates.
            file = Application.dataPath + "/../../GameMaterial/Scenario/"+SecnarioTextName+".dsm"; 
            if (!System.IO.File.Exists(file)) {
                file = Application.dataPath + "/../../GameMaterial/Scenario/"+SecnarioTextName;
                if (!System.IO.File.Exists(file)) {
                    file = Application.dataPath + "/../../GameMaterial/data.dsm";
                    datafileflg=System.IO.File.Exists(file);
                }
            }
            }
        // The whole file is read as Base64 text, decrypted with the fixed password literal, and
        // split into lines exactly as a plain file is.
        if (System.IO.File.Exists(file))
        {
            if (datafileflg) {
                SecnarioTextName = "data";
            }
            //read enc-file
            string recv;
            using (StreamReader sr = new StreamReader(file)) {
                recv = sr.ReadToEnd();
            }
            string res = DecryptString(recv, "pass");
            texts = res.Split(new string[]{"\r","\n"},System.StringSplitOptions.RemoveEmptyEntries);
            didreadnum = new int[texts.Length];
        }
        else {
            // With no scenario there is nothing to read; the old lines are not read again.
            Debug.Log("シナリオファイルが見つかりません。");
            // Empty arrays make GetShowText return an empty string at once, since text_num 0 is
            // not below a length of 0.
            texts = new string[0];
            didreadnum = new int[0];
        }
        }

        // Every line starts unread for the newly loaded file; QSaveQLoadScript's LoadDidRead is
        // then called after the reset.
        for (int i=0;i<didreadnum.Length;i++) {
            didreadnum[i] = 0;
        }
        QSaveQLoadScript.instanse.LoadDidRead();
    }
    /// <summary>  
    /// AES 256bit パスワードから復号化  
    /// </summary>  
    /// <param name="sourceString">復号化する文字（Base64）</param>  
    /// <param name="password">パスワード</param>  
    /// <returns>復号化された文字</returns>  
    public static string DecryptString(string sourceString, string password)
    {
        // RijndaelManaged defaults to a 256-bit key, a 128-bit block, CBC mode and PKCS7 padding,
        // so the derived key is 32 bytes and the IV is 16 bytes. Input that is not Base64 makes
        // FromBase64String throw a FormatException, and bad padding makes TransformFinalBlock
        // throw a CryptographicException; neither is caught here.
        RijndaelManaged rijndaelCSP = new RijndaelManaged();

        GenerateKeyFromPassword(password, rijndaelCSP.KeySize, out byte [] key, rijndaelCSP.BlockSize, out byte[] iv);
        rijndaelCSP.Key = key;
        rijndaelCSP.IV = iv;

                    // 復号化
        byte [] src = System.Convert.FromBase64String(sourceString);
        ICryptoTransform decryptor = rijndaelCSP.CreateDecryptor();
        // TransformFinalBlock decrypts the whole buffer in one call and strips the padding before
        // the bytes are decoded as UTF-8.
        byte [] destination = decryptor.TransformFinalBlock(src, 0, src.Length);
        decryptor.Dispose();
        return System.Text.Encoding.UTF8.GetString(destination);
    }

    /// <summary>  
    /// パスワードから共通鍵と初期化ベクトルを生成する  
    /// </summary>  
    /// <param name="password">基になるパスワード</param>  
    /// <param name="keySize">共通鍵のサイズ(bit)</param>  
    /// <param name="key">鍵</param>  
    /// <param name="blockSize">初期化ベクトルのサイズ(bit)</param>  
    /// <param name="iv">初期化ベクトル</param>  
    private static void GenerateKeyFromPassword(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
    {
        // パスワードから共通鍵を生成する  
        byte[] salt = Encoding.UTF8.GetBytes("saltは必ず8バイト以上");
        // PBKDF2 through Rfc2898DeriveBytes with 1000 iterations and a fixed salt. Key and IV come
        // from consecutive GetBytes calls on the same instance, so with a 256-bit key and 128-bit
        // block, derived bytes 0–31 form the key and bytes 32–47 the IV. Any file encrypted for
        // this reader must follow the same order.
        Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt);
        deriveBytes.IterationCount = 1000;
        // keySize and blockSize are given in bits, so dividing by 8 gives byte counts: 256 gives
        // 32, 128 gives 16.
        key = deriveBytes.GetBytes(keySize / 8);
        iv = deriveBytes.GetBytes(blockSize / 8);
    }

    public static int GetShowTextLength()
    {
        // Reports the current line's length plus changenum, then zeroes changenum so the
        // adjustment counts only once; text_num must index a line of texts.
        int ccn = changenum;
        changenum = 0;
        return texts[text_num].Length+ccn;
    }
    //インデックスを読み送る厨メソッド。一旦表示テキスト取り出し、インデックスプラス
    public static string GetShowText()
    {
        string stg=" ";
        string temp = "0";
        // Each pass examines texts[text_num]. Skipped lines and commands advance the index and
        // loop again; a text line breaks out to be returned, and wait, movie, choice and SceneEnd
        // lines return an empty string instead.
        while (true)
        { 
            // A command on the script's last line, such as a closing [end], leaves no line to read.
            if (text_num >= texts.Length)
            {
                return string.Empty;
            }
            stg = texts[text_num];
            // After ReadFile's split no stored line is empty, so the first character always
            // exists.
            string ts1 = stg.Substring(0, 1);   //1文字目取り出し
            Debug.Log("num="+text_num+" t="+texts[text_num]);
            // The line is marked read as soon as it is examined, whether it turns out to be text,
            // a command or a skipped line.
            didreadnum[text_num] = 1;
            // Reads the mark of the next line for the message window, where there is a next line.
            int r_num = text_num + 1 < didreadnum.Length ? didreadnum[text_num + 1] : 0;
            CreateMessageWindowGUIScript.instanse.didc = r_num;

            // Lines starting with ;, * , @ or / are neither shown nor executed, but SenarioJump
            // can still land on them because it compares whole lines.
            if (ts1.Equals(";")||ts1.Equals("*")||ts1.Equals("@")||ts1.Equals("/"))
            {
                text_num++;
                continue;
            }
            // Any line containing SceneEnd, command or not, is caught here while jumptarget is
            // set. The message window stops, the screen fades to black over 2 seconds, and a load
            // of SceneMode is queued behind a WaitTime of "3000". Without a jumptarget the line
            // falls through to the command branch below.
            if (stg.IndexOf("SceneEnd")!=-1) {
                if (jumptarget != string.Empty)
                {
                    CreateMessageWindowGUIScript.instanse.stopscenario ();
                    FadeInOutScript.StartAlphaFade(Color.black, false, 2f, 0f, () => 
                    {
                        blsw = true;
                    });
                    lebelname = "SceneMode";
                    acrossnow = true;
                    temp = "3000";
                
                    CreateMessageWindowGUIScript.instanse.WaitTime (temp);
                    return string.Empty;
                }
            }
            // Wait lines hide both windows and hand the extracted time string to the message
            // window; text_num stays on this line.
            if (stg.IndexOf("[wait time=")!=-1) {
                CreateMessageWindowGUIScript.instanse.show_msg_window = false;  //メッセージ画面の表示を消す
                CreateMessageWindowGUIScript.instanse.show_name_window = false;  //Name画面の表示を消す
                temp = WaitTimeCount (stg);
                CreateMessageWindowGUIScript.instanse.WaitTime (temp);
                return string.Empty;
            }
            // Example: [playmovie storage="op"] splits on space, = and quote into [playmovie,
            // storage, op and ], so the movie name is the third token. Music, voice and sound
            // effects are stopped, and WaitTime gets "9999999".
            if (stg.IndexOf("[playmovie")!=-1) {
                string[] str_array;
                char[] delimiterChars = {' ', '=','"'}; // 区切り文字
                str_array = stg.Split(delimiterChars,System.StringSplitOptions.RemoveEmptyEntries);
                CreateMessageWindowGUIScript.instanse.show_msg_window = false;  //メッセージ画面の表示を消す
                CreateMessageWindowGUIScript.instanse.show_name_window = false;  //Name画面の表示を消す
                CreateSoundScript.instanse.StopSound();
                CreateVoiceScript.instanse.StopVoice ();
                CreateSeScript.instanse.StopSE ();
                Sprite2DBGImageScript.instanse.PlayOpMovie(str_array[2]);
                temp = "9999999";
                CreateMessageWindowGUIScript.instanse.WaitTime (temp);
                return string.Empty;
            }
            // A choice. SelectDialog builds the dialog from this line through the next [s] and
            // leaves text_num on [s]. serectreturn then walks back to [SQ] and one line further,
            // and cpgreturn walks back to the nearest line containing [cpg and one line further.
            // Example: [cpg] at 10, text at 11, [SQ] at 12 and [s] at 14 end with text_num at 9.
            // Skip and auto are hidden, and WaitTime gets "0".
            if (stg.Equals("[SQ]"))
            {
                CreateMessageWindowGUIScript.instanse.show_skip = false;    //スキップとオート封印
                SelectDialog();
                serectreturn();
                cpgreturn();
                CreateMessageWindowGUIScript.instanse.WaitTime (temp);
                return string.Empty;
            }
            // Every [ and ] in the line is removed, not only the outer pair, before CheckProgram
            // parses it. The index then advances, so a jump that sets text_num onto a label
            // resumes on the line after that label.
            if (ts1.Equals("["))
            { // コマンド処理部分
                stg = stg.Replace("[", string.Empty);
                stg = stg.Replace("]", string.Empty);
                CheckProgram(stg);
                text_num++;
                continue;
            }
            else
            {
                // A text line is logged and returned. Half-width spaces become full-width U+3000
                // spaces in both the returned text and the log entry, and [r] is removed from the
                // log copy only.
                bool addlog = true;
                if (log_num < 0)
                {
                    log_num = 0;
                }
                stg = stg.Replace (" ", "\u3000");
                string t_last = stg.Replace ("[r]", string.Empty);
                t_last = t_last.Replace (" ", "\u3000");
                // Entries have the form OnNamet<name>OnMes<text>. An entry identical to the one
                // just before it is dropped and its slot set back to "empty", so reading the same
                // line twice in a row logs it once.
                logs [log_num] = "OnNamet" + LastName + "OnMes" + t_last;
                if (log_num>0) {
                    if (logs[log_num]==logs[log_num-1]) {
                        addlog=false;
                        logs [log_num]= "empty";
                    }
                }
                if (addlog) { 
                    log_num++;
                    // When an added line would make the 100th entry, entries 1–99 shift down to
                    // 0–98 and log_num is held at 99, so the oldest entry is discarded and the
                    // next line overwrites index 99. Index 99's voice flag and name are cleared
                    // after every added line.
                    if (log_num > 99)
                    {
                        for (int i = 0; i < 99; i++)
                        {
                            logs[i] = logs[i + 1];
                            logs_vs[i] = logs_vs[i + 1];
                            log_voice[i] = log_voice[i + 1];
                        }
                        log_num = 99;
                    }
                logs_vs[99] = 0;
                log_voice[99] = "empty";
                
                    // Only an entry that is the actual empty string triggers this shift, not one
                    // holding the "empty" marker.
                    if (logs[0]==string.Empty) {
                        for (int i=0;i<99;i++) {
                            logs [i] = logs [i + 1];
                            logs_vs [i] = logs_vs [i + 1];
                            log_voice [i] = log_voice [i + 1];

                        }
                        log_num = 1;
                    }
                }
                    Debug.Log("Last log_num="+log_num);
                if (log_num==0) {
                    log_num++;
                }
                    break;
                
            }
        }
        // For a text line, read marks are saved, the line is passed to SendLastText with any [r]
        // still in it, and the speaker name is cleared. [r] becomes a newline only in the returned
        // string, and text_num still points at this line.
        QSaveQLoadScript.instanse.SaveDidRead();
        QSaveQLoadScript.instanse.SendLastText(stg);
        LastName = string.Empty;
        if (stg.IndexOf("[r]") != -1)
        {
            stg = stg.Replace("[r]", "\n");
        }

        return stg;
    }
    //コマンドの分類
    private static void CheckProgram(string stg) {
        string[] str_array;
        char[] delimiterChars = {' ', '=','"'}; // 区切り文字
        // Straight and curly quotes become spaces, and the line is split on spaces, = and quotes.
        // Example: BG storage="room" time="500" gives BG, storage, room, time and 500, so values
        // sit at the even indices 2, 4, 6 and so on. Every command's tokens go to AutoSave before
        // dispatch.
        stg = stg.Replace('\'', ' ');
        stg = stg.Replace('"', ' ');
        stg = stg.Replace('“', ' ');
        stg = stg.Replace('”', ' ');
        str_array = stg.Split(delimiterChars,System.StringSplitOptions.RemoveEmptyEntries);

        QSaveQLoadScript.instanse.AutoSave(str_array);

        if (str_array [0].Equals ("BG")) {//背景指定
            Sprite2DBGImageScript.instanse.CutInOff();
            QSaveQLoadScript.instanse.SaveDidCG(str_array[2]);
            // Six or more tokens are ignored. Five pass the fifth token (the time) as the second
            // argument. Otherwise the background changes unless the name is "empty".
            if (str_array.Length>5) 
            {}
            else if (str_array.Length > 4)
                {
                
                Sprite2DBGImageScript.instanse.ChangeBG(str_array[2],str_array[4]);
            } else if (str_array.Length > 1 && str_array[2]!="empty")
            {
                Sprite2DBGImageScript.instanse.ChangeBG(str_array[2],false);
            }

        } else if (str_array [0].Equals ("lbox")) {//レターボックス
            // Six spellings of on and true turn the letterbox on; any other value turns it off.
            if (str_array[1].Equals ("on") || str_array[1].Equals ("ON") || str_array[1].Equals ("On") || str_array[1].Equals ("true") || str_array[1].Equals ("TRUE") || str_array[1].Equals ("True")) {
                Sprite2DBGImageScript.instanse.LetBoxOn ();
                lb_switch = true;
            } else {
                lb_switch = false;
                Sprite2DBGImageScript.instanse.LetBoxOff ();
            }
        
        
        
        } else if (str_array [0].Equals ("CutBG")) {
            Sprite2DBGImageScript.instanse.CutInOn (str_array [2]);
        
        } else if (str_array [0].Equals ("CutOff")) {
            Sprite2DBGImageScript.instanse.CutInOff ();
        
        } else if (str_array [0].Equals ("Event")) {
            // Tokens are read by position: [2] is the image, [4] and [6] are flags and [8] is an
            // optional time, so the command needs at least seven tokens. When [6] is true the
            // background first turns white. With more than eight tokens the image changes using
            // the time in [8]; otherwise a true [4] shows the image and plays the event movie
            // named by [6].
            Sprite2DBGImageScript.instanse.CutInOff ();
            if (str_array[6]=="true"||str_array[6]=="True"||str_array[6]=="TRUE") {
                Sprite2DBGImageScript.instanse.ChangeBG ("white", false);
            }
            if (str_array.Length>8) {
                QSaveQLoadScript.instanse.SaveDidCG(str_array[2]);
                Sprite2DBGImageScript.instanse.ChangeBG(str_array[2], str_array[8]);
            } else if (str_array[4]=="true"||str_array[4]=="True"||str_array[4]=="TRUE"){
                QSaveQLoadScript.instanse.SaveDidCG(str_array[2]);
                Sprite2DBGImageScript.instanse.ChangeBG(str_array[2],false);
                Sprite2DBGImageScript.instanse.PlayEventMovie(str_array[6]);
            }
            else
            {
                QSaveQLoadScript.instanse.SaveDidCG(str_array[2]);
                Sprite2DBGImageScript.instanse.ChangeBG(str_array[2],false);
            }
        } else if (str_array [0].Equals ("FG")) {
            // Token [2], the image, and token [4] go to the sprite slot named in [6], compared
            // without regard to case: C, L, R, LL or RR. Each name is tested separately, and an
            // unknown name shows nothing.
            if (string.Compare("C", str_array[6], true) == 0) {
                Sprite2DTestScript.instanseC.ShowFGImage (str_array[2], str_array[4]);
            }
            if (string.Compare("LL", str_array[6], true) == 0) {
                Sprite2DTestScript.instanseLL.ShowFGImage (str_array[2], str_array[4]);
            }
            if (string.Compare("RR", str_array[6], true) == 0) {
                Sprite2DTestScript.instanseRR.ShowFGImage (str_array[2], str_array[4]);
            }
            if (string.Compare("L", str_array[6], true) == 0) {
                Sprite2DTestScript.instanseL.ShowFGImage (str_array[2], str_array[4]);
            }
            if (string.Compare("R", str_array[6], true) == 0) {
                Sprite2DTestScript.instanseR.ShowFGImage (str_array[2], str_array[4]);
            }
        } else if (str_array [0].Equals ("FO")) {
            // ALL hides all five slots; A hides only C, L and R.
            if (string.Compare("C", str_array[2], true) == 0) {
                Sprite2DTestScript.instanseC.HideFGImage ();
            }
            if (string.Compare("LL", str_array[2], true) == 0) {
                Sprite2DTestScript.instanseLL.HideFGImage ();
            }
            if (string.Compare("RR", str_array[2], true) == 0) {
                Sprite2DTestScript.instanseRR.HideFGImage ();
            }
            if (string.Compare("L", str_array[2], true) == 0) {
                Sprite2DTestScript.instanseL.HideFGImage ();
            }
            if (string.Compare("R", str_array[2], true) == 0) {
                Sprite2DTestScript.instanseR.HideFGImage ();
            }
            if (string.Compare("ALL", str_array[2], true) == 0) {
                Sprite2DTestScript.instanseC.HideFGImage ();
                Sprite2DTestScript.instanseLL.HideFGImage ();
                Sprite2DTestScript.instanseRR.HideFGImage ();
                Sprite2DTestScript.instanseL.HideFGImage ();
                Sprite2DTestScript.instanseR.HideFGImage ();
            }
            if (string.Compare("A", str_array[2], true) == 0) {
                Sprite2DTestScript.instanseC.HideFGImage ();
                Sprite2DTestScript.instanseL.HideFGImage ();
                Sprite2DTestScript.instanseR.HideFGImage ();
            }
        } else if (str_array [0].Equals ("t_move")) {
            // The action comes from token [3], not [4]; a slot of "empty" does nothing.
            string mChar = str_array[2];
            if (mChar!="empty") {
            if (string.Compare("C", mChar, true) == 0) {
                Sprite2DTestScript.instanseC.MoveAction (str_array[3]);
            }
            if (string.Compare("LL", mChar, true) == 0) {
                Sprite2DTestScript.instanseLL.MoveAction (str_array[3]);
            }
            if (string.Compare("RR", mChar, true) == 0) {
                Sprite2DTestScript.instanseRR.MoveAction (str_array[3]);
            }
            if (string.Compare("L", mChar, true) == 0) {
                Sprite2DTestScript.instanseL.MoveAction (str_array[3]);
            }
            if (string.Compare("R", mChar, true) == 0) {
                Sprite2DTestScript.instanseR.MoveAction (str_array[3]);
            }

            }
        } else if (str_array [0].Equals ("plbgm")) {
            CreateSoundScript.instanse.LoadSoundIn (str_array [2]);
        } else if (str_array [0].Equals ("stbgm")) {
            CreateSoundScript.instanse.StopSound ();

        } else if (str_array [0].Equals ("ps")) {
            CreateSeScript.instanse.LoadSE (str_array [2]);
        } else if (str_array [0].Equals ("stse")) {
            CreateSeScript.instanse.StopSE ();

        } else if (str_array [0].Equals ("psl")) {
            CreateLoopSeScript.instanse.LoadSE (str_array [2]);
        } else if (str_array [0].Equals ("stsel")) {
            CreateLoopSeScript.instanse.StopSE ();

        } else if (str_array [0].Equals ("pv")) {
            // The voice is recorded at log_num, the slot the next text line will fill, so the
            // backlog ties the voice to that line.
            logs_vs[log_num] = 1;
            log_voice[log_num] = str_array [2];
            CreateVoiceScript.instanse.LoadSound (str_array [2]);
        } else if (str_array [0].Equals ("OnName")) {
            // The name is shown at once and also kept for the next backlog entry.
            LastName = str_array [2]; 
            CreateMessageWindowGUIScript.instanse.ShowName (str_array [2]);
        } else if (str_array [0].Equals ("cpg1")) {
            CreateMessageWindowGUIScript.instanse.show_name_window = false;  //Name画面の表示を消す
        } else if (str_array [0].Equals ("cpg")) {
            CreateMessageWindowGUIScript.instanse.show_name_window = false;  //Name画面の表示を消す
        } else if (str_array [0].Equals ("cpgQ")) {
            
        } else if (str_array [0].Equals ("OnMes")) {
            CreateMessageWindowGUIScript.instanse.show_msg_window = true;  //メッセージ画面を表示
            CreateMessageWindowGUIScript.instanse.show_name_window = false;  //Name画面の表示を消す
        } else if (str_array [0].Equals ("jump")) {
            // target= moves text_num to the line equal to the value. storage= loads another file
            // from index 0 and may be followed by target=. Without a target, GetShowText's
            // increment after this command moves reading to index 1 of the new file.
            if (str_array.Length >= 3) {
                if (str_array [1] == "target")
                {
                    SenarioJump (str_array [2]);
                }
                if (str_array [1] == "storage")
                {
                    SecnarioTextName = str_array [2];
                    text_num = 0;
                    ReadFile ();
                    if (str_array.Length >= 5) {
                        if (str_array [3] == "target")
                        {
                            SenarioJump (str_array [4]);
                        }
                
                    }
                }
            }
        } else if (str_array [0].Equals ("SQ")) {
            SelectDialog ();
        } else if (str_array [0].Equals (";//")) {
            
        } else if (str_array [0].Equals (";")) {
            
        } else if (str_array [0].Equals ("end")) {
            // end, badend and Ending_SetUp follow one pattern: hide both windows, stop the message
            // window, and fade to black over 2 seconds with blsw set when the fade finishes.
            // acrosstimer is set to 0 so the next Update loads the target scene. end goes to
            // EndingScene, badend goes to GameTitle with the voice stopped, and Ending_SetUp saves
            // the ending flag in [2] before going to EndingScene.
            CreateMessageWindowGUIScript.instanse.show_msg_window = false; //メッセージ画面の表示を消す
            CreateMessageWindowGUIScript.instanse.show_name_window = false; //Name画面の表示を消す
            CreateMessageWindowGUIScript.instanse.stopscenario();
            CreateMessageWindowGUIScript.instanse.callbk();
            FadeInOutScript.StartAlphaFade(Color.black, false, 2f, 0f, () => {
                blsw = true;
            });
            lebelname = "EndingScene";
            acrosstimer = 0.0F;
            acrossnow = true;
            
        } else if (str_array [0].Equals ("badend")) {
            CreateMessageWindowGUIScript.instanse.show_msg_window = false; //メッセージ画面の表示を消す
            CreateMessageWindowGUIScript.instanse.show_name_window = false; //Name画面の表示を消す
            CreateMessageWindowGUIScript.instanse.stopscenario();
            CreateMessageWindowGUIScript.instanse.callbk();
            FadeInOutScript.StartAlphaFade(Color.black, false, 2f, 0f, () => {
                blsw = true;
            });
            lebelname = "GameTitle";
            acrosstimer = 0.0F;
            acrossnow = true;
            CreateVoiceScript.instanse.StopVoice ();

        } else if (str_array [0].Equals ("Ending_SetUp")) {
            CreateMessageWindowGUIScript.instanse.show_msg_window = false;  //メッセージ画面の表示を消す
            CreateMessageWindowGUIScript.instanse.show_name_window = false;  //Name画面の表示を消す
            QSaveQLoadScript.instanse.EndingFlgSave(str_array [2]);
            CreateMessageWindowGUIScript.instanse.stopscenario ();
            CreateMessageWindowGUIScript.instanse.callbk();
            FadeInOutScript.StartAlphaFade(Color.black, false, 2f, 0f, () => {
                blsw = true;
            });
            lebelname = "EndingScene";
            acrosstimer = 0.0F;
            acrossnow = true;

        } else if (str_array [0].Equals ("clif")) {
            // Token [2] is the ending-flag name that decides whether the block up to [endif] is
            // skipped.
            ConditionalClesrBranch (str_array [2]);
        }else if (str_array [0].Equals ("if")) {
            // The condition is parsed again from the raw line at text_num, not from these tokens.
            ConditionalBranch ();
        }else if (str_array [0].Equals ("endif")) {
        //  条件分岐終了 
     
        } else if (str_array [0].Equals ("compare3")) {
            //比較Endif
            VariableCompare();
        }else if (str_array [0].Equals ("s")) {
            // Stops the message window; text_num still advances in GetShowText afterwards.
            CreateMessageWindowGUIScript.instanse.stopscenario ();
        } else if (str_array [0].Equals ("SceneEnd")) {
            if(jumptarget!=string.Empty)
            {
                CreateMessageWindowGUIScript.instanse.WaitTime("1000");
            FadeInOutScript.StartAlphaFade(Color.black, false, 2f, 0f, () => 
                {
                    blsw = true;
                });
                lebelname = "SceneMode";
                acrossnow = true;
                Resources.UnloadUnusedAssets(); 
            }
            else
            {
                // Without a jumptarget, the scene name in [2] is recorded through SaveDidScene.
                QSaveQLoadScript.instanse.SaveDidScene(str_array[2]);

            }
        } else if (str_array [0].Equals ("wait")) {
        } else if (str_array [0].Equals ("DQ")) {
        } else if (str_array [0].Equals ("eval")) {
            // VariableOperate parses the raw line at text_num again rather than these tokens.
            VariableOperate();
        } else if (str_array [0].Equals ("sysbtopt")) {
        
        } else
        {
            if (str_array[0].Equals("position"))
            {

            }
            else
            {
                if (str_array[0].Equals("wm"))
                {

                    Debug.Log("call");
                }
                else
                {
                    if (str_array[0].Equals("current"))
                    {

                    }
                    else
                    {
                        // A command not recognised above is logged with its tokens joined by
                        // spaces and otherwise ignored.
                        string err = string.Empty;
                        for (int i = 0; i < str_array.Length; i++)
                        {
                            err += str_array[i];
                            err += " ";
                        }
                        Debug.Log("error : " + err);
                    }
                }
            }
        }
    }

    public static void ReadFileLoad() {
        // Reads the file again under the current SecnarioTextName; text_num is not changed.
        ReadFile();
    }

    public static string StnReturn() {
        return SecnarioTextName;
    }
    public static void StnBring(string scn) {
        SecnarioTextName = scn;
    }
    //参照位を1つ戻す
    public static void ShowTextNumMinas () {
        text_num--;
    }
    public static void ShowTextNumPlus () {
        // Moves to the next line; GetShowText does not advance past the text line it returns.
        text_num++;
    }

    //ログの取得
    public static int ShowLogLength() {
        // Entries fill from index 0 upward, so log_num is also the number of filled entries.
        return log_num;
    }
    public static string ShowLog(int num) {
        // num must lie in 0–99.
        return logs[num];
    }
    public static int ShowLogi(int num) {
        return logs_vs[num];
    }
    public static string ShowLogv(int num) {
        return log_voice[num];
    }
    public static int ReturnTextNum() {
        return text_num;
    }
    public static bool Lbox_sw() {
        return lb_switch;
    }
    public static void Lbox_sw(bool lsw) {
        lb_switch = lsw;
    }

    public static void SendTextNum(int sendnum) {
        // Sets the current line directly, with no range check.
        text_num = sendnum;
    }

    /// <summary>
    /// Walks back from text_num to the nearest [SQ] line and stops one line before it. An [SQ] must
    /// exist at or before the start, or the index drops below 0 and the array access throws.
    /// </summary>
    private static void serectreturn() {
        while (true)
        {
            if (texts[text_num].Equals("[SQ]"))
            {
                break;
            }
            text_num--;
        }
        text_num--;
    }

    private static void cpgreturn()
    {
        Debug.Log("tn1=" + text_num);
        while (true)
        {
            // Matches any line containing [cpg, so [cpg], [cpg1] and [cpgQ] all qualify.
            if (texts[text_num].IndexOf("[cpg") != -1 )
            {
                break;
            }
            text_num--;
        }
        text_num--;
        Debug.Log("tn2="+text_num);
    }

    //読み込んだ文字のインデックス数を文字列として送る
    public static string[] SenddidreadNum() {
        // Marks become the strings "0" or "1" for saving.
        string[] readmarks = new string[didreadnum.Length];
        for (int i = 0; i < didreadnum.Length; i++)
        {
            readmarks[i] = string.Empty + didreadnum[i];
        }
        return readmarks;
    }

    public static void SendDidLoadData(string[] readedcom) {
        // Copies only as many marks as both arrays hold, so a save from a longer or shorter script
        // fills just the overlap and leaves the rest as they were. A non-numeric entry makes
        // int.Parse throw.
        for (int i = 0; i < readedcom.Length && i < didreadnum.Length; i++)
        {
            didreadnum[i] = int.Parse(readedcom[i]);
        }
    }

    public static int[] SendVNum() {
        // Arrays are reference types, so the caller receives the live table, not a copy.
        return VariableNum;
    }

    public static string[] SendVName()
    {
        return VariableName;
    }

    public static void CatchVNum(int[] num)
    {
        // The given array replaces the table outright, so later reads and writes go to the
        // caller's array.
        VariableNum = num;
    }

    public static void CatchVName(string[] name)
    {
        VariableName = name;
        Debug.Log("CatchVNum");
    }

    public static void resetlog() {
        // Same clearing as in Start: every slot is set to the "empty" marker and the counter goes
        // back to 0.
        for (int i = 0; i < 100; i++)
        {
            logs_vs[i] = 0;
            logs[i]= "empty";
            log_voice[i] = "empty";
        }
        log_num = 0;
        Debug.Log("ResetLog");
    }

    public static void SenarioJump(string stg) {
        int i = 0;
        Debug.Log("jump t="+stg);
        // Searches from the top for the first line exactly equal to stg, including any leading *
        // or brackets; when no line matches, text_num is left unchanged.
        for (; i < texts.Length; i++) {
            if (texts[i].Equals(stg)) {
                text_num = i;
                break;
            }
        }
        Debug.Log("jump sarch end");
    }

    private static void SelectDialog() {
        // Collects the lines from text_num up to and including the first [s] and hands them to
        // CreateDialog with their count. Example: text_num 12 with [s] at 14 gives End 15 and
        // three lines. text_num ends on the [s] line, and an [s] must follow or the scan runs past
        // the end of texts.
        int Start = text_num;
        int End = text_num;
        int count = 0;
        while (true)
        {
            if (texts[End].Equals("[s]")) {
                End++;
                break;
            }
            End++;
        }

        //テキトーダイアログの生成
        string[] jumptext = new string[End-Start];
        for (int i = Start; i < End; i++) {
            jumptext[count] = texts[i];
            count++;
        }
        jumpstg = CreateDialogScript.instanse.CreateDialog(count, jumptext);
        CreateMessageWindowGUIScript.instanse.Callselectdialog(jumpstg);
        text_num = End - 1;
    }

    private static void ConditionalClesrBranch(string name) {
        // When the named ending flag is not set, text_num moves forward to the first [endif] from
        // this line, and GetShowText's increment resumes after it. When the flag is set nothing
        // changes, so the lines up to [endif] run. The first [endif] ends the skip, so blocks
        // cannot nest.
        int jumpnum = text_num;
        if (!QSaveQLoadScript.instanse.ChackEndingFlg(name)) {
            while (true)
            {
                if (texts[jumpnum].Equals("[endif]"))
                {
                    text_num = jumpnum;
                    break;
                }
                jumpnum++;
            }
        }
    }

    private static void VariableCompare() {
        // Tokens 1–3 name three variables. Reading continues when the first value is strictly
        // greater than both others. Otherwise the scan jumps to [com2] when the third beats the
        // second, or to [com1] when the second is at least the third. Example: 5, 2, 7 goes to
        // [com2]; 4, 4, 4 goes to [com1].
        int jumpnum = text_num;
        string[] str_array;
        char[] delimiterChars = {' ', '='}; // 区切り文字
        string temp = texts[text_num];
        temp = temp.Replace("[eval exp=\"", string.Empty);
        temp = temp.Replace("\"]", string.Empty);
        temp = temp.Replace("+", string.Empty);
        temp = temp.Replace("-", string.Empty);
        str_array = temp.Split(delimiterChars,System.StringSplitOptions.RemoveEmptyEntries);

        int chakenum1 = VariableNamechack(str_array[1]);
        int chakenum2 = VariableNamechack(str_array[2]);
        int chakenum3 = VariableNamechack(str_array[3]);

        if (VariableNum[chakenum2] < VariableNum[chakenum3]) {
            if (VariableNum[chakenum3] < VariableNum[chakenum1]) {
                //1が一番大きい
            } else {
                while (true)
                {
                    if (texts[jumpnum].Equals("[com2]"))
                    {
                        text_num = jumpnum;
                        break;
                    }
                    jumpnum++;
                }
            }
        } else {
            if (VariableNum[chakenum2] < VariableNum[chakenum1]) {
                //1が一番大きい
            } else {
                while (true)
                {
                    if (texts[jumpnum].Equals("[com1]"))
                    {
                        text_num = jumpnum;
                        break;
                    }
                    jumpnum++;
                }
            }
        }
    }

    //条件分岐を実行→ジャンプ先へ
    private static void ConditionalBranch() {
        // A false condition moves text_num to the first [endif] at or after this line, and a true
        // one leaves it so the block runs; the first [endif] closes the block.
        int jumpnum = text_num;

        if (!Conditional()) {
            while (true)
            {
                if (texts[jumpnum].Equals("[endif]"))
                {
                    text_num = jumpnum;
                    break;
                }
                jumpnum++;
            }
        }
    }
    //条件式が成立するか判定。成立したらtrue,でなければfalse
    private static bool Conditional() {
        string[] str_array;
        char[] delimiterChars = {' ', '='}; // 区切り文字
        int comparenum = 0;
        string temp = texts[text_num];
        bool r = false;
        // The operator is replaced by a space before splitting, e.g. [if exp="f>=3"] becomes "f",
        // "3". The operator itself is then found by testing the original line.
        temp = temp.Replace("[if exp=\"", string.Empty);
        temp = temp.Replace("\"]", string.Empty);
        temp = temp.Replace("<", " ");
        temp = temp.Replace(">", " ");
        temp = temp.Replace("==", " ");
        temp = temp.Replace("=", string.Empty);
        str_array = temp.Split(delimiterChars,System.StringSplitOptions.RemoveEmptyEntries);
        int chakenum = VariableNamechack(str_array[0]);//0
        // Only a name already in the table is compared, so an unknown name leaves the result
        // false. The tests run in the order ==, <=, <, >=, >, =, so a two-character operator wins
        // over its one-character prefix: f<=3 matches <= before <.
        if (chakenum < 200) {
            comparenum = int.Parse(str_array[1]);
            if (texts[text_num].Contains("=="))
            {
                if (VariableNum[chakenum] == comparenum)
                {
                    r = true;
                }
            }
            else if (texts[text_num].Contains("<="))
            {
                if (VariableNum[chakenum] <= comparenum)
                {
                    r = true;
                }
            }
            else if (texts[text_num].Contains("<"))
            {
                if (VariableNum[chakenum] < comparenum)
                {
                    r = true;
                }
            }
            else if (texts[text_num].Contains(">="))
            {
                if (VariableNum[chakenum] >= comparenum)
                {
                    r = true;
                }
            }
            else if (texts[text_num].Contains(">"))
            {
                if (VariableNum[chakenum] > comparenum)
                {
                    r = true;
                }
            }
            else if (texts[text_num].Contains("="))
            {
                if (VariableNum[chakenum] == comparenum)
                {
                    r = true;
                }
            }
        }
        return r;
    }

    //念のときの初期化
    private void ResetVariable() {
        // Clears the first 200 entries of both tables; VariableNum's entries 200–399 are not
        // touched here.
        Debug.Log("ResetVariable");
        for (int i = 0; i < 200; i++) {
            VariableNum[i] = 0;
            VariableName[i] = "empty";
        }
    }

    //条件分岐の値を増減
    private static void VariableOperate() {
        // Plus and minus signs are stripped before splitting, so [eval exp="f+=2"] gives f and 2,
        // and the operator is taken from the raw line. Any + means add, any - means subtract, and
        // otherwise the value is assigned. Example: with f at 5, f-=2 leaves 3. A new name starts
        // at the value, or its negative for -=, and a result of 1000 changes nothing.
        string[] str_array;
        char[] delimiterChars = {' ', '='}; // 区切り文字
        int valuenum = 0;
        string temp = texts[text_num];
        temp = temp.Replace("[eval exp=\"", string.Empty);
        temp = temp.Replace("\"]", string.Empty);
        temp = temp.Replace("+", string.Empty);
        temp = temp.Replace("-", string.Empty);
        str_array = temp.Split(delimiterChars,System.StringSplitOptions.RemoveEmptyEntries);
        int chakenum = VariableNamechack(str_array[0]);//0

        if (texts[text_num].Contains("+=") || texts[text_num].Contains("+")) {
            if (chakenum != 1000) {
                // A result of 200 or more is a new name, stored in the free slot it points at.
                if (chakenum < 200) {
                    valuenum = int.Parse(str_array[1]);
                    VariableNum[chakenum] = VariableNum[chakenum] + valuenum;
                } else {
                    VariableName[chakenum - 200] = str_array [0];
                    valuenum = int.Parse(str_array[1]);
                    VariableNum[chakenum - 200] = valuenum;
                }
            }
        } else if (texts[text_num].Contains("-=") || texts[text_num].Contains("-")) {
            if (chakenum != 1000) {
                if (chakenum < 200) {
                    valuenum = int.Parse(str_array[1]);
                    VariableNum[chakenum] = VariableNum[chakenum] - valuenum;
                } else {
                    VariableName[chakenum - 200] = str_array [0];
                    valuenum = int.Parse(str_array[1]);
                    VariableNum[chakenum-200] =-valuenum;
                }
            }
        } else if (texts[text_num].Contains("=")) {
            if (chakenum != 1000) {
                if (chakenum < 200) {
                    valuenum = int.Parse(str_array[1]);
                    VariableNum[chakenum] = valuenum;
                } else {
                    VariableName[chakenum - 200] = str_array [0];
                    valuenum = int.Parse(str_array[1]);
                    VariableNum[chakenum-200] =valuenum;
                }
            }
        }
    }

    //変数の数値取り出し
    private static int VariableNamechack(string stg) {
        // Returns the index 0–199 of an existing name, otherwise 200 plus the first "empty" slot
        // so that callers can tell a new name from an existing one, and 1000 when no slot is free.
        // Example: with slots 0–2 used and x unknown, the result is 203.
        for (int i = 0; i < 200; i++) {
            if (VariableName[i].Equals(stg)) {
                return i;
            }
        }
        for (int i = 0; i < 200; i++) {
            if (VariableName[i].Equals("empty")) {
                return i+200;
            }
        }
	//空きがない
        return 1000;
    }

    private static string WaitTimeCount(string time) {
        string rt =time;
        string[] str_array;
        char[] delimiterChars = {' ', '='}; // 区切り文字
        // Example: [wait time="1500"] loses ] and quotes, then splits into [wait, time and 1500,
        // so the third token is returned as the time string.
        rt = rt.Replace("]", string.Empty);
        rt = rt.Replace('\'', ' ');
        rt = rt.Replace('"', ' ');
        rt = rt.Replace('“', ' ');
        rt = rt.Replace('”', ' ');
        str_array = rt.Split(delimiterChars,System.StringSplitOptions.RemoveEmptyEntries);
        return str_array[2];
    }

    void OnGUI() {
        // Lower GUI.depth values draw on top, so elements with depth below 1 appear over this
        // overlay; once blsw is set, the black texture covers the whole screen on every GUI pass.
        GUI.depth = 1;
        if (blsw) {
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height),this.bgblack);
        }
    }
}
