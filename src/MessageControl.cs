/*
 * Shows Game0's story pages from data_control.story.mess. setMessage must run before viewMessage;
 * viewMessage moves page_now and calls viewPage, which sets the text, speaker name, character
 * sprites, extra images and background, and starts the flash. Update then reveals the text one
 * character per MESS_INTERVAL and runs the alpha fade of one background layer over FADE_INTERVAL.
 * page_limit keeps the furthest page shown, and outside preview NEXT and LAST cannot pass it. The
 * global data object found by tag in Awake supplies the story, names, atlases and background
 * images.
 */
using UnityEngine;

/// <summary>
/// Story pages of Game0: types each page's text out, shows the speaker, the characters, the extra
/// images and background changes, and pages back and forth through what has been read.
/// StoryScroll on the same object drives it.
/// </summary>
public class MessageControl : MonoBehaviour {

	// スクロール指定
	public enum SCROLL {
		PLAY,		// 次のページを一文字ずつ表示
		SPEED,		// 表示中のページを最後まで表示
		FIRST,		// 最初のページ
		PREV,		// 前のページ
		NEXT,		// 次のページ
		LAST		// 最後のページ(プレビューなら全体、本編なら既読まで)
	}

	// 本文ラベル(UILabel)
	public GameObject messageLabel;
	// 名前ラベル(UILabel)
	public GameObject nameLabel;
	// 立ち絵 左・右(UISprite)
	public GameObject charaLeft;
	public GameObject charaRight;
	// おまけ画像 othImgのスロット0-2(UISprite)
	public GameObject[] otherImg;
	// 背景レイヤー Layer0-Layer4(UITexture)
	public GameObject[] bgLayer;
	// 画面フラッシュ(FilterControl)
	public GameObject filter;

	// 一文字の表示間隔
	public float MESS_INTERVAL = 0.05f;
	// 背景レイヤーのフェード時間
	public float FADE_INTERVAL = 1.0f;

	// 状態(StoryScrollは読むだけ)
	public bool is_finish { get; private set; }		// ページの文字がすべて出た
	public int page_now { get; private set; }		// 表示中のページ(1から、0は未表示)
	public int page_max { get; private set; }		// ページ数
	/// <summary>
	/// page_limit only grows in viewPage and is cut back to page_max in setMessage with init false.
	/// </summary>
	public int page_limit { get; private set; }		// これまでに表示した一番先のページ
	// 次のページがある
	public bool is_next { get { return page_now < page_max; } }
	// 既読のページを見返している
	public bool is_log { get { return page_now < page_limit; } }

	private GlobalDataControl data_control;
	private DataLoadManager load_control;
	private ImageControl image_control;

	private GlobalDataControl.STORY_MESS[] mess;
	private bool is_preview;

	// 文字送り
	private string mess_text = string.Empty;
	private int mess_count;
	private float mess_timer;

	// 背景(表示中の背景No、効いている背景変更のページ、フェード)
	private BACKGROUND now_bg;
	/// <summary>
	/// -2 means nothing has been drawn yet. -1 means no page up to the current one changes the
	/// background, so the story's own background applies. The two values differ so the first
	/// viewBackground after setMessage never returns early.
	/// </summary>
	private int bg_page;
	/// <summary>
	/// -1 means no layer is fading, and Update then leaves every alpha as it is.
	/// </summary>
	private int fade_layer = -1;
	private float fade_from, fade_to, fade_timer;

	void Awake(){
		// FindGameObjectWithTag returns one object with the tag. The three components are all read
		// from that same object.
		GameObject data_controller = GameObject.FindGameObjectWithTag("GlobalDataControl");
		data_control = data_controller.GetComponent<GlobalDataControl>();
		load_control = data_controller.GetComponent<DataLoadManager>();
		image_control = data_controller.GetComponent<ImageControl>();
	}

	// 読込済みのページをセット(preview:既に見た話なので全ページ移動可)
	public void setMessage(bool preview, bool init){
		mess = data_control.story.mess;
		// A null page array gives page_max 0, and viewMessage then does nothing.
		page_max = (mess != null) ? mess.Length : 0;
		is_preview = preview;
		if(init){
			page_now = 0;
			page_limit = 0;
		}else{
			// Without init, the position is kept but clamped. For example, page_now 12 with a new
			// story of 10 pages becomes 10.
			page_now = System.Math.Min(page_now, page_max);
			page_limit = System.Math.Min(page_limit, page_max);
		}

		// 背景はストーリーの背景から
		now_bg = BACKGROUND.NONE;
		bg_page = -2;
		fade_layer = -1;

		// The current page is redrawn whole, without typing.
		if(page_now > 0){
			viewPage(false);
		}else{
			// まだ何も表示しない
			is_finish = true;
			messageLabel.GetComponent<UILabel>().text = string.Empty;
			nameLabel.GetComponent<UILabel>().text = string.Empty;
			NGUITools.SetActive(charaLeft, false);
			NGUITools.SetActive(charaRight, false);
			for(int i = 0; i < otherImg.Length; i++){
				NGUITools.SetActive(otherImg[i], false);
			}
			// With no page index, viewBackground finds no change page and loads story.bg_id.
			viewBackground(-1, false);
		}
	}

	// ページ送り
	public void viewMessage(SCROLL mode){
		if(page_max < 1){
			return;
		}
		// 移動できる最後のページ
		int last = is_preview ? page_max : System.Math.Max(page_limit, 1);

		switch(mode){
		case SCROLL.PLAY:
			// PLAY is the only mode that types the page out. On the last page it does nothing.
			if(page_now < page_max){
				page_now++;
				viewPage(true);
			}
			break;
		case SCROLL.SPEED:
			if(!is_finish){
				// Setting the count to the full length also stops Update's typing on the next
				// frame.
				mess_count = mess_text.Length;
				messageLabel.GetComponent<UILabel>().text = mess_text;
				is_finish = true;
			}
			break;
		case SCROLL.FIRST:
			page_now = 1;
			viewPage(false);
			break;
		case SCROLL.PREV:
			// PREV stops at page 1, and also turns page 0 into page 1.
			page_now = System.Math.Max(page_now - 1, 1);
			viewPage(false);
			break;
		case SCROLL.NEXT:
			page_now = System.Math.Min(page_now + 1, last);
			viewPage(false);
			break;
		case SCROLL.LAST:
			page_now = last;
			viewPage(false);
			break;
		}
	}

	void Update(){
		// 一文字ずつ表示
		if(!is_finish){
			mess_timer += Time.deltaTime;
			// Several characters can be added in one frame. For example, a 0.12 s frame at 0.05 s
			// shows two characters and carries 0.02 s over.
			while(mess_timer >= MESS_INTERVAL && mess_count < mess_text.Length){
				mess_timer -= MESS_INTERVAL;
				mess_count++;
			}
			messageLabel.GetComponent<UILabel>().text = mess_text.Substring(0, mess_count);
			if(mess_count >= mess_text.Length){
				is_finish = true;
			}
		}

		// 背景レイヤーのフェード
		if(fade_layer >= 0 && fade_timer < FADE_INTERVAL){
			// An animated fade starts at 0 and a settled one at FADE_INTERVAL, so only a running
			// fade reaches this line. Mathf.Lerp clamps the last step to fade_to.
			fade_timer += Time.deltaTime;
			setLayerAlpha(fade_layer, Mathf.Lerp(fade_from, fade_to, fade_timer / FADE_INTERVAL));
		}
	}

	// page_nowのページを表示(typing:一文字ずつ、でなければ全部)
	private void viewPage(bool typing){
		// Every caller keeps page_now between 1 and page_max, so idx is always a valid index.
		int idx = page_now - 1;
		GlobalDataControl.STORY_MESS page = mess[idx];
		page_limit = System.Math.Max(page_limit, page_now);

		// 本文
		mess_text = (page.text != null) ? string.Join("\n", page.text) : string.Empty;
		mess_timer = 0.0f;
		mess_count = typing ? 0 : mess_text.Length;
		// An empty page counts as finished at once, even when it is being typed.
		is_finish = !typing || mess_text.Length == 0;
		messageLabel.GetComponent<UILabel>().text = mess_text.Substring(0, mess_count);

		// 名前(苗字は first_flag のとき)
		string ms_name = string.Empty;
		int ms = (int)page.ms_id;
		string[] names = data_control.gameInit.names;
		string[] firstNames = data_control.gameInit.firstNames;
		// An ms_id outside names, or a null entry, leaves the name blank. A first name is put in
		// front only when first_flag is set and one exists.
		if(names != null && ms >= 0 && ms < names.Length && names[ms] != null){
			ms_name = names[ms];
			if(page.first_flag && firstNames != null && ms < firstNames.Length && !string.IsNullOrEmpty(firstNames[ms])){
				ms_name = firstNames[ms] + " " + ms_name;
			}
		}
		nameLabel.GetComponent<UILabel>().text = ms_name;

		// 立ち絵(100以上は探偵と助手の二人)
		if(page.ch_id >= CHARACTER.BOTH1){
			setChara(charaLeft, CHARACTER.DETECTIVE, page.stand_flag ? FACE.STANDUP : page.face_id);
			setChara(charaRight, CHARACTER.ASSISTANT, page.stand_flag ? FACE.STANDUP : page.face_sub_id);
		}else{
			// direction:trueなら右、falseなら左
			setChara(page.direction ? charaRight : charaLeft, page.ch_id, page.stand_flag ? FACE.STANDUP : page.face_id);
			// With a single character, the other side is hidden.
			NGUITools.SetActive(page.direction ? charaLeft : charaRight, false);
		}

		// おまけ画像
		for(int i = 0; i < otherImg.Length; i++){
			// Slots beyond page.form or with null entries are hidden. For example, a form of one
			// item shows slot 0 and hides slots 1 and 2.
			GlobalDataControl.STORY_ITEM item = (page.form != null && i < page.form.Length) ? page.form[i] : null;
			if(item == null){
				NGUITools.SetActive(otherImg[i], false);
				continue;
			}
			UISprite sprite = otherImg[i].GetComponent<UISprite>();
			setChara(otherImg[i], (CHARACTER)item.id, FACE.STANDUP);
			// The base size comes from the atlas sprite data when it is found, and the item's
			// scale then applies on top.
			UISpriteData data = sprite.GetAtlasSprite();
			if(data != null){
				sprite.SetDimensions(data.width, data.height);
			}
			otherImg[i].transform.localPosition = new Vector3(item.x, item.y, 0.0f);
			otherImg[i].transform.localScale = new Vector3(item.scl_x, item.scl_y, item.scl_z);
			otherImg[i].transform.rotation = Quaternion.Euler(new Vector3(item.rot_x, item.rot_y, item.rot_z));
			sprite.color = new Color(item.light, item.light, item.light, item.alpha);
		}

		// 背景
		viewBackground(idx, typing);

		// 画面フラッシュ
		if(page.efctFire){
			// The flash starts only for pages with efctFire set, whether they are reached by
			// typing or by paging.
			filter.GetComponent<FilterControl>().startEffect();
		}
	}

	// キャラ画像をセット(画像がなければ非表示)
	private void setChara(GameObject obj, CHARACTER ch_no, FACE fc_no){
		UIAtlas atlas = image_control.getCHImageAtlas(ch_no);
		string sprite_name = image_control.getCHImageSpriteName(ch_no, fc_no);
		UISprite sprite = obj.GetComponent<UISprite>();
		sprite.atlas = atlas;
		sprite.spriteName = sprite_name;
		// The object is hidden when there is no atlas or the sprite name is empty.
		NGUITools.SetActive(obj, atlas != null && sprite_name != string.Empty);
	}

	// idxのページで効いている背景を表示(idxまでで最後の背景変更、なければストーリーの背景)
	private void viewBackground(int idx, bool typing){
		int page = idx;
		// Walks back to the nearest page at or before idx that has a bg_id. For example, if pages
		// 3 and 7 change the background, idx 5 gives page 3; no match gives -1.
		while(page >= 0 && mess[page].bg_id == BACKGROUND.NONE){
			page--;
		}
		// 同じ背景変更のままなら、そのまま(フェード途中も続ける)
		if(page == bg_page){
			// The same change page means the same background and fade, so a fade keeps running
			// while reading on within its range.
			return;
		}
		bg_page = page;

		BACKGROUND bg = (page >= 0) ? mess[page].bg_id : data_control.story.bg_id;
		// LoadBGImage runs only when the background number changes. The layers are still set again
		// below.
		if(bg != now_bg){
			load_control.LoadBGImage(bg);
			now_bg = bg;
		}

		int count = image_control.getBGImageLayerCount(bg);
		for(int i = 0; i < bgLayer.Length; i++){
			if(i < count){
				bgLayer[i].GetComponent<UITexture>().mainTexture = image_control.getNowBGImage((LAYER)i);
				// Every shown layer goes back to alpha 1 before any fade is applied.
				setLayerAlpha(i, 1.0f);
				NGUITools.SetActive(bgLayer[i], true);
			}else{
				NGUITools.SetActive(bgLayer[i], false);
			}
		}

		// レイヤーのフェード(このページで文字送り中ならフェードさせ、でなければフェード後の状態)
		fade_layer = -1;
		// The fade applies only to a layer that exists in both this background and bgLayer.
		if(page >= 0 && mess[page].fade && (int)mess[page].layer_id >= 0 && (int)mess[page].layer_id < System.Math.Min(count, bgLayer.Length)){
			fade_layer = (int)mess[page].layer_id;
			fade_from = mess[page].fadeFrom;
			fade_to = mess[page].fadeTo;
			// Only typing the very page that holds the fade animates it. Paging with FIRST, PREV,
			// NEXT or LAST shows fadeTo at once, and fade_timer at FADE_INTERVAL keeps Update out.
			bool animate = typing && page == idx;
			fade_timer = animate ? 0.0f : FADE_INTERVAL;
			setLayerAlpha(fade_layer, animate ? fade_from : fade_to);
		}
	}

	// 背景レイヤーの透明度
	private void setLayerAlpha(int layer, float alpha){
		// The colour stays white; only the alpha changes.
		bgLayer[layer].GetComponent<UITexture>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
	}

}
