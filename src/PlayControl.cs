/*
 * Runs the play phase of a hidden-object round. setRoundData reads the current round's search list
 * from data_control.story, fills the silhouette or name slots, spawns one PieceControl object per
 * story item on a layer, links each piece to its slot, and then sets initExc. Clicks reach this
 * class through setButtonTrigger, either from the backGround button or from the callbacks handed
 * to each piece, and leave one pending trigger in is_trigger. Update consumes that trigger once
 * per frame: game_control scores it, and this class plays the touch, label and filter effects.
 * FinishPiece counts finds until is_cleared moves the screen to CLEAR.
 */
using UnityEngine;
using System.Collections;

public class PlayControl : MonoBehaviour {

	// どのボタンが押されたか
	public enum BUTTON{
		NONE = 0,
		PIECE,
		BACK,
	};

	// この画面の段階
	enum STEP{
		NONE = -1,
		PLAY = 0,
		CLEAR,
	};

	// 遊んだ画面
	public GameObject MainPanel;

	// 探すアイテムを表示する黒塗り画像
	public GameObject Shilhouette;
	/// <summary>
	/// Number of children named "Item0", "Item1" and so on under Shilhouette that setRoundData
	/// walks; search ids beyond this count get no slot.
	/// </summary>
	public int ShilhouetteMax = 6;

	// 探すアイテムの名前を示すアナグラム文字
	public GameObject TextAnagram;
	/// <summary>
	/// Same role for the "ItemN" labels under TextAnagram.
	/// </summary>
	public int TextAnagramMax = 4;

	// 探すアイテムを配置する階層（かならず存在する階層から持ってくる）
	public GameObject[] Layer;

	// 怪しい画像
	public GameObject backGround;

	// フィルター画像
	public GameObject filterNG;

	// 探すアイテムを照らす画像
	public GameObject SearchLight;

	// 純粋データ管理
	private GlobalDataControl data_control;

	// 画像管理
	private ImageControl image_control;

	// ゲーム画面管理
	private GameObject game_camera;

	// ゲーム管理
	private GameControl game_control;

	// 怪しい画像
	public GameObject otherObj;

	// 探すアイテム
	public GameObject pieceObj;

	// タッチエフェクト
	public GameObject effe01_prefab;

	// スコアエフェクト
	public GameObject effe02_prefab;

	// 効果音
	public GameObject effe03_prefab;

	// ヒントエフェクト
	public GameObject effe05_prefab;


	 // 探すアイテムの状態
	private int piece_rnd;
	/// <summary>
	/// piece_srh is the number of ids to find this round, piece_get counts calls to FinishPiece,
	/// and piece_rnd is the number of pieces placed on the field.
	/// </summary>
	private int piece_srh;
	private int piece_get;


	// インスタンス化した探すアイテムを格納
	public Transform[] piecePrefab_rnd;


	// 今回探すアイテムIDを格納
	public int[] piece_rnd_list;
	/// <summary>
	/// piece_srh_list is a reference to the round's array in data_control.story; an entry of
	/// piece_rnd_list becomes -1 once its piece is found.
	/// </summary>
	public int[] piece_srh_list;

	// この画面の段階
	private STEP	step;
	/// <summary>
	/// A requested step change is applied only at the end of Update, so the current frame finishes
	/// under the old step.
	/// </summary>
	private STEP	next_step = STEP.NONE;

	// 初期化処理を行ったかどうか
	private bool  initExc  = false;

	// 次のボタン画面取得
	private GameControl.BUTTON button_id = GameControl.BUTTON.PLAY;

	// コンボ成立の間隔
	private float combo_interval = 0.0f;

	// ボタン押下を管理
	private BUTTON is_trigger = BUTTON.NONE;
	/// <summary>
	/// pre_trigger holds the last accepted trigger that kept the combo chain alive; is_combo
	/// compares it with the current trigger.
	/// </summary>
	private BUTTON pre_trigger = BUTTON.NONE;

	// ボタン押下時間管理
	private float step_timer = 0.0f;
	/// <summary>
	/// step_timer at the moment of that last chain-keeping trigger.
	/// </summary>
	private float pre_step_timer = 0.0f;

	// マウスポジション保持
	private Vector3 mousePos = Vector3.zero;

	//--------------------------------------------------
	// プレイ完了チェック
	//--------------------------------------------------
	public bool is_cleared{
		get{
			// With an empty search list piece_srh is 0, so the round counts as cleared on the
			// first PLAY frame that has no pending trigger.
			return piece_get >= piece_srh;
		}
	}

	//--------------------------------------------------
	// 探すアイテム取得チェック
	//--------------------------------------------------
	private bool is_piece{
		get{
			return is_trigger == BUTTON.PIECE;
		}
	}

	//--------------------------------------------------
	// コンボ成立チェック
	//--------------------------------------------------
	private bool is_combo_range{
		get{
			// step_timer never falls below pre_step_timer; e.g. interval 1.5, pre 3.0, now 4.0
			// gives 1.0 < 1.5, so the hit is in range, and while combo_interval is still 0 no hit
			// ever is.
			return (step_timer - pre_step_timer) < combo_interval;
		}
	}
	
	private bool is_combo{
		get{
			// A combo needs two piece hits in a row inside the interval, so a background click in
			// between breaks it, as notNextCombo does on purpose.
			return (
					(pre_trigger == BUTTON.PIECE) &&
					(is_trigger == BUTTON.PIECE) &&
					 is_combo_range
					);
		}
	}	

	// Gameオブジェクトが生成された時に１度だけ呼ばれる
	// （非アクティブのインスタンスでは呼ばれない）
	private void Awake(){

		// 純粋データ取得
		data_control = GameObject.FindGameObjectWithTag("GlobalDataControl").GetComponent<GlobalDataControl>();

		// 画像管理取得
		image_control = data_control.GetComponent<ImageControl>();

		// ゲーム管理取得
		game_control  = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameControl> ();

		// ゲーム画面管理取得
		game_camera   = GameObject.FindGameObjectWithTag("MainCamera");

	}


	// Use this for initialization
	void Start () {

		// 怪しい画像の初期化
		EventDelegate.Set(backGround.GetComponent<UIButton>().onClick,
			delegate{

				// 怪しい画像が押された
				setButtonTrigger(BUTTON.BACK,Input.mousePosition);
		});

	}
	
	//--------------------------------------------------
	// ゲームの流れ
	//  探すアイテムを全部見つけたらクリア
	//--------------------------------------------------
	void Update () {

		// 初期化の最中
		if(data_control.IsInitTime){
			// Nothing runs during global init; the first frame after setRoundData sets initExc
			// only resets step, counters and timers, so input is scored from the next frame on.
			return;
		}

		// 初期化処理を行ったかどうか
		if(initExc){

			// この画面の段階を入る
			step = STEP.PLAY;

			// 次のこの画面の段階はなし
			next_step = STEP.NONE;

			// 探すアイテム取得 初期化
			piece_get = 0;

			// 各タイマー初期化
			step_timer 		= 0.0f;
			pre_step_timer 	= 0.0f;

			// 初期化完了
			initExc = false;

			// 終わり
			return;
		}

		// この画面の段階で処理が分岐
		switch(step){

		//----------------------
		// 遊んでいるとき
		//----------------------
		case STEP.PLAY:

			// 遊びタイマー
			step_timer += Time.deltaTime;

			// 怪しい画像 or 探すアイテムを押下
			if(is_trigger != BUTTON.NONE){

				// ゲームボタン情報をもらう
				game_control.setButtonTrigger(button_id);

				// コンボ切れかつ失敗だどうか調べる
				bool ng_through = game_control.checkComboNGThrough(is_piece, is_combo_range);

				// 得点を獲得する
				int point = game_control.calcScore(is_piece, is_combo, ng_through);

				// タッチエフェクト設定
				setTouchEffect();

				// コンボ成立エフェクト設定（コンボが成立していれば、+ポイント、失敗していれば、-ポイント）
				setComboEffect(point);

				// フィルターエフェクト設定
				setFilterEffect(is_trigger, point);

				// コンボ切れでなければ
				if(!ng_through){

					// コンボボタンの時間軸を切り替え
					pre_step_timer = step_timer;
					// After an ng_through result the old baseline is kept, so the failed click
					// neither starts a new chain nor moves the combo window.
					pre_trigger    = is_trigger;

				}

				// イベント終了(チェック)
				is_trigger = BUTTON.NONE;

			}

			// 探すアイテムを全部見つけたら
			else if(is_cleared){

				// クリア画面へ
				game_control.setButtonTrigger(GameControl.BUTTON.CLEAR);

				// ここで次の画面の段階へ
				next_step = STEP.CLEAR;

			}

			// The clear check sits in the else branch, so the last find is scored and its effects
			// are played one frame before CLEAR is requested.
			break;

		//----------------------
		// クリア
		//----------------------
		case STEP.CLEAR:

			// 描画のみ
			break;

		}

		// 次の自分の状態がアクティブならば。(今回はNONE)
		if(next_step != STEP.NONE){

			// 今の自分の状態を書き換え
			step = next_step;

			// 次の自分の状態を書き換え(NONE)
			next_step = STEP.NONE;

		}

	}

	//--------------------------------------------------
	// コンボエフェクト作成(ラベル)
	//--------------------------------------------------
	private void setComboEffect(int point){

		// もしポイントが０点(エフェクトなし)なら
		if(point == 0){
			// A zero score shows no label.
			return;
		}

		// コンボ含むテキスト
		string text;
		// A positive score shows the combo count from game_control plus the gain, e.g. "Combo×3!!"
		// and "+30" on two lines; a negative one shows only the number, such as "-10", in red.
		bool   plus = true;

		// ポジティブエフェクトにするか
		if(point > 0){

			// コンボ文章
			text = "Combo×" + game_control.totalComboMaxCount.ToString()	+ "!!" + "\n+" + point.ToString();

		}else{

			// コンボなし文章
			text = point.ToString();

			// ネガティブエフェクトにするか
			plus = false;
		}

		// コンボ文章セット
		startLabelEffect(text,mousePos.x, mousePos.y, plus);

	}

	//--------------------------------------------------
	// タッチエフェクト(光り輝く＆フェードアウト)
	//--------------------------------------------------
	private void setTouchEffect(){

		// 集中線を作る
		Effect_01 effect01;
		// Each touch spawns a new effect instance at the click position stored by
		// setButtonTrigger.
		GameObject effe01 = Instantiate(effe01_prefab) as GameObject;
		effect01 = effe01.GetComponent<Effect_01>();

		// 集中線開始
		effect01.startPointer(mousePos.x, mousePos.y);

	}

	//--------------------------------------------------
	// フィルターエフェクト(集中線以外を暗く＆明るく)
	//--------------------------------------------------
	private void setFilterEffect(BUTTON buttonId, int point){

		// 怪しい画像ボタン以外するなら
		if(buttonId != BUTTON.BACK){
			// The screen filter only flashes for background clicks; a found piece gives no filter
			// effect.
			return;
		}

		// もしポイントがマイナスなら
		if(point < 0){

			// 赤色(ネガティブ)
			filterNG.GetComponent<TweenColor>().to   = new Color(1.0f, 0.0f, 0.0f, 0.0f);
			// Red tint, fading from alpha 0.1 down to 0.
			filterNG.GetComponent<TweenColor>().from = new Color(1.0f, 0.0f, 0.0f, 0.1f);

		}else{

			// 黄色(ポジティブ)
			filterNG.GetComponent<TweenColor>().to   = new Color(1.0f, 0.9f, 0.1f, 0.0f);
			// Any score that is not negative, including 0, gets the yellow tint.
			filterNG.GetComponent<TweenColor>().from = new Color(1.0f, 0.9f, 0.1f, 0.1f);

		}

		// フィルター画像再生
		filterNG.GetComponent<TweenColor>().ResetToBeginning();
		// Resetting first lets a new click restart a flash that is still playing.
		filterNG.GetComponent<TweenColor>().PlayForward();

	}

	//--------------------------------------------------
	// 顔ボタン(STEPがGAMEの時、typeListに入っているボタンを押下した)
	//--------------------------------------------------
	private bool setButtonTriggerWrapper(int id){
		// These int-based wrappers match the delegate signatures that PieceControl is given in
		// setRoundData.
		return this.setButtonTrigger((BUTTON)id);
	}

	private bool setButtonTriggerPosWrapper(int id, Vector3 pos){
		return this.setButtonTrigger((BUTTON)id, pos);
	}

	/// <summary>
	/// The default of -1 has no BUTTON member, but getTriggerStatus ignores its argument, so the
	/// call still works.
	/// </summary>
	private bool getTriggerStatusWrapper(int id = -1){
		return this.getTriggerStatus((BUTTON)id);
	}

	//--------------------------------------------------
	// ゲームの進行度
	//--------------------------------------------------
	public void setParam(float interval){

		// コンボインターバル取得
		combo_interval = interval;

	}

	//--------------------------------------------------
	// 外部から自身のボタンを押された時
	//--------------------------------------------------
	public bool setButtonTrigger(BUTTON id){

		// Returns whether the click was accepted; only an accepted click overwrites is_trigger.
		bool trigger;

		// The assignment inside the condition stores the status check, then records the id when it
		// passes.
		if(trigger = getTriggerStatus(id)){
			is_trigger = id;
		}

		return trigger;

	}

	public bool setButtonTrigger(BUTTON id, Vector3 pos){

		bool trigger = setButtonTrigger(id);

		// A rejected click zeroes mousePos, so it cannot move the effects of the trigger already
		// pending.
		mousePos = (trigger == true) ? unproject_mouse_position(pos) : Vector3.zero;

		return trigger;

	}

	public bool getTriggerStatus(BUTTON id){
		// Acceptance depends only on game_control's status for this screen's button_id and on no
		// trigger already pending, so at most one click is taken per Update; id does not enter the
		// check.
		return game_control.getTriggerStatus(button_id) && (is_trigger == BUTTON.NONE);
	}

	//--------------------------------------------------
	// チェック
	//--------------------------------------------------
	public bool PieceCheck(int piece_id){

		// 探すアイテムチェック
		bool is_srh = false;

		// 探すアイテムIDをチェック
		foreach(int id in piece_srh_list){

			// もし配列内に同じIDがあれば
			if(piece_id == id){

				// 探す対象のアイテム
				is_srh = true;

				// 抜ける
				break;

			}

		}

		// 探すアイテム
		return is_srh;

	}

	//--------------------------------------------------
	// ピースの終了処理
	//--------------------------------------------------
	public void FinishPiece(PieceControl piece){

		// 探すアイテムをインクリメント
		this.piece_get++;


		// 登場する上限に果たしていなければ
		for(int ii = 0; ii < piece_rnd; ii++){

			// もし既存配列にIDが格納されていたら
			if(piece_rnd_list[ii] == piece.id){

				// 取得した探すアイテムを除く
				piece_rnd_list[ii] = -1;
				// Marking the slot -1 and dropping the transform keeps startHintEffect and the
				// slot-linking loop in setRoundData from pointing at a piece that is already
				// found.
				piecePrefab_rnd[ii] = null;

				// 抜ける
				break;

			}

		}

		// The index ii of the found id in the search list selects the matching "ItemN" slot to
		// fade.
		for(int ii = 0; ii < piece_srh; ii++){

			// 最終チェック対象のアイテムがあれば
			if(piece_srh_list[ii] == piece.id){

				// piece_get has already been incremented, whether or not the id is in the search
				// list.
				if(data_control.story.search_mode == SEARCH_MODE.SILHOUETTE ||
				   data_control.story.search_mode == SEARCH_MODE.SILHOUETTEANDLIGHT){


					// 最終チェック対象
					Shilhouette.transform.FindChild("Item"+ii).GetComponent<Effect_04>().startFadeOut();


				}else{

					// アイテムID取得(NULLリスク分、先に取得します)
					string pieceName = string.Empty;

					try{
						// The catch leaves pieceName empty when gameInit has no name for the id.
						pieceName = data_control.gameInit.pieceName[piece_srh_list[ii]];

					}catch{
						// もし何かしら、ミスっていたら。
					}

					// The label is set to the real, unshuffled name before it fades out, so in
					// anagram modes the answer is shown.
					TextAnagram.transform.FindChild("Item"+ii).GetComponent<UILabel>().text = pieceName;

					// フェードアウト
					TextAnagram.transform.FindChild("Item"+ii).GetComponent<Effect_04>().startFadeOut(false);


				}

				// 抜ける
				break;

			}

		}

		// 今のスコア表示フォーカス
		game_control.focusScore();

	}


	/// <summary>
	/// Moves SearchLight along a looping path until the object is deactivated; the loop checks
	/// activeSelf before each step.
	/// </summary>
	IEnumerator MoveSearchLight()
	{
		float x = 0.0f;
		float y = 0.0f;
		float baseX = 0.0f;
		float baseY = 0.0f;

		float ang = 90.0f;

		while(SearchLight.activeSelf){

			// 半径
			x = baseX + 200*Mathf.Cos(Mathf.PI * ang / 180.0f);
			// The vertical offset uses cos(ang) and the horizontal one uses sin(2·ang), which
			// traces a figure-eight; at ang 45 the light sits at (100, 141.4), and at ang 90 it is
			// at (0, 0).
			y = baseY + 100*Mathf.Sin(Mathf.PI * (2.0f * ang) / 180.0f);

			// x and y are swapped here on purpose: y becomes the horizontal value and x the
			// vertical one.
			SearchLight.transform.localPosition = new Vector3(y,x,0.0f);

			// One degree per 0.025 s, so a full lap of 360 steps takes at least about 9 seconds.
			yield return new WaitForSeconds(0.025f);

			ang++;

			if(ang >= 360){

				ang = 0;

			}

		}

	}

	/// <summary>
	/// Scrambles a name with a fixed number of random pair swaps; null or empty input returns
	/// empty.
	/// </summary>
	string GetTextAnagram(string text, int shuffle = 10){

		if(text == null || text == string.Empty){

			// 登録されているアイテムネームがなし。
			return string.Empty;

		}

		// テキスト文字配列をつくる
		char[] ctext = text.ToCharArray();

		// 文字最大数
		int max = ctext.Length;

		// シャッフル指定分だけ
		for(int ii = 0; ii < shuffle; ii ++){

			// 対象範囲文字をランダムに1,2,リピートして指定し、AとBを入れ替える
			int from = UnityEngine.Random.Range(0, max);
			// Random.Range with int bounds excludes max, so both indices stay inside the array;
			// when from equals to nothing moves, so a short name can come back unchanged.
			int to   = UnityEngine.Random.Range(0, max);

			// テキストを入れ替え
			char temp  = ctext[to];

			ctext[to] = ctext[from];
			ctext[from] = temp;

		}

		// 新しくテキストを作り直して返す
		return new string(ctext);

	}


	//--------------------------------------------------
	// ゲームプレイ中のメソッド
	//--------------------------------------------------
	public void setRoundData(bool is_next = false){

		// ラウンドごとの初期化(NEXTなら、探すアイテムには干渉しない)
		if(is_next){

			// 探すアイテム初期化
			piece_srh_list = null;

		}else{

			// 進行方法によって変更
			if(data_control.story.search_mode == SEARCH_MODE.SILHOUETTE ||
			   data_control.story.search_mode == SEARCH_MODE.SILHOUETTEANDLIGHT){

				// 黒塗りシルエットを表示
				NGUITools.SetActive(Shilhouette, true);
				NGUITools.SetActive(TextAnagram, false);

			}else{

				// アナグラムテキストを表示
				NGUITools.SetActive(Shilhouette, false);
				// Below, search_list is indexed by round_now - 1, so rounds are counted from 1;
				// with is_next the list is reloaded, but the pieces from the previous non-next
				// call are reused.
				NGUITools.SetActive(TextAnagram, true);

			}

		}


		// 探すアイテムの状態初期化
		this.piece_get = 0;

		//--------------
		// 1.探すアイテムを読み込む
		//--------------
		// 探すアイテムの出現数
		piece_srh = data_control.story.search_list[data_control.story.round_now - 1].Length;

		// 探すアイテム取得
		piece_srh_list = data_control.story.search_list[data_control.story.round_now - 1];

		// 探すアイテムを見せる処理
		if(data_control.story.search_mode == SEARCH_MODE.SILHOUETTE ||
		   data_control.story.search_mode == SEARCH_MODE.SILHOUETTEANDLIGHT){

			//--------------
			// 黒塗り処理
			//--------------

			// 探すアイテムの最大数までの処理
			for(int ii = 0; ii <ShilhouetteMax; ii ++){

				// シルエット画面を結びつける
				Transform target = Shilhouette.transform.FindChild("Item" + ii);

				// 探すアイテムシルエットを開示する画像を非表示にしてアニメーションさせない
				NGUITools.SetActive(target.gameObject, false);

				// 探すアイテムの光が乗っかるアニメーションを止める
				target.GetComponent<TweenColor>().enabled = false;
				// Every slot is first hidden and its tween reset, so slots left over from a longer
				// previous list do not stay visible.
				target.GetComponent<TweenColor>().ResetToBeginning();

				// 探すアイテムの個数までの処理
				if(ii < piece_srh){

					// 画像をセットする
					target.GetComponent<UISprite> ().spriteName = image_control.getPCImageSpriteName(piece_srh_list[ii]);

					// 画像の明るさをセットする
					target.GetComponent<UISprite>().color = new Color(data_control.story.level, data_control.story.level, data_control.story.level,1.0f);

					// 探すアイテムシルエットを開示する
					NGUITools.SetActive(target.gameObject, true);

				}

			}

		}else{

			//--------------
			// アナグラム文字表示
			//--------------

			// アナグラム文字の最大数を設定
			for(int ii = 0; ii < TextAnagramMax; ii ++){

				// アナグラム文字画面を結びつける
				Transform target = TextAnagram.transform.FindChild("Item" + ii);

				// 探すアイテムアナグラムを開示する画像を非表示にしてアニメーションさせない
				NGUITools.SetActive(target.gameObject, false);

				// 探すアイテムの光が乗っかるアニメーションを止める
				target.GetComponent<TweenColor>().enabled = false;
				// Same reset for the text slots.
				target.GetComponent<TweenColor>().ResetToBeginning();

				// アイテムID取得(NULLリスク分、先に取得します)
				string pieceName = string.Empty;

				try{
					// This lookup also runs for ii at or past piece_srh, where the index is out of
					// range; the catch turns that into an empty name, and the slot then stays
					// hidden.
					pieceName = data_control.gameInit.pieceName[piece_srh_list[ii]];

				}catch{
					// もし何かしら、ミスっていたら。
				}

				// 消さずにアナグラム文字の１つ１つの配列をまわす
				if(ii < piece_srh){

					// もし指定に従って、文字をシャッフルするか
					if(data_control.story.search_mode == SEARCH_MODE.ANAGRAMTEXT ||
					   data_control.story.search_mode == SEARCH_MODE.ANAGRAMTEXTANDLIGHT){

						// シャッフルされたアイテム名
						target.GetComponent<UILabel>().text = GetTextAnagram(pieceName);

						// 色をセット
						target.GetComponent<UILabel>().color = new Color(253.0f/255.0f,107.0f/255.0f,255.0f/255.0f);

					}else{

						// アイテム名
						target.GetComponent<UILabel>().text = pieceName;

						// 色をセット
						target.GetComponent<UILabel>().color = Color.white;

					}

					// 探すアイテムアナグラムを開示する
					NGUITools.SetActive(target.gameObject, true);

				}

			}

		}


		//---------
		// NEXTでないということは、初期化して、次の画面に備える
		//---------
		if(is_next == false){

			//--------------
			// 2.探すアイテムを読み込む
			//--------------
			// アイテムの出現数
			piece_rnd = data_control.story.item.Length;

			// メモしていたアイテム配列を取得
			piece_rnd_list = new int[piece_rnd];

			// インスタンス化するアイテムを取得
			piecePrefab_rnd  = new Transform[piece_rnd];


			// アイテムの個数までの処理
			for(int ii = 0; ii < piece_rnd; ii ++){

				//--------------
				// 配置場所の動かす配置場所を格納
				//--------------

				// データ管理から配置場所を取得
				GlobalDataControl.STORY_ITEM story_item = data_control.story.item[ii];

				// 配置場所をメモする
				piece_rnd_list[ii] = story_item.id;

				//--------------
				// プレハブを配置場所に配置する
				//--------------

				// アイテムの位置情報を保持
				Vector3 position = Vector3.zero;

				// アイテムの設定情報を使って、位置情報を保持(設定ファイルの１マスを72ピクセルとして換算する)
				if(data_control.gameInit.piecePosCalc){

					// アイテムの位置情報を保持
					position = new Vector3(story_item.x * 72, story_item.y * 72, 0.0f);

				}else{

					// アイテムの位置情報を保持
					position = new Vector3(story_item.x, story_item.y, 0.0f);

				}

				// アイテムの回転情報を保持
				Vector3 rotation = new Vector3(story_item.rot_x, story_item.rot_y, story_item.rot_z);

				// アイテムの拡大情報を保持
				Vector3 scale = new Vector3(story_item.scl_x, story_item.scl_y, story_item.scl_z);

				// ガジェットを作る
				GameObject pieceImg = Instantiate(pieceObj) as GameObject;

				// 探す物の名前とIDをくっつける
				pieceImg.name = "rnd" + piece_rnd_list[ii];

				// 探す物の名前もくっつける
				piecePrefab_rnd[ii] = pieceImg.transform;

				// 親オブジェクト
				piecePrefab_rnd[ii].parent = getPieceLayer(story_item.z);

				// 座標
				piecePrefab_rnd[ii].localPosition = position;

				// 回転
				piecePrefab_rnd[ii].rotation = Quaternion.Euler(rotation);

				// 大きさ
				piecePrefab_rnd[ii].localScale = scale;

				// 光エフェクトを止める
				if(piecePrefab_rnd[ii].GetComponent<TweenColor>() != null){

					// エフェクト停止
					piecePrefab_rnd[ii].GetComponent<TweenColor>().enabled = false;

				}

				//--------------
				// 探す物体の画像を取得 & 設定
				//--------------
				UISprite sprite   = piecePrefab_rnd[ii].GetComponent<UISprite>();
				// Each placed piece's image comes from its id, and its brightness and alpha from
				// the story item.
				sprite.spriteName = image_control.getPCImageSpriteName(piece_rnd_list[ii]);

				// 明るさ、透明度
				sprite.color		= new Color(story_item.light, story_item.light, story_item.light, story_item.alpha);

				// 光を乗っからせるための処理
				piecePrefab_rnd[ii].GetComponent<UIButton>().defaultColor = sprite.color;


				//--------------
				// 探す物の大きさから、触れる範囲を決める
				//--------------
				CircleCollider2D  collider = piecePrefab_rnd[ii].GetComponent<CircleCollider2D>();
				// Collider sizing: scale 1 keeps adjust 0.6, giving a radius of 42.6 local units.
				float adjust = 0.6f;

				// A scale of zero or less keeps 0.6, which also avoids a division by zero.
				if(piecePrefab_rnd[ii].localScale.x > 0.0f){

					// Below scale 0.5 the factor grows, e.g. scale 0.25 gives adjust 1.2 and
					// radius 85.2, which is 21.3 in scaled size, the same as at scale 0.5.
					if((piecePrefab_rnd[ii].localScale.x * adjust) < 0.3f){

						// scale.x × adjust therefore never drops below 0.3, so small pieces keep a
						// touch area that stays big enough to tap.
						adjust = 0.3f / piecePrefab_rnd[ii].localScale.x;

					}
				}

				// The radius is adjust × 100 × 0.71 in the piece's local units.
				collider.radius = ((adjust * 100.0f)) * 0.71f;

				//--------------
				// 探す物の固有の通知できるイベント
				//--------------
				PieceControl control = piecePrefab_rnd[ii].GetComponent<PieceControl>();
				// The piece reports a hit as PIECE and a miss as BACK through the int wrappers.
				control.button_id    = (int)BUTTON.PIECE;
				control.button_ng    = (int)BUTTON.BACK;
				control.id = piece_rnd_list[ii];
				// These delegates are the only way a piece feeds back into this class: registering
				// a click, checking acceptance, asking whether its id is searched for, converting
				// positions, and reporting a finish.
				control.pushCallBackPos = setButtonTriggerPosWrapper;
				control.checkCallBack = getTriggerStatusWrapper;
				control.pieceChkCallBack = PieceCheck;
				control.posChgCallBack = unproject_mouse_position;
				control.finishPiece = FinishPiece;

				// The lambda reads IsInitTime each time it runs, not once when it is assigned.
				control.checkInitTimeCallBack = delegate(){ return data_control.IsInitTime; };

				// ガジェットを表示させる
				NGUITools.SetActive(piecePrefab_rnd[ii].gameObject, true);

			}

			//--------------
			// 人物やオブジェクトの固有の画像取得 & 設定
			//--------------
			if(data_control.story.back_img != null){


				// データ管理から怪しい画像を取得
				GlobalDataControl.STORY_ITEM story_item = data_control.story.back_img;

				// アイテムの位置情報を保持
				Vector3 position = new Vector3(story_item.x, story_item.y, 0.0f);

				// アイテムの回転情報を保持
				Vector3 rotation = new Vector3(story_item.rot_x, story_item.rot_y, story_item.rot_z);

				// アイテムの拡大情報を保持
				Vector3 scale = new Vector3(story_item.scl_x, story_item.scl_y, story_item.scl_z);

				// 親オブジェクト
				otherObj.transform.parent = getPieceLayer(story_item.z);

				// 座標
				otherObj.transform.localPosition = position;

				// 回転
				otherObj.transform.rotation = Quaternion.Euler(rotation);

				// 大きさ
				otherObj.transform.localScale = scale;

				//--------------
				// おまけ画像を取得 & 設定
				//--------------
				otherObj.GetComponent<UISprite>().atlas       = image_control.getCHImageAtlas(((CHARACTER)story_item.id));
				// The background figure's id is cast to CHARACTER to pick its atlas and standing
				// sprite; SetDimensions then sizes it to that sprite's own pixel size.
				otherObj.GetComponent<UISprite>().spriteName  = image_control.getCHImageSpriteName(((CHARACTER)story_item.id), FACE.STANDUP);

				// おまけ画像を適正サイズに設定
				otherObj.GetComponent<UISprite>().SetDimensions(otherObj.GetComponent<UISprite>().GetAtlasSprite().width, otherObj.GetComponent<UISprite>().GetAtlasSprite().height);

				// アニメーション無効にする(アニメーションを設定してもアニメーションしないのでとめる)
				otherObj.GetComponent<TweenColor>().enabled = false;
				// With from and to equal, the colour tween shows no change even if it were played.
				otherObj.GetComponent<TweenColor>().from     = new Color(story_item.light,story_item.light,story_item.light, story_item.alpha);
				otherObj.GetComponent<TweenColor>().to       = new Color(story_item.light,story_item.light,story_item.light, story_item.alpha);
				otherObj.GetComponent<UISprite>().color		 = new Color(story_item.light,story_item.light,story_item.light, story_item.alpha);

				// アニメーション無効にする(アニメーションを設定してもアニメーションしないのでとめる)
				otherObj.GetComponent<TweenRotation>().enabled = false;

				// アニメーション無効にする(アニメーションを設定してもアニメーションしないのでとめる)
				otherObj.GetComponent<TweenScale>().enabled = false;
				otherObj.GetComponent<TweenScale>().from = scale;
				// The scale tween, when played, shrinks the figure to 95 percent of its configured
				// scale.
				otherObj.GetComponent<TweenScale>().to = scale * 0.95f;


				// もし嫌な予感アニメーションだったら
				if(story_item.fade){

					// 嫌な予感画像有効にする
					otherObj.GetComponent<TweenColor>().from.a 	 = story_item.fadeFrom;
					// Only the alpha ends of the colour tween come from the story item; all three
					// tweens are reset and played only when fade is set.
					otherObj.GetComponent<TweenColor>().to.a   	 = story_item.fadeTo;
					otherObj.GetComponent<TweenColor>().ResetToBeginning();
					otherObj.GetComponent<TweenColor>().PlayForward();

					// 回転アニメーションだったら回転も
					otherObj.GetComponent<TweenRotation>().ResetToBeginning();
					otherObj.GetComponent<TweenRotation>().PlayForward();

					// 回転アニメーションだったら回転も
					otherObj.GetComponent<TweenScale>().ResetToBeginning();
					otherObj.GetComponent<TweenScale>().PlayForward();

				}

				// おまけ画像を表示させる
				NGUITools.SetActive(otherObj, true);

			}

			// もし探す作業の進行に、探し物を照らすことが含まれていたら
			if(data_control.story.search_mode >= SEARCH_MODE.SILHOUETTEANDLIGHT && data_control.story.search_mode <= SEARCH_MODE.ANAGRAMTEXTANDLIGHT){

				// 照らす画像を表示させる
				NGUITools.SetActive(SearchLight, true);

				// 照らす程度のアニメーション開始
				StartCoroutine(MoveSearchLight());

			}

		}


		//--------------
		// 探すアイテムの位置と見つけたアイテムの位置を紐づける
		//--------------
		for(int ii = 0; ii < piece_rnd; ii++){
			// Each placed piece that is not yet found and matches a search id learns the world
			// position of its slot; if an id appears twice in the search list, the last matching
			// slot wins.
			for(int jj = 0; jj < piece_srh; jj++){

				// 探索するものと、画面に出現するものが一緒なら
				if( (piece_rnd_list[ii] == piece_srh_list[jj]) && (piecePrefab_rnd[ii] != null)){

					// 進行方法によって配置場所を決める
					if(data_control.story.search_mode == SEARCH_MODE.SILHOUETTE ||
					   data_control.story.search_mode == SEARCH_MODE.SILHOUETTEANDLIGHT){

						// ゲームプレイ中の子に見つけたプレハブを伝える
						piecePrefab_rnd[ii].GetComponent<PieceControl>().finished_position = Shilhouette.transform.FindChild("Item" + jj).position;

					}else{

						// ゲームプレイ中の子に見つけたプレハブを伝える
						piecePrefab_rnd[ii].GetComponent<PieceControl>().finished_position = TextAnagram.transform.FindChild("Item" + jj).position;

					}

				}

			}
		}

		// 初期化が完了した
		initExc = true;

	}

	//--------------------------------------------------
	// 階層管理
	//--------------------------------------------------
	public Transform getPieceLayer(float zpos){

		// 0が初期
		int hit = 0;

		// 配置してある階層を検索
		for(int ii = 0; ii < Layer.Length; ii ++){

			// もし階層の配置に当たれば
			if(Mathf.FloorToInt(zpos) == ii){

				// 階層指定に当たった
				hit = ii;
				// floor(zpos) picks the layer, e.g. 1.7 gives layer 1; the checks below clamp
				// out-of-range values, so -0.5 gives layer 0 and 5 with three layers gives layer
				// 2.
				break;

			}

		}

		// 作っている数よりも
		if(Mathf.FloorToInt(zpos) < 0){

			// 最下層
			hit = 0;

		}else if(Mathf.FloorToInt(zpos) >= Layer.Length){

			// 最上層まできたら、指定のレイヤーはなし。表示が違っていたら、配置を見直しましょう。
			hit = Layer.Length - 1;

		}

		// 配置してある階層を返却
		return Layer[hit].transform;

	}

	//--------------------------------------------------
	// UIコントロール
	//--------------------------------------------------
	public Vector3 unproject_mouse_position(Vector3 mouse_position){

		// マウスポジションを少し変える
		Vector3 click_pos = game_camera.GetComponent<Camera>().ScreenToWorldPoint(mouse_position);

		// ゲームシーンの中でのマウスポジションを取得
		click_pos = NGUIMath.WorldToLocalPoint(
					click_pos, game_camera.GetComponent<Camera>(), 
					game_camera.GetComponent<Camera>(), game_camera.transform);

		// Z軸の移動は０にすると
		click_pos.z = 0;

		// マウスポジション返却
		return click_pos;

	}

	//--------------------------------------------------
	// 条件付遷移
	//--------------------------------------------------
	public void notNextCombo(){

		// コンボを練習させないように、犠牲ボタン
		pre_trigger = BUTTON.BACK;

	}

	//--------------------------------------------------
	// 演出メソッド
	//--------------------------------------------------
	public void startLabelEffect(string text, float pos_x, float pos_y, bool plus){

		// ラベルエフェクトを作る
		Effect_02 effect02;
		// Creates a new floating label effect for every call.
		GameObject effe02 = Instantiate(effe02_prefab) as GameObject;
		effect02 = effe02.GetComponent<Effect_02>();

		// 色もセットする
		Color colorStart;

		if(plus){

			// The keys "GREEN" and "RED" must exist in the effect's colors dictionary; the same
			// colour is used as both start and end.
			colorStart = effect02.colors["GREEN"];

		}else{

			colorStart = effect02.colors["RED"];

		}

		effect02.setColor(colorStart, colorStart);


		// ラベル表示開始
		effect02.startLabel(text, pos_x, pos_y);

	}

	//--------------------------------------------------
	// 演出メソッド
	//--------------------------------------------------
	public void startHintEffect(bool constant = true, float pos_x = 0.0f, float pos_y = 0.0f){

		// ヒントエフェクトを作る
		Effect_05 effect05;
		// With constant set, the effect goes to a random search item still on the field; otherwise
		// it goes to the given position.
		GameObject effe05 = Instantiate(effe05_prefab) as GameObject;
		effect05 = effe05.GetComponent<Effect_05>();

		// 固定表示か
		if(constant){

			string pieceStr = string.Empty;

			// Collects search ids whose piece is still placed (not -1) as a comma list; e.g.
			// search [4,7,9] and placed [7,-1,9,2] give "7,9".
			for(int srh = 0; srh < piece_srh_list.Length; srh ++){

				// ランダム表示されているかまで走査(まだ見つけていないものをヒント一覧にのせる)
				for(int rnd = 0; rnd < piece_rnd_list.Length; rnd++){

					// 配置されているアイテムで、探すアイテムなら(追加削除のみで複数出現しないようにしているので、回数は走査しない)
					if(piece_rnd_list[rnd] >= 0 && piece_srh_list[srh] == piece_rnd_list[rnd]){


						// 2つ項目あったら,追加
						if(pieceStr != string.Empty){

							// The comma is added only between items, so no empty entry is created.
							pieceStr += ",";

						}

						// ヒント対象アイテムリストに連結する
						pieceStr += piece_rnd_list[rnd];

						// 抜ける
						break;

					}

				}

			}

			// 決まったアイテムID
			int rndId = -1;

			// ヒント対象アイテムを分割
			string[] pieceIds = pieceStr.Split(',');


			// Split on an empty string returns one empty element, so the empty check keeps
			// int.Parse away from it; when nothing is left, no shine is started.
			if(pieceStr != string.Empty && pieceIds.Length > 0){

				// ヒント番号抽選
				int rndNoEle = UnityEngine.Random.Range(0,pieceIds.Length);

				// ランダムにとってきたヒント対象アイテムを一個とる。
				for(int ii = 0; ii < pieceIds.Length; ii ++){

					// もしかぶっていたら
					if(ii == rndNoEle){

						// ヒント出したいアイテム
						rndId = int.Parse(pieceIds[ii]);

						// 抜ける
						break;

					}

				}

			}

			// もしランダムに値がとられていれば
			if(rndId >= 0){

				// ヒント出したいアイテムのインデックス
				int rndIndex = 0;

				// インデックスを指定する
				for(int rnd = 0; rnd < piece_rnd; rnd++){

					// 探すアイテムなら
					if(piece_rnd_list[rnd] == rndId){

						// インデックスを指定する
						rndIndex = rnd;

						// 抜ける
						break;

					}

				}

				// プレハブに場所を教えてあげる
				pos_x = piecePrefab_rnd[rndIndex].transform.position.x;
				// The piece's world position is passed, not its local one.
				pos_y = piecePrefab_rnd[rndIndex].transform.position.y;

				// そっちへ光輝かせに行く
				effect05.startShine(pos_x, pos_y);

			}

		}else{

			// ボタンが押された場所に光輝かせに行く
			effect05.startShine(pos_x, pos_y);

		}

	}

}
