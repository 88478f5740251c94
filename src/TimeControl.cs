/*
 * Drives a countdown shown as an mm:ss label and a shrinking bar. startTimer arms it. Update
 * subtracts frame time but redraws only when the whole-second value changes. At zero it clamps,
 * sets isTimeOver and stops. The bar colour follows the threshold index returned by getPattern.
 */
using UnityEngine;

public class TimeControl : MonoBehaviour {

	public GameObject TimeLabel;
	public GameObject TimeBar;
	bool is_start;
	float timer;
	int pre_timer;
	float timer_max;
	bool is_time_over;
	Vector3 beginScale;

	public static float TIMER_SECOND_MAX = 3600.0f;

	public bool isTimeOver {
		get { return is_time_over; }
	}

	public Color[] colorPattern = new Color[] {
		new Color(96 / 256f, 1.0f, 021 / 256f, 1.0f), 
		new Color(1.0f, 1.0f, 0 / 256f, 1.0f),
		new Color(1.0f, 0 / 256f, 0 / 256f, 1.0f),
	};
	public float[] changePattern = new float[] {
		3599f, 30, 10
	};
	/// <summary>
	/// Starts at the last index, so the bar colour is set only when the pattern first differs from
	/// it.
	/// </summary>
	int nowPattern = 2;

	void Start () {
		TimeLabel.GetComponent<UILabel>().text = "--:--";
		beginScale = TimeBar.transform.localScale;
	}
	
	void Update () {
		if(!is_start) { return; }

		timer -= Time.deltaTime;
		// Skips the redraw unless the floored second has changed.
		if(Mathf.FloorToInt(timer) == pre_timer) { return; }
		pre_timer = Mathf.FloorToInt(timer);
		if(timer <= 0f) {
			timer = 0f;
			is_time_over = true;
			is_start = false;
		}
		viewTimer();
	}

	private void viewTimer() {
		TimeLabel.GetComponent<UILabel>().text = getNowTimerToString();

		TimeBar.transform.localScale = new Vector3(beginScale.x * (timer / timer_max), beginScale.y, beginScale.z);

		int pattern = getPattern ();
		if (pattern != nowPattern) {
			nowPattern = pattern;
			TimeBar.GetComponent<UISprite>().color = colorPattern [nowPattern];
		}
	}


	private int getPattern() {
		// Scans from the last threshold down and returns the first one where the timer is below
		// threshold + 1. With {3599, 30, 10}, a timer of 25 gives 1 and a timer of 5 gives 2. A
		// timer at or above 3600 falls through to the last index.
		for (int i = changePattern.Length - 1; i >= 0; i--) {
			if (timer < changePattern [i] + 1f) {
				return i;
			}
		}
		return changePattern.Length - 1;
	}

	public void startTimer(float sec = 3600.0f) {
		// Longer requests are capped at TIMER_SECOND_MAX.
		if(sec > TIMER_SECOND_MAX) { timer_max = TIMER_SECOND_MAX; }
		else { timer_max = sec; }
		timer = timer_max;
		is_time_over = false;
		is_start = true;
	}

	public float getNowTimer(bool up = false) {
		return up ? timer_max - timer : timer;
	}

	public string getNowTimerToString(bool up = false, float now_timer = -1) {
		// Any value below 1, including the default -1, is replaced by the live timer.
		if(now_timer < 1f) { now_timer = getNowTimer(up); }
		int ntimer = 0;
		// Counting up floors and counting down ceils, so 59.2 seconds remaining shows 01:00.
		if(up) { 
			ntimer = Mathf.FloorToInt(now_timer);
		} else {
			ntimer = Mathf.CeilToInt(now_timer);
		}
		int min = Mathf.FloorToInt(ntimer / 60f);
		int sec = ntimer % 60;
		return string.Format("{0:00}:{1:00}", min, sec);
	}

	public float stopTimer() {
		is_start = false;
		// Returns the elapsed seconds.
		return timer_max - timer;
	}

	public static string timeToString(float timer) {
		// Always floors; ntimer / 60 is integer division.
		int ntimer = Mathf.FloorToInt(timer);
		int min = Mathf.FloorToInt(ntimer / 60);
		int sec = ntimer % 60;
		return string.Format("{0:00}:{1:00}", min, sec);
	}

}
