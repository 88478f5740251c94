/*
 * Runs one stage of play: it sets up the background layers, zoom, purpose text and timer, then
 * scores each tap reported through calcScore. Update drives a small state machine. In PLAY it
 * raises a TIMEOVER or GAMEOVER trigger when time runs out or the score falls to overPoint, and
 * buttonAction consumes that trigger. In SUBTOTAL it either loads the next round or shows the
 * stage total and asks the global controller for the next scene. Buttons share the IsOtherActive
 * and is_trigger state with the trigger methods. As a result, no tap or trigger is accepted while
 * another is pending or running.
 */
using UnityEngine;

public class GameControl : MonoBehaviour {
	public GameObject MainPanel;
	public GameObject zoomButton;
	public GameObject actualButton;
	public GameObject hintButton;
	public GameObject optionButton;
	public GameObject nextButton;
	public GameObject facebookButton;
	public GameObject twitterButton;
	public GameObject lineButton;
	public GameObject timeControl;
	public GameObject scoreControl;
	public GameObject comboControl;
	public GameObject playControl;
	public GameObject zoomControl;
	public GameObject menuTxt;
	public GameObject modeTxt;
	private GlobalDataControl data_control;
	private ImageControl image_control;
	private SoundManager sound_control;
	private PopUpControl popup_control;
	private PlayControl play_control;
	private TimeControl time_control;
	private ScoreControl score_control;
	private ComboControl combo_control;
	private ZoomControl zoom_control;
	/// <summary>
	/// Holds at most one pending trigger; buttonAction reads it and resets it to NONE on every PLAY
	/// frame.
	/// </summary>
	private BUTTON is_trigger = BUTTON.NONE;
	/// <summary>
	/// PLAY, HINT and OPTION leave buttonAction returning true; TIMEOVER, GAMEOVER, CLEAR and TOTAL
	/// end the round.
	/// </summary>
	public enum BUTTON {
		NONE = -1, PLAY = 1, TIMEOVER = 2, GAMEOVER = 3, CLEAR = 4, TOTAL = 5 , HINT = 6 , OPTION = 7
	}
	/// <summary>
	/// TRIGER and CHANGE_SCENE are never entered here, and TOTAL falls to the default case, so once
	/// TOTAL is reached Update does nothing more.
	/// </summary>
	private STEP step = STEP.PLAY;
	private STEP next_step = STEP.NONE;
	private enum STEP {
		NONE = -1, PLAY = 0, SUBTOTAL = 1, TOTAL = 2, TRIGER = 3, CHANGE_SCENE = 4
	}
	public float totalTime = 0;					//トータルタイム
	public int totalCombo = 0;					//連続クリック数
	public int totalComboMax = 0;				//連続クリック最大数
	public int totalComboMaxCount = 0;			//次の連続を含んだ連続クリック最大数
	public int totalScore = 0;					//スコア
	/// <summary>
	/// Each hit target adds this flat 100 before any combo bonus.
	/// </summary>
	private int getPoint = 100;					//加点倍率
	private int getComboPoint = 20;				//コンボ獲得時の加点コンボ倍率
	/// <summary>
	/// Taken off once every select_period consecutive misses, so with a period of 2 the second miss
	/// in a row costs 100.
	/// </summary>
	private int delNgPoint = 100;				//近いクリック拒否時の減点倍率
	/// <summary>
	/// isGameOver compares against this value: starting from 0, two hints at 100 each reach -200
	/// and end the stage.
	/// </summary>
	private int overPoint = -200;				//ゲームオーバー
	private int hintPoint = 100;				//ヒントの減点倍率
	public int not_target = 0;					//選択していないカウント
	private int select_period = 2;				//選択回数を数える期間
	private float combo_interval = 3.0f;			//点数判定を検索する間隔
	private int combo_calc_max_point = 100;		//コンボボーナスの最大点数
	/// <summary>
	/// Set only while a button callback runs; getTriggerStatus also reads it, so Update cannot
	/// raise a trigger during a callback.
	/// </summary>
	private bool IsOtherActive = false;

	void Awake() {
		data_control = GameObject.FindGameObjectWithTag("GlobalDataControl").GetComponent<GlobalDataControl>();
		image_control = data_control.GetComponent<ImageControl>();
		sound_control = data_control.GetComponent<SoundManager>();
		popup_control = data_control.popup_control;
		// The five child controllers come from the inspector-assigned objects, so those fields
		// must be set before Awake runs.
		score_control = scoreControl.GetComponent<ScoreControl>();
		combo_control = comboControl.GetComponent<ComboControl>();
		time_control = timeControl.GetComponent<TimeControl>();
		play_control = playControl.GetComponent<PlayControl>();
		zoom_control = zoomControl.GetComponent<ZoomControl>();
	}

	// Use this for initialization
	void Start () {
		data_control.setSceneCallBack(this.setSceneActive);
		setBackgroundImage();
		setPlayMode();
		setGamePurpose();
		//ゲーム用パラメータ
		play_control.setParam(combo_interval);
		//時間制限
		setTimeOver();
		//データ設定
		play_control.setRoundData(false);

		//ボタンのイベント設定を行う
		SetBtnCallBack(this.zoomButton, () => {
			this.zoom_control.ZoomUp();
		},SOUND_SE.SELECT);
		SetBtnCallBack(this.actualButton, () => {
			this.zoom_control.ZoomActual();
		},SOUND_SE.SELECT);
		SetBtnCallBack(this.hintButton, () => {
			// A hint costs hintPoint even when the score is already low, so it can push the score
			// to overPoint. It also ends the current combo through notNextCombo.
			this.totalScore -= this.hintPoint;
			setViewScore(this.totalScore);
			this.play_control.notNextCombo();
			this.play_control.startHintEffect(true,0f,0f);
			Vector3 pos = this.hintButton.transform.localPosition;
			string result_mess = "Hint!!\n-"+this.hintPoint.ToString();
			this.play_control.startLabelEffect(result_mess,pos.x,pos.y,false);
		},SOUND_SE.PIECE_OK);
		SetBtnCallBack(this.optionButton, () => {
			this.data_control.viewOption(string.Empty,STORY_STATUS.NONE,SOUND_BGM.NONE);
		},SOUND_SE.SELECT);
	}

	//ボタンのコールバックを設定する
	private void SetBtnCallBack(GameObject btnObj, EventDelegate.Callback callBack, SOUND_SE soundId = SOUND_SE.NONE) {
		EventDelegate.Set(
			btnObj.GetComponent<UIButton>().onClick,
			()=>{
				//ボタンのトリガー取得
				if(!this.data_control.IsTriggerPermission || this.IsOtherActive || this.is_trigger != BUTTON.NONE) {
					return;
				}
				//多重起動防止
				this.IsOtherActive = true;
				//SE再生
				if(soundId != SOUND_SE.NONE) {
					this.sound_control.PlaySE(soundId);
				}
				//割り当てられたメソッドを実行
				callBack();
				//多重起動防止解除
				this.IsOtherActive = false;
			}
		);
	}

	//ネットワーク利用可否を返す
	private bool CheckNetwork() {
		// Shows a one-button notice and returns false only when Unity reports no reachability.
		bool result = true;
		//インターネットに接続できない場合
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			popup_control.ResetCallback();//コールバック削除
			popup_control.Open("ネットワークに接続されていません","確認","","");
			result = false;
		}
		return result;
	}

	//ゲーム終了条件
	private bool isTimeOver {
		get { return time_control.isTimeOver; }
	}
	private bool isGameOver {
		get { return totalScore <= overPoint; }
	}

	// Update is called once per frame
	void Update () {
		//クリック初期化防止
		if(this.data_control.IsInitTime) {
			return;
		}
		//進行状況
		switch(step) {
			case STEP.PLAY:
				// Time over takes precedence over game over. Either call can fail and leave no
				// trigger when getTriggerStatus refuses, in which case play continues this frame.
				if(this.isTimeOver) {
					setButtonTrigger(BUTTON.TIMEOVER);
				}else if(this.isGameOver) {
					setButtonTrigger(BUTTON.GAMEOVER);
				}
				// buttonAction returns false for an end trigger; the elapsed time is then frozen
				// into totalTime before moving to SUBTOTAL.
				if(!buttonAction()) {
					//ゲームオーバーまで
					this.totalTime = time_control.getNowTimer(true);
					next_step = STEP.SUBTOTAL;
				}
				this.score_control.draw();
				this.combo_control.draw();
			break;
			case STEP.SUBTOTAL:
				// A new round is loaded only if time is left, the score is above overPoint, and
				// the global controller reports another round. The miss counter is reset for that
				// round.
				if(!this.isTimeOver && (!this.isGameOver && this.data_control.checkNextRound(true))) {
					//クリア前
					play_control.setRoundData(true);
					this.not_target = 0;
					next_step = STEP.PLAY;
				}else {
					viewTotal();
					// viewTotal draws the result before changeNextScene is asked to move on.
					this.data_control.changeNextScene(false);
					next_step = STEP.TOTAL;
				}
			break;
			default:
			break;
		}
		//ステップ移動
		if(next_step != STEP.NONE) {
			// Step changes are applied at the end of the frame, so the new step first runs on the
			// next Update.
			this.step = next_step;
			next_step = STEP.NONE;
		}
	}

	//ボタンアクションメソッド
	//個々のボタンアクションはイベントライナーで実行中！
	//各ボタンのイベントライナー管理
	//判定
	private bool buttonAction() {
		bool result = true;
		switch(is_trigger) {
			case BUTTON.PLAY :
				//プレイ中
				break;
			case BUTTON.TIMEOVER :
				//時間切れボタン
				result = false;
				break;
			case BUTTON.GAMEOVER :
				//クリア失敗
				result = false;
				break;
			case BUTTON.CLEAR :
				//クリアボタン
				result = false;
				break;
			case BUTTON.TOTAL :
				//スコアから移動
				result = false;
				break;
		}
		//ボタントリガー初期化
		is_trigger = BUTTON.NONE;
		return result;
	}

	//トータルスコアを表示
	private void viewTotal() {
		//不要なパネルを非表示にする
		NGUITools.SetActive(MainPanel.transform.FindChild("EffectArea").gameObject, false);
		NGUITools.SetActive(MainPanel.transform.FindChild("LayerScroll").gameObject, false);
		NGUITools.SetActive(MainPanel.transform.FindChild("TopMenu").gameObject, false);
		NGUITools.SetActive(MainPanel.transform.FindChild("UnderMenu").gameObject, false);
		//背景パネルをMainPanelに移行する
		MainPanel.transform.FindChild("LayerScroll").FindChild("Layers").FindChild("Layer0").FindChild("BackGround").parent = MainPanel.transform;

		//トータルスコア表示
		Transform Total = MainPanel.transform.FindChild("TotalScore");
		Transform Score = Total.FindChild("Text");
		NGUITools.SetActive(Total.gameObject, true);
		string clear_text = "Stage" + this.data_control.story.story_now.ToString()+" ";
		if(this.isTimeOver) {
			clear_text += "Time Over!";
		}else if(this.isGameOver) {
			clear_text += "Game Over!";
		}else {
			clear_text += "Clear!";
		}
		//タイトル
		Score.FindChild("Clear").GetComponent<UILabel>().text = clear_text;
		//キャラ
		Total.FindChild("Character").GetComponent<UISprite>().atlas = image_control.getCHImageAtlas(CHARACTER.DETECTIVE);
		Total.FindChild("Character").GetComponent<UISprite>().spriteName = image_control.getCHImageSpriteName(CHARACTER.DETECTIVE, FACE.STANDUP);
		//シェアタイトル
		string shareTitle = "ゲームスコア(シーン" + this.data_control.story.story_now.ToString()+")";
		//シェアコメント
		string shareComment = string.Empty;

		// Folds the streak still in progress into the best streak before ranking.
		if(totalComboMax < totalComboMaxCount) {
			totalComboMax = totalComboMaxCount;
		}
		string work;
		shareComment += "Rank:";
		//ランク
		work = this.data_control.getRank(totalTime,totalScore,totalCombo,totalComboMax);
		Score.FindChild("Rank").GetComponent<UILabel>().text = work;
		shareComment += work;
		shareComment += "、Time:";
		//クリアタイム
		work = this.time_control.getNowTimerToString(true,totalTime);
		Score.FindChild("Time").GetComponent<UILabel>().text = work;
		shareComment += work;
		//合計スコア
		if(totalScore < 0) {
			totalScore = 0;
		}else {
			totalScore += data_control.getRankTimePoint(this.totalTime);
		}
		shareComment += "、Score:";
		work = string.Format("{0:00000}",totalScore);
		Score.FindChild("Score").GetComponent<UILabel>().text = work;
		shareComment += work;
		shareComment += "、Combo:";
		//最大連続正解
		work = string.Format(" × {0:000}",totalCombo);
		Score.FindChild("Combo").GetComponent<UILabel>().text = work;
		shareComment += work;
		//評価コメント
		Score.FindChild("Message").GetComponent<UILabel>().text = data_control.getRankMess();
		//取得アイテム表示
		Transform itemPanel = Total.FindChild("Items");
		int[] items = data_control.getRankItem();
		// At most six item slots exist; extra items are not shown, and slots beyond items.Length
		// keep whatever state they had.
		for(int i = 0;i < 6;i++) {
			if(i < items.Length) {
				itemPanel.FindChild("Item"+i).GetComponent<UISprite>().spriteName = image_control.getPCImageSpriteName(items[i]);
				NGUITools.SetActive(itemPanel.FindChild("Item"+i).gameObject,true);
			}
		}
		//ナビゲーションボタン
		SetBtnCallBack(this.nextButton, () => {
			this.data_control.viewAdBanner(false);
			this.data_control.changeNextScene(false);
		},SOUND_SE.WALK);

		NGUITools.SetActive(facebookButton,ShareControl.IsFacebook);
		NGUITools.SetActive(twitterButton,ShareControl.IsTwitter);
		NGUITools.SetActive(lineButton,ShareControl.IsLine);

		//シェアボタン
		SetBtnCallBack(this.facebookButton, () => {
			if(!CheckNetwork()) {
				return;
			}
			ShareControl share = new ShareControl(ShareControl.SHARE_MODE.FACEBOOK,string.Empty,shareTitle,shareComment);
			share.OpenShare();
		},SOUND_SE.SELECT);

		SetBtnCallBack(this.twitterButton, () => {
			if(!CheckNetwork()) {
				return;
			}
			ShareControl share = new ShareControl(ShareControl.SHARE_MODE.TWITTER,string.Empty,shareTitle,shareComment);
			share.OpenShare();
		},SOUND_SE.SELECT);

		SetBtnCallBack(this.lineButton, () => {
			if(!CheckNetwork()) {
				return;
			}
			ShareControl share = new ShareControl(ShareControl.SHARE_MODE.LINE,string.Empty,shareTitle,shareComment);
			share.OpenShare();
		},SOUND_SE.SELECT);

		//バナー表示
		data_control.viewAdBanner(true);
	}

	//背景をセット
	private void setBackgroundImage() {
		//背景画像読込
		image_control.initNowBGImage(data_control.story.bg_id);
		// Layers below bg_num get a texture and are shown; the rest, up to LAYERMAX, are hidden.
		int bg_num = image_control.getBGImageLayerCount(data_control.story.bg_id);
		for(int i = 0; i < image_control.LAYERMAX; i++) {
			//背景パネル
			GameObject BackGround = MainPanel.transform.FindChild("LayerScroll").FindChild("Layers").FindChild("Layer"+i).FindChild("BackGround").gameObject;
			if(i < bg_num) {
				//背景画像表示
				BackGround.GetComponent<UITexture>().mainTexture = image_control.getNowBGImage((LAYER)i);
				// Tint comes from story.back[i], with light used for red, green and blue and alpha
				// for alpha. Layers beyond back.Length keep their default colour.
				if(i < data_control.story.back.Length) {
					//明度取得
					if(i == 0 && BackGround.GetComponent<TweenColor>() != null) {
						//最下層の場合
						BackGround.GetComponent<TweenColor>().enabled = false;
					}
					BackGround.GetComponent<UITexture>().color = new Color(
						data_control.story.back[i].light,
						data_control.story.back[i].light,
						data_control.story.back[i].light,
						data_control.story.back[i].alpha);
					//クリック時の明度固定
					if(i == 0) {
						// All four button state colours equal the tint, so pressing or hovering
						// the tappable bottom layer does not change its brightness.
						BackGround.GetComponent<UIButton>().defaultColor = new Color(
							data_control.story.back[i].light,
							data_control.story.back[i].light,
							data_control.story.back[i].light,
							data_control.story.back[i].alpha);
						BackGround.GetComponent<UIButton>().disabledColor = new Color(
							data_control.story.back[i].light,
							data_control.story.back[i].light,
							data_control.story.back[i].light,
							data_control.story.back[i].alpha);
						BackGround.GetComponent<UIButton>().pressed = new Color(
							data_control.story.back[i].light,
							data_control.story.back[i].light,
							data_control.story.back[i].light,
							data_control.story.back[i].alpha);
						BackGround.GetComponent<UIButton>().hover = new Color(
							data_control.story.back[i].light,
							data_control.story.back[i].light,
							data_control.story.back[i].light,
							data_control.story.back[i].alpha);
					}
				}
				NGUITools.SetActive(BackGround,true);
			}else {
				//背景レイヤー不要
				NGUITools.SetActive(BackGround,false);
			}
		}
	}

	//プレイモードをセット
	private void setPlayMode() {
		modeTxt.GetComponent<UILabel>().text = data_control.getModeName(data_control.saveData.mode);
		// A purchased special gives the story's zoom time with a count of 99; otherwise zoom is
		// initialised only when the story enables it, and is not initialised at all when it does
		// not.
		if(this.data_control.IsPurchasedSpecial == true) {
			//正常サイズ表示機能
			this.zoom_control.ZoomInit(data_control.story.zoomuptime,99);
		}else if(data_control.story.zoomup == true) {
			//正常サイズ表示機能
			this.zoom_control.ZoomInit(data_control.story.zoomuptime,data_control.story.zoomupcount);
		}
	}

	//ゲーム制作の目的をセット
	private void setGamePurpose() {
		//改行コード置換
		string[] orgNLCode = {@"\n"};
		string replaceNLCode = "\n";
		menuTxt.GetComponent<UILabel>().text = data_control.story.purpose.Replace(orgNLCode[0],replaceNLCode);
	}

	//制限時間をセット
	private void setTimeOver() {
		//制限時間
		if(data_control.story.rankBase[data_control.story.story_now-1].time > 1) {
			time_control.startTimer(data_control.story.rankBase[data_control.story.story_now-1].time);
		}else {
			time_control.startTimer(TimeControl.TIMER_SECOND_MAX);	//無制限1時間
		}
	}
	//番号指定メソッドのラッパー
	//ブール値を指定した場合の挙動
	//BUTTON型以外を指定した場合は動作しないことに注意！
	//第１引数：BUTTON型番号
	private bool setButtonTriggerWrapper(int id) {
		// The int is cast to BUTTON unchecked, so 4 becomes CLEAR.
		return this.setButtonTrigger((BUTTON)id);
	}

	//判定メソッドのラッパー
	//ブール値を指定した場合の挙動
	//BUTTON型以外を指定した場合は動作しないことに注意！
	//第１引数：BUTTON型番号（なし可）
	private bool getTriggerStatusWrapper(int id = -1) {
		return getTriggerStatus((BUTTON)id);
	}

	//ボタンの番号指定でトリガーをセットする
	//セットに成功した場合はtrue、失敗の場合はfalseを返す
	//第１引数：BUTTON型番号
	public bool setButtonTrigger(BUTTON id) {
		bool result;
		// The assignment inside the if stores the status check, so is_trigger changes only when
		// that check passes.
		if(result = getTriggerStatus(id)) {
			this.is_trigger = id;
		}
		return result;
	}

	//ボタンの番号指定でトリガーの可否を取得する
	//可の場合はtrue、不可の場合はfalseを返す
	//第１引数：BUTTON型番号
	public bool getTriggerStatus(BUTTON id) {
		//グローバルトリガー、ローカルトリガーがNONEの場合
		return this.data_control.IsTriggerPermission && this.is_trigger == BUTTON.NONE && !this.IsOtherActive;
	}

	public void setSceneActive(bool value) {
		NGUITools.SetActive(MainPanel, value);
	}

	//クリック無停止回避
	public void focusScore() {
		// setNumForce pushes the current totals to both displays directly instead of going through
		// setNum.
		this.score_control.setNumForce(this.totalScore);
		this.combo_control.setNumForce(this.totalCombo);
	}

	//スクリーンで選択した場合のスコア計算
	//戻り値：獲得スコア
	//第１引数：点数を含んでいるか
	//第２引数：点数エリア内か
	//第３引数：通過したかどうか
	public int calcScore(bool target,bool combo,bool through) {
		// A hit inside the combo range extends the streak. A miss that is not a pass-through first
		// records the streak if it is the best so far, then resets it. A pass-through miss leaves
		// the streak untouched.
		if(target && combo) {
			//正解したかつ範囲内の場合のみカウント
			totalComboMaxCount++;
		}else if(!through) {
			//通過パターンでない場合
			//連続クリック最大数を取得
			if(totalComboMax < totalComboMaxCount) {
				totalComboMax = totalComboMaxCount;
			}
			//次を含んだ連続クリック数初期化
			totalComboMaxCount = 0;
		}
		int comboBonus = 0;
		if(target) {
			//チェックした点数を加点
			totalScore += this.getPoint;
			if(combo) {
				totalCombo++;	//正解数を増やす
				//連続クリック表示
				setViewCombo(totalCombo);
				//コンボボーナスを計算
				comboBonus = getComboBonus(totalComboMaxCount);
				//コンボボーナスを加点
				totalScore += comboBonus;
			}
			not_target = 0;
			this.sound_control.PlaySE(SOUND_SE.PIECE_OK);
		}else {
			// Misses are counted until select_period. At 2, the score drops by delNgPoint, the
			// counter resets, and -100 is returned as the bonus.
			not_target++;
			if(not_target >= select_period) {
				//近いエリアをチェックした場合は減点
				totalScore -= this.delNgPoint;
				comboBonus = -this.delNgPoint;
				not_target = 0;
				this.sound_control.PlaySE(SOUND_SE.PIECE_NG);
			}
		}
		//点数表示
		setViewScore(totalScore);
		return comboBonus;
	}

	//スコア表示
	private void setViewScore(int score) {
		// Clamping applies only to the displayed number; totalScore itself may stay negative or
		// above 99999.
		if(score > 99999) {
			score = 99999;
		}else if(score < 0){
			score = 0;
		}
		score_control.setNum(score);
	}

	//コンボ表示
	private void setViewCombo(int combo) {
		if(combo > 999) {
			combo = 999;
		}else if(combo < 0){
			combo = 0;
		}
		this.combo_control.setNum(combo);
	}

	//ボーナス点計算
	//第１引数：正解数
	private int getComboBonus(int combo) {
		int result = this.getComboPoint * combo;
		//最大ボーナス点を超えた場合は最大に抑える
		if(result > combo_calc_max_point) {
			result = combo_calc_max_point;
		}
		return result;
	}

	public bool checkComboNGThrough(bool target, bool combo_range) {						//点数を含んでいるか、まだ点数と誤差範囲内か
		// With select_period 2, this is true only for a miss inside the combo range when no miss
		// is already counted (not_target 0). The caller can then pass through=true to calcScore.
		return !target && combo_range && not_target + 1 < select_period;	//外れでも誤差範囲内で連続ミスしていなければ通過
	}
}
