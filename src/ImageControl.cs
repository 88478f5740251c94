using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Constructor setup runs on a MonoBehaviour, so the values are set when Unity creates the
/// component.
/// </summary>
public class ImageControl : MonoBehaviour
{
	//背景画像（表示 / 非表示）
	private IDictionary<LAYER, Texture2D>[] bgimage;
	private int nowbgimageno;
	//現在表示中の背景No
	private BACKGROUND nowbgno;
	//直前に表示されていた背景No
	private BACKGROUND prebgno;
	//背景ごとのレイヤー数
	private int[] bglayercount;
	//背景表示レイヤーの管理上限数
	public int LAYERMAX;

	//キャラ画像（エイリアス：差分バリエーションごとだと大量になるので、アトラスは立ち絵単位で作成 -> 表情差分はスプライトレベルで対応とする）
	//キャラ1（○○影）
	public UIAtlas chatlas1;
	//キャラ2（○○澪）
	public UIAtlas chatlas2;
	//その他キャラ
	public UIAtlas otatlas;

	//キャラ1 表情No対応スプライト名
	private string[] chsprite1;
	//キャラ2 表情No対応スプライト名
	private string[] chsprite2;
	//その他キャラ スプライト名
	private string[] otsprite;

	public ImageControl()
	{
		//背景表示情報（現在 / 直前）
		bgimage = new Dictionary<LAYER, Texture2D>[2];
		nowbgimageno = 1;
		nowbgno = BACKGROUND.NONE;
		prebgno = BACKGROUND.NONE;

		//背景発動レイヤー数（実際表示する差分は一枚の絵なのでないが）
		bglayercount = new int[] {
			2,
			4, 4, 3, 4, 4, 4, 5, 3, 3
		};

		LAYERMAX = 5;

		//キャラ表情No対応スプライト名
		chsprite1 = new string[]{"ch011", "ch012", "ch013", "ch014", "ch015", "ch016", "ch010"};
		chsprite2 = new string[]{"ch021", "ch022", "ch023", "ch024", "ch025", "ch026", "ch020"};
		//その他キャラ スプライト名
		otsprite = new string[]{"ch101", "ch105", "ch106", "ch107", "ch108"};
	}

	/**
	 * 背景
	 */
	//直前の背景画像No
	private int prebgimageno{ get{ return Mathf.Abs(this.nowbgimageno - 1); } }

	//新規に表示する背景テクスチャ初期化
	public void initNowBGImage(BACKGROUND bg_no)
	{
		//BACKGROUNDではない値が来たら、何もしない
		if((int)bg_no < 0 || (int)bg_no > (int)BACKGROUND.SCENE10) return;

		//現在表示中の背景No = 渡された背景No なら、何もしない
		if(this.nowbgno == bg_no) return;

		//直前に表示されていた背景No = 渡された背景No ならば
		//今の背景と直前の背景を入れ替えるだけでよい
		if(this.prebgno == bg_no) {
			// Slot 0 or 1 only; Abs(n-1) flips between them, so swapping back to the previous
			// background reuses its textures without rebuilding.
			this.nowbgimageno = Mathf.Abs(this.nowbgimageno - 1);	//0→1, 1→0
			BACKGROUND t = this.nowbgno;
			this.nowbgno = this.prebgno;
			this.prebgno = t;
			return;
		}

		//上記以外はまったく新規の背景画像で、新しい背景画像のテクスチャ領域を作る必要がある

		//新しい背景画像領域はnowbgimageno の逆側の領域を使用する
		this.nowbgimageno = Mathf.Abs(this.nowbgimageno - 1);	//0→1, 1→0
		// Order matters: prebgno must take the old nowbgno before nowbgno is overwritten, or the
		// previous background is lost.
		this.prebgno = this.nowbgno;
		this.nowbgno = bg_no;

		//データ領域の確保
		if(this.bgimage[this.nowbgimageno] != null){
			// The flipped slot still holds the background before the previous one; it is discarded
			// so only two backgrounds are ever kept.
			this.bgimage[this.nowbgimageno].Clear();
			this.bgimage[this.nowbgimageno] = null;
		}
		this.bgimage[this.nowbgimageno] = new Dictionary<LAYER, Texture2D>();
	}

	/**
	 * 現在の背景表示情報にレイヤーテクスチャをセットする
	 * param LAYER ly_no レイヤーNo
	 * param Texture2D texture レイヤーテクスチャ
	 * @return void
	 */
	public void setNowBGImage(LAYER ly_no, Texture2D texture)
	{
		//すでに同じレイヤーNoのテクスチャが登録されていたなら、登録しない
		if(this.bgimage[this.nowbgimageno].ContainsKey(ly_no)) return;

		//条件外なら、テクスチャを追加
		this.bgimage[this.nowbgimageno].Add(ly_no, texture);
	}

	//現在の背景表示情報にあるレイヤーテクスチャを返却する
	public Texture2D getNowBGImage(LAYER ly_no)
	{
		//現在の背景表示が空は返却不可
		//現在のテクスチャ数が空でも返却不可
		if(this.bgimage[this.nowbgimageno] == null || this.bgimage[this.nowbgimageno].Count < 1) return null;

		// Throws if ly_no was never set for this background, even when other layers exist.
		return this.bgimage[this.nowbgimageno][ly_no];
	}

	//背景画像を構成するレイヤー数を返却
	public int getBGImageLayerCount(BACKGROUND bg_no)
	{
		int len = 0;

		if((int)bg_no >= 0 && (int)bg_no <= (int)BACKGROUND.SCENE10){
			// Indexed by the BACKGROUND value, so the table needs one entry per value from 0
			// through SCENE10; the range check above keeps out-of-range values at 0.
			len = this.bglayercount[(int)bg_no];
		}

		return len;
	}

	//レイヤーの乗率を返却
	public float getLayerScalePiece(int scale)
	{
		// Scale is in tenths, e.g. 15 gives 1.5f.
		return scale / 10.0f;
	}

	/**
	 * 立ち絵（キャラ）
	 */
	//キャラNoに応じた、アトラスを返却
	public UIAtlas getCHImageAtlas(CHARACTER ch_no)
	{
		if(ch_no == CHARACTER.DETECTIVE) return this.chatlas1;
		else if(ch_no == CHARACTER.ASSISTANT) return this.chatlas2;
		else if(ch_no == CHARACTER.OTHER || ch_no == CHARACTER.OTHER2 || ch_no == CHARACTER.OTHER5
		        || ch_no == CHARACTER.OTHER6 || ch_no == CHARACTER.OTHER7 || ch_no == CHARACTER.OTHER8) return this.otatlas;
		// Characters with no atlas, including NONE, get null, and callers must handle it.
		return null;
	}

	//キャラNo,表情Noに対応するスプライト名を返却
	public string getCHImageSpriteName(CHARACTER ch_no, FACE fc_no=FACE.NONE)
	{
		string s = string.Empty;

		if(ch_no == CHARACTER.DETECTIVE) {
			// The FACE value is used directly as the array index, so FACE.USUALLY through STANDUP must map
			// to 0 through 6.
			if(fc_no >= FACE.USUALLY && fc_no <= FACE.STANDUP) s = this.chsprite1[(int)fc_no];
		}
		else if(ch_no == CHARACTER.ASSISTANT) {
			if(fc_no >= FACE.USUALLY && fc_no <= FACE.STANDUP) s = this.chsprite2[(int)fc_no];
		}
		else if(ch_no == CHARACTER.OTHER2) {
			// OTHER shares the atlas but has no sprite here and falls through to an empty name.
			s = this.otsprite[0];
		}
		else if(ch_no == CHARACTER.OTHER5) {
			s = this.otsprite[1];
		}
		else if(ch_no == CHARACTER.OTHER6) {
			s = this.otsprite[2];
		}
		else if(ch_no == CHARACTER.OTHER7) {
			s = this.otsprite[3];
		}
		else if(ch_no == CHARACTER.OTHER8) {
			s = this.otsprite[4];
		}

		return s;

	}

	/**
	 * ピース画像
	 */
	//指定されたピースNoに対応するスプライト名を返却
	public string getPCImageSpriteName(int piece_no)
	{
		// Zero-padded to three digits, e.g. 7 gives "p007"; 1000 and above give four digits.
		return "p" + piece_no.ToString("000");
	}


}
