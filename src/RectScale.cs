/*
 * Maps a rectangle in reference coordinates to screen pixels. x and w are multiplied by the width
 * ratio, and y and h by the height ratio. Example: (10, 20, 100, 50) at 640×1136 on a 1280×2272
 * screen becomes (20, 40, 200, 100). The ratios are fixed at construction.
 */
using UnityEngine;

public class RectScale {

	private GUIScale scale;
	public float x;
	public float y;
	public float w;
	public float h;

	public RectScale(float x, float y, float w, float h) {
		scale = new GUIScale();
		calcRect(x, y, w, h);
	}

	public RectScale(float x, float y, float w, float h, float disp_w, float disp_h) {
		scale = new GUIScale(disp_w, disp_h);
		calcRect(x, y, w, h);
	}

	public RectScale(float x, float y, float w, float h, float disp_w, float disp_h, float screen_w, float screen_h) {
		scale = new GUIScale(disp_w, disp_h, screen_w, screen_h);
		calcRect(x, y, w, h);
	}

	//--- property ---//
	public Rect rect { get { return new Rect(this.x, this.y, this.w, this.h); } }

	void calcRect(float x, float y, float w, float h) {
		this.x = x * scale.scaleWidth;
		this.y = y * scale.scaleHeight;
		this.w = w * scale.scaleWidth;
		this.h = h * scale.scaleHeight;
	}

}
