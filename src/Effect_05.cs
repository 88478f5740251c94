/*
 * Shows an effect at a world position for about four seconds, then deactivates and destroys it.
 */
using UnityEngine;
using System.Collections;

public class Effect_05 : MonoBehaviour {

	float duration = 4.0f;

	public void startShine(float pos_x, float pos_y) {
		GameObject area = GameObject.FindGameObjectWithTag("EffectArea");
		if(area == null) { Destroy(gameObject); return; }

		transform.parent = area.transform;
		transform.localScale = transform.parent.localScale;
	
		//表示場所へ動かす
		transform.position = new Vector3(pos_x, pos_y, 0.0f);
	
		//表示
		NGUITools.SetActive(gameObject, true);
	
		StartCoroutine("endShine");
	}

	IEnumerator endShine() {
		// Loops until duration drops below zero, roughly 21 waits of 0.2 seconds.
		while(duration >= 0.0f) {
			yield return new WaitForSeconds(0.2f);
			duration -= 0.2f;
		}
		NGUITools.SetActive(gameObject, false);
		Destroy (gameObject);
		yield break;
	}

}
