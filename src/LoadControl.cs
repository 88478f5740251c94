/*
 * Shows a loading screen with animated dots. Start finds the shared global data object, or creates
 * it from the prefab if none exists, and adds a game-center child under it. After
 * CHANGE_SCENE_WAIT seconds, Update stops the dot coroutine and asks the global controller for the
 * next scene.
 */
using UnityEngine;
using System.Collections;

//ローディング画面用スクリプト
public class LoadControl : MonoBehaviour {
	public GameObject MainPanel;
	public GameObject gblDtCtrl_prefab;
	public GameObject GameCentCtrl_prefab;
	public static float DISPLAY_SPEED = 0.4f;
	public static float CHANGE_SCENE_WAIT = 3.0f;
	private GlobalDataControl data_control;
	private int status = 0;
	private bool is_finish = false;
	private float step_time = 0f;
	// Use this for initialization
	void Awake () {
		MainPanel.transform.FindChild("Dot").GetComponent<UILabel>().text = string.Empty;
		// Started by name so that Update can stop it with the same string.
		StartCoroutine("nowLoading");
	}

	void Start () {
		//プレハブの場所を設定
		Transform cam = GameObject.FindGameObjectWithTag("MainCamera").transform;
		GameObject gblDtCtrl = GameObject.FindGameObjectWithTag("GlobalDataControl");
		if(gblDtCtrl == null) {
			gblDtCtrl = (GameObject)Instantiate(gblDtCtrl_prefab);
		}
		gblDtCtrl.name = "GlobalDataController";
		// Parenting to the camera and then detaching puts the object at the root while its scale
		// comes from the camera's localScale.
		gblDtCtrl.transform.parent = cam;
		gblDtCtrl.transform.localScale = cam.localScale;
		gblDtCtrl.transform.parent = null;
		this.data_control = gblDtCtrl.GetComponent<GlobalDataControl>();
		this.data_control.setSceneCallBack(this.setSceneActive);

		//GC用オブジェクト生成
		GameObject gcController = (GameObject)Instantiate(GameCentCtrl_prefab);
		gcController.name = "GameCenterController";
		gcController.transform.parent = this.data_control.transform;
		gcController.transform.localScale = new Vector3(1,1,1);
	}
	void Update() {
		this.step_time += Time.deltaTime;
		// Triggers once 3 seconds in total have passed since the scene started.
		if(this.step_time >= CHANGE_SCENE_WAIT) {
			is_finish = true;
			StopCoroutine("nowLoading");
			data_control.changeNextScene(false);
		}
	}

	IEnumerator nowLoading() {
		while(!is_finish) {
			string dot = string.Empty;
			// status cycles 0 to 3, so the label shows 0, 1, 2, 3 dots and then repeats, one step
			// every 0.4 seconds.
			for(int i = 0;i < this.status;i++) {
				dot += ".";
			}
			MainPanel.transform.FindChild("Dot").GetComponent<UILabel>().text = dot;
			this.status++;
			if(this.status > 3) {
				this.status = 0;
			}
			yield return new WaitForSeconds(DISPLAY_SPEED);
		}
	}

	public void setSceneActive(bool value) {
		NGUITools.SetActive(MainPanel, value);
	}

}
