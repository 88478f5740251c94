/*
 * Handles a one-shot pointer effect. startPointer parents the object under the object tagged
 * EffectArea, places it at the given local coordinates, and replays its scale and colour tweens
 * from the start. endPointer destroys the object.
 */
using UnityEngine;

public class Effect_01 : MonoBehaviour {

	public void startPointer(float pos_x, float pos_y) {
		GameObject area = GameObject.FindGameObjectWithTag("EffectArea");
		// Without an EffectArea the effect has nowhere to sit, so it removes itself instead of
		// showing.
		if(area == null) { Destroy(gameObject); return; }

		transform.parent = area.transform;
		transform.localScale = transform.parent.localScale;

		//表示場所へ動かす
		transform.localPosition = new Vector3(pos_x, pos_y, 0.0f);

		//タイマーリセット
		gameObject.GetComponent<TweenScale>().ResetToBeginning();
		gameObject.GetComponent<TweenColor>().ResetToBeginning();

		//表示
		NGUITools.SetActive(gameObject, true);

		//アニメーション開始
		gameObject.GetComponent<TweenScale>().PlayForward();
		gameObject.GetComponent<TweenColor>().PlayForward();
	}

	public void endPointer() {
		Destroy (gameObject);
	}

}
