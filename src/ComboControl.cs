/*
 * Shows a combo count in a UILabel as "x" and a three-digit number, and counts toward a target
 * value in steps. setNum sets the target, and Update advances currentNum one step every 0.1 s or
 * so until it matches. Callers must call draw to refresh the label, because Update never writes
 * the text.
 */
using UnityEngine;


public class ComboControl : MonoBehaviour {
	public 	GameObject	ComboLabel;
	public	bool		drawZero	= true;
	private int			targetNum, currentNum;
	private	float		timer;

	// Use this for initialization
	void Start () {
		ComboLabel.GetComponent<UILabel>().text = "x 000";
		timer = 0;
	}
	// Update is called once per frame
	void Update () {
		if( targetNum != currentNum ) {
			timer += Time.deltaTime;
			if( timer > 0.1f ) {
				timer = 0;
				pointCountUp();
			}
		}
	}
	void pointCountUp() {
		int up = targetNum > currentNum ? 1 : -1;
		// The step grows with the remaining distance. From 0 to 25: 25 gives +12, making 12; 13
		// gives +6, making 18; then 7 gives +1 per tick.
		int abs = (targetNum - currentNum) * up;
		
		if( abs >= 1000 ) {
			currentNum += 600 * up;
		} else if( abs >= 500 ) {
			currentNum += 300 * up;
		} else if( abs >= 200 ) {
			currentNum += 120 * up;
		} else if( abs >= 100 ) {
			currentNum += 60 * up;
		} else if( abs >= 50 ) {
			currentNum += 30 * up;
		} else if( abs >= 20 ) {
			currentNum += 12 * up;
		} else if( abs >= 10 ) {
			currentNum += 6 * up;
		} else {
			currentNum += 1 * up;
		}
		
		// The value is clamped so it ends exactly on the target.
		if( up == 1 && currentNum > targetNum || up != 1 && currentNum < targetNum ) {
			currentNum = targetNum;
		}
	}

	public void draw() {
		if( targetNum != currentNum ) {
			// The scale falls from 2.5 at timer 0 to 1.0 at 0.1 s. drawNum writes only the number.
			float scale = 2.5f - 1.5f * (timer * 10);
			drawNum(currentNum, scale);
		} else {
			drawNum(currentNum, 1f);
		}
	}

	private void drawNum(int num, float scale) {
		ComboLabel.GetComponent<UILabel>().text = string.Format("x {0:000}",num);
	}

	public void setNum(int num){
		// The timer restarts only when the count is idle, so retargeting during a count keeps its
		// tick rhythm.
		if( targetNum == currentNum ) {
			timer = 0;
		}
		targetNum = num;
	}

	public void setNumForce(int num){
		// This jumps straight to the value with no counting.
		targetNum = num;
		currentNum = num;
		}

	public bool isActive(){
		if( targetNum != currentNum ){
			return true;
		}
		else{
			return false;
		}
	}
}
