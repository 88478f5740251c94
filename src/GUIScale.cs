/*
 * Converts between a reference layout size, 640×1136 by default, and the real screen. Each
 * constructor fills only some fields. The first three constructors set the width and height
 * ratios. The bool constructor sets only scaleBase, so its other ratios stay 0.
 */
using UnityEngine;

public class GUIScale {

	//表示サイズ設定
	private float disp_w = 640.0f;
	private float disp_h = 1136.0f;
	private float scale_w;
	private float scale_h;
	private float scale_b;

	public GUIScale() {
		calcScale();
	}

	public GUIScale(float disp_w, float disp_h) {
		this.disp_w = disp_w;
		this.disp_h = disp_h;
		calcScale();
	}

	/// <summary>
	/// Uses the given screen size instead of the current Screen values.
	/// </summary>
	public GUIScale(float disp_w, float disp_h, float screen_w, float screen_h) {
		this.disp_w = disp_w;
		this.disp_h = disp_h;
		scale_w = screen_w / disp_w;
		scale_h = screen_h / disp_h;
	}

	public GUIScale(bool width, float value) {
		// A value of zero or below falls back to the reference width or height.
		value = (value > 0)? value : (width)? disp_w : disp_h;
		scale_b = (width)? Screen.width / value : Screen.height / value;
	}

	//--- property ---//
	public float displayWidth { get { return disp_w; } }
	public float displayHeight { get { return disp_h; } }
	public float scaleWidth { get { return scale_w; } }
	public float scaleHeight { get { return scale_h; } }
	public float scaleBase { get { return scale_b; } }

	void calcScale() {
		scale_w = Screen.width / disp_w;
		scale_h = Screen.height / disp_h;
	}

}
