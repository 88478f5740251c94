/*
 * Fades a black full-screen sprite in, runs a callback at full black (normally a scene load), then
 * fades it back out, and can fade the BGM down and switch tracks in between. The object survives
 * scene loads and stays inactive between transitions. Each LoadLevel overload activates it and
 * starts TransScene, which deactivates it again once the fade-out completes. isFading is read by
 * callers and drops to false halfway through the fade-out, while isFadingFull and isOrder track
 * whether a transition is already running.
 */
using UnityEngine;
using System.Collections;

public class FadeManager : SingletonMonoBehaviour<FadeManager>
{
	public delegate void fadeCallBack();
	Transform myfilter;

	string sceneName = string.Empty;
	
	float fadeAlpha;       // 透明度
	public bool isFading;
	bool isFadingFull;
	bool isOrder;
		
	// カメラアスペクト比.
	public float aspect_x = 9f;// 分子
	public float aspect_y = 16f;// 分母
	public SoundManager sound_control;
	SOUND_BGM next_bgm = SOUND_BGM.NONE;	

	public bool is_Fading{
		get{ return isFading;}
	}

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();

		DontDestroyOnLoad(gameObject);
		myfilter = this.gameObject.transform.FindChild ("Filter");
		// Start does not run until the first LoadLevel activates the object, so the filter color
		// and width are set up on that first transition.
		gameObject.SetActive (false);
	}
	
	void Start()
	{
		myfilter.GetComponent<UISprite>().color = new Color(0f, 0f, 0f, fadeAlpha);
		quadResize ();
	}

	void quadResize()
	{
		int hi= myfilter.GetComponent<UIWidget>().height;	// Quad高さは固定しておく
		// Integer math keeps the height and scales the width to the screen aspect: a height of
		// 1280 on a 1080x1920 screen gives 1280*1080/1920 = 720.
		myfilter.GetComponent<UIWidget>().width= hi* Screen.width/ Screen.height;
		// Quad場所初期位置にもどす。
		myfilter.parent = gameObject.transform ;
	}
	
	/// <summary>
	/// シーン移動指示
	/// </summary>
	/// <param name="scene">Scene.</param>
	/// <param name="interval">フェードの長さ</param>
	public void LoadLevel(string scene,float interval, SOUND_BGM bgm_no = SOUND_BGM.NONE)
	{
		sceneName = scene;
		next_bgm = bgm_no;
		// A coroutine cannot start on an inactive object, so activation has to come before
		// StartCoroutine.
		this.gameObject.SetActive (true);
		StartCoroutine(TransScene(()=>{
			Resources.UnloadUnusedAssets();
			Application.LoadLevel(scene);}, interval));
	}
	
	/// <summary>
	/// シーン移動指示
	/// </summary>
	/// <param name="callback">Resources.UnloadUnusedAssets();Application.LoadLevel("シーン名")をセットしてコール.</param>
	/// <param name="interval">フェードの長さ</param>
	public void LoadLevel(fadeCallBack callback, float interval, SOUND_BGM bgm_no = SOUND_BGM.NONE)
	{
		next_bgm = bgm_no;
		this.gameObject.SetActive (true);
		StartCoroutine(TransScene(callback, interval));
	}
	
	// コールバック用シーン移動
	void sceneCallBack()
	{
		Resources.UnloadUnusedAssets();
		Application.LoadLevel(sceneName);
		sceneName = string.Empty;
	}

	// 実行処理
	private IEnumerator TransScene(fadeCallBack callback, float interval)
	{
		if (isFadingFull) {
			isOrder = true;
		}
		bool sound_fade = false;
		float volume = sound_control != null ? sound_control.volume.BGM : 0f;
		if (sound_control != null && next_bgm != SOUND_BGM.NONE && !sound_control.CheckSameBGM (next_bgm)) {
			sound_fade = true;
		}

		isFadingFull = true;
		isFading = true;
		float time = 0f;
		// With an interval of 1 second, a frame at time 0.25 gives alpha 0.25 and, when the BGM is
		// fading, 75% of the starting volume.
		while (time <= interval) {
			fadeAlpha = Mathf.Lerp (0f, 1f, time / interval);
			myfilter.GetComponent<UISprite>().color = new Color (0f, 0f, 0f, fadeAlpha);
			if (sound_fade) {
				sound_control.volume.BGM = Mathf.Lerp (volume, 0f, time / interval);
			}
			time += Time.deltaTime;
			yield return 0;
		}
		
		callback ();
		if (sound_fade) {
			sound_control.volume.BGM = volume;
			sound_control.PlayBGM (next_bgm, false);
			next_bgm = SOUND_BGM.NONE;
		}

		time = 0f;
		while (time <= interval) {
			// isOrder is set when another TransScene starts while this one is still running; the
			// loop then stops here without finishing the fade.
			if (isOrder) {
				break;
			}
			fadeAlpha = Mathf.Lerp (1f, 0f, time / interval);
			myfilter.GetComponent<UISprite>().color = new Color (0f, 0f, 0f, fadeAlpha);
			if(isFading && fadeAlpha < 0.5f){ isFading = false;}
			time += Time.deltaTime;
			yield return 0;
		}

		if (isOrder) {
			isOrder = false;
			yield break;
		}
		isFading = false;
		isFadingFull = false;
		this.gameObject.SetActive (false);
	}
}
