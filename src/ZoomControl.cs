/*
 * Controls zoom levels on ZoomArea with a limited number of uses. ZoomInit sets the use count and
 * session length. A count of nocount or more means unlimited, with no decrement and no timer. The
 * first ZoomUp spends a use and starts a session. Later presses step up through perList until the
 * session ends, and ZoomTimer then returns to level 1.
 */
using UnityEngine;
using System.Collections;

public class ZoomControl : MonoBehaviour {

	public GameObject ZoomArea;
	public GameObject ZoomLabel;
	public GameObject TimeLabel;
	public GameObject ZoomUpButton;
	public GameObject ZoomActualButton;

	float limittime;
	float limittimeset;
	int nowPer;
	float[] perList = new float[] { 1.0f, 1.25f, 1.5f, 1.75f, 2.0f };
	int limitcount;
	bool is_trigger;
	/// <summary>
	/// The threshold at which limitcount counts as unlimited.
	/// </summary>
	int nocount = 99;

	public bool IsTrigger {
		get { return is_trigger; }
	}

	void Start () {
		is_trigger = false;
		ZoomUpButton.GetComponent<UIButton>().isEnabled = false;
		// Keeps zoom-up disabled until ZoomInit enables it.
		SetNormalMode(false);
	}
	
	void Update () {
	}

	void SetZoomText() {
		ZoomLabel.GetComponent<UILabel>().text = "[FFB812]Zoom Lv[-] " + (nowPer + 1);
	}

	void SetNormalMode(bool zoomup = true) {
		nowPer = 0;
		SetScale();
		SetZoomText();
		SetRestText();
		ZoomActualButton.GetComponent<UIButton>().isEnabled = false;
		ZoomUpButton.GetComponent<UIButton>().isEnabled = zoomup;
	}

	void SetTimerText() {
		int min = (int)(limittime / 60);
		// Splits whole seconds; for example, 125 becomes 02:05.
		int sec = (int)(limittime - min * 60);
		TimeLabel.GetComponent<UILabel>().text = min.ToString("00") + ":" + sec.ToString("00");
	}

	void SetRestText() {
		if(limitcount >= nocount) {
			TimeLabel.GetComponent<UILabel>().text = "無制限";
		} else {
			TimeLabel.GetComponent<UILabel>().text = "残り" + limitcount + "回";
		}
	}

	void SetTimerMode() {
		SetZoomText();
		NGUITools.SetActive(TimeLabel, true);
		SetTimerText();
	}

	IEnumerator ZoomTimer() {
		while (limittime > 0) {
			SetTimerText();
			yield return new WaitForSeconds(1);
			limittime -= 1;
		}
		// Re-enables zoom-up only if uses remain; SetNormalMode also replaces the timer text with
		// the remaining-uses text.
		SetNormalMode(limitcount > 0);
		is_trigger = false;
	}

	void SetScale() {
		if(nowPer == 0) {
			// Level 0 clears scroll offset and position and disables scrolling so the unzoomed
			// view cannot be dragged.
			ZoomArea.GetComponent<UIScrollView>().panel.clipOffset = Vector2.zero;
			ZoomArea.transform.localPosition = Vector3.zero;
			ZoomArea.GetComponent<UIScrollView>().enabled = false;
		} else {
			ZoomArea.GetComponent<UIScrollView>().enabled = true;
		}
		// Scales the child named Layers uniformly by the factor for the current level.
		ZoomArea.transform.FindChild("Layers").localScale = new Vector3(perList[nowPer], perList[nowPer], perList[nowPer]);
	}

	void StartZoom() {
		is_trigger = true;
		// In unlimited mode no timer starts, so is_trigger stays true after the first press.
		if(limitcount < nocount) {
			SetTimerMode();
			StartCoroutine(ZoomTimer());
		}
	}

	public void ZoomInit(float timer, int count) {
		limitcount = count;
		limittimeset = timer;
		SetRestText();
		ZoomUpButton.GetComponent<UIButton>().isEnabled = true;
	}

	public void ZoomUp() {
		// Because && binds tighter, this returns when no session is active and no uses are left,
		// when the count is negative, or when the session length is under one second.
		if(!is_trigger && limitcount < 1 || limitcount < 0 || limittimeset < 1) { return; }

		nowPer++;

		// Clamps at the top level, factor 2.0, and disables further zoom-up.
		if(nowPer >= perList.Length - 1) {
			nowPer = perList.Length - 1;
			ZoomUpButton.GetComponent<UIButton>().isEnabled = false;
		}
		if(nowPer > 0) {
			ZoomActualButton.GetComponent<UIButton>().isEnabled = true;
		}
		// Only the press that opens a session spends a use and resets limittime.
		if(!is_trigger) {
			if(limitcount < nocount) {
				limitcount -= 1;
			}
			limittime = limittimeset;
			StartZoom();
		}
		
		SetScale();
		SetZoomText();
	}

	public void ZoomActual() {
		// Resets to level 1 within an active session without ending it.
		if(!is_trigger || nowPer == 0) { return; }
		nowPer = 0;
		SetScale();
		SetZoomText();
		ZoomUpButton.GetComponent<UIButton>().isEnabled = true;
		ZoomActualButton.GetComponent<UIButton>().isEnabled = false;
	}

}
