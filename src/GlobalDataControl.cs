/*
 * A persistent hub component that holds the current story state, the player's clear record and
 * game-wide configuration, creates the popup, fade, option and ad controllers as children, and
 * drives every scene change. changeNextScene moves story.status through a fixed chain of states
 * and asks the fade manager to load the matching scene, while viewOption and loadCallBack handle
 * fades that may or may not switch scenes. Progress lives in saveData and is written through
 * PlayerPrefControl's SetCipherData keys, then read back in Start after the game data has loaded.
 * A second path packs the same record into an object array for a BinaryFormatter file. Awake must
 * run before any fade, option or rank call, because those members use the controllers it fetches
 * or creates.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Expects RankManager, SoundManager and DataLoadManager on the same GameObject, because Awake
/// fetches them with GetComponent rather than creating them.
/// </summary>
public class GlobalDataControl : MonoBehaviour {
	//PortAll情報
	public bool				debug_purchace = true;	// パーチャス情報デバック判定

	////////////////////////////////////////////////////////////////
	//データ保存用
	////////////////////////////////////////////////////////////////
	//ストーリー情報
	public STORY_DATA		story = new STORY_DATA();
	//ストーリークリア情報
	public STORY_SAVE		saveData = new STORY_SAVE();
	
	//ゲーム文言情報
	public GAME_INIT		gameInit = new GAME_INIT();

	////////////////////////////////////////////////////////////////
	//デバック
	////////////////////////////////////////////////////////////////
	//デバックログ出力
	public 	bool			debug_log;
	//デバック表示
	public	bool			debug_mode;
	//ランク文言の出力日本語判定
	public	bool			rankMessCHType;
	//ランク文言の出力日本語判定（選択時に書かかれるランク結果）
	public	bool			rankTextCHType = true;

	//ポップアップ用プレハブ
	public GameObject		popupCtrl_prefab;
	/// <summary>
	/// Assigned in Awake from the spawned popup prefab, so it is null until Awake has run.
	/// </summary>
	public PopUpControl		popup_control;

	//フェードインアウト用プレハブ
	public GameObject		fadeCtrl_prefab;
	/// <summary>
	/// Every fade entry point checks is_Fading on this manager first and refuses to start a second
	/// fade; IsTriggerPermission exposes the same check to other scripts.
	/// </summary>
	private FadeManager		fade_control;
	//フェードインアウト時間
	public float			fade_interval = 0.3f;

	//オプションコントローラー
	public GameObject		OpCtrl_prefab;
	private OptionControl	option_control;

	//ゲームフェース用プレハブ
	public GameObject		GameFeat_prefab;
	private GameFeatObserver adGameFeat;

	//デバック用
	public 	GAME_DEBUG		gameDebug = new GAME_DEBUG();

	//ランク管理用
	private RankManager		rank_control;
	
	//音管理用
	private SoundManager	sound_control;

	//ロード管理用
	private DataLoadManager load_control;

	//MODE情報 0:EASY 1:NORMAL 2:HARD
	private string[]		modeName = {"Easy","Normal","Hard"};				//MODE情報
	/// <summary>
	/// Starting lives per mode, indexed by (int)mode in savePlayModeToPlayerPrefs. Easy's 99 equals
	/// continueLifeMax, so saveContinueData never decrements it; Normal starts at 3, and Hard at 0
	/// has no continues.
	/// </summary>
	private int[]			modeLife = {99,3,0};								//MODE情報
	/// <summary>
	/// Scene count per mode, returned by getNowStoryAll, e.g. Normal gives 9.
	/// </summary>
	private int[]			modeSceneMax = {8,9,10};							//MODE情報
	/// <summary>
	/// endno values that checkHappyEnding treats as the happy ending for each mode; saveClearData
	/// also maps the Hard value 99 to view slot 15.
	/// </summary>
	private int				happyEndingNoEasy = 4;						//ハッピーエンddんぐ前の値
	private int				happyEndingNoNormal = 5;						//ハッピーエンddんぐ前の値
	private int				happyEndingNoHard = 99;						//ハッピーエンddんぐ前の値
	/// <summary>
	/// Life value treated as unlimited: saveContinueData skips the decrement at this value, and
	/// checkContinueCount returns it for purchased players.
	/// </summary>
	public  int				continueLifeMax = 99;

	//表示情報
	public delegate void	SceneCallBack(bool value);
	/// <summary>
	/// Registered by the active scene through setSceneCallBack and invoked by loadCallBack only
	/// when a fade ends without changing scene, receiving the option panel's state before it is
	/// toggled.
	/// </summary>
	private SceneCallBack	sceneCallBack;
	/// <summary>
	/// Run by CallContinueInit, and only while the Title scene is loaded.
	/// </summary>
	private EventDelegate.Callback cntIniCallBack;

	//ロード管理用
	private string			loadSceneName = string.Empty;
	/// <summary>
	/// One-shot request: viewOption stores the target scene and status here, and loadCallBack
	/// consumes them and resets both to empty and NONE.
	/// </summary>
	private STORY_STATUS	loadSceneStatus = STORY_STATUS.NONE;
	/// <summary>
	/// True from viewTitle(true) until the next loadCallBack finishes, so other code can tell that
	/// the title was reached through a full reset.
	/// </summary>
	private bool			is_initTime;			// 初期化判定
	/// <summary>
	/// Set only by setPurchasedSpecial; when true, continues neither consume nor run out of lives.
	/// </summary>
	private bool			is_PurchasedSpecial;	// 買い切り判定

	//Private
	private string			foldername = string.Empty;

	//トリガー判定可否
	public bool IsTriggerPermission { get { return !(fade_control.is_Fading); } }
	//Init判定
	public bool IsInitTime { get { return is_initTime; } }
	//買い切り判定
	public bool IsPurchasedSpecial { get { return is_PurchasedSpecial; } }

	//ストーリー情報クラス
	public class STORY_DATA
	{
		/// <summary>
		/// One-based number of the scene being played: setAchievement and checkPreView subtract 1
		/// to index arrays, and the OPENING state resets it to 1.
		/// </summary>
		public int				story_now		= 0;
		public int				ending			= 0;
		public int				round_all		= 0;
		public int				round_now		= 0;
		public STORY_STATUS		status			= STORY_STATUS.NONE;
		public BACKGROUND		bg_id			= BACKGROUND.NONE;
		public string			place			= string.Empty;
		public STORY_MESS[]		mess			= null;
		public string			purpose			= string.Empty;
		public STORY_ITEM[]		back			= null;
		public STORY_ITEM[]		item			= null;
		public int[][]			search_list		= null;
		public float			level			= 0.0f;
		public STORY_ITEM		back_img		= null;
		public bool				silhouette		= true;
		public bool				normaltext		= false;
		public bool				anagramtext		= false;
		public bool				searchlight		= false;
		public SEARCH_MODE		search_mode		= SEARCH_MODE.DEFAULT;
		public bool				zoomup			= true;
		public int				zoomupcount		= 1;
		public float			zoomuptime		= 30.0f;
		/// <summary>
		/// nextno and endno are indexed by the current scene's rank minus 1 in saveClearData; a
		/// nextno below 1 together with an endno of 1 or more marks the final stage.
		/// </summary>
		public int[]			nextno			= null;
		public int[]			endno			= null;
		public int[]			bonus			= null;
		/// <summary>
		/// Indexed by the current scene's rank minus 1 in getRankItem.
		/// </summary>
		public int[][]			get_list		= null;		// 周回プレイ
		/// <summary>
		/// Allocated lazily with 10 entries by setRankBase or setRankTime.
		/// </summary>
		public STORY_BASE[]		rankBase		= null;
		/// <summary>
		/// Two texts; getEndingAddMessage picks index 0 when rankMessCHType is true and 1
		/// otherwise.
		/// </summary>
		public string[]			clearAddMess	= {string.Empty,string.Empty};
	}

	//ストーリーアイテム情報
	public class STORY_ITEM
	{
		public int		id		= 0;
		public float	light	= 0.0f;
		public float	alpha	= 0.0f;
		public float	x		= 0.0f;
		public float	y		= 0.0f;
		public float	z		= 0.0f;
		public float	scl_x	= 0.0f;
		public float	scl_y	= 0.0f;
		public float	scl_z	= 0.0f;
		public float	rot_x	= 0.0f;
		public float	rot_y	= 0.0f;
		public float	rot_z	= 0.0f;
		public bool		fade		= false;
		public float	fadeFrom	= 1.0f;
		public float	fadeTo		= 0.1f;
	}
	//ストーリーメッセージ情報
	public class STORY_MESS
	{
		public CHARACTER ch_id			= CHARACTER.NONE;
		public bool		first_flag	= false;
		public bool		stand_flag	= false;
		public FACE 	face_id 	= FACE.NONE;
		public FACE 	face_sub_id = FACE.NONE;
		public bool 	direction	= false;
		public CHARACTER ms_id 		= CHARACTER.NONE;
		public string[]	text		= null;
		/// <summary>
		/// Allocated as three empty slots; each element stays null until filled.
		/// </summary>
		public STORY_ITEM[]	form	= new STORY_ITEM[3];
		public BACKGROUND bg_id		= BACKGROUND.NONE;
		public LAYER	 layer_id	= LAYER.NONE;
		public bool		fade		= false;
		public float	fadeFrom	= 1.0f;
		public float	fadeTo		= 1.0f;
		public bool		efctFire	= false;
	}
	//判定情報
	public class STORY_BASE
	{
		public float time		= 0.0f;		//本判定
		public float delimiter	= 15.0f;	//本判定に他チェック項目分の時間を割合する値
		public int itemcount	= 0;
		public int point		= 0;		//論理値
		public int combo		= 0;		//論理値
	}
	//ゲーム文言情報
	public class GAME_INIT
	{
		public int bgmAll			= 6;			//B.G.M.の数
		public int seAll			= 6;			//S.E.の数
		public int pieceAll			= 200;			//パーツの数
		public int charaAll			= 5;			//キャラクターの数
		public int faceAll			= 6;			//センタリングタイプの数
		public int backAll			= 10;			//背景画像の数
		public int layerAll			= 5;			//レイヤーの数
		public int rankAll			= 5;			//ランクの数

		public int endAll			= 100;			// エンディング見るオプション

		public bool piecePosCalc	= false;		// ピースが規定のX軸、Y軸におさまっているかチェックするかどうか

		public int story_all		= 0;			//ストーリーの数
		public int opening			= 0;			//オープニングストーリー数

		public string[] names		= null;			//キャラクター名
		public string[] firstNames	= null;			//キャラクター苗字

		public string[]	rankList	= null;			//判定ランク
		public int[] rankRange		= null;			//判定変更点数

		public string[]	rankMess1	= null;			//判定文言１（英国訛り）
		public string[]	rankMess2	= null;			//判定文言２（英語）

		public string[]		rankText1	= null;			//ランク文言１（選択時に書かれる文言、日本語）
		public string[]		rankText2	= null;			//ランク文言２（選択時に書かれる文言２、英語）

		public string[]		pieceName	= null;			//ピースの名称用文言

		/// <summary>
		/// Indexed as [scene number - 1][(int)mode] by setAchievement.
		/// </summary>
		public string[][] 	sceneAchieveId = null;		//シーンごとのアチーブメントId
		/// <summary>
		/// Indexed by endno - 1, so ending 4 uses element 3.
		/// </summary>
		public string[] 	endAchieveId = null;		//エンディングごとのアチーブメントId
		/// <summary>
		/// Indexed by (int)mode and sent when the total rank is 1 on a final clear.
		/// </summary>
		public string[] 	allARankAchieveId = null;	//全シーン達成時のアチーブメントId
		public string 		allClearAchieveId = string.Empty;	//初回クリア時のアチーブメントId
	}

	//デバック情報
	public class GAME_DEBUG
	{
		public bool			start		= false;
		public PLAY_MODE	mode		= PLAY_MODE.EASY;
		public bool			silhouette	= true;
		public bool			text		= false;
		public bool			anagram		= false;
		public bool			light		= false;
		public bool			zoom		= false;
		public int			zoomcount	= 0;
		public float		zoomtime	= 30.0f;
		public int			pattern		= 0;
	}
	
	//クリアデータクラス
	public class SCENE
	{
		public bool		clear		= false;
		public int		rank		= 0;
		public int		point		= 0;
		public int		combo		= 0;
		public int		combomax	= 0;
		public float	time		= 0.0f;
		/// <summary>
		/// Unix-style timestamp; viewSaveData converts it with UnixTime.ToDateTime.
		/// </summary>
		public long		date		= 0;
	}

	public class STORY_SAVE
	{
		/// <summary>
		/// NONE until a mode is chosen; loading from PlayerPrefs casts -1 into this field when no
		/// mode key exists.
		/// </summary>
		public PLAY_MODE					mode		= PLAY_MODE.NONE;
		public int							life		= 0;
		public GlobalDataControl.SCENE[]	scene		= null;
		/// <summary>
		/// One-based scene to play next; 0 sends the TITLE state to the opening story.
		/// </summary>
		public int							nextno		= 0;
		public int							endno		= 0;
		public bool							storyfinal	= false;
		public int							bonuspoint	= 0;
		public PLAY_MODE					pre_mode	= PLAY_MODE.NONE;
		public BACKGROUND					pre_bg_id	= BACKGROUND.NONE;
		public string						pre_place	= string.Empty;
		/// <summary>
		/// Scene that a continue restarts from; 0 means no continue point, which makes
		/// checkContinueCount return 0.
		/// </summary>
		public int							pre_no		= 0;
		public int							happycount	= 0;
		public int							clearcount	= 0;
		/// <summary>
		/// 16 display flags: slots 0 to 9 mirror cleared scenes, and slots 13, 14 and 15 are set
		/// when the endings are reached.
		/// </summary>
		public bool[]						viewscene	= null;	
		/// <summary>
		/// Percentage from getAchievementPer, recomputed on load rather than read from storage.
		/// </summary>
		public float						achievement	= 0.0f;
		public int							highpoint	= 0;
		public int							highcombo	= 0;
		public int							highcombomax= 0;
		/// <summary>
		/// Lower is better, and 0 means no time recorded yet.
		/// </summary>
		public float						hightime	= 0.0f;
		public long							laststart	= 0;
		public long							lastclear	= 0;
		public long							pointdate	= 0;
		public long							combodate	= 0;
		public long							combomaxdate= 0;
		public long							timedate	= 0;
		/// <summary>
		/// Set to true by setRankBase and setRankTime, and reset by a full initInSaveData.
		/// </summary>
		public bool							init		= false;
	}

	//セーブファイル読み込み時に許可する型
	private sealed class SaveDataBinder : System.Runtime.Serialization.SerializationBinder
	{
		/// <summary>
		/// Compared with the full type name exactly, so only these primitive and array types can
		/// appear in a save file.
		/// </summary>
		private static readonly string[] allowedTypes = {
			"System.Object[]",
			"System.Boolean", "System.Boolean[]",
			"System.Int32",   "System.Int32[]",
			"System.Int64",   "System.Int64[]",
			"System.Single",  "System.Single[]"
		};

		/// <summary>
		/// Called by BinaryFormatter for every type in the stream before an instance is created.
		/// </summary>
		public override System.Type BindToType(string assemblyName, string typeName)
		{
			// Any unlisted name throws, which aborts Deserialize; loadFromBinaryFile catches this
			// and returns null.
			if(System.Array.IndexOf(allowedTypes, typeName) < 0){
				throw new System.Runtime.Serialization.SerializationException(typeName);
			}
			// The allowed names are all core library types, so Type.GetType resolves them without
			// an assembly name.
			return System.Type.GetType(typeName);
		}
	}

	////////////////////////////////////////////////
	//Unity code
	////////////////////////////////////////////////
	void Awake () {
		//このゲームオブジェクトは破棄しない
		DontDestroyOnLoad (this);

		//ランク管理ゲームオブジェクトを取得
		rank_control = transform.GetComponent<RankManager>();
		
		//音管理ゲームオブジェクトを取得
		sound_control = transform.GetComponent<SoundManager>();
		// BGM volume starts at 0.4 every time the game launches.
		sound_control.volume.BGM = 0.4f;

		//ロード管理ゲームオブジェクトを取得
		load_control = transform.GetComponent<DataLoadManager>();

		//ポップアップコントローラーを生成
		GameObject popup_obj = Instantiate( popupCtrl_prefab ) as GameObject;
		// Each spawned controller is parented under this object so it shares its DontDestroyOnLoad
		// lifetime, and its scale is reset to 1 after reparenting.
		popup_obj.name = "PopUpController";
		popup_obj.transform.parent = gameObject.transform;
		popup_obj.transform.localScale = new Vector3(1f, 1f, 1f);
		//ポップアップを取得
		popup_control = popup_obj.GetComponent<PopUpControl>();

		//フェードコントローラーを生成
		GameObject fade_obj = Instantiate( fadeCtrl_prefab ) as GameObject;
		fade_obj.name = "FadeController";
		fade_obj.transform.parent = gameObject.transform;
		fade_obj.transform.localScale = new Vector3(1f, 1f, 1f);
		//フェードを取得
		fade_control = fade_obj.GetComponent<FadeManager>();
		//フェードに音を渡す
		fade_control.sound_control = sound_control;

		//オプションコントローラーを生成
		GameObject op_obj = Instantiate( OpCtrl_prefab ) as GameObject;
		op_obj.name = "OptionController";
		op_obj.transform.parent = gameObject.transform;
		op_obj.transform.localScale = new Vector3(1f, 1f, 1f);
		//オプションを取得
		option_control = op_obj.GetComponent<OptionControl>();

		//Game状態を簡潔
		story.status = STORY_STATUS.NONE;
	}

	// Use this for initialization
	void Start () {
		//JSONファイルからデータをロードする
		load_control.loadGameData();

		//各情報を初期化
		saveInit();

		//クリアデータ読み込み
		loadClearData();
	}

	////////////////////////////////////////////////
	//フェード処理
	////////////////////////////////////////////////

	//Titleの表示
	public void viewTitle( bool init = false ){
		// Hides the ad banner when returning to the title from any other scene.
		if( Application.loadedLevelName != "Title" ){
			viewAdBanner(false);
		}

		//コール
		if(init){
			// A full reset clears achievements and wipes all clear history, including viewed
			// scenes and records, before the title loads.
			is_initTime = true;
			//アチーブをクリアする（Sceneリロード時コールする必要なし）
			SingletonMonoBehaviour<GameCenterControl>.Instance.ResetAchieve();
			//Save
			initSaveData(true);
		}
		// Goes through viewOption, so the call does nothing if a fade is already running.
		viewOption("Title",STORY_STATUS.TITLE,SOUND_BGM.OPENING);
	}
	
	/// <summary>
	/// Returns false without any effect while fading; otherwise it queues the target and starts a
	/// fade whose midpoint calls loadCallBack. An empty scene name means fade in place and notify
	/// the current scene.
	/// </summary>
	public bool viewOption(
		string scene="",
		STORY_STATUS status=STORY_STATUS.NONE,
		SOUND_BGM bgm_no=SOUND_BGM.NONE)
	{
		//フェードインアウトも行っていないならば
		if( fade_control.is_Fading ){ return false; }

		loadSceneName   = scene;
		loadSceneStatus = status;
		fade_control.LoadLevel(
			new FadeManager.fadeCallBack( loadCallBack ),
			fade_interval,
			bgm_no
		);
		return true;
	}


	//Level切替用
	public void loadCallBack()
	{
		// Read before anything changes, so the panel can be toggled to the opposite state below.
		bool sw = option_control.getOptionActive();

		//Scene名が指定されない場合、またはScene名が同じならば情報を変更しない
		if(loadSceneName==string.Empty || Application.loadedLevelName==loadSceneName){
			// Runs when no scene was requested or the target is already loaded, e.g. opening
			// options in place; sceneCallBack must already be registered.
			sceneCallBack(sw);
		}else{
			//索引をリセット
			Resources.UnloadUnusedAssets();

			//スイッチの逆値を渡す
			Application.LoadLevel(loadSceneName);

			//Mess以外はStatusを変更する
			if(loadSceneStatus!=STORY_STATUS.NONE){
				// NONE acts as "keep the current status", so message-only fades do not overwrite
				// story.status.
				story.status = loadSceneStatus;
			}
		}
		// Cleared so a later fade without arguments is treated as an in-place fade.
		loadSceneName   = string.Empty;
		loadSceneStatus = STORY_STATUS.NONE;
		//オプションがシーンと反対
		BACKGROUND bg_id  = (BACKGROUND)((story.bg_id==BACKGROUND.NONE)?0:(int)story.bg_id);
		// Inverts the panel state read at the start, so each call through loadCallBack opens or
		// closes the options.
		option_control.setOptionActive(!sw,bg_id);
		//各初期化フラグをfalseに
		is_initTime = false;
	}

	//各シーンのプレイヤー渡し処理
	public void setSceneCallBack( SceneCallBack func ){ sceneCallBack = func; }

	public void setContinueInit( EventDelegate.Callback func ) { cntIniCallBack = func; }
	/// <summary>
	/// Does nothing outside the Title scene or when no callback is registered.
	/// </summary>
	public void CallContinueInit() {
		if (Application.loadedLevelName == "Title" && cntIniCallBack != null) {
			cntIniCallBack();
		}
	}

	//Levelを指定して更新する
	public bool playFade(
		FadeManager.fadeCallBack callback,
		float interval=0.0f,
		SOUND_BGM bgm_no=SOUND_BGM.NONE)
	{
		//フェードインアウト中ならば除外
		if( fade_control.is_Fading ){ return false; }

		//フェードインアウト時間を補正
		if( interval <= 0.0f ){ interval = fade_interval; }

		//フェード開始
		fade_control.LoadLevel( callback, interval, bgm_no );
		// True means a fade started; an interval of zero or less was replaced by fade_interval.
		return true;
	}
	

	//フェードインアウト中の場合、処理を中断（但しDialogは値を更新スル）
	public bool changeNextScene(bool scenecontinue=false){
		//フェードインアウト中ならば除外
		if( fade_control.is_Fading ){ return false; }

		//進行状況によって画面移動をする。
		switch(story.status){
		// From the initial state, the next step is always the title.
		case STORY_STATUS.NONE:
			//初期値以外ならタイトルへ飛ぶ
			story.status = STORY_STATUS.TITLE;
			fade_control.LoadLevel( "Title", fade_interval, SOUND_BGM.OPENING );
			break;
		// All three branches load Game0 with the same BGM and differ only in the status that scene
		// will read: final total, opening or main story.
		case STORY_STATUS.TITLE:
			//初回用データ判定以外ならば

			if(saveData.storyfinal){
				//最終トータル
				story.status = STORY_STATUS.ENDING;
				fade_control.LoadLevel( "Game0", fade_interval, SOUND_BGM.STORY1 );
			}else if(saveData.nextno==0){
				//オープニングストーリーへ飛ぶ
				story.status = STORY_STATUS.OPENING;
				fade_control.LoadLevel( "Game0", fade_interval, SOUND_BGM.STORY1 );
			}else{
				//メインストーリーへ飛ぶ
				story.status = STORY_STATUS.START;
				fade_control.LoadLevel( "Game0", fade_interval, SOUND_BGM.STORY1 );
			}
			break;
		// The opening is not a numbered scene, so play restarts at scene 1.
		case STORY_STATUS.OPENING:
			//ストーリー番号をプレイ用に開始番号に戻す
			story.story_now   = 1;
			//メインストーリーへ飛ぶ
			story.status = STORY_STATUS.START;
			fade_control.LoadLevel( "Game0", fade_interval, SOUND_BGM.STORY1 );
			break;
		case STORY_STATUS.START:
			//プレイ画面へ飛ぶ
			story.status = STORY_STATUS.PLAY;
			fade_control.LoadLevel( "Game1", fade_interval, SOUND_BGM.GAME );
			break;
		// No scene load here: the result is shown in the same scene, and the status only moves to
		// CLEAR.
		case STORY_STATUS.PLAY:
			//BGMを停止する
			sound_control.StopBGM();
			//普通にタイトル飛ばないので、処理は前段と同様
			sound_control.PlaySE(SOUND_SE.TOTAL);
			story.status = STORY_STATUS.CLEAR;
			break;
		// saveClearData advances nextno and story_now by rank and returns true only when an ending
		// was reached.
		case STORY_STATUS.CLEAR:
			//セーブデタを保存すると、nextnoにsaveData.nextnoが入る

			if( saveClearData() ){ // 最終ステージ
				//ターンクリア画面へ飛ぶ。ここだけ特殊で次の画面が二択。
				story.status = STORY_STATUS.ENDING;
				fade_control.LoadLevel( "Game0", fade_interval, SOUND_BGM.STORY1 );
			}else{
				//直近のストーリー再プレイ
				story.status = STORY_STATUS.START;
				fade_control.LoadLevel( "Game0", fade_interval, SOUND_BGM.STORY1 );
			}

			break;
		// The ending leads to the total result scene Game2.
		case STORY_STATUS.ENDING:
			//トータルリザルト画面へ飛ぶ。
			story.status = STORY_STATUS.TOTAL;
			fade_control.LoadLevel( "Game2", fade_interval, SOUND_BGM.ENDING );
			break;
		// scenecontinue comes from the Game2 confirm button: true retries from pre_no, false
		// returns to the title.
		case STORY_STATUS.TOTAL:
			//タイトルへ飛ぶ

			if (scenecontinue) {
				//Continueの設定を先に行なう
				saveContinueData();

				//Game2で確定ボタン押した時に呼ばれる
				story.status = STORY_STATUS.START;
				fade_control.LoadLevel( "Game0", fade_interval, SOUND_BGM.STORY1 );

			} else {
				//Game2で確定ボタン押した時に呼ばれる
				initSaveData();	
				// initSaveData() without arguments keeps happycount, viewscene and high scores,
				// and clears only the current run.
				story.status = STORY_STATUS.TITLE;
				fade_control.LoadLevel( "Title", fade_interval, SOUND_BGM.OPENING );	
			}
			
		
			break;
		}

		// Returns true even when no case matched, as long as no fade was running.
		return true;
	}
	
	public void viewAdBanner(bool enabled){
				// Unity's overloaded == makes a destroyed banner compare equal to null, so the ad
				// object is created again after being destroyed.
				if(adGameFeat==null || adGameFeat.gameObject==null) {
					GameObject ad_obj = Instantiate( GameFeat_prefab ) as GameObject;
					ad_obj.name = "AdGameFeat";
					ad_obj.transform.parent = gameObject.transform;
					ad_obj.transform.localScale = new Vector3(1f, 1f, 1f);
					adGameFeat = ad_obj.GetComponent<GameFeatObserver>();
				}
				// true refreshes the banner and false deletes it; either way the observer object
				// itself remains.
				if(enabled)adGameFeat.BannerUpdate();
				else      adGameFeat.BannerDelete();
	}

	public bool getAdBannerActive() {
				bool isEnabled = false;
				// False when no ad object was ever created.
				if(adGameFeat!=null) {
					isEnabled = adGameFeat.IsActive;
				}
				return isEnabled;
	}

	public void viewAdOfferWall(){
				// Offer and exit walls open only while the banner is active.
				if(!getAdBannerActive())return;
				adGameFeat.ViewOfferWall();
	}
	
	public void viewAdExitWall(){
				if(!getAdBannerActive())return;
				adGameFeat.ViewExitWall();
	}

	public bool isAdMyBanner() {
					// Reads adGameFeat directly, so viewAdBanner must have run first.
					return adGameFeat.IsMyBanner;
	}

	public bool isStart(){ return story.status==STORY_STATUS.START; }
	public bool isOpening(){ return story.status==STORY_STATUS.OPENING; }
	public bool isClear(){ return story.status==STORY_STATUS.CLEAR; }
	public bool isEnding(){ return story.status==STORY_STATUS.ENDING; }

	/// <summary>
	/// The opening checks slot 0, and a main scene checks slot story_now - 1; e.g. scene 3 reads
	/// viewscene[2].
	/// </summary>
	public bool checkPreView(){
		bool view=false;
		if(saveData.viewscene!=null && saveData.viewscene.Length>0){
			if(isOpening() && saveData.viewscene[0]){ view=true; }
			else if(isStart() && saveData.viewscene[story.story_now-1]){ view=true; }
		}
		return view;
	}

	/// <summary>
	/// E.g. round_all 3 and round_now 2: returns true and moves to round 3; the next call returns
	/// false. With move false it only checks.
	/// </summary>
	public bool checkNextRound( bool move=true ){
		if(story.round_all > story.round_now){
			if(move){ story.round_now++; }
			return true;
		}
		return false;
	}

	/// <summary>
	/// endno 0 means a normal scene clear. On a final clear the scene achievement is sent only for
	/// the happy ending, while the ending achievement is always sent.
	/// </summary>
	public void setAchievement( int endno=0 ){
		string achieve = string.Empty;
		bool storyall = false;
		if(endno==0 || (endno>0 && checkHappyEnding(saveData.mode,endno))){
			int modeno    = (int)saveData.mode;
			int no        = story.story_now - 1;
			achieve       = gameInit.sceneAchieveId[no][modeno];
			SingletonMonoBehaviour<GameCenterControl>.Instance.SendAchieve( achieve, 100.0f, 100.0f );
			storyall      = true;
		}

		if(endno>0){
			achieve = gameInit.endAchieveId[endno-1];
			SingletonMonoBehaviour<GameCenterControl>.Instance.SendAchieve( achieve, 100.0f, 100.0f );
			// A total rank of 1 on any ending also sends the mode's all-A achievement.
			if(rank_control.getTotalRankToInt()==1) {
				achieve = gameInit.allARankAchieveId[(int)saveData.mode];
				SingletonMonoBehaviour<GameCenterControl>.Instance.SendAchieve( achieve, 100.0f, 100.0f );
			}
		}

		if(storyall){
			// Checks view slots 10 to 15, the last six of 16; the all-clear achievement is sent
			// only when all six are set.
			int page         = 16;
			int page_happy   = 6; // 変更ポイント
			int cntHappy     = 0;
			for(int i=(page-page_happy);i<page;i++){	// ハッピーエンディングのシーンを数える
				if(saveData.viewscene[i]){ cntHappy++; }
			}
			//全シーンクリアの場合は
			if(cntHappy==page_happy){
				SingletonMonoBehaviour<GameCenterControl>.Instance.SendAchieve( gameInit.allClearAchieveId, 100.0f, 100.0f );
			}
		}
	}

	/// <summary>
	/// Flattens scene, ending, all-A and all-clear IDs in that order, skipping null or empty
	/// entries and keeping duplicates.
	/// </summary>
	public string[] getAchievementIds() {
		List<string> achieveList = new List<string>();
		//シーンクリアアチーブメントIdの取得
		if(gameInit.sceneAchieveId!=null && gameInit.sceneAchieveId.Length>0){
			for(int i=0;i<gameInit.sceneAchieveId.Length;i++){
				if(gameInit.sceneAchieveId[i]!=null && gameInit.sceneAchieveId[i].Length>0){
					for(int j=0;j<gameInit.sceneAchieveId[i].Length;j++){
						if(gameInit.sceneAchieveId[i][j]!=null && gameInit.sceneAchieveId[i][j]!=string.Empty){
							achieveList.Add(gameInit.sceneAchieveId[i][j]);
						}
					}
				}
			}
		}
		//エンディングアチーブメントIdの取得
		if(gameInit.endAchieveId!=null && gameInit.endAchieveId.Length>0){
			for(int i=0;i<gameInit.endAchieveId.Length;i++){
				if(gameInit.endAchieveId[i]!=null && gameInit.endAchieveId[i]!=string.Empty){
					achieveList.Add(gameInit.endAchieveId[i]);
				}
			}
		}
		//全AランクアチーブメントIdの取得
		if(gameInit.allARankAchieveId!=null && gameInit.allARankAchieveId.Length>0){
			for(int i=0;i<gameInit.allARankAchieveId.Length;i++){
				if(gameInit.allARankAchieveId[i]!=null && gameInit.allARankAchieveId[i]!=string.Empty){
					achieveList.Add(gameInit.allARankAchieveId[i]);
				}
			}
		}

		if(gameInit.allClearAchieveId!=null && gameInit.allClearAchieveId!=string.Empty) { 
			achieveList.Add(gameInit.allClearAchieveId);
		}
		return achieveList.ToArray();
	}

	public bool saveContinueData() {

		// E.g. Normal with 3 lives drops to 2. At 0 lives the result -1 is clamped back to 0 and
		// the method returns false before anything is saved.
		if(saveData.life!=continueLifeMax && !IsPurchasedSpecial){
			saveData.life--;
			if(saveData.life<0){ saveData.life=0; return false; }
		}
		
		//次をプレイ前を保存
		saveData.nextno                  = saveData.pre_no;
		saveData.endno                   = 0; //初期化
		saveData.storyfinal              = false;
		// The retried scene's previous result is discarded, so the CSV written below holds the
		// default values.
		saveData.scene[saveData.nextno-1]= new GlobalDataControl.SCENE();	//再プレイ用に初期化はしておく

		PlayerPrefControl pref = new PlayerPrefControl();
		pref.SetCipherData( PLAYERDATA.PLAYINGLIFEKEY,   saveData.life.ToString() );
		pref.SetCipherData( PLAYERDATA.PLAYINGNEXTNOKEY, saveData.nextno.ToString() );
		pref.SetCipherData( PLAYERDATA.PLAYINGENDNOKEY,  saveData.endno.ToString() );
		pref.SetCipherData( PLAYERDATA.PLAYINGSTATUSKEY, ((saveData.storyfinal)?"1":"0") );

		// Same seven-field order as saveClearDataToPlayerPrefs and loadClearDataFromPlayerPrefs:
		// clear flag as 1 or 0, rank, point, combo, combomax, time, date.
		string sceneClear =
			((saveData.scene[saveData.nextno-1].clear)?"1":"0")+","+
			saveData.scene[saveData.nextno-1].rank+","+
			saveData.scene[saveData.nextno-1].point+","+
			saveData.scene[saveData.nextno-1].combo+","+
			saveData.scene[saveData.nextno-1].combomax+","+
			saveData.scene[saveData.nextno-1].time+","+
			saveData.scene[saveData.nextno-1].date
			;
			
		// Scene keys are consecutive enum values starting at SCENEDATA01KEY, so scene n is stored
		// under SCENEDATA01KEY + n - 1.
		pref.SetCipherData(
			(PLAYERDATA)((int)PLAYERDATA.SCENEDATA01KEY+(saveData.nextno-1)),
			sceneClear
		);

		// Nothing reaches storage until SaveData is called.
		pref.SaveData();
		//Trace用
		viewSaveData();
		//遊んでいるstoryの設定
		story.story_now      = saveData.nextno;
		story.ending         = saveData.endno;
		return true;
	}

	public bool saveClearData(){
		bool          storyfinal    = false;
		//次のストーリをセット
		saveData.nextno   = story.nextno[ rank_control.getRankToInt( story.story_now ) - 1 ];
		saveData.endno    = story.endno[ rank_control.getRankToInt( story.story_now ) - 1 ];;
		int           endno         = 0;
		//最終ステージならば
		if( saveData.nextno < 1 && saveData.endno >= 1 ){
			endno = saveData.endno;
			//変数を保存する
			saveData.storyfinal = true;
			// clearcount and happycount both increase only on the mode's happy ending.
			if(checkHappyEnding( saveData.mode, endno ))
			{
				saveData.clearcount++;
				saveData.happycount++;
			}

			//今までクリアしたシーンをViewsceneに保存
			int clearCnt = 0;
			// Copies every cleared scene into its view slot, so view flags survive a later reset
			// of the scene records.
			for(int i=0;i<saveData.scene.Length;i++){
				if(saveData.scene[i].clear){ saveData.viewscene[i]=true; }
				if(saveData.viewscene[i]){ clearCnt++; }
			}
			//endno分ビュー開放(難易度で飛ばない部分がある為)
			int addno = (endno==happyEndingNoHard)?6:endno;	//イージー、ノーマルはEndingは4、5で可変なので直す
			int endnoTarget  = 9 + addno;	//13,14,15
			saveData.viewscene[endnoTarget] = true;

			//二重測定してるらしい
			saveData.achievement = getAchievementPer();
			// One timestamp is reused as the date of every record beaten in this clear.
			saveData.lastclear   = UnixTime.Now;
			int tmppoint = rank_control.getTotalPoint();
			if(saveData.highpoint<tmppoint)
			{
				saveData.highpoint = tmppoint;
				saveData.pointdate = saveData.lastclear;
			}
			int tmpcombo = rank_control.getTotalCombo();
			if(saveData.highcombo<tmpcombo)
			{
				saveData.highcombo = tmpcombo;
				saveData.combodate = saveData.lastclear;
			}
			int tmpcombomax = rank_control.getTotalComboMax();
			if(saveData.highcombomax<tmpcombomax)
			{
				saveData.highcombomax = tmpcombomax;
				saveData.combomaxdate = saveData.lastclear;
			}
			float tmptime= rank_control.getTotalTime();
			// A time record is taken when none exists yet (0) or the new total is faster.
			if(saveData.hightime==0 || saveData.hightime>tmptime)
			{
				saveData.hightime = tmptime;
				saveData.timedate = saveData.lastclear;
			}
			//フラグをたてる
			storyfinal = true;
		}else{
			saveData.storyfinal = false;
		}
		// Achievements are sent before the save is written, using the endno of this clear or 0.
		setAchievement( storyfinal?endno:0 );
		saveClearDataToPlayerPrefs();
		//遊んでいるstoryの設定
		story.story_now      = saveData.nextno;
		story.ending         = saveData.endno;
		//Trace用
		viewSaveData();
		// The CLEAR state uses this to choose between the ending and the next story.
		return storyfinal;
	}
	
	/// <summary>
	/// Scenes 0 to 9 count if cleared or viewed, and slots 10 to 15 only if viewed. Integer
	/// division truncates; e.g. 7 of 16 gives 700 / 16 = 43.
	/// </summary>
	private float getAchievementPer(){
		int page      = 16;
		int page_happy = 6; // 変更ポイント
		int cnt       = 0;
		for(int i=0;i<page; i++){
			if((i<(page-page_happy) && saveData.scene[i].clear) || saveData.viewscene[i]){ cnt++; }
		}
		return (((cnt)*100)/page);
	}

	/// <summary>
	/// Any mode outside Easy to Hard, such as NONE, gets 0 lives. Only the mode and life keys are
	/// written.
	/// </summary>
	public void savePlayModeToPlayerPrefs( PLAY_MODE mode ){
		PlayerPrefControl pref = new PlayerPrefControl();
		saveData.mode = mode;
		//immortal data
		if(mode<PLAY_MODE.EASY || PLAY_MODE.HARD<mode){ saveData.life = 0;        }
		else                                          { saveData.life = modeLife[(int)mode];  }
		pref.SetCipherData( PLAYERDATA.PLAYINGMODEKEY,   ((int)mode).ToString() );
		pref.SetCipherData( PLAYERDATA.PLAYINGLIFEKEY,   saveData.life.ToString() );
		pref.SaveData();
	}

	/// <summary>
	/// pre_no below 1 leaves the stored continue scene unchanged, both in memory and in storage.
	/// </summary>
	public void savePreDataToPlayerPrefs( PLAY_MODE pre_mode, BACKGROUND pre_bg_id, string pre_place, int pre_no=0 ){
		PlayerPrefControl pref = new PlayerPrefControl();
		saveData.pre_mode    = pre_mode;
		saveData.pre_bg_id   = pre_bg_id;
		saveData.pre_place   = pre_place;
		if(pre_no>=1){
			saveData.pre_no   = pre_no;
		}
		pref.SetCipherData( PLAYERDATA.PRESAVEMODEKEY,    ((int)pre_mode).ToString() );
		pref.SetCipherData( PLAYERDATA.PRESAVEBGIDKEY,    ((int)pre_bg_id).ToString() );
		pref.SetCipherData( PLAYERDATA.PRESAVEPLACEKEY,   pre_place                   );
		if(pre_no>=1){
			pref.SetCipherData( PLAYERDATA.PRESAVESCNEKEY,    pre_no.ToString() );
		}
		pref.SaveData();
	}

	//クリアデータをPlayerPrefsへ書き込む
	private void saveClearDataToPlayerPrefs( bool all=false ){
		//psPrefに保存を開始する
		PlayerPrefControl pref = new PlayerPrefControl();
		//全リセットの場合は
		if(all){
			// The all flag also rewrites mode, life and the pre-save keys, which initSaveData
			// relies on to clear them.
			pref.SetCipherData( PLAYERDATA.PLAYINGMODEKEY,   ((int)saveData.mode).ToString() );
			pref.SetCipherData( PLAYERDATA.PLAYINGLIFEKEY,   saveData.life.ToString() );
			pref.SetCipherData( PLAYERDATA.PRESAVEMODEKEY,    ((int)saveData.pre_mode).ToString() );
			pref.SetCipherData( PLAYERDATA.PRESAVEBGIDKEY,    ((int)saveData.pre_bg_id).ToString() );
			pref.SetCipherData( PLAYERDATA.PRESAVEPLACEKEY,   saveData.pre_place );
			pref.SetCipherData( PLAYERDATA.PRESAVESCNEKEY,    saveData.pre_no.ToString() );
		}
		// Each scene record goes under SCENEDATA01KEY + index, using the same CSV layout that the
		// loader splits.
		for(int i=0;i<saveData.scene.Length;i++)
		{
			string sceneClear =
				((saveData.scene[i].clear)?"1":"0")+","+
				saveData.scene[i].rank+","+
				saveData.scene[i].point+","+
				saveData.scene[i].combo+","+
				saveData.scene[i].combomax+","+
				saveData.scene[i].time+","+
				saveData.scene[i].date;
			pref.SetCipherData(
				(PLAYERDATA)((int)PLAYERDATA.SCENEDATA01KEY+i),sceneClear);
		}
		pref.SetCipherData( PLAYERDATA.PLAYINGNEXTNOKEY,   saveData.nextno.ToString() );
		pref.SetCipherData( PLAYERDATA.PLAYINGENDNOKEY,    saveData.endno.ToString() );
		pref.SetCipherData( PLAYERDATA.PLAYINGSTATUSKEY,   ((saveData.storyfinal)?"1":"0") );
		pref.SetCipherData( PLAYERDATA.PLAYINGBONUSPTKEY,  saveData.bonuspoint.ToString() );
		pref.SetCipherData( PLAYERDATA.CLEARCNTHAPPYKEY,   saveData.happycount.ToString() );
		pref.SetCipherData( PLAYERDATA.CLEARCNTALLKEY,     saveData.clearcount.ToString() );

		// Flags are stored as a comma-separated list such as "1,0,0,...", one entry per slot.
		string viewscene = string.Empty;
		for(int i=0;i<saveData.viewscene.Length;i++){
			if(viewscene!=string.Empty){ viewscene += ","; }
			viewscene += ((saveData.viewscene[i])?"1":"0");
		}
		pref.SetCipherData( PLAYERDATA.CLEARSCENEKEY,      viewscene               );
		pref.SetCipherData( PLAYERDATA.HIGHPOINTKEY,       saveData.highpoint.ToString() );
		pref.SetCipherData( PLAYERDATA.HIGHCOMBOKEY,       saveData.highcombo.ToString() );
		pref.SetCipherData( PLAYERDATA.HIGHCOMBOMAXKEY,    saveData.highcombomax.ToString() );
		pref.SetCipherData( PLAYERDATA.HIGHTIMEKEY,        saveData.hightime.ToString() );
		pref.SetCipherData( PLAYERDATA.LASTSTARTKEY,       saveData.laststart.ToString() );
		pref.SetCipherData( PLAYERDATA.LASTCLEARKEY,       saveData.lastclear.ToString() );
		pref.SetCipherData( PLAYERDATA.DATEPOINTKEY,       saveData.pointdate.ToString() );
		pref.SetCipherData( PLAYERDATA.DATECOMBOKEY,       saveData.combodate.ToString() );
		pref.SetCipherData( PLAYERDATA.DATECOMBOMAXKEY,    saveData.combomaxdate.ToString() );
		pref.SetCipherData( PLAYERDATA.DATECLEARTIMEKEY,   saveData.timedate.ToString() );
		// Commits every key set above in one call.
		pref.SaveData();
	}

	/// <summary>
	/// Reloads from storage, then points the live story at the saved next scene and ending.
	/// </summary>
	public void loadClearData()
	{
		//データを読み込む
		loadClearDataFromPlayerPrefs();
		//遊んでいるstoryの設定
		story.story_now      = saveData.nextno;
		story.ending         = saveData.endno;
		//デバック
		viewSaveData();
	}

	//クリアデータをPlayerPrefsから読み込む
	private void loadClearDataFromPlayerPrefs()
	{
		//objectのインスタンスを生成
		PlayerPrefControl pref = new PlayerPrefControl();
		//STORY_SAVE自体
		saveData = new GlobalDataControl.STORY_SAVE();

		//サブクラスSCENEのインスタンスを生成
		int length = 10;
		// Always 10 scene records, whatever was stored.
		saveData.scene = new GlobalDataControl.SCENE[length];
		for(int i=0;i<length;i++)
		{
			saveData.scene[i] = new GlobalDataControl.SCENE();
			//保存してあるクリア状況などを読み込む
			string sceneClear = pref.GetCipherData(
				(PLAYERDATA)((int)PLAYERDATA.SCENEDATA01KEY+i),string.Empty);
			// A missing key leaves the scene at its default values.
			if(sceneClear==string.Empty){ continue; }
			// A short or malformed string throws while indexing or parsing and is replaced by a
			// default record, so one bad entry does not stop the load.
			try{
				//クリア状況、ランクなどを，で分けて配列にいれる
				string [] strX = sceneClear.Split(','); 
				//各値を変数に入れる
				saveData.scene[i].clear    = strX[0]=="1";
				saveData.scene[i].rank     = int.Parse(strX[1]);
				saveData.scene[i].point    = int.Parse(strX[2]);
				saveData.scene[i].combo    = int.Parse(strX[3]);
				saveData.scene[i].combomax = int.Parse(strX[4]);
				saveData.scene[i].time     = float.Parse(strX[5]);
				saveData.scene[i].date     = long.Parse(strX[6]);
			}catch{
				saveData.scene[i] = new GlobalDataControl.SCENE();
			}
		}
		// -1 is the default when the mode key is absent.
		saveData.mode        = (PLAY_MODE)pref.GetCipherDataToInt( PLAYERDATA.PLAYINGMODEKEY,  -1);
		saveData.life        =            pref.GetCipherDataToInt( PLAYERDATA.PLAYINGLIFEKEY,  0);
		saveData.nextno      =            pref.GetCipherDataToInt( PLAYERDATA.PLAYINGNEXTNOKEY,0);
		saveData.endno       =            pref.GetCipherDataToInt( PLAYERDATA.PLAYINGENDNOKEY, 0);
		saveData.storyfinal  =            pref.GetCipherDataToBool(PLAYERDATA.PLAYINGSTATUSKEY,false);
		saveData.bonuspoint  =            pref.GetCipherDataToInt( PLAYERDATA.PLAYINGBONUSPTKEY,0);

		saveData.pre_mode    = (PLAY_MODE)    pref.GetCipherDataToInt( PLAYERDATA.PRESAVEMODEKEY,   -1);
		saveData.pre_bg_id   = (BACKGROUND)   pref.GetCipherDataToInt( PLAYERDATA.PRESAVEBGIDKEY,   -1);
		saveData.pre_place   =                pref.GetCipherData(      PLAYERDATA.PRESAVEPLACEKEY,   string.Empty);
		saveData.pre_no      =                pref.GetCipherDataToInt( PLAYERDATA.PRESAVESCNEKEY,   0);

		saveData.happycount  =            pref.GetCipherDataToInt( PLAYERDATA.CLEARCNTHAPPYKEY,0);

		// 16 flags are always allocated: a shorter stored list is padded with false, and extra
		// entries are ignored.
		int sceneCnt = 16;
		saveData.viewscene   = new bool[sceneCnt];
		string viewscene =    pref.GetCipherData( PLAYERDATA.CLEARSCENEKEY,string.Empty);
		if(viewscene!=string.Empty){
			try{
				string[] scenes = viewscene.Split(',');
				for(int i=0;i<sceneCnt;i++){
					if(i>=scenes.Length){ saveData.viewscene[i] = false; }
					else                { saveData.viewscene[i] = scenes[i]=="1"; }
				}
			}catch{
				saveData.viewscene   = new bool[sceneCnt];
			}
		}

		// clearcount and achievement are set after the scenes and flags are loaded, because
		// getAchievementPer reads both.
		saveData.clearcount  =            pref.GetCipherDataToInt( PLAYERDATA.CLEARCNTALLKEY,  0);
		saveData.achievement = getAchievementPer();
		saveData.highpoint   =            pref.GetCipherDataToInt( PLAYERDATA.HIGHPOINTKEY,    0);
		saveData.highcombo   =            pref.GetCipherDataToInt( PLAYERDATA.HIGHCOMBOKEY,    0);
		saveData.highcombomax=            pref.GetCipherDataToInt( PLAYERDATA.HIGHCOMBOMAXKEY, 0);
		saveData.hightime    =            pref.GetCipherDataToFloat( PLAYERDATA.HIGHTIMEKEY,  0.0f);
		saveData.laststart   =            pref.GetCipherDataToLong( PLAYERDATA.LASTSTARTKEY,   0);
		saveData.lastclear   =            pref.GetCipherDataToLong( PLAYERDATA.LASTCLEARKEY,   0);
		saveData.pointdate   =            pref.GetCipherDataToLong( PLAYERDATA.DATEPOINTKEY,   0);
		saveData.combodate   =            pref.GetCipherDataToLong( PLAYERDATA.DATECOMBOKEY,   0);
		saveData.combomaxdate=            pref.GetCipherDataToLong( PLAYERDATA.DATECOMBOMAXKEY,0);
		saveData.timedate    =            pref.GetCipherDataToLong( PLAYERDATA.DATECLEARTIMEKEY,0);
	}

	//各情報を初期化
	private void saveInit()
	{
		// Start runs this before any file call, because getFilePath builds paths from foldername.
		foldername = Application.persistentDataPath;
	}

	/////保存機能////////////////////
	//ファイルごとに名称を吹き替える
	private string getSaveFileName( SAVE_DATA fileno ){
		// An unrecognized id leaves the name empty, so the path ends in the bare folder and a
		// slash.
		string name = string.Empty;
		switch( fileno ){
		case SAVE_DATA.CLEAR:
			name = "cleardata.bin";
			break;
		case SAVE_DATA.LOG:
			name = "logdata.bin";
			break;
		}
		return name;
	}

	//objectにして保存するので、読み込み時にはキャストが必要。
	public object createSaveData(){
		// Fixed 26-slot layout that createLoadData reads back by index: slots 0 to 6 are per-scene
		// arrays or all null, and 7 to 25 are scalars. Mode, life and pre-save data are not
		// included.
		object[] objData  = new object[26];

		if( saveData.scene != null && saveData.scene.Length>0 ){
			bool[] clear      = new bool[saveData.scene.Length];
			int[] rank        = new int[saveData.scene.Length];
			int[] point       = new int[saveData.scene.Length];
			int[] combo       = new int[saveData.scene.Length];
			int[] combomax    = new int[saveData.scene.Length];
			float[] time      = new float[saveData.scene.Length];
			long[] date       = new long[saveData.scene.Length];
			//値を各配列に入れる
			for(int i=0;i<saveData.scene.Length;i++){
				clear[i]     = saveData.scene[i].clear;
				rank[i]      = saveData.scene[i].rank;
				point[i]     = saveData.scene[i].point;
				combo[i]     = saveData.scene[i].combo;
				combomax[i]  = saveData.scene[i].combomax;
				time[i]      = saveData.scene[i].time;
				date[i]      = saveData.scene[i].date;
			}
			objData[0]=clear; objData[1]=rank;   objData[2]=point;
			objData[3]=combo; objData[4]=combomax; objData[5]=time;
			objData[6]=date;
		}else{
			objData[0]=null; objData[1]=null;    objData[2]=null;
			objData[3]=null; objData[4]=null;    objData[5]=null;
			objData[6]=null;
		}
		objData[7] =saveData.nextno;
		objData[8] =saveData.endno;
		objData[9] =saveData.storyfinal;
		objData[10]=saveData.bonuspoint;
		objData[11]=saveData.clearcount;
		objData[12]=saveData.viewscene;
		objData[13]=saveData.achievement;
		objData[14]=saveData.highpoint;
		objData[15]=saveData.highcombo;
		objData[16]=saveData.highcombomax;
		objData[17]=saveData.hightime;
		objData[18]=saveData.laststart;
		objData[19]=saveData.lastclear;
		objData[20]=saveData.pointdate;
		objData[21]=saveData.combodate;
		objData[22]=saveData.combomaxdate;
		objData[23]=saveData.timedate;
		objData[24]=saveData.init;
		objData[25]=saveData.happycount;
		return objData;
	}

	//objectになっているデータをキャストして読み込む
	public void createLoadData(object obj){
		// Unboxing needs the exact stored types, so any change to a slot's type or position makes
		// these casts throw.
		object[] objData = (object[])obj;
		bool[]  clear    = (bool[])objData[0];
		int[]   rank     = (int[])objData[1];
		int[]   point    = (int[])objData[2];
		int[]   combo    = (int[])objData[3];
		int[]   combomax = (int[])objData[4];
		float[] time     = (float[])objData[5];
		long[]  date     = (long[])objData[6];
		// rank through date are assumed to have the same length as clear; an empty or null clear
		// array leaves scene null.
		if( clear != null && clear.Length>0 ){
			saveData.scene = new GlobalDataControl.SCENE[clear.Length];
			for(int i=0;i<clear.Length;i++){
				saveData.scene[i] = new GlobalDataControl.SCENE();
				saveData.scene[i].clear      = clear[i];
				saveData.scene[i].rank       = rank[i];
				saveData.scene[i].point      = point[i];
				saveData.scene[i].combo      = combo[i];
				saveData.scene[i].combomax   = combomax[i];
				saveData.scene[i].time       = time[i];
				saveData.scene[i].date       = date[i];
			}
		}else{
			saveData.scene = null;
		}
		saveData.nextno      = (int)objData[7];
		saveData.endno       = (int)objData[8];
		saveData.storyfinal  = (bool)objData[9];
		saveData.bonuspoint  = (int)objData[10];
		saveData.clearcount  = (int)objData[11];
		saveData.viewscene   =(bool[])objData[12];
		saveData.achievement = (float)objData[13];
		saveData.highpoint   = (int)objData[14];
		saveData.highcombo   = (int)objData[15];
		saveData.highcombomax= (int)objData[16];
		saveData.hightime    = (float)objData[17];
		saveData.laststart   = (long)objData[18];
		saveData.lastclear   = (long)objData[19];
		saveData.pointdate   = (long)objData[20];
		saveData.combodate   = (long)objData[21];
		saveData.combomaxdate= (long)objData[22];
		saveData.timedate    = (long)objData[23];
		saveData.init        = (bool)objData[24];
		saveData.happycount  = (int)objData[25];
	}
	
	//ロード
	public object loadFromBinaryFile(SAVE_DATA fileno){
		// Returns null on any failure, such as a missing file, a read error or a type the binder
		// rejects.
		object obj;
		System.IO.FileStream fileStream = null;
		try{
			//指定された場所のファイルを開く
			fileStream = new System.IO.FileStream(
				getFilePath(fileno),
				System.IO.FileMode.Open,
				System.IO.FileAccess.Read
			);
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter =
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			//保存データの型以外は読み込まない
			formatter.Binder = new SaveDataBinder();
			//読み込み
			obj = formatter.Deserialize(fileStream);
			//ファイルストリームを終了する
			fileStream.Close();
		}catch{
			// Closes the stream on the failure path as well, so the file is not left open.
			if(fileStream != null){ fileStream.Close(); }
			return null;
		}
		return obj;
	}


	//セーブ
	public bool saveToBinaryFile(object obj,SAVE_DATA fileno){
		// FileMode.Create overwrites any existing file; returns false on any exception.
		System.IO.FileStream fileStream = null;
		try{
			//指定された場所にファイルを作る
			fileStream = new System.IO.FileStream(
				getFilePath(fileno),
				System.IO.FileMode.Create,
				System.IO.FileAccess.Write
			);
			//オブジェクトをシリアライズ（バイト列にする）する人を作る
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter =
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			//objectをfileStreamに保存する
			formatter.Serialize(fileStream,obj);
			//ファイルストリームを終了する
			fileStream.Close();
		}catch{
			if(fileStream != null){ fileStream.Close(); }
			return false;
		}
		return true;
	}

	//指定したファイルIdのデータをすべて削除する
	public void DeleteBinaryFile(SAVE_DATA fileno){
		System.IO.File.Delete(getFilePath(fileno));
	}

	//指定したファイルIdのパスを取得する
	public string getFilePath( SAVE_DATA fileno ){
		string filename = getSaveFileName( fileno );
		// E.g. SAVE_DATA.CLEAR gives persistentDataPath + "/cleardata.bin".
		return string.Format("{0}/{1}",foldername,filename);
	}
	
	//クリアデータを初期化
	public void initSaveData(bool all=false){
		// all=true wipes everything, while all=false keeps viewscene, happycount and records.
		// Either way every key is rewritten and saveData is reloaded from storage.
		initInSaveData(!all);
		saveClearDataToPlayerPrefs(true);
		//再読み込み
		loadClearData();
	}

	//クリアデータを初期化 念のため結合部は残しておく
	public void initInSaveData(bool final=false){
		// These current-run fields are always reset, whether or not final is set.
		saveData.mode        = PLAY_MODE.NONE;
		saveData.life        = 0;

		saveData.pre_mode    = PLAY_MODE.NONE;
		saveData.pre_bg_id   = BACKGROUND.NONE;
		saveData.pre_place   = string.Empty;
		saveData.pre_no      = 0;

		int length = 10;
		saveData.scene = new GlobalDataControl.SCENE[length];
		for(int i=0;i<length;i++){
			saveData.scene[i] = new GlobalDataControl.SCENE();
		}
		saveData.nextno      = 0;					//Nextno.データ復元からプレイする時に不必要に　mm
		saveData.endno       = 0;
		saveData.storyfinal  = false;
		saveData.bonuspoint  = 0;
		// With final set, history and high scores stop being reset here.
		if(final){ return; }
		saveData.happycount  = 0;
		int sceneCnt = 16;
		saveData.viewscene   = new bool[sceneCnt];//あくまで表示用
		saveData.clearcount  = 0;
		saveData.achievement = 0.0f;
		saveData.highpoint   = 0;//ランキング用
		saveData.highcombo   = 0;
		saveData.highcombomax= 0;
		saveData.hightime    = 0.0f;
		saveData.laststart   = 0;//do not have
		saveData.lastclear   = 0;//最終ランクアチーブメント用 初期化対象外
		saveData.pointdate   = 0;
		saveData.combodate   = 0;
		saveData.combomaxdate= 0;
		saveData.timedate    = 0;
		saveData.init        = false;
	}
	
	//セーブデータをトレース
	public void viewSaveData(){
		// Builds the trace only when debug_log is on.
		if(!debug_log){ return; }
		string view = string.Empty;
		view += "***** [S] save data *****\n";
		view +=   "mode            "+saveData.mode.ToString() + "\n";
		view +=   "life            "+saveData.life.ToString() + "\n";
		view +=   "pre_mode        "+saveData.pre_mode.ToString() + "\n";
		view +=   "pre_bg_id       "+saveData.pre_bg_id.ToString() + "\n";
		view +=   "pre_place       "+saveData.pre_place + "\n";
		view +=   "pre_no          "+saveData.pre_no + "\n";
		view +=   "scene\n";
		if(saveData.scene!=null){
			for(int i=0;i<saveData.scene.Length;i++){
				view +=   "    "+string.Format("{0:00}",i)+" : clear    "+saveData.scene[i].clear.ToString() + "\n";
				view +=   "       : rank     "+saveData.scene[i].rank.ToString() + "\n";
				view +=   "       : point    "+saveData.scene[i].point.ToString() + "\n";
				view +=   "       : combo    "+saveData.scene[i].combo.ToString() + "\n";
				view +=   "       : combomax "+saveData.scene[i].combomax.ToString() + "\n";
				view +=   "       : time     "+saveData.scene[i].time.ToString() + "\n";
				view +=   "       : date     "+UnixTime.ToDateTime(saveData.scene[i].date).ToString()+"("+saveData.scene[i].date.ToString()+")\n";
			}
		}
		view +=   "nextno          "+saveData.nextno.ToString() + "\n";
		view +=   "storyfinal      "+saveData.storyfinal.ToString() + "\n";
		view +=   "bonuspoint      "+saveData.bonuspoint.ToString() + "\n";
		view +=   "happycount      "+saveData.happycount.ToString() + "\n";
		view +=   "clearcount      "+saveData.clearcount.ToString() + "\n";
		view +=   "viewscene\n";
		if(saveData.viewscene!=null){
			for(int i=0;i<saveData.viewscene.Length;i++){
				view +=   "    "+string.Format("{0:00}",i)+" : "+saveData.viewscene[i].ToString() + "\n";
			}
		}
		view +=   "achievement     "+saveData.achievement.ToString() + "\n";
		view +=   "highpoint       "+saveData.highpoint.ToString() + "\n";
		view +=   "highcombo       "+saveData.highcombo.ToString() + "\n";
		view +=   "highcombomax    "+saveData.highcombomax.ToString() + "\n";
		view +=   "hightime        "+saveData.hightime.ToString() + "\n";
		view +=   "laststart       "+saveData.laststart.ToString() + "\n";
		view +=   "lastclear       "+saveData.lastclear.ToString() + "\n";
		view +=   "pointdate       "+UnixTime.ToDateTime(saveData.pointdate).ToString()+"("+saveData.pointdate.ToString()+")\n";
		view +=   "combodate       "+UnixTime.ToDateTime(saveData.combodate).ToString()+"("+saveData.combodate.ToString()+")\n";
		view +=   "combomaxdate    "+UnixTime.ToDateTime(saveData.combomaxdate).ToString()+"("+saveData.combomaxdate.ToString()+")\n";
		view +=   "timedate        "+UnixTime.ToDateTime(saveData.timedate).ToString()+"("+saveData.timedate.ToString()+")\n";
		view +=   "init            "+saveData.init.ToString() + "\n";
		view += "***** [E] save data *****\n";
		Debug.Log(view);
	}

	//////////ランク関連////////
	//ランク情報を設定
	public void setRankBase(float time,int point,int combo ){
		// Marks the save as used, allocates the 10 rankBase entries if needed, then forwards the
		// values to rank_control for the current scene.
		int sceneCnt = 10;
		if(!saveData.init){ saveData.init = true; }
		if(story.rankBase==null){
			story.rankBase = new GlobalDataControl.STORY_BASE[sceneCnt];
			for(int i=0;i<sceneCnt;i++){ story.rankBase[i] = new GlobalDataControl.STORY_BASE(); }
		}
		rank_control.setRankBase(story.story_now,time,point,combo);
	}

	//ランク時間を設定
	public void setRankTime(float time,float delimiter,int itemcount){
		// Same allocation as setRankBase, but forwards the time limit settings instead.
		int sceneCnt = 10;
		if(!saveData.init){ saveData.init = true; }
		if(story.rankBase==null){
			story.rankBase = new GlobalDataControl.STORY_BASE[sceneCnt];
			for(int i=0;i<sceneCnt;i++){ story.rankBase[i] = new GlobalDataControl.STORY_BASE(); }
		}
		rank_control.setRankTime(story.story_now,time,delimiter,itemcount);
	}

	public int getRankTimePoint(float time){
		return rank_control.getTimePoint(story.story_now,time);
	}
	
	//クリアランク情報を取得
	public string getRank(float time=0.0f,int point=0,int combo=0,int combomax=0){
		//基準情報を入力して
		rank_control.setClearParam(story.story_now,time,point,combo,combomax);
		//トータルランクを取得
		if(saveData.storyfinal){ return rank_control.getTotalRank(); }
		// setClearParam has already recorded the scene result; after the final stage the total
		// rank is returned instead.
		return rank_control.getRank(story.story_now);
	}
	public string getRankMess(){
		if(saveData.storyfinal){
			// Ranks are one-based, so rank 1 reads element 0 of the message arrays.
			int idx = rank_control.getTotalRankToInt()-1;
			return (rankMessCHType)?gameInit.rankMess1[idx]:gameInit.rankMess2[idx];
		}
		// Outside the final stage the text for the current scene's rank is used, in the language
		// chosen by rankTextCHType.
		int rank_no = rank_control.getRankToInt(story.story_now)-1;
		return (rankTextCHType)?gameInit.rankText1[rank_no]:gameInit.rankText2[rank_no];
	}

	public int[] getRankItem(){
		// Picks the item list for the current scene's rank.
		int rank_no = rank_control.getRankToInt(story.story_now)-1;
		return story.get_list[rank_no];
	}

	//エンディングシーンの暗転追い込み文言を取得
	public string getEndingAddMessage(){
		// The ending message uses the same language flag as the rank messages.
		int type = (rankMessCHType)?0:1;
		if(story.clearAddMess[type]!=null && story.clearAddMess[type] != string.Empty){
			// Stored text holds a literal backslash-n, which becomes a real newline here.
			return story.clearAddMess[type].Replace("\\n","\n");
		}
		return string.Empty;
	}

	public int getClearScenario(){
		return rank_control.getClearScenario();
	}

	public string getModeName(PLAY_MODE mode){
		// Out-of-range modes, such as NONE, give an empty name.
		if(mode<PLAY_MODE.EASY || PLAY_MODE.HARD<mode){ return string.Empty; }
		return modeName[(int)mode];
	}

	/// <summary>
	/// The checks run in order: a happy ending gives 0 even for purchased players, purchase then
	/// gives continueLifeMax, and otherwise lives count only when a continue scene exists.
	/// </summary>
	public int checkContinueCount(){
		if(checkHappyEnding(saveData.mode,saveData.endno)) { return 0; }

		if(IsPurchasedSpecial){ return continueLifeMax; }     // Comman-25, New - Start

		if(saveData.life<=0){ return 0; }
		if(saveData.pre_no<1){ return 0; }
		return saveData.life;
	}

	/// <summary>
	/// True only for a non-purchased player with no lives left, no happy ending and a continue
	/// scene.
	/// </summary>
	public bool checkContinueZero(){
		if(IsPurchasedSpecial){ return false; }     // Comman-25, New - Start

		if(saveData.life>0){ return false; }
		if(checkHappyEnding(saveData.mode,saveData.endno)) { return false; }
		if(saveData.pre_no<1){ return false; }
		return true;
	}


	/// <summary>
	/// A match needs both the mode and its ending number, so NONE never counts as happy.
	/// </summary>
	public bool checkHappyEnding(PLAY_MODE mode,int endno){
		//ハピエンの判定に使う
		if(mode==PLAY_MODE.EASY   && endno==happyEndingNoEasy  ){ return true; }
		if(mode==PLAY_MODE.NORMAL && endno==happyEndingNoNormal){ return true; }
		if(mode==PLAY_MODE.HARD   && endno==happyEndingNoHard  ){ return true; }
		return false;
	}

	//プレイモードに合わせたストーリー数を返す
	public int getNowStoryAll(){
		// Indexed by (int)mode, so saveData.mode must be Easy, Normal or Hard.
		return modeSceneMax[(int)saveData.mode];
	}

	//プレイモードに合わせたストーリー数の余剰数を返す「現在、一度も修正されていない機能」
	public int getStageGap(){
		// E.g. story_all 10 on Hard (10 scenes) gives 0, and on Easy (8 scenes) gives 2.
		return gameInit.story_all - getNowStoryAll();
	}

	//買い切り適用
	public void setPurchasedSpecial( bool purchased ) { is_PurchasedSpecial = purchased; }
}
