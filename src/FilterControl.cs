/*
 * Plays a one-shot color pulse on this object's material: startEffect arms it, Update then blends
 * from col_max to col_min and back over later frames, and the FINISH step resets it for the next
 * trigger.
 */
using UnityEngine;

public class FilterControl : MonoBehaviour {
	enum STEP{
		NONE = 0
		,IDLE
		,COLOR
		,FINISH
	}
	STEP step = STEP.IDLE;
	STEP next_step;
	Material color_control;

	bool is_trigger;
	float step_timer;
	public float col_interval = 1.0f;
	public float col_chg_interval = 0.2f;
	
	public Color col_min;
	public Color col_max;
	public Color col_min_def = new Color(1.0f, 0.0f, 0.0f, 0.1f);
	public Color col_max_def = new Color(1.0f, 0.0f, 0.0f, 0.0f);

	void Awake () {
		color_control = GetComponent<MeshRenderer>().material;
	}

	void Update () {
		
		switch(step){
		case STEP.IDLE:
			if(is_trigger){
				step_timer += Time.deltaTime;
				
				if( step_timer >= col_interval ){
					changeColor(col_max);
					next_step = STEP.FINISH;
				}
				else if( step_timer < col_chg_interval){
					// With the defaults (0.2 and 1.0), at 0.1 seconds the color is halfway to
					// col_min, and at 0.6 seconds the return blend is (0.6-0.2)/0.8 = 0.5.
					changeColor(Color.Lerp(col_max, col_min, step_timer/ col_chg_interval));
				}
				else{
					// Back from col_min at the switch point to col_max at col_interval.
					changeColor(Color.Lerp(col_min, col_max, (step_timer - col_chg_interval)/ (col_interval - col_chg_interval)));
				}
			}
			break;
		case STEP.FINISH:
			is_trigger = false;
			step_timer = 0;
			next_step = STEP.IDLE;
			break;
		}

		// A step change takes effect at the end of Update, so FINISH runs on the following frame.
		if( next_step != STEP.NONE){
			step = next_step;
			next_step = STEP.NONE;
		}
		
	}
	void changeColor(Color color){
		color_control.color = color;
		return;
	}
	public void startEffect(){
		startEffect(col_min_def, col_max_def);
	}
	
	public void startEffect(Color min, Color max){
		if(is_trigger){
			return;
		}
		// Only the RGB comes from the arguments; the alpha always comes from the defaults, 0.1 and
		// 0.
		col_min = new Color(min.r, min.g, min.b, col_min_def.a);
		col_max = new Color(max.r, max.g, max.b, col_max_def.a);
		is_trigger = true;
	}
}
