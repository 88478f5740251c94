/*
 * Shows the final total-score screen once the run ends. It fills the labels, character sprite and
 * share text from the global data, rank and image components found in Awake. It then wires the
 * next and share buttons. The next button chooses between a special-feature notice, a continue
 * prompt, or moving straight on, depending on the remaining continue count. Every button goes
 * through SetBtnCallBack, which gates clicks on the global trigger permission and on a local busy
 * flag.
 */
using UnityEngine;

public class FirstFinalControl : MonoBehaviour {
	public GameObject MainPanel;
	public GameObject nextButton;
	public GameObject facebookButton;
	public GameObject twitterButton;
	public GameObject lineButton;
	private GlobalDataControl data_control;
	private ImageControl image_control;
	private SoundManager sound_control;
	private RankManager rank_control;
	private PopUpControl popup_control;
	/// <summary>
	/// Set only while a button callback is running, so a second click arriving during that callback
	/// is ignored.
	/// </summary>
	private bool IsOtherActive = false;

	void Awake() {
		// Needs an object tagged GlobalDataControl in the scene; the image, sound and rank
		// components are read from that same object.
		data_control = GameObject.FindGameObjectWithTag("GlobalDataControl").GetComponent<GlobalDataControl>();
		image_control = data_control.GetComponent<ImageControl>();
		sound_control = data_control.GetComponent<SoundManager>();
		rank_control = data_control.GetComponent<RankManager>();
		popup_control = data_control.popup_control;
	}

	// Use this for initialization
	void Start () {
		// Registers setSceneActive with the global controller so it can show or hide MainPanel.
		data_control.setSceneCallBack(this.setSceneActive);

		Transform Total = MainPanel.transform.FindChild("TotalScore");
		Transform Score = Total.FindChild("Text");
		// The per-stage item row is hidden on this screen, and the reached-scene label under Text
		// is shown instead.
		NGUITools.SetActive(Total.FindChild("Items").gameObject, false);
		NGUITools.SetActive(Score.FindChild("Scene").gameObject, true);
		NGUITools.SetActive(Total.gameObject, true);
		bool isHappyEnd = false;
		string clear_text = string.Empty;
		//ハッピーエンド判定
		if(this.data_control.checkHappyEnding(data_control.saveData.mode, this.data_control.saveData.endno)) {
			clear_text = "Congratulations!";
			if(data_control.saveData.mode == PLAY_MODE.EASY) {
				clear_text += "(Easy)";
			}else if(data_control.saveData.mode == PLAY_MODE.NORMAL) {
				clear_text += "(Normal)";
			}else if(data_control.saveData.mode == PLAY_MODE.HARD) {
				clear_text += "(Hard)";
			}
			// Kept for the survey prompt at the end of Start, which also needs happycount to be 1.
			isHappyEnd = true;
		}else {
			clear_text = "Game Over!";
		}
		//タイトル
		Total.FindChild("Background").FindChild("Title").FindChild("Label").GetComponent<UILabel>().text = "TOTAL SCORE";
		Score.FindChild("Clear").GetComponent<UILabel>().text = clear_text;
		//キャラ
		Total.FindChild("Character").GetComponent<UISprite>().atlas = image_control.getCHImageAtlas(CHARACTER.ASSISTANT);
		Total.FindChild("Character").GetComponent<UISprite>().spriteName = image_control.getCHImageSpriteName(CHARACTER.ASSISTANT, FACE.STANDUP);
		//シェアタイトル
		string shareTitle = "ゲームスコア(トータル)";
		//シェアコメント
		string shareComment = string.Empty;

		// Each value below goes to both its label and shareComment, giving
		// "Rank:…、Time:…、Score:…、Combo:…" for the share dialogs.
		string work;
		shareComment += "Rank:";
		//ランク
		work = rank_control.getTotalRank();
		Score.FindChild("Rank").GetComponent<UILabel>().text = work;
		shareComment += work;
		shareComment += "、Time:";
		//クリアタイム
		work = TimeControl.timeToString(rank_control.getTotalTime());
		Score.FindChild("Time").GetComponent<UILabel>().text = work;
		shareComment += work;
		shareComment += "、Score:";
		//合計スコア
		work = string.Format("{0:00000}",rank_control.getTotalPoint());
		Score.FindChild("Score").GetComponent<UILabel>().text = work;
		shareComment += work;
		shareComment += "、Combo:";
		//最大連続正解
		work = string.Format(" x {0:000}",rank_control.getTotalCombo());
		Score.FindChild("Combo").GetComponent<UILabel>().text = work;
		shareComment += work;
		//評価コメント
		Score.FindChild("Next").GetComponent<UILabel>().text = ">> END";
		Score.FindChild("Message").GetComponent<UILabel>().text = data_control.getRankMess() + "\n\n" + data_control.getEndingAddMessage();
		//到達シーン
		Score.FindChild("Scene").GetComponent<UILabel>().text = rank_control.getCheckStage() + "/" + data_control.getNowStoryAll() + " Clear";
		//ナビゲーションボタン
		SetBtnCallBack(this.nextButton, () => {
			//コンティニュー確認
			int lifeCount = data_control.checkContinueCount();
			// When no continues remain, the popup's single center button leaves the scene with
			// changeNextScene(false), the same way the plain path at the bottom does.
			if(data_control.checkContinueZero()) {
				string message = "スペシャル機能を開放するとコンティニューが回数無制限！\nまた、好きなシーンを選んでプレイができるのでぜひとも検討してみて下さい！";
				popup_control.ResetCallback();//コールバック削除
				popup_control.SetCenterCallback(()=>{//Center Yesコールバック
					this.data_control.viewAdBanner(false);
					this.data_control.changeNextScene(false);
				});
				popup_control.Open(message,"確認","","");
			}else if(lifeCount > 0) {
				//続きから
				string message = "コンティニューしますか？\n最後のシーンから再開します";
				string yes_text = "はい";
				string no_text = "いいえ";
				// A count at or above continueLifeMax is shown as unlimited; otherwise the
				// remaining number is shown.
				if(lifeCount >= data_control.continueLifeMax) {
					message += "\n(回数無制限)";
				}else {
					message += "\n(あと" + lifeCount + "回)";
				}
				popup_control.ResetCallback();//コールバック削除
				// The left (yes) button passes true to changeNextScene and the right (no) button
				// passes false; both hide the ad banner first.
				popup_control.SetLeftCallback(()=>{//Left Yesコールバック
					this.data_control.viewAdBanner(false);
					this.data_control.changeNextScene(true);
				});
				popup_control.SetRightCallback(()=>{//Right Yesコールバック
					this.data_control.viewAdBanner(false);
					this.data_control.changeNextScene(false);
				});
				popup_control.Open(message,"",yes_text,no_text);
			}else {
				this.data_control.viewAdBanner(false);
				this.data_control.changeNextScene(false);
			}
		},SOUND_SE.WALK);

		// Each share button is shown only when ShareControl reports that service as available.
		NGUITools.SetActive(facebookButton,ShareControl.IsFacebook);
		NGUITools.SetActive(twitterButton,ShareControl.IsTwitter);
		NGUITools.SetActive(lineButton,ShareControl.IsLine);

		//シェアボタン
		SetBtnCallBack(this.facebookButton, () => {
			// CheckNetwork opens its own popup on failure, so the handler just returns.
			if(!CheckNetwork()) {
				return;
			}
			// shareTitle and shareComment are captured by the lambda, so the share uses the text
			// built earlier in Start.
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

		//アンケート依頼
		if(data_control.saveData.happycount == 1 && isHappyEnd) {
			if(Application.internetReachability != NetworkReachability.NotReachable) {
				string text = "いかがでしたか？\nぜひ感想をお書き下さい！";
				string yes_text = "書いてみる";
				string no_text = "やめておく";
				popup_control.ResetCallback();//コールバック削除
				popup_control.SetLeftCallback(()=>{//Left Yesコールバック
					Application.OpenURL(ShareControl.IsApplicationDetailURL);
				});
				popup_control.Open(text,"",yes_text,no_text);
			}
		}
	}

	//ボタンのコールバックを設定する
	private void SetBtnCallBack(GameObject btnObj, EventDelegate.Callback callBack, SOUND_SE soundId = SOUND_SE.NONE) {
		// EventDelegate.Set replaces any existing onClick handlers, so calling this again on the
		// same button swaps its action. The wrapper returns early when the global permission is
		// off or another callback is running, plays the sound unless it is NONE, and runs the
		// callback between setting and clearing IsOtherActive.
		EventDelegate.Set(
			btnObj.GetComponent<UIButton>().onClick,
			()=>{
				//ボタンのトリガー取得
				if(!this.data_control.IsTriggerPermission || this.IsOtherActive) {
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
		// Returns false and shows a one-button notice popup, after clearing old popup callbacks,
		// only when Unity reports no reachability.
		bool result = true;
		//インターネットに接続できない場合
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			popup_control.ResetCallback();//コールバック削除
			popup_control.Open("ネットワークに接続されていません","確認","","");
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Passed to the global controller in Start; it toggles the whole MainPanel.
	/// </summary>
	public void setSceneActive(bool value) {
		NGUITools.SetActive(MainPanel, value);
	}
}
