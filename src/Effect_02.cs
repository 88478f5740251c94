/*
 * Shows a floating text label. startLabel parents it under EffectArea, sets the text, and plays
 * position, colour and scale tweens together, so the label drifts upward while its colour moves
 * from col_start to col_end. Call setColor before startLabel, because startLabel reads the stored
 * colours when it builds the tweens. endLabel destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Effect_02 : MonoBehaviour {

	/// <summary>
	/// Named colours that callers can pass to setColor; components other than 0 and 1 are divided
	/// by 256.
	/// </summary>
	public Dictionary<string, Color> colors = new Dictionary<string, Color>() {
		{ "WHITE",	new Color(1.0f, 1.0f, 1.0f) },
		{ "BLACK",	new Color(0.0f, 0.0f, 0.0f) },
		{ "GREEN",	new Color(10.7f / 256.0f, 240.7f / 256.0f, 047.27f / 256.0f) },
		{ "RED",	new Color(1.0f, 028.35f / 256.0f, 028.35f / 256.0f) }
	};

	public Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
	/// <summary>
	/// Offset added to the start point when offset_on is true.
	/// </summary>
	public Vector3 offset = new Vector3(0, 36, 0);
	/// <summary>
	/// Starts as the drift distance; startLabel adds the start point to it, turning it into the
	/// absolute tween target.
	/// </summary>
	public Vector3 move = new Vector3(0, 36, 0);
	public Color col_start = new Color(0, 0, 0, 1);
	public Color col_end = new Color(0, 0, 0, 0.35f);

	/// <summary>
	/// A negative alpha argument keeps the alpha already stored in col_start or col_end instead of
	/// the passed colour's alpha; any other value is the alpha used.
	/// </summary>
	public void setColor(Color min, Color max, float alpha_min = -1, float alpha_max = -1) {
		if(alpha_min < 0) { min.a = col_start.a; } else { min.a = alpha_min; }
		if(alpha_max < 0) { max.a = col_end.a; } else { max.a = alpha_max; }

		// These take effect on the next startLabel, which copies them into the label and its
		// TweenColor.
		col_start = min;
		col_end = max;
	}

	public void startLabel(string text, float pos_x, float pos_y, bool offset_on = true) {
		pos.x = pos_x + (offset_on? offset.x : 0);
		pos.y = pos_y + (offset_on? offset.y : 0);
		// Example: pos (100, 200) with offset on gives from (100, 236) and to (100, 272), so the
		// label rises by 36 units.
		move.x += pos_x + (offset_on? offset.x : 0);
		move.y += pos_y + (offset_on? offset.y : 0);
	
		GameObject area = GameObject.FindGameObjectWithTag("EffectArea");
		if(area == null) { Destroy(gameObject); return; }

		transform.parent = area.transform;
		transform.localScale = transform.parent.localScale;
	
		//表示場所へ動かす
		transform.localPosition = new Vector3(pos_x, pos_y, 0.0f);
	
		gameObject.GetComponent<UILabel>().text = text;

		// Setting the label colour before activation keeps it from showing a stale colour before
		// the first tween frame.
		gameObject.GetComponent<UILabel>().color = col_start;
		gameObject.GetComponent<TweenPosition>().from = pos;
		gameObject.GetComponent<TweenPosition>().to = move;
		gameObject.GetComponent<TweenPosition>().ResetToBeginning();
		gameObject.GetComponent<TweenColor>().from = col_start;
		gameObject.GetComponent<TweenColor>().to = col_end;
		gameObject.GetComponent<TweenColor>().ResetToBeginning();
		gameObject.GetComponent<TweenScale>().ResetToBeginning();

		//表示
		NGUITools.SetActive(gameObject, true);
	
		//アニメーション開始
		gameObject.GetComponent<TweenPosition>().PlayForward();
		gameObject.GetComponent<TweenColor>().PlayForward();
		gameObject.GetComponent<TweenScale>().PlayForward();
	}

	public void endLabel() {
		Destroy(gameObject);
	}

}
