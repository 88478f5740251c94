/*
 * Places native icon ads along the bottom of the screen through an Android plugin called over JNI,
 * shows an offer-wall button next to them, and checks a remote text reply that can switch the
 * display to a downloaded banner image. Awake finds the shared data, sound and camera objects by
 * tag and hides the button and banner. GameFeatInit then computes the icon rectangles, registers
 * them with the plugin and starts CheckAd when the network is reachable. NowMode decides what
 * BannerUpdate, BannerDelete, ViewOfferWall and ViewExitWall do.
 */
using UnityEngine;
using System.Collections;

public class GameFeatObserver : MonoBehaviour {
	public GameObject AdMobAmz_prefab;
	GameObject gblDtCtrl;
	Transform cameraObj;
	GlobalDataControl data_control;
	SoundManager sound_control;
	Camera camera_control;
	enum MODE{
		NONE = -1
		,GAMEFEAT = 0
		,IAD
		,ADMOBAMZ
		,MYBANNER
	}
	/// <summary>
	/// Becomes GAMEFEAT during Awake, and after that only CheckAd changes it.
	/// </summary>
	MODE NowMode = MODE.NONE;
	string adurl = "http://ads.example/treasurehunt/ver2/adbanner/";
	string MyAdurl;
	bool viewFlag;
	bool IsOtherActive;
	/// <summary>
	/// Pixel rectangles for five slots: the first four go to the plugin as icon positions and the
	/// fifth places the offer-wall button.
	/// </summary>
	Rect RectIcon1;
	Rect RectIcon2;
	Rect RectIcon3;
	Rect RectIcon4;
	Rect RectIcon5;
	GameObject appliButton;
	GameObject myBanner;
	
	/// <summary>
	/// Set in loadIconGF and reused by the start, stop, visible and invisible icon calls.
	/// </summary>
	AndroidJavaClass plugin;
	AndroidJavaClass unityPlayer;
	AndroidJavaClass gfAppController;
	AndroidJavaObject activity;
	
	public bool IsMyBanner{
		get{ return NowMode == MODE.MYBANNER;}
	}
	public bool IsActive{
		get{ return viewFlag;}
	}

	void Awake() {
		DontDestroyOnLoad(gameObject);
		gblDtCtrl = GameObject.FindGameObjectWithTag("GlobalDataControl");
		data_control = gblDtCtrl.GetComponent<GlobalDataControl> ();
		sound_control = gblDtCtrl.GetComponent<SoundManager> ();
		cameraObj = GameObject.FindGameObjectWithTag("MainCamera").transform;
		camera_control = cameraObj.GetComponent<Camera>();
		appliButton = this.transform.FindChild ("BtnList").gameObject;
		NGUITools.SetActive(appliButton, false);
		myBanner = this.transform.FindChild ("Banner").gameObject;
		NGUITools.SetActive(myBanner, false);
		
		GameFeatInit ();
	}
	
	/// <summary>
	/// Slots are laid out in GUIScale design units and scaled to the screen. x starts at 6.67 and
	/// steps by 126.67 up to 513.33, y is 1010, and the side is 120. With a display width of 640 on
	/// a 1080-pixel screen, slot two starts at 1080*133.33/640 = 225 pixels.
	/// </summary>
	void GameFeatInit(){
		GUIScale gus = new GUIScale ();
		float sw = Screen.width;
		float sh = Screen.height;
		float offsetx = 0.0f;
		float addx = 6.66667f + offsetx;
		float posx = sw * addx / gus.displayWidth;
		float posy = sh * 1010 / gus.displayHeight;
		float addpx = sw * 120 / gus.displayWidth;
		float addpy = sh * 120 / gus.displayHeight;
		RectIcon1 = new RectScale(posx, posy, addpx, addpy, sw, sh, sw, sh).rect;
		// Each rectangle is made square using its shorter side, so icons keep their shape when the
		// screen aspect differs from the design size.
		if(RectIcon1.width>RectIcon1.height){
			RectIcon1.width=RectIcon1.height;
		}else{
			RectIcon1.height=RectIcon1.width;
		}
		
		addx = 133.33334f + offsetx;
		posx = sw * addx / gus.displayWidth;
		posy = sh * 1010 / gus.displayHeight;
		addpx = sw * 120 / gus.displayWidth;
		addpy = sh * 120 / gus.displayHeight;
		RectIcon2 = new RectScale(posx, posy, addpx, addpy, sw, sh, sw, sh).rect;
		if(RectIcon2.width>RectIcon2.height){
			RectIcon2.width=RectIcon2.height;
		}else{
			RectIcon2.height=RectIcon2.width;
		}
		
		addx = 260.0f + offsetx;
		posx = sw * addx / gus.displayWidth;
		posy = sh * 1010 / gus.displayHeight;
		addpx = sw * 120 / gus.displayWidth;
		addpy = sh * 120 / gus.displayHeight;
		RectIcon3 = new RectScale(posx, posy, addpx, addpy, sw, sh, sw, sh).rect;
		if(RectIcon3.width>RectIcon3.height){
			RectIcon3.width=RectIcon3.height;
		}else{
			RectIcon3.height=RectIcon3.width;
		}
		
		addx = 386.66666f + offsetx;
		posx = sw * addx / gus.displayWidth;
		posy = sh * 1010 / gus.displayHeight;
		addpx = sw * 120 / gus.displayWidth;
		addpy = sh * 120 / gus.displayHeight;
		RectIcon4 = new RectScale(posx, posy, addpx, addpy, sw, sh, sw, sh).rect;
		if(RectIcon4.width>RectIcon4.height){
			RectIcon4.width=RectIcon4.height;
		}else{
			RectIcon4.height=RectIcon4.width;
		}
		

		sw = Screen.width;
		sh = Screen.height;
		posx = sw * 513.3334f / gus.displayWidth;
		posy = sh * 1010 / gus.displayHeight;
		addpx = sw * 120 / gus.displayWidth;
		addpy = sh * 120 / gus.displayHeight;
		RectIcon5 = new RectScale(posx, posy, addpx, addpy, sw, sh, sw, sh).rect;
		if(RectIcon5.width>RectIcon5.height){
			RectIcon5.width=RectIcon5.height;
		}else{
			RectIcon5.height=RectIcon5.width;
		}
		
		// The button is centered on the fifth slot: the screen point goes to world space and then
		// to camera-local space, with y negated and lowered by 2.
		posx += addpx /2.0f;
		Vector3 pos = camera_control.ScreenToWorldPoint( new Vector3(posx, posy, 0.0f));
		pos = NGUIMath.WorldToLocalPoint(pos, camera_control, camera_control, cameraObj);
		pos.y = pos.y * -1.0f;
		pos.y = pos.y - 2.0f;
		pos.z = 0.0f;
		
		appliButton.gameObject.transform.position = pos;
		
		
		loadIconGF (false);
		NowMode = MODE.GAMEFEAT;
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			// The settings page is chosen by system language; without a network, no check runs and
			// NowMode stays GAMEFEAT.
			if(Application.systemLanguage.ToString() == "Japanese") { // システム言語が日本語だったら
				adurl+="jaandroid2.php";
			}else
			{
				adurl+="android2.php";
			}
			StartCoroutine(CheckAd());
		}
	}
	
	void Start(){
		SetBtnCallBack (appliButton,
		                ()=>{ 
			data_control.viewAdOfferWall();
		}, SOUND_SE.SELECT);
	}
	
	void SetBtnCallBack(GameObject btnObj, EventDelegate.Callback callBack, SOUND_SE soundId = SOUND_SE.NONE)
	{
		// The handler replaces any earlier click handlers. A click is ignored unless the shared
		// data allows input and no other button callback is running. IsOtherActive is true only
		// while the callback runs, so a click that arrives during it is dropped.
		EventDelegate.Set (btnObj.GetComponent<UIButton>().onClick, () => {
			if(!data_control.IsTriggerPermission || IsOtherActive){ return;}
			IsOtherActive = true;
			if(soundId != SOUND_SE.NONE){
				sound_control.PlaySE(soundId);
			}
			callBack();
			IsOtherActive = false;
		});
	}
	
	void OnGUI() {
	}
	
	
	void OnApplicationPause(bool pauseStatus) {
		if(pauseStatus) {
			// Pausing stops the icons; resuming calls loadIconGF with reboot true, which skips
			// slot registration, before the icons restart.
			stopIconAd();
		} else {
			//起動時にいきなりこれを実行するとAD表示が終わるので
			//ここに来た時点で完全に起動終了しているとみなしてこれを実行する事で回避。
			loadIconGF(true);
			startIconAd();
		}
	}
	
	//広告停止
	void stopIconAd(){
		plugin.CallStatic("stopIconAd", activity);
	}
	//広告起動
	void startIconAd(){
		plugin.CallStatic("startIconAd", activity);
	}
	void invisibleIconAd(){
		plugin.CallStatic("invisibleIconAd", activity);
	}
	void visibleIconAd(){
		plugin.CallStatic("visibleIconAd", activity);
	}
	
	void loadGF(){
		AndroidJavaObject  _gfAppController = new AndroidJavaObject("jp.basicinc.gamefeat.android.sdk.controller.GameFeatAppController");
		
		AndroidJavaClass  _unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject _activity = _unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		_gfAppController.Call("show", _activity);
	}
	
	void loadIconGF(bool reboot=false){
		unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		plugin = new AndroidJavaClass ("jp.basicinc.gamefeat.android.unity.GameFeatUnityPlugin");
		// Runs on every call, including resume, so the plugin is re-activated with the current
		// activity.
		plugin.CallStatic("activateGF", activity, false, true, true);
		
		//初期化
		if(reboot == false){
			plugin.CallStatic("initIconAd", activity);
			plugin.CallStatic("setIconAd", activity, Mathf.RoundToInt(RectIcon1.width), Mathf.RoundToInt(RectIcon1.height), Mathf.RoundToInt(RectIcon1.x), Mathf.RoundToInt(RectIcon1.y));
			plugin.CallStatic("setIconAd", activity, Mathf.RoundToInt(RectIcon2.width), Mathf.RoundToInt(RectIcon2.height), Mathf.RoundToInt(RectIcon2.x), Mathf.RoundToInt(RectIcon2.y));
			plugin.CallStatic("setIconAd", activity, Mathf.RoundToInt(RectIcon3.width), Mathf.RoundToInt(RectIcon3.height), Mathf.RoundToInt(RectIcon3.x), Mathf.RoundToInt(RectIcon3.y));
			plugin.CallStatic("setIconAd", activity, Mathf.RoundToInt(RectIcon4.width), Mathf.RoundToInt(RectIcon4.height), Mathf.RoundToInt(RectIcon4.x), Mathf.RoundToInt(RectIcon4.y));
			NGUITools.SetActive(appliButton, true);
			plugin.CallStatic("loadIconAd", activity);
			
			OnGUI();
		}
	}
	
	void loadExitPopupGF(){
		// These locals hide the fields of the same names, so the shared handles stay as loadIconGF
		// set them.
		AndroidJavaClass plugin = new AndroidJavaClass ("jp.basicinc.gamefeat.android.unity.GameFeatUnityPlugin");
		AndroidJavaClass  unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		//終了時広告表示
		plugin.CallStatic("loadExitPopupAd", activity, "AdGameFeat");
	}
	
	void loadPopupGF(){
		AndroidJavaClass plugin = new AndroidJavaClass ("jp.basicinc.gamefeat.android.unity.GameFeatUnityPlugin");
		AndroidJavaClass  unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		plugin.CallStatic("setPopupProbability", 1); // 1%の確率で広告を表示
		plugin.CallStatic("loadPopupAd", activity, "AdGameFeat");
		
	}
	
	public void didShowGameFeatPopup(string msg) {
	}
	
	public void didCloseGameFeatPopup(string msg) {
	}
	
	public void didFinishGameFeatPopup(string msg) {
		// Quits the application whenever this handler runs.
		Application.Quit();
	}
	
	public void failGameFeatPopupData(string msg) {
	}
	
	IEnumerator CheckAd(){
		
		WWW addata = new WWW(adurl);
		yield return addata;
		
		// A failed, null or empty reply ends the check and leaves NowMode as it was.
		if(addata.error != null){
			yield break;
		}else if(addata.text == null){
			yield break;
		}else if(addata.text == string.Empty){
			yield break;
		}

		string downloaded = addata.text;
		
		addata.Dispose();
		addata = null;

		string[] parsedata = null;
		bool chkMybanner = false;
		bool chkGamefeat = false;
		try{
			parsedata = downloaded.Split(',');
			// The reply "true,<image url>,<link url>,false" selects the banner, and
			// "false,,,false" selects GAMEFEAT. Any reply whose fourth field is "true" selects
			// neither and leaves NowMode unchanged. With fewer than four fields, indexing throws
			// and the catch ends the check.
			if(	parsedata[0] == "true" 
			   && parsedata[1] != null 
			   && parsedata[1] != string.Empty
			   && parsedata[2] != null 
			   && parsedata[2] != string.Empty
			   && IsWebUrl(parsedata[1])
			   && IsWebUrl(parsedata[2])
			   &&  parsedata[3] != "true" ){
				chkMybanner = true;

			}
			if(!chkMybanner && parsedata[3] != "true" ){
				chkGamefeat = true;
			}
		}catch{
			yield break;
		}
		
		if(chkMybanner){
			// A failed image download or a null texture ends the check before anything changes, so
			// the native icons stay in place.
			WWW adbannerurl = new WWW(parsedata[1]);
			yield return adbannerurl;

			if(adbannerurl.error != null ){
				yield break;
			}
			// Each read of texture makes a new texture, so it is read once.
			Texture2D bannerTexture = adbannerurl.texture;
			if(bannerTexture == null){
				yield break;
			}
			
			// The banner mode hides the native icons and the offer-wall button. Any exception
			// while wiring the banner is swallowed, and NowMode stays MYBANNER.
			NowMode = MODE.MYBANNER;
			invisibleIconAd();
			NGUITools.SetActive(appliButton, false);
			try{
				myBanner.GetComponent<UITexture>().mainTexture = bannerTexture;
				MyAdurl = parsedata[2];
				SetBtnCallBack(myBanner, () => {
					// The link opens only while banner mode is still active and the stored link is
					// an absolute http or https URL.
					if(IsMyBanner && MyAdurl != null && IsWebUrl(MyAdurl)){
						Application.OpenURL(MyAdurl);
					}
				}, SOUND_SE.SELECT);
				NGUITools.SetActive(myBanner, true);
			}catch{
			}
			
			adbannerurl.Dispose();
			adbannerurl = null;
		}else if(chkGamefeat){
			NowMode = MODE.GAMEFEAT;
		}else if(parsedata[3] != "true"){
			NowMode = MODE.NONE;
		}
	}
	
	private static bool IsWebUrl(string url){
		System.Uri uri;
		return System.Uri.TryCreate(url, System.UriKind.Absolute, out uri)
			&& (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps);
	}
	
	public void BannerUpdate(){
		// IAD and ADMOBAMZ change nothing, and viewFlag is set after the switch in every mode,
		// NONE included.
		switch(NowMode){
		case MODE.GAMEFEAT:
			visibleIconAd();
			NGUITools.SetActive(appliButton, true);
			NGUITools.SetActive(myBanner, false);
			break;
		case MODE.IAD:
			break;
		case MODE.ADMOBAMZ:
			break;
		case MODE.MYBANNER:
			NGUITools.SetActive(appliButton, false);
			NGUITools.SetActive(myBanner, true);
			break;
		}
		viewFlag = true;
	}
	public void BannerDelete(){
		// Both GAMEFEAT and MYBANNER hide the button and the banner; only GAMEFEAT also hides the
		// native icons.
		switch(NowMode){
		case MODE.GAMEFEAT:
			invisibleIconAd();
			NGUITools.SetActive(appliButton, false);
			NGUITools.SetActive(myBanner, false);
			break;
		case MODE.IAD:
			break;
		case MODE.ADMOBAMZ:
			break;
		case MODE.MYBANNER:
			NGUITools.SetActive(appliButton, false);
			NGUITools.SetActive(myBanner, false);
			break;
		}
		viewFlag = false;
	}
	
	public void ViewOfferWall(){
		// Only GAMEFEAT opens an offer wall; the other modes do nothing.
		switch(NowMode){
		case MODE.GAMEFEAT:
			loadGF();
			break;
		case MODE.IAD:
			break;
		case MODE.ADMOBAMZ:
			break;
		case MODE.MYBANNER:
			break;
		}
	}
	
	public void ViewExitWall(){
		switch(NowMode){
		// Only GAMEFEAT shows the exit popup; in other modes the call has no effect.
		case MODE.GAMEFEAT:
			loadExitPopupGF();
			break;
		case MODE.IAD:
			break;
		case MODE.ADMOBAMZ:
			break;
		case MODE.MYBANNER:
			break;
		}
	}
}
