/*
 * Animates a five-digit score label counting toward the target set by setNum, stepping every 0.1
 * seconds while the shown and target values differ; the label changes only when draw is called.
 */
using UnityEngine;

public class ScoreControl : MonoBehaviour {

	public GameObject ScoreLabel;

	private int targetNum;
	private int currentNum;
	private float timer=0;
	public bool drawZero=true;

	void Start () {
	
		ScoreLabel.GetComponent<UILabel> ().text = "00000";
		timer=0;
	
	}

	void Update () {
	
		if(targetNum!=currentNum){
			timer+=Time.deltaTime;
			if(timer>0.1f){
				timer=0;
				pointCountUp();
			}
		}
	
	}

	void pointCountUp(){
	
		int dir = targetNum>currentNum ? 1:-1;
		int dirnum =(targetNum-currentNum)*dir;
		
		// Larger gaps take larger steps: from 0 to 1250 the value goes 600, 900, 1020, 1140, 1200,
		// 1230, 1242, then up by 1.
		if(dirnum>=1000){
			currentNum += 600*dir;
		}else if(dirnum>=500){
			currentNum += 300*dir;
		}else if(dirnum>=200){
			currentNum += 120*dir;
		}else if(dirnum>=100){
			currentNum += 60*dir;
		}else if(dirnum>=50){
			currentNum += 30*dir;
		}else if(dirnum>=20){
			currentNum += 12*dir;
		}else if(dirnum>=10){
			currentNum += 6*dir;
		}else{
			currentNum += 1*dir;
		}
		
		// Clamps an overshoot back to the target.
		if(dir==1 && currentNum>targetNum || dir!=1 && currentNum<targetNum){
			currentNum = targetNum;
		}
	}
	
	public void draw(){
	
		if(targetNum!=currentNum){
			float scale_ = 2.5f-1.5f*(timer*10);
			drawNum(currentNum,scale_);
		}else{
			drawNum(currentNum,1f);
		}
	
	}

	void drawNum(int num,float scale){
	
		ScoreLabel.GetComponent<UILabel> ().text = string.Format ("{0:00000}", num);

	}

	public void setNum(int num){
	
		// The timer resets only when idle, so retargeting mid-count keeps the current tick.
		if(targetNum==currentNum){
			timer=0;
		}
	
		targetNum = num;
	
	}
	
	public void setNumForce(int num){
	
		targetNum = num;
		currentNum = num;
	
	}

	
	public bool isActive(){
		return targetNum!=currentNum;
	}

}
