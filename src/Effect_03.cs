/*
 * Plays a particle burst at a point. startShine parents the object under EffectArea, positions it
 * and plays its ParticleSystem. It then starts the endShine coroutine, which destroys the object
 * once no particles remain.
 */
using UnityEngine;
using System.Collections;

public class Effect_03 : MonoBehaviour {

	ParticleSystem particle_control;

	public void startShine(float pos_x, float pos_y) {
		GameObject area = GameObject.FindGameObjectWithTag("EffectArea");
		if(area == null) { Destroy(gameObject); return; }

		transform.parent = area.transform;
		transform.localScale = transform.parent.localScale;

		//表示場所へ動かす
		transform.localPosition = new Vector3(pos_x, pos_y, 0.0f);

		//particleのインスタンス取得
		particle_control = this.transform.GetComponent<ParticleSystem>();

		//表示
		NGUITools.SetActive(gameObject, true);

		//パーティクル場動開始
		particle_control.Play();
			
		//終了待ち＆終了
		StartCoroutine("endShine");	
	}

	IEnumerator endShine() {
		// Checks every 0.2 seconds, so destruction can come up to that long after the last
		// particle dies.
		while(particle_control.IsAlive ()) {
			yield return new WaitForSeconds(0.2f);
		}
		Destroy (gameObject);
		yield break;
	}

}
