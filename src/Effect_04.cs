/*
 * Fades a sprite or label out with its TweenColor and then hides it. The object is only
 * deactivated, not destroyed, so startFadeOut can run again.
 */
using UnityEngine;

public class Effect_04 : MonoBehaviour {

	void Start () {
		// Set replaces any existing onFinished handlers, so endFadeOut is the only callback.
		EventDelegate.Set(gameObject.GetComponent<TweenColor>().onFinished, delegate (){ endFadeOut(); });
	}

	//フェードアウト開始
	public void startFadeOut(bool spritemode = true) {
		// Resets to opaque white so every fade starts from full visibility.
		if(spritemode) {
			gameObject.GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		} else {
			gameObject.GetComponent<UILabel>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		gameObject.GetComponent<TweenColor>().ResetToBeginning();
		gameObject.GetComponent<TweenColor>().PlayForward();
	}

	//フェードアウト終了
	public void endFadeOut() {
		gameObject.GetComponent<TweenColor>().enabled = false;
		NGUITools.SetActive(gameObject, false);
	}

}
