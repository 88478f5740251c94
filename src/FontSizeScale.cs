/*
 * Scales a font size by the ratio of the screen width or height to a reference size. Example: the
 * default 20 against a 640 reference on a 1280-wide screen gives 40.
 */
using UnityEngine;

public class FontSizeScale {

	public float size;

	private GUIScale scale;

	public static float sizeDef { get { return 20.0f; } }

	public FontSizeScale() {
		calcSize(sizeDef, true, 0.0f);
	}

	public FontSizeScale(float size) {
		calcSize(size, true, 0.0f);
	}

	public FontSizeScale(float size, bool width, float value) {
		calcSize(size, width, value);
	}

	void calcSize(float size, bool width, float value) {
		scale = new GUIScale(width, value);
		this.size = size * scale.scaleBase;
	}

}
