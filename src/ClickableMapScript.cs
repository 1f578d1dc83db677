/*
 * Runs a clickable image menu in Unity. Layered images are loaded from the numbered patch folders
 * or the base material folder, and a color-key image supplies a palette of region colors. A pick
 * image is sampled under the mouse to find which region is hovered. Region rectangles come from a
 * text file, and hovered or flagged regions are cleared or dimmed in the overlay texture so the
 * underlay drawn beneath shows through. Update runs the hover test, a fade state machine and
 * fullscreen tracking, OnGUI draws the layers with letterbox offsets, and static helpers locate,
 * decrypt and load files.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Linq;
using System.Security.Cryptography;

public class ClickableMapScript : MonoBehaviour {
	/// <summary>
	/// Number of t2d slots. Slot 1 is the overlay that gets cleared, 2 the pick image sampled under
	/// the mouse, 3 the underlay, 4 the color key, and 5 and 6 the CG layers.
	/// </summary>
	private int size = 10;
	/// <summary>
	/// One more than the number of palette colors found in the color key. It starts at 1 for an
	/// empty palette and can reach at most 51, because colorval has 50 slots.
	/// </summary>
	private int colornum = 1;
	/// <summary>
	/// State for Update: 3 polls the hover region, 4/5 and 8/9 are fade sequences, and 6 waits and
	/// then loads lebelname.
	/// </summary>
	private int typenum;
	private int jumpnum;
	/// <summary>
	/// Index in colorval of the color under the mouse. 0 means outside the pick image, no palette
	/// match, or a match on the first palette color.
	/// </summary>
	private int ncn;
	private Texture2D bgblack;
	private string mapnumtxt = "";
	/// <summary>
	/// Number shown as a label near region 35; it stays -1 until GetParsent sets it.
	/// </summary>
	private int parnum = -1;
	private GUIStyle fstyle = new GUIStyle();
	private int[] map_flag_num = new int[46];
	private string lebelname = "";
	private Vector2[] pos = new Vector2[60];
	/// <summary>
	/// Palette of distinct colors from the color key, in first-seen scan order; the index doubles
	/// as the region number used for colpos.
	/// </summary>
	private Color[] colorval = new Color[50];
	private float acrosstimer = 1.0f;
	/// <summary>
	/// Config values from GetConflg. Each value picks which region of a pair or quartet is cleared.
	/// Entry 6 is also rewritten from the fullscreen state.
	/// </summary>
	private int[] conflg = new int[10];
	
	public Texture2D[] t2d;
	private Texture2D[] sdthum;
	private string[] texts;
	private string[] text;
	private string[] adPosText;
	private string[] sdtext;
	private string[] savetext;
	private int mapnum,text_num;
	private bool acrossnow,ClicMapSwitch=false,SaveLoadSwitch,RecallSwitch,ConfigSwitch,CGsw;
	private int heroine_num;
	private int selectmapnum;
	private int cfwcnt;
	private int FirstResetSwitchCount = 5;
	private int pagenum = 1,CountResetMemory;
	private bool Gfrom;
	
	/// <summary>
	/// Recall flags read at (pagenum-1)*20 + slot, with slot 1..20, so each page covers 20 entries.
	/// </summary>
	private int[] samnesw = new int[200];
	
	/// <summary>
	/// Region rectangles in overlay pixel coordinates with a bottom-left origin, indexed like
	/// colorval and filled from the map position file.
	/// </summary>
	private Rect[] colpos = new Rect[50];
	private string NowFileName="",NowPictName="";
	private float feedcnt;
	
	private bool oldFscreen;
	/// <summary>
	/// Letterbox offsets in project units: added when drawing and subtracted from the mouse
	/// position, so both stay in project space.
	/// </summary>
	private float winaspx;
	private float winaspy;
	
	private GUIStyle[] style = new GUIStyle[11];
	
	/// <summary>
	/// Placeholder values; Awake replaces all three from PlayerPrefs.
	/// </summary>
	private int prj_sizex = 1280;
	private int prj_sizey= 720;
	private int prj_size = 1;
	
	private static Texture2D clear;
	
	//インスタンス化用
	public static ClickableMapScript instanse = null;

	void Awake(){
		//始めてインスタンス化する
		instanse = this;
		
		// PlayerPrefs.GetInt returns 0 for a missing key, so unstored settings become 0 rather
		// than these initializers.
		prj_sizex = PlayerPrefs.GetInt ("prj_sizex");
		prj_sizey = PlayerPrefs.GetInt ("prj_sizey");
		prj_size  = PlayerPrefs.GetInt("prj_size");
		
		oldFscreen = Screen.fullScreen;
		// Computes a letterbox offset only in fullscreen. prj_size 1 compares against 16:9. For
		// example, on 1920x1200 with 1280x720: 1200*16 > 1920*9, so h = 1280*1200/1920 = 800 and
		// winaspy = (800-720)/2 = 40.
		if(Screen.fullScreen){
			if(prj_size == 1){
				if(Screen.currentResolution.height * 16 > Screen.currentResolution.width * 9){
					float w = prj_sizex*Screen.currentResolution.height;
					float h = w/Screen.currentResolution.width;
					winaspy = (h-prj_sizey)/2;
				}else{
					float h = prj_sizey*Screen.currentResolution.width;
					float w = h/Screen.currentResolution.height;
					winaspx = (w-prj_sizex)/2;
				}
			}else if(prj_size == 2){
				// prj_size 2 runs the same calculation against 4:3; any other value leaves both
				// offsets at 0.
				if(Screen.currentResolution.height * 4 > Screen.currentResolution.width * 3){
					float w = prj_sizex*Screen.currentResolution.height;
					float h = w/Screen.currentResolution.width;
					winaspy = (h-prj_sizey)/2;
				}else{
					float h = prj_sizey*Screen.currentResolution.width;
					float w = h/Screen.currentResolution.height;
					winaspx = (w-prj_sizex)/2;
				}
			}
		}
		
		
		ClicMapSwitch = false;
		// Must run before ResetData, because ResetData loads the base palette through LastNum,
		// which this sets.
		PatchFileSarch();
		ResetData();
	}
	
	/// <summary>
	/// Creates empty placeholder textures so later draws and size checks don't hit null slots. It
	/// then builds the two 1x1 solid textures and a default palette.
	/// </summary>
	private void ResetData(){
		t2d = new Texture2D[size];
		for(int i=0;i<size;i++){
			t2d[i] = new Texture2D(0,0);
		}
		sdthum = new Texture2D[4];
		for(int i=0;i<4;i++){
			sdthum[i] = new Texture2D(0,0);
		}
		for(int i= 0;i<50;i++){
			colpos[i] = new Rect(00f,00f,00f,00f);
		}
		fstyle.fontSize = 16;
		fstyle.richText = true;
		fstyle.wordWrap = true;
		fstyle.alignment = TextAnchor.UpperLeft;
		fstyle.normal.textColor = Color.white;
		
		clear = new Texture2D(1, 1);
		clear.SetPixel(0, 0, new Color(0, 0, 0, 0));
		clear.Apply();
		
		bgblack = new Texture2D(1,1);
		bgblack.SetPixel(0, 0, new Color(0, 0, 0, 1));
		bgblack.Apply();
		
		// Loads the system base color key into slot 4 and builds the palette. At this point
		// NowPictName is still empty.
		ResetColorval();
	}
	
	// Use this for initialization
	void Start () {
		// pos starts at zero, so the first three entries become just the letterbox offset.
		for(int i=0;i<3;i++){
			pos[i].x += winaspx;
			pos[i].y += winaspy;
		}
		
		typenum = 3;
		// All 11 styles get size 22. Style 1 is then rebuilt as the centered 32-point style used
		// for the parnum label.
		for(int i=0;i<11;i++){
			style[i] = new GUIStyle();
			style[i].fontSize = 22;
		}
		
		savetext = new string[10];
		for(int i = 0;i<10;i++){
			savetext[i] = "";
		}
		sdtext = new string[10];
		for(int i = 0;i<10;i++){
			sdtext[i] = "";
		}
		
		style[0].normal.textColor = Color.white;
		
		
		style[1] = new GUIStyle();
		style[1].fontSize = 32;
		style[1].richText = true;
		style[1].wordWrap = false;
		style[1].alignment = TextAnchor.MiddleCenter;
		style[1].normal.textColor = Color.white;
		
		PlayerPrefs.SetString("map", "1");
		mapnumtxt = "";
		mapnum = 0;
	}
	
	public void StopMap(){
		acrossnow = false;
	}
	
	public void StopAllMap(){
		ClicMapSwitch = false;
		acrossnow = false;
	}
	
	/// <summary>
	/// Returns the hovered region only while a map is active and acrossnow is false; otherwise 0.
	/// </summary>
	public int RetMapnum(){
		if(ClicMapSwitch && !acrossnow){
			return ncn;
		}else{
			return 0;
		}
	}
	
	//地図背景切り替え
	public void SetClicMap(string filename,string picname){
		// Deactivates the map first, so a failed load leaves it off. All four Set*ClicMap methods
		// share this sequence and differ only in which mode flag they set.
		bool pasd0 = false;
		ClicMapSwitch = false;
		RecallSwitch = false;
		SaveLoadSwitch = false;
		ConfigSwitch = false;
		// The base, _p (pick) and _t (underlay) images must all exist in a patch or base folder,
		// as .png or .psm.
		if(SarchPic(filename,picname) && SarchPic(filename,picname+"_p") && SarchPic(filename,picname+"_t")){
			NowFileName = filename;
			NowPictName = picname;
			t2d[1] = LoadTexture2D(filename,picname);
			t2d[2] = LoadTexture2D(filename,picname+"_p");
			t2d[3] = LoadTexture2D(filename,picname+"_t");
			pasd0 = true;
			// An optional _c image supplies the region palette; without it, the system base color
			// key is used.
			if(SarchPic(filename,picname+"_c")){
				t2d[4] = LoadTexture2D(filename,picname+"_c");
				SetColorMap();
			}else{
				ResetColorval();
			}
		}
		if(pasd0){
			ClicMapSwitch = true;
		}
	}
	
	public void SetRecallClicMap(string filename,string picname){
		bool pasd0 = false;
		ClicMapSwitch = false;
		SaveLoadSwitch = false;
		// Recall mode makes Update and the delayed first redraw use ResetRecallTexture.
		RecallSwitch = true;
		ConfigSwitch = false;
 		if(SarchPic(filename,picname) && SarchPic(filename,picname+"_p") && SarchPic(filename,picname+"_t")){
			NowFileName = filename;
			NowPictName = picname;
			t2d[1] = LoadTexture2D(filename,picname);
			t2d[2] = LoadTexture2D(filename,picname+"_p");
			t2d[3] = LoadTexture2D(filename,picname+"_t");
			pasd0 = true;
			if(SarchPic(filename,picname+"_c")){
				t2d[4] = LoadTexture2D(filename,picname+"_c");
				SetColorMap();
			}else{
				ResetColorval();
			}
		}
		if(pasd0){
			ClicMapSwitch = true;
			SetColorMultMap();
		}
	}
	
	public void SetLoad(bool from){
		Gfrom = from;
	}
	
	public void SetSaveLoadClicMap(string filename,string picname){
		bool pasd0 = false;
		ClicMapSwitch = false;
		RecallSwitch = false;
		SaveLoadSwitch = true;
		ConfigSwitch = false;
		if(SarchPic(filename,picname) && SarchPic(filename,picname+"_p") && SarchPic(filename,picname+"_t")){
			NowFileName = filename;
			NowPictName = picname;
			// When Gfrom is set, the overlay comes from the _l variant, but the existence check
			// above only tested the plain name.
			if(Gfrom){
				t2d[1] = LoadTexture2D(filename,picname+"_l");
			}else{
				t2d[1] = LoadTexture2D(filename,picname);
			}
			t2d[2] = LoadTexture2D(filename,picname+"_p");
			t2d[3] = LoadTexture2D(filename,picname+"_t");
			pasd0 = true;
			if(SarchPic(filename,picname+"_c")){
				t2d[4] = LoadTexture2D(filename,picname+"_c");
				SetColorMap();
			}else{
				ResetColorval();
			}
		}
		if(pasd0){
			ClicMapSwitch = true;
			SetColorMultMap();
		}
	}
	
	public void SetconfClicMap(string filename,string picname){
		bool pasd0 = false;
		ClicMapSwitch = false;
		RecallSwitch = false;
		SaveLoadSwitch = false;
		ConfigSwitch = true;
		if(SarchPic(filename,picname) && SarchPic(filename,picname+"_p") && SarchPic(filename,picname+"_t")){
			NowFileName = filename;
			NowPictName = picname;
			t2d[1] = LoadTexture2D(filename,picname);
			t2d[2] = LoadTexture2D(filename,picname+"_p");
			t2d[3] = LoadTexture2D(filename,picname+"_t");
			pasd0 = true;
			if(SarchPic(filename,picname+"_c")){
				t2d[4] = LoadTexture2D(filename,picname+"_c");
				SetColorMap();
			}else{
				ResetColorval();
			}
		}
		if(pasd0){
			ClicMapSwitch = true;
			SetColorMultMap();
		}
	}
	
	private void SetColorMultMap(){
	}
	
	//CG
	public void GetCGSet(Texture2D cgtex,Texture2D cgtex2){
		// While CGsw is set, OnGUI draws slots 5 and 6 above the map layers.
		CGsw = true;
		t2d[5] = cgtex;
		t2d[6] = cgtex2;
		Debug.Log("GetCGSet");
	}
	
	public void CGend(){
		CGsw = false;
		// Empty textures replace the CG references, so they stop being drawn even before CGsw is
		// read again.
		t2d[5] = new Texture2D(0,0);
		t2d[6] = new Texture2D(0,0);
		Debug.Log("CGend");
	}
	
	public void GetConflg(int[] flg){
		// Stores the caller's array itself, then redraws immediately so the cleared config regions
		// match the new values.
		conflg = flg;
		
		ResetConfTexture();
	}
	
	public void GetParsent(int num){
		parnum = num;
	}
	
	public void GetThumSet(int[] ret,int getpagenum){
		pagenum = getpagenum;
		// Stores the caller's array, which the next ResetRecallTexture call reads to dim recall
		// slots.
		samnesw = ret;
	}
	
	public void GetSavedataSet(string[] ret,Texture2D[] thum){
		savetext = ret;
		sdthum = thum;
		// Assumes at least 6 entries. A 70-character text becomes its first 58 characters plus an
		// ellipsis, 59 in all.
		for(int i =0 ; i<6 ;i++){
			if(savetext[i].Length > 59){
				savetext[i] = savetext[i].Substring(0,58)+"…";
			}
		}
	}
	
	/// <summary>
	/// Converts a region rectangle from bottom-left texture coordinates to a top-left screen y. For
	/// example, y=100 and height=20 with prj_sizey 720 give 600. Slider numbers other than 1..3
	/// return (0,0).
	/// </summary>
	public Vector2 Getsliderpos(int slidernum){
		Vector2 tmpval = new Vector2(0,0);
		if(slidernum == 1){
			tmpval = new Vector2(colpos[24].x,prj_sizey - colpos[24].y-colpos[24].height);
		}
		if(slidernum == 2){
			tmpval = new Vector2(colpos[27].x,prj_sizey - colpos[27].y-colpos[27].height);
		}
		if(slidernum == 3){
			tmpval = new Vector2(colpos[30].x,prj_sizey - colpos[30].y-colpos[30].height);
		}
		return tmpval;
	}
	
	
	/// <summary>
	/// Scans the color key row by row and appends each new color. For example, pixels red, red,
	/// blue give colorval[0]=red, colorval[1]=blue and colornum=3.
	/// </summary>
	private void SetColorMap(){
		int itmp = 0;
		colornum = 1;
		for(int i = 0 ; i < colorval.Length ; i++){
			colorval[i] = Color.clear;
		}
		for(int oi = 0; oi<t2d[4].height ; oi++){
			for(int i = 0; i<t2d[4].width ; i++){
				nowcolor = t2d[4].GetPixel(i,oi);
				// The comparison includes the unfilled slot at colornum-1, which holds
				// Color.clear. A fully transparent pixel therefore always matches and is never
				// added. Once 50 colors are stored, the d<Length bound keeps itmp below colornum,
				// so no more are added.
				for(int d=0;d<colornum && d<colorval.Length;d++){
					if(nowcolor != colorval[d] ){
						itmp++;
					}
				}
				if(colornum == itmp){
					colorval[colornum-1] = nowcolor;
					colornum++;
				}
				itmp = 0;
			}
		}
		// Defaults every region to a zero-size rect at the pick image's far corner. Regions
		// missing from the map file then clear nothing.
		for(int i = 0 ; i < 50 ; i++){
			colpos[i] = new Rect(t2d[2].width,t2d[2].height,00f,00f);
		}
		ReadPosText();
	}
	
	/// <summary>
	/// Reloads a fresh overlay from disk, discarding earlier clearing, then makes only the hovered
	/// region transparent so the underlay drawn beneath shows there.
	/// </summary>
	private void ResetTexture(){
		if(Gfrom){
			t2d[1] = LoadTexture2D(NowFileName,NowPictName+"_l");
		}else{
			t2d[1] = LoadTexture2D(NowFileName,NowPictName);
		}
		
		// With Gfrom set, regions 2 and 3 keep the reloaded overlay untouched.
		if(Gfrom && (ncn ==2 || ncn == 3)){
			return;
		}
		if(ncn != 0){
			// The temporary texture only supplies an array of width*height pixels, which is then
			// filled with transparent color.
			Color [] colorAry = new Texture2D((int)colpos[ncn].width,(int)colpos[ncn].height).GetPixels(0,0,(int)colpos[ncn].width,(int)colpos[ncn].height);
			for(int i=0;i<colorAry.Length;i++){
				colorAry[i] = Color.clear;
			}
			if(colorAry.Length != 0){
				t2d[1].SetPixels((int)colpos[ncn].x,(int)colpos[ncn].y,(int)colpos[ncn].width,(int)colpos[ncn].height,colorAry);
				t2d[1].Apply();
			}
		}
	}
	
	/// <summary>
	/// Reloads the overlay and clears one region for each config choice, plus the hovered region.
	/// Config regions run from 5 to 22.
	/// </summary>
	private void ResetConfTexture(){
		t2d[1] = LoadTexture2D(NowFileName,NowPictName);
		for(int i = 5 ; i < 23; i++){
			bool pasd = false;
			// Two-way settings clear one of a pair: for example, conflg[0]==1 clears region 5 and
			// ==0 clears region 6. conflg[2] and conflg[3] take 1..4 to pick among four regions.
			if(i == 5 && conflg[0] == 1){
				pasd = true;
			}
			if(i == 6 && conflg[0] == 0){
				pasd = true;
			}
			if(i == 7 && conflg[1] == 1){
				pasd = true;
			}
			if(i == 8 && conflg[1] == 0){
				pasd = true;
			}
			if(i == 9 && conflg[2] == 1){
				pasd = true;
			}
			if(i == 10 && conflg[2] == 2){
				pasd = true;
			}
			if(i == 11 && conflg[2] == 3){
				pasd = true;
			}
			if(i == 12 && conflg[2] == 4){
				pasd = true;
			}
			if(i == 13 && conflg[3] == 1){
				pasd = true;
			}
			if(i == 14 && conflg[3] == 2){
				pasd = true;
			}
			if(i == 15 && conflg[3] == 3){
				pasd = true;
			}
			if(i == 16 && conflg[3] == 4){
				pasd = true;
			}
			if(i == 17 && conflg[4] == 1){
				pasd = true;
			}
			if(i == 18 && conflg[4] == 0){
				pasd = true;
			}
			if(i == 19 && conflg[5] == 1){
				pasd = true;
			}
			if(i == 20 && conflg[5] == 0){
				pasd = true;
			}
			if(i == 21 && conflg[6] == 1){
				pasd = true;
			}
			if(i == 22 && conflg[6] == 0){
				pasd = true;
			}
			if(pasd){
				Color [] colorAry = new Texture2D((int)colpos[i].width,(int)colpos[i].height).GetPixels(0,0,(int)colpos[i].width,(int)colpos[i].height);
				for(int oi=0;oi<colorAry.Length;oi++){
					colorAry[oi] = Color.clear;
				}
				if(colorAry.Length != 0){
					t2d[1].SetPixels((int)colpos[i].x,(int)colpos[i].y,(int)colpos[i].width,(int)colpos[i].height,colorAry);
					t2d[1].Apply();
				}
			}
		}
		
		// The hovered region is cleared after the config regions, so it shows the underlay even
		// when it is not selected.
		if(ncn != 0){
			Debug.Log("colpos.L="+colpos.Length+" ncn="+ncn);
			Color [] colorAry = new Texture2D((int)colpos[ncn].width,(int)colpos[ncn].height).GetPixels(0,0,(int)colpos[ncn].width,(int)colpos[ncn].height);
			for(int i=0;i<colorAry.Length;i++){
				colorAry[i] = Color.clear;
			}
			if(colorAry.Length != 0){
				t2d[1].SetPixels((int)colpos[ncn].x,(int)colpos[ncn].y,(int)colpos[ncn].width,(int)colpos[ncn].height,colorAry);
				t2d[1].Apply();
			}
		}
	}
	
	/// <summary>
	/// Dims the recall slots (regions 15..34) whose flags are set, then clears the hovered region.
	/// </summary>
	private void ResetRecallTexture(){
		t2d[1] = LoadTexture2D(NowFileName,NowPictName);

		// SetPixels replaces the texels rather than blending, so flagged slots become 40%-opaque
		// black over the underlay.
		Color alpha = new Color(0,0,0,0.4f);
		for(int i = 1 ; i < 21; i++){
			// Region i+14 maps to flag (pagenum-1)*20+i; for example, page 2 with i=1 reads flag
			// 21 for region 15.
			if(samnesw[(pagenum-1)*20+i ] > 0){
				Color [] colorAry = new Texture2D((int)colpos[i+14].width,(int)colpos[i+14].height).GetPixels(0,0,(int)colpos[i+14].width,(int)colpos[i+14].height);
				for(int oi = 0 ; oi < colorAry.Length ; oi ++){
					colorAry[oi] = alpha; 
				}
				if(colorAry.Length != 0){
					t2d[1].SetPixels((int)colpos[i+14].x,(int)colpos[i+14].y,(int)colpos[i+14].width,(int)colpos[i+14].height,colorAry);
					t2d[1].Apply();
				}
			}
		}
		
		if(ncn != 0){
			// A hovered recall slot is cleared only when its flag is set, while any other hovered
			// region is always cleared.
			if(ncn >=15 && ncn < 35 ){
				if(samnesw[(pagenum-1)*20+ncn-14] > 0){
					Color [] colorAry = new Texture2D((int)colpos[ncn].width,(int)colpos[ncn].height).GetPixels(0,0,(int)colpos[ncn].width,(int)colpos[ncn].height);
					for(int i=0;i<colorAry.Length;i++){
						colorAry[i] = Color.clear;
					}
					if(colorAry.Length != 0){
						t2d[1].SetPixels((int)colpos[ncn].x,(int)colpos[ncn].y,(int)colpos[ncn].width,(int)colpos[ncn].height,colorAry);
						t2d[1].Apply();
					}
				}
			}else{
				Color [] colorAry = new Texture2D((int)colpos[ncn].width,(int)colpos[ncn].height).GetPixels(0,0,(int)colpos[ncn].width,(int)colpos[ncn].height);
				for(int i=0;i<colorAry.Length;i++){
					colorAry[i] = Color.clear;
				}
				if(colorAry.Length != 0){
					t2d[1].SetPixels((int)colpos[ncn].x,(int)colpos[ncn].y,(int)colpos[ncn].width,(int)colpos[ncn].height,colorAry);
					t2d[1].Apply();
				}
			}
		}
	}
	
	private float timer = 0;
	/// <summary>
	/// Shared countdown, used as the hover poll interval in state 3 and as the fade hold time in
	/// states 5 and 9.
	/// </summary>
	private float timecnt = 0;
	private Vector2 nowpos;
	
	
	// Update is called once per frame
	void Update () {
		// All map work, including fullscreen tracking, happens only while a map is active.
		if(ClicMapSwitch){
			nowpos = Input.mousePosition;
			nowpos.x -= winaspx;
			nowpos.y -= winaspy;
			
			if(typenum == 3){
				// Hit-tests at most every 0.1 seconds instead of every frame.
				if(timecnt > 0){
					timecnt -= Time.deltaTime;
				}else{
					timecnt = 0.1f;
					nowcolorreturn1();
					// The overlay is rebuilt only when the hovered region changes, because each
					// rebuild reloads the image from disk.
					if(ncn != hoverold){
						if(RecallSwitch){
							ResetRecallTexture();
						}else if(ConfigSwitch){
							ResetConfTexture();
						}else{
							ResetTexture();						
						}
						hoverold = ncn;
						CountResetMemory++;
						
						// Unloads unused assets every 11th rebuild to free the textures replaced
						// by each reload.
						if(CountResetMemory > 10){
							CountResetMemory = 0;
							Resources.UnloadUnusedAssets();
						}
					}
				}
			}
		
			// States 4 and 8 start a fade and move on at once. States 5 and 9 then wait 0.5
			// seconds, or less if there is a click or key press, before fading back and moving to
			// 7 or 3.
			if(typenum == 4){
				typenum = 5;
				FadeInOutScript.StartAlphaFade(Color.black, false, 1.5f, 0);
				timecnt = 0.5f;
			}else if(typenum == 5){
				if(timecnt > 0){
					timecnt -= Time.deltaTime;
					if(Input.GetMouseButtonDown(0) || Input.anyKeyDown){
						typenum = 7;
						FadeInOutScript.StartAlphaFade(Color.black, true, 1.0f, 0.0f);
					}
				}else{
					typenum = 7;
					FadeInOutScript.StartAlphaFade(Color.black, true, 1.0f, 0.0f);
				}
			}else if(typenum == 6){
				// Loads the named level once acrosstimer runs out and lebelname is set, then
				// re-arms the timer.
				acrosstimer -= Time.deltaTime;
				if(acrosstimer < 0 && lebelname != ""){
					Application.LoadLevel (lebelname);
					acrosstimer = 1.0f;
				}
			}else if(typenum == 8){
				typenum = 9;
				FadeInOutScript.StartAlphaFade(Color.black, false, 1.5f, 0);
				timecnt = 0.5f;
			}else if(typenum == 9){
				if(timecnt > 0){
					timecnt -= Time.deltaTime;
					if(Input.GetMouseButtonDown(0)|| Input.anyKeyDown){
						typenum = 3;
						FadeInOutScript.StartAlphaFade(Color.black, true, 1.0f, 0.0f);
					}
				}else{
					typenum = 3;
					FadeInOutScript.StartAlphaFade(Color.black, true, 1.0f, 0.0f);
				}
			}
			
			ChackFullScreen();
		}
			
		
		// Counts down over the first five Update calls and redraws the recall or config overlay
		// once on the fifth. This runs even while the map is inactive.
		if(FirstResetSwitchCount != 0){
			FirstResetSwitchCount--;
			if(FirstResetSwitchCount <1 ){
				FirstResetSwitchCount = 0;
				if(RecallSwitch){
					ResetRecallTexture();
				}else if(ConfigSwitch){
					ResetConfTexture();
				}else{
			
				}
			}
		}
	}
	
	/// <summary>
	/// When the fullscreen state changes, waits 0.8 seconds, then recomputes the letterbox offsets,
	/// which are 0 when windowed. In config mode it also sets conflg[6] (0 fullscreen, 1 windowed)
	/// and redraws.
	/// </summary>
	private void ChackFullScreen(){
		if(feedcnt != 0){
			feedcnt = feedcnt - Time.deltaTime;
			if(feedcnt < 0){
				feedcnt = 0;
				
				if(Screen.fullScreen){
					if(prj_size == 1){
						if(Screen.currentResolution.height * 16 > Screen.currentResolution.width * 9){
							float w = prj_sizex*Screen.currentResolution.height;
							float h = w/Screen.currentResolution.width;
							winaspy = (h-prj_sizey)/2;
						}else{
							float h = prj_sizey*Screen.currentResolution.width;
							float w = h/Screen.currentResolution.height;
							winaspx = (w-prj_sizex)/2;
						}
					}else if(prj_size == 2){
						if(Screen.currentResolution.height * 4 > Screen.currentResolution.width * 3){
							float w = prj_sizex*Screen.currentResolution.height;
							float h = w/Screen.currentResolution.width;
							winaspy = (h-prj_sizey)/2;
						}else{
							float h = prj_sizey*Screen.currentResolution.width;
							float w = h/Screen.currentResolution.height;
							winaspx = (w-prj_sizex)/2;
						}
					}
				}else{
					winaspx = 0;
					winaspy = 0;
				}
				
				if(ConfigSwitch){
					if(Screen.fullScreen){
						conflg[6] = 0;
					}else{
						conflg[6] = 1;
					}
					ResetConfTexture();
				}
				
			}
		}
		
		// The change is detected after the countdown check, so the delay starts on the next call.
		if(oldFscreen != Screen.fullScreen){
			oldFscreen = Screen.fullScreen;
			feedcnt = 0.8f;
		}
	}
	
	
	/// <summary>
	/// Region seen at the last rebuild; Update compares it with ncn to decide whether to redraw.
	/// </summary>
	private int hoverold=0;
	private Color oldcolor;
	private Color nowcolor;
	
	/// <summary>
	/// Resets ncn and samples the pick image at the letterboxed mouse position. Mouse and texture
	/// coordinates both have a bottom-left origin. ncn ends as the matching palette index, or 0 if
	/// there is none.
	/// </summary>
	private void nowcolorreturn1(){
		ncn = 0;
		if(nowpos.x >= 0 && nowpos.y >= 0 && t2d[2].width > nowpos.x && t2d[2].height > nowpos.y){
			nowcolor = t2d[2].GetPixel((int)nowpos.x,(int)nowpos.y);
			for(int i = 0; i < colornum - 1; i++){
				if(colorval[i] == nowcolor){
					ncn = i;
				}
			}
		}
	}
	
	/// <summary>
	/// Same lookup as nowcolorreturn1 but samples CG slot 5, and it leaves ncn unchanged when
	/// nothing matches.
	/// </summary>
	private void nowcolorreturn2(){
		nowcolor = t2d[5].GetPixel((int)nowpos.x,(int)nowpos.y);
		for(int i = 0; i < colornum - 1; i++){
			if(colorval[i] == nowcolor){
				ncn = i;
			}
		}
	}
	
	/// <summary>
	/// Looks up the region under the mouse, skipping index 0, and records it in jumpnum before
	/// calling JumpMap.
	/// </summary>
	private void GetPixelColor1(){
		if(nowpos.x >= 0 && nowpos.y >= 0 && t2d[2].width > nowpos.x && t2d[2].height > nowpos.y){
			nowcolor = t2d[2].GetPixel((int)nowpos.x,(int)nowpos.y);
			for(int i = 0; i < colornum - 1; i++){
				if(colorval[i] == nowcolor && i != 0){
					jumpnum = i;
					Debug.Log("Getjump num=" + i);
					JumpMap();
				}
			}
		}
	}
	
	private void GetPixelColor2(){
		nowcolor = t2d[5].GetPixel((int)nowpos.x,(int)nowpos.y);
		for(int i = 0; i < colornum - 1; i++){
			if(colorval[i] == nowcolor && i !=0){
				jumpnum = i;
				Debug.Log("Getjump num=" + i);
				JumpMap();
			}
		}
	}
	
	private void JumpMap(){
		
	}
	
	private void ChackPixel(){
		nowcolor = t2d[2].GetPixel((int)nowpos.x,(int)nowpos.y);
		Debug.Log("nowcolor= " + nowcolor);
	}
	
	private void Screenshotcap(){
		Application.CaptureScreenshot(Application.dataPath + "/../../GameMaterial/SaveData/thumbnail99.png");
	}
	
	
	/// <summary>
	/// Draw order sets layering: the underlay, then the overlay with its cleared holes, then the
	/// parnum label, the CG layers, and the save/load thumbnails on top.
	/// </summary>
	private void OnGUI(){
		GUI.depth = 4;
		if(ClicMapSwitch){
			GUI.DrawTexture(new Rect(winaspx,winaspy,t2d[3].width,t2d[3].height),t2d[3]);
			GUI.DrawTexture(new Rect(winaspx,winaspy,t2d[1].width,t2d[1].height),t2d[1]);
			// The label's top sits 50 units above region 35's bottom edge in screen space, so its
			// 50-unit height ends at that edge.
			GUI.Label(new Rect(colpos[35].x + winaspx,(prj_sizey - colpos[35].y -50)+winaspy , 130, 50),(""+parnum),style[1]);
			if(CGsw){
				GUI.DrawTexture(new Rect(winaspx,winaspy,t2d[5].width,t2d[5].height),t2d[5]);
				GUI.DrawTexture(new Rect(winaspx,winaspy,t2d[6].width,t2d[6].height),t2d[6]);
			}
			if(SaveLoadSwitch){
				SLTumbTextShow();
			}
		}
	}
	
	/// <summary>
	/// Places four save thumbnails and texts relative to regions 15..18, using separate layouts for
	/// prj_size 1 and 2; other sizes draw nothing.
	/// </summary>
	private void SLTumbTextShow(){
		for(int i=0;i<4;i++){
			if(prj_size == 1){
				GUI.DrawTexture(new Rect(colpos[15+i].x+190+winaspx,prj_sizey - colpos[15+i].y-colpos[15+i].height+25+winaspy,167,94),sdthum[i]);
				GUI.Label(new Rect(colpos[15+i].x+30+winaspx,(prj_sizey - colpos[15+i].y -colpos[15+i].height)+140+winaspy , colpos[15+i].width, 90),savetext[i],fstyle);
			}
			if(prj_size == 2){
				GUI.DrawTexture(new Rect(colpos[15+i].x+100+winaspx,prj_sizey - colpos[15+i].y-colpos[15+i].height+15+winaspy,120,90),sdthum[i]);
				GUI.Label(new Rect(colpos[15+i].x+5+winaspx,(prj_sizey - colpos[15+i].y -colpos[15+i].height)+115+winaspy , colpos[15+i].width-10, 80),savetext[i],fstyle);
			}
		}
	}
	
	/// <summary>
	/// Loads the shared system color key into slot 4 and rebuilds the palette and region rectangles
	/// from it.
	/// </summary>
	private void ResetColorval(){
		t2d[4] = LoadTexture2D("system","basecolor");
		SetColorMap();
	}
	
	/// <summary>
	/// Builds a label from a heroine prefix (for heroine_num 2..4) and a place suffix chosen by
	/// jumpnum. Values 3, 6 and 17 share one suffix, and unlisted values add nothing. The index of
	/// the first exactly equal line in texts is stored in text_num.
	/// </summary>
	void getjump(){
		int t = 0;
		string tmps = "";
		if(heroine_num == 2){
			tmps = "*akeno_";
		}else if(heroine_num == 3){
			tmps = "*nao_";
		}else if(heroine_num == 4){
			tmps = "*anzu_";
		}
		
		if(jumpnum == 2){
			tmps += "takumihouse";
		}else if(jumpnum == 3){
			tmps += "house";
		}else if(jumpnum == 4){
			tmps += "karaoke";
		}else if(jumpnum == 5){
			tmps += "cafe";
		}else if(jumpnum == 6){
			tmps += "house";
		}else if(jumpnum == 7){
			tmps += "adultshop";
		}else if(jumpnum == 8){
			tmps += "pool";
		}else if(jumpnum == 9){
			tmps += "school";
		}else if(jumpnum == 10){
			tmps += "theater";
		}else if(jumpnum == 11){
			tmps += "park";
		}else if(jumpnum == 12){
			tmps += "restaurant";
		}else if(jumpnum == 13){
			tmps += "shopping";
		}else if(jumpnum == 15){
			tmps += "amusement";
		}else if(jumpnum == 16){
			tmps += "gamecenter";
		}else if(jumpnum == 17){
			tmps += "house";
		}
		
		Debug.Log("max=" + texts.Length);
		// Scans from index 0 and stops only at an exact match.
		while(true){
			if(texts[t].Equals(tmps)){
				text_num = t;
				break;
			}
			t++;
		}
		Debug.Log("jump sarch end");
		
	}
	
	void SaveSystem(){
		int i;
		getjump();
		StreamWriter outStream;
		outStream = new StreamWriter(Application.dataPath + "/../../GameMaterial/SaveData/savedata99d",false,System.Text.Encoding.UTF8);
		for(i = 0; i < text.Length; i++){
			if(i == 1){
				outStream.WriteLine("text_num " + (text_num));
			}else if(i == 11){
				outStream.WriteLine("name empty");
			}else if(i == 12){
				outStream.WriteLine("nowtext 今日のデートは・・・。");
			}else if(i == 33){
					
			}else{
				outStream.WriteLine(text[i]);
			}
		}
		outStream.Flush();
		outStream.Close();
	}
	
	/// <summary>
	/// Reads region rectangles for the current picture from its _m file. Each non-empty line
	/// supplies x, y, width and height as its first four tokens. The index among non-empty lines is
	/// the colpos index, so it must stay below 50.
	/// </summary>
	void ReadPosText (){
		string posfile = Application.dataPath+"/../../GameMaterial/SaveData/map/" + NowPictName + "_m";
		if(File.Exists( posfile )){
			System.IO.FileInfo posfInfo = new System.IO.FileInfo( posfile );

			try{
				using(System.IO.StreamReader sr = new System.IO.StreamReader( posfInfo.OpenRead(), System.Text.Encoding.UTF8)){
					adPosText = sr.ReadToEnd().Split(new char[]{'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries);
					string[] tmpary;
					for(int i = 0; i < adPosText.Length ; i++){
						// Spaces and '=' both separate tokens. A line with fewer than four tokens
						// leaves that region at the default from SetColorMap.
						tmpary = adPosText[i].Split(new char[]{' ','='},System.StringSplitOptions.RemoveEmptyEntries);
						if(tmpary.Length > 3){
							colpos[i] = new Rect(float.Parse(tmpary[0]),float.Parse(tmpary[1]),float.Parse(tmpary[2]),float.Parse(tmpary[3]));
						}
					}
				}
			}catch (System.IO.FileNotFoundException){
				Debug.Log("シナリオファイルが見つかりません。");
			}
		}
	}
	
	void testouttext(){
		StreamWriter outStream;
		outStream = new StreamWriter(Application.dataPath + "/../../GameMaterial/testout.txt",false,System.Text.Encoding.UTF8);
		for(int i = 0;i<colpos.Length ; i++){
			outStream.WriteLine(colpos[i].x + " " + colpos[i].y + " " + colpos[i].width + " " + colpos[i].height);
		}
		outStream.Flush();
		outStream.Close();
	}
	
	/// <summary>
	/// Loads the scenario lines into texts, preferring plain data.txt and otherwise decrypting
	/// data.dsm.
	/// </summary>
	void LoadScenario(){
		string path = Application.dataPath+"/../../GameMaterial/data.txt";
		if(File.Exists( path )){
			System.IO.FileInfo fInfo = new System.IO.FileInfo( path );

			try{
				using(System.IO.StreamReader sr = new System.IO.StreamReader( fInfo.OpenRead(), System.Text.Encoding.UTF8)){
					texts = sr.ReadToEnd().Split(new char[]{'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries);
					Debug.Log("texts = " + texts.Length);
				}
			}catch (System.IO.FileNotFoundException){
				Debug.Log("シナリオファイルが見つかりません。");
			}
		}else{
			path = Application.dataPath+"/../../GameMaterial/data.dsm";
			StreamReader sr = new StreamReader(path );
			string recv = sr.ReadToEnd();
			sr.Close();
			
			string res = DecryptString(recv, "pass");
			texts = res.Split(new char[]{'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries);
		}
	}
	
	//暗号文を複合するメソッド
	public static string DecryptString(string sourceString, string password) 
	{ 
		//Rijndaelマネージャを作成する 
		RijndaelManaged rijndael = new RijndaelManaged(); 
		
		//keyとivを作成する 
		byte[] key, iv; 
		// The key and IV are both derived from the password, sized from the Rijndael defaults:
		// 256-bit key and 128-bit block. The input must be Base64, and a wrong key makes
		// TransformFinalBlock throw.
		GenerateKeyFromPassword(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv); 
		rijndael.Key = key; 
		rijndael.IV = iv; 
		
		//文字列をバイト型配列に変換する 
		byte[] strBytes = System.Convert.FromBase64String(sourceString); 
		
		//対称暗号を復号化するオブジェクトを作成する 
		ICryptoTransform decryptor = rijndael.CreateDecryptor(); 
		//バイト型配列を復号化する 
		//復号化に失敗すると例外CryptographicExceptionが発生 
		byte[] decBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length); 
		
		//リソースを解放する 
		decryptor.Dispose(); 
		
		//復号化された文字列を返す 
		return System.Text.Encoding.UTF8.GetString(decBytes); 
	} 
	
	//パスワードから共有キーと初期化ベクタを作成するメソッド 
	private static void GenerateKeyFromPassword(string password, int keySize, out byte[] key, int blockSize, out byte[] iv) 
	{ 
		byte[] salt = System.Text.Encoding.UTF8.GetBytes("saltは必ず8バイト以上"); 
		
		//Rfc2898DeriveBytesオブジェクトを作成する 
		Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt); 
		//Rfc2898DeriveBytesオブジェクトを作成する時にパスワードと塩を与えなかった場合は、 
		//Saltプロパティと IterationCountプロパティを設定する 
		deriveBytes.IterationCount = 1000; 
		
		//共有キーと初期化ベクタを生成する 
		key = deriveBytes.GetBytes(keySize / 8); 
		// The IV is taken from the same derivation stream right after the key, so swapping the two
		// calls would give different values.
		iv = deriveBytes.GetBytes(blockSize / 8); 
	} 
	
 	
	void LoadText (){
		System.IO.FileInfo fInfo = new System.IO.FileInfo( Application.dataPath + "/../../GameMaterial/SaveData/savedata99d" );
		try{
			using(System.IO.StreamReader sr = new System.IO.StreamReader( fInfo.OpenRead(), System.Text.Encoding.UTF8)){		
				text = sr.ReadToEnd().Split(new char[]{'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries);
			}
		}catch (System.IO.FileNotFoundException){
			Debug.Log("シナリオファイルが見つかりません。");
		}
	}
	
	//bytesをロードする
	private static byte[] LoadBytes(string path){
		// Reads the whole file into memory.
		FileStream fileStream = new FileStream(path, FileMode.Open);
		BinaryReader binaryReader = new BinaryReader(fileStream);
		byte[] bytes = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
		binaryReader.Close();
		return bytes;
	}
	
	//復号化してbytesをロードする
	private static byte[] LoadBytesDec(string path){
		FileStream fileStream = new FileStream(path, FileMode.Open);
		BinaryReader binaryReader = new BinaryReader(fileStream);
		byte[] bytes = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
		binaryReader.Close();
		// Lowers only the first byte by 100 (wrapping as a byte) and returns the rest as read; an
		// empty file would make this index throw.
		bytes[0] -= 100;
		return bytes;
	}
	
	/// <summary>
	/// Finds the file in the highest-numbered patch folder that has it, from pLastNum down to p001,
	/// then falls back to GameMaterial. For .png it also tries .psm, which goes through
	/// LoadBytesDec. Returns null if no file is found.
	/// </summary>
	private static byte[] FileByteLoad(string folderName ,string fileName,string fileNameEX){
		string fpath = string.Empty;
		string numstring = string.Empty;
		bool hit = false;
		bool decrypt = false;
		
		for(int i = LastNum ; i >0 ; i--){
			// Pads the folder number to three digits: 7 gives p007, 42 gives p042 and 123 gives
			// p123.
			if(i<10){
				numstring = "p00"+i;
			}else if(i<100){
				numstring = "p0"+i;
			}else{
				numstring = "p"+i;
			}
			
			fpath = Application.dataPath+"/../../"+numstring+"/"+folderName+"/"+fileName+fileNameEX;
			
			if(File.Exists(fpath)){
				hit = true;
				// Setting i to 0 ends the loop, so the first hit (the highest patch number) wins.
				i = 0;
			}else if(fileNameEX == ".png"){
				fpath = Application.dataPath+"/../../"+numstring+"/"+folderName+"/"+fileName+".psm";
				if(File.Exists(fpath)){
					hit = true;
					decrypt = true;
					i = 0;
				}
			}
		}
		
		if(!hit){
			fpath = Application.dataPath+"/../../GameMaterial/"+folderName+"/"+fileName+fileNameEX;
			if(File.Exists(fpath)){
					hit = true;
			}else if(fileNameEX == ".png"){
				fpath = Application.dataPath+"/../../GameMaterial/"+folderName+"/"+fileName+".psm";
				if(File.Exists(fpath)){
					hit = true;
					decrypt = true;
				}
			}
		}
		
		if(hit){
			if(decrypt){
				return LoadBytesDec(fpath);
			}else{
				return LoadBytes(fpath);
			}
		}else{
			return null;
		}
	}
	
	/// <summary>
	/// Always returns a texture. When no file is found, the result is the empty texture created
	/// here. Point filtering keeps texels unblended on screen.
	/// </summary>
	public static Texture2D LoadTexture2D(string folderName,string fileName){
		Texture2D retTex = new Texture2D(0,0);
		byte[] picbytes = FileByteLoad(folderName,fileName,".png");
		if(picbytes != null){
			retTex.LoadImage(picbytes);
			retTex.wrapMode = TextureWrapMode.Repeat;
			retTex.filterMode = FilterMode.Point;
		}
		
		if(retTex == null){
			retTex = clear;
		}
		
		return retTex;
	}
	
	//最後のフォルダを記録
	private static int LastNum;
	/// <summary>
	/// Records the highest existing pNNN folder from 999 down in LastNum. If there is none, LastNum
	/// keeps its current value, 0 by default, and later lookups go straight to GameMaterial.
	/// </summary>
	private void PatchFileSarch(){
		string fpath = string.Empty;
		string numstring = string.Empty;
		
		for(int i = 999 ; i>0 ; i--){
			if(i<10){
				numstring = "p00"+i;
			}else if(i<100){
				numstring = "p0"+i;
			}else{
				numstring = "p"+i;
			}
			
			fpath = Application.dataPath+"/../../"+numstring;
			if(Directory.Exists(fpath)){
				LastNum  = i;
				i = -1;
			}
		}
		
	}
	
	/// <summary>
	/// Same folder search as FileByteLoad but with the extension included in fileName. If no patch
	/// has the file, it returns the GameMaterial path whether or not that file exists.
	/// </summary>
	public static FileInfo Filepathinfo(string folderName,string fileName){
		
		string fpath = string.Empty;
		string numstring = string.Empty;
		bool hit = false;
		
		for(int i = LastNum ; i >0 ; i--){
			if(i<10){
				numstring = "p00"+i;
			}else if(i<100){
				numstring = "p0"+i;
			}else{
				numstring = "p"+i;
			}
			
			fpath = Application.dataPath+"/../../"+numstring+"/"+folderName+"/"+fileName;
			
			if(File.Exists(fpath)){
				hit = true;
				i = 0;
			}
		}
		
		if(!hit){
			fpath = Application.dataPath+"/../../GameMaterial/"+folderName+"/"+fileName;
		}
			
		return new FileInfo(fpath);
	}
	
	/// <summary>
	/// True when the image exists as .png or .psm in any patch folder up to LastNum or in
	/// GameMaterial. nowext is always .png here, so the .psm check always runs when the .png is
	/// missing.
	/// </summary>
	private static bool SarchPic(string folderName ,string fileName){
		string fpath = string.Empty;
		string numstring = string.Empty;
		string nowext = ".png";
		bool hit = false;
		
		for(int i = LastNum ; i >0 ; i--){
			if(i<10){
				numstring = "p00"+i;
			}else if(i<100){
				numstring = "p0"+i;
			}else{
				numstring = "p"+i;
			}
			
			fpath = Application.dataPath+"/../../"+numstring+"/"+folderName+"/"+fileName+nowext;
			
			if(File.Exists(fpath)){
				hit = true;
				i = 0;
			}else if(nowext == ".png"){
				fpath = Application.dataPath+"/../../"+numstring+"/"+folderName+"/"+fileName+".psm";
				if(File.Exists(fpath)){
					hit = true;
					i = 0;
				}
			}
		}
		
		if(!hit){
			fpath = Application.dataPath+"/../../GameMaterial/"+folderName+"/"+fileName+nowext;
			if(File.Exists(fpath)){
				hit = true;
			}else if(nowext == ".png"){
				fpath = Application.dataPath+"/../../GameMaterial/"+folderName+"/"+fileName+".psm";
				if(File.Exists(fpath)){
					hit = true;
				}
			}
		}
		
		return hit;
	}
}
