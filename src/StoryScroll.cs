/*
 * Drives the story-text screen shown before and between play. On start it loads story, opening or
 * ending data according to data_control, sets up the MessageControl pages, and saves the current
 * story position to PlayerPrefs for the main story. Button clicks go through one guard that drops
 * them while input is not permitted or another action runs. Update turns the page buttons on or
 * off from the page counters. The play button either finishes or advances the text, or marks
 * next_scene and moves on. Later, setSceneActive re-runs init when the screen comes back.
 */
using UnityEngine;
using System.Collections;

public class StoryScroll : MonoBehaviour {

	// 遊んだ画面
	public GameObject MainPanel;

	// 純粋データ取得
	private GlobalDataControl data_control;
	/// <summary>
	/// The loader and the sound manager sit on the same GlobalDataControl object; the
	/// MessageControl is on this one.
	/// </summary>
	private DataLoadManager   load_control;

	// 効果音
	private SoundManager sound_control;

	// メッセージコントロール
	private MessageControl mess_control;

	// プレイボタン
	public GameObject playButton;

	// 戻るボタン(最初へ)
	public GameObject firstButton;

	// 戻るボタン(前へ)
	public GameObject prevButton;

	// すすむボタン(次へ)
	public GameObject nextButton;

	// すすむボタン(最後へ)
	public GameObject skipButton;

	// メニューボタン
	public GameObject menuButton;

	// 次画面へ遷移できるよ
	private bool next_scene;

	// ボタン表示中
	private bool IsOtherActive;

	// 表示間隔調整
	public float STARL_INTERVAL = 0.5f;

	/// <summary>
	/// The GlobalDataControl tag must exist before this runs; every later step uses these
	/// references.
	/// </summary>
	private void Awake(){

		// 純粋データのオブジェを持ってくる
		GameObject data_controller;
		data_controller = GameObject.FindGameObjectWithTag("GlobalDataControl");

		// 純粋データ取得
		data_control = data_controller.GetComponent<GlobalDataControl>();

		// ローダー取得
		load_control = data_controller.GetComponent<DataLoadManager>();

		// 効果音
		sound_control = data_controller.GetComponent<SoundManager>();

		// メッセージ
		mess_control = this.gameObject.GetComponent<MessageControl>();

	}

	/// <summary>
	/// The play button is given no sound through SetBtnCallBack because each branch plays its own:
	/// STORY to continue the text, WALK to leave.
	/// </summary>
	private void Start() {

		// シーンの状態を受け取るメソッド設定
		data_control.setSceneCallBack(setSceneActive);

		//----------------------------
		// ボタン初期化
		//----------------------------
		SetBtnCallBack(
			playButton,
			delegate{

				// テキストが途中ならスキップ
				if(!mess_control.is_finish){

					// もし話の途中なら途中をスキップ
					mess_control.viewMessage(MessageControl.SCROLL.SPEED);

				}else{

					// もし指定に従って、次へボタンだったら
					if(mess_control.is_next){

						// 再生をおす
						sound_control.PlaySE(SOUND_SE.STORY);

						// さっきのメッセージの続からスクロールする
						mess_control.viewMessage(MessageControl.SCROLL.PLAY);

					}else{

						// すすむ効果音です
						sound_control.PlaySE(SOUND_SE.WALK);

						// プレイボタンを押したら新しい画面へ
						next_scene = true;

						// もし今残っていたキャッシュをもとめてここに遷移したのであれば、前状態にはいかないように!!
						data_control.changeNextScene(false);

					}

				}

		});

		// 戻るボタン(最初へ)
		SetBtnCallBack(
			firstButton,
			delegate{

				// さっきのメッセージからスクロールする
				mess_control.viewMessage(MessageControl.SCROLL.FIRST);
			
		},SOUND_SE.STORY);

		// 戻るボタン(前へ)
		SetBtnCallBack(
			prevButton,
			delegate{

				// さっきのメッセージからスクロールする
				mess_control.viewMessage(MessageControl.SCROLL.PREV);

		},SOUND_SE.STORY);

		// すすむボタン(次へ)
		SetBtnCallBack(
			nextButton,
			delegate{

				// 途中キャンセルして、メッセージからスクロールする
				mess_control.viewMessage(MessageControl.SCROLL.NEXT);

		},SOUND_SE.STORY);

		// すすむボタン(最後へ)
		SetBtnCallBack(
			skipButton,
			delegate{

				// 途中キャンセルして、メッセージからスクロールする
				mess_control.viewMessage(MessageControl.SCROLL.LAST);

		},SOUND_SE.STORY);

		// メニューボタン
		SetBtnCallBack(
			menuButton,
			delegate{

				// オプション画面を表示
				data_control.viewOption();
	
		},SOUND_SE.SELECT);


		// Loads data and resets the messages before the first Update enables any buttons.
		ControlInit(true);


		// Started by name; StartStory keeps IsOtherActive set during the STARL_INTERVAL delay, so
		// clicks in that time are ignored.
		StartCoroutine("StartStory");

	}

	// 生成と遷移の初期化メソッド
	private void ControlInit(bool messInit = false){

		//----------------------------
		// 遊んでいる画面の構成物体決める
		//----------------------------

		// プレイ中のストーリーによって、探しものを読み込む
		if(data_control.isStart()){

			// ストーリー状況を読み込む
			load_control.loadStoryData();

		}else if(data_control.isOpening()){

			// ストーリー状況を読み込む
			load_control.loadOpeningData();

		}else if(data_control.isEnding()){

			// ストーリー状況を読み込む
			load_control.loadEndingData();

		}

		//----------------------------
		// メッセージ管理
		//----------------------------
		mess_control.setMessage(data_control.checkPreView(),messInit);

		// もし物語の本編なら
		if(data_control.story.story_now >= 1 || data_control.story.ending > 0){

			// これまでの状態をプレファレンスに返還するプレモード(SKIP画面からの遷移に備える)
			PLAY_MODE _preMode = data_control.saveData.mode;

			// 背景初期化
			BACKGROUND _preBgId = data_control.story.bg_id;

			// 本編の場所
			string _prePlace = data_control.story.place;

			// 本編じゃなければ本編の字は0にする
			int _preStoryId = 0;

			// A story id is saved only outside endings, e.g. ending 0 with story_now 3 saves 3,
			// while ending 2 saves 0.
			if(data_control.story.ending < 1){

				// 本編の字
				_preStoryId = data_control.story.story_now;

			}

			// PlayerePrefsに保存する(画面遷移ごとに備える)
			data_control.savePreDataToPlayerPrefs(_preMode, _preBgId, _prePlace, _preStoryId);

		}

		//----------------------------
		// 画面遷移しない前提の初期化
		//----------------------------
		next_scene = false;

	}

	// プレイロジック始まる前にストーリー表示なので、ストーリー文章描画
	IEnumerator StartStory()
	{

		// 状態を決める
		IsOtherActive = true;

		// 少し表示するタイミングをずらす
		yield return new WaitForSeconds(STARL_INTERVAL);

		// 自動で文字列表示
		mess_control.viewMessage(MessageControl.SCROLL.PLAY);

		// 状態を決める
		IsOtherActive = false;

	}

	// ボタン初期化
	private void SetBtnCallBack(GameObject btnObj, EventDelegate.Callback callBack, SOUND_SE soundId = SOUND_SE.NONE){

		// コールバック設定
		EventDelegate.Set(btnObj.GetComponent<UIButton>().onClick,
			delegate{

				// 機能停止中もしくは、他のボタンが別の処理をしているならば
				if(!data_control.IsTriggerPermission || IsOtherActive){
					
					// 処理なし
					return;
					
				}

				// 状態を決める
				IsOtherActive = true;

				// もし効果音を奏上するなら
				if(soundId != SOUND_SE.NONE){

					// 効果音鳴らす
					sound_control.PlaySE(soundId);

				}

				// 指定されたメソッドを起動する
				callBack();

				// 状態を決める
				IsOtherActive = false;

		});

	}

	// Update is called once per frame
	void Update () {

		// 初期化の最中
		if(data_control.IsInitTime){
			// Page buttons are not touched while global init runs.
			return;
		}

		//---------------------------
		// 実行中のボタン表示判断
		//---------------------------
		if(mess_control.page_now == 1){

			// 最初へボタンは消す
			if(firstButton.GetComponent<UIButton>().isEnabled){
				// On page 1 there is nothing before, so first and previous are turned off;
				// isEnabled is written only when it changes.
				firstButton.GetComponent<UIButton>().isEnabled = false;
			}

			// 前ボタンは消す
			if(prevButton.GetComponent<UIButton>().isEnabled){
				prevButton.GetComponent<UIButton>().isEnabled = false;
			}

		}else{

			// 最初へボタンは表示させる
			if(!firstButton.GetComponent<UIButton>().isEnabled){
				firstButton.GetComponent<UIButton>().isEnabled = true;
			}

			// 前ボタンは表示させる
			if(!prevButton.GetComponent<UIButton>().isEnabled){
				prevButton.GetComponent<UIButton>().isEnabled = true;
			}

		}

		//-----------
		// 指定に従って、チェック
		//-----------
		// 途中セーブに備えてみるフラグ
		bool bNext = false;

		// プレビューチェック
		if(data_control.checkPreView()){ 

			// プレビューの文章数
			if(mess_control.page_now < mess_control.page_max){

				// 次へすすめる
				bNext = true;

			}

		}else{

			// 本編読了チェック
			if(mess_control.is_log){

				// 本編は途中チェックポイント終了したかどうか
				if(mess_control.page_now < mess_control.page_limit){

					// 次へすすめる
					bNext = true;

				}

			}

		}

		// 本編なら
		if(bNext){

			// 次へボタンは表示させる
			if(!nextButton.GetComponent<UIButton>().isEnabled){
				// Next and skip are on only while pages remain: below page_max in preview, or
				// below page_limit once is_log is set in the main story.
				nextButton.GetComponent<UIButton>().isEnabled = true;
			}

			// 最後へボタンは表示させる
			if(!skipButton.GetComponent<UIButton>().isEnabled){
				skipButton.GetComponent<UIButton>().isEnabled = true;
			}

		}else{

			// 次へボタンは消す
			if(nextButton.GetComponent<UIButton>().isEnabled){
				nextButton.GetComponent<UIButton>().isEnabled = false;
			}

			// 最後へボタンは消す
			if(skipButton.GetComponent<UIButton>().isEnabled){
				skipButton.GetComponent<UIButton>().isEnabled = false;
			}

		}

	}

	// 自分がアクティブ状態なら
	public void setSceneActive(bool value){

		// 初期化処理をします
		if(next_scene && value){

			// 初期化して
			ControlInit(true);

			// ストーリー表示をはじめます
			StartCoroutine("StartStory");

		}

		// 非表示・表示処理を行う
		NGUITools.SetActive(MainPanel, value);

	}

}
