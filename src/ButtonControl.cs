/*
 * Runs a clickable sprite button that reports a press to callbacks after a short delay, with a
 * color flash and an optional sound effect. Awake hides the object, and one of the public
 * setButton overloads must then register the callbacks and show it. OnMouseDown asks the check
 * callback and, if it returns true, sets is_trigger. Update then runs the IDLE, COLOR and FINISH
 * states. disable and enable switch the component off and on, and the reset happens on the first
 * Update after it is re-enabled.
 */
using UnityEngine;

public class ButtonControl : MonoBehaviour {
	public float step_interval = 0.3f;
	public float col_interval = 0.1f;
	public Color col_min = new Color(1.0f, 0.9f, 0.5f, 1.0f);
	public Color col_max = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	/// <summary>
	/// Only when true does changeColor tint the sprite. When false, setButton also sets
	/// col_interval to zero.
	/// </summary>
	public bool buttonEffect = true;	//点灯で反応.
	public delegate bool CheckCallBack(int button_id);
	public delegate bool PushCallBack(int button_id);
	public delegate bool PushCallBackPos(int button_id,Vector3 pos);
	private PushCallBack pushCallBack;
	private PushCallBackPos pushCallBackPos;
	private CheckCallBack checkCallBack;
	private enum STEP{
		NONE	= 0,
		IDLE,
		COLOR,
		FINISH
	};
	private SoundManager	sound_control;
	private SpriteRenderer	color_control;
	/// <summary>
	/// Update stages step changes in next_step and applies them at its end, so a new state first
	/// runs on the following frame. NONE means no change is pending.
	/// </summary>
	private STEP	step = STEP.IDLE;
	private STEP	next_step;
	private int		button_id = -1;
	private bool	is_trigger;
	public	bool	is_disable;
	public	SOUND_SE sound_id = SOUND_SE.NONE;
	private float	step_timer;
	private bool	buttonPos = false;
	private bool	soundEffect = false;
	private Vector3	mousePos;
	public  Color	col_dis = new Color(0.4f, 0.4f, 0.4f, 1.0f);
	// Use this for initialization
	void Awake () {
		sound_control	= GameObject.FindGameObjectWithTag ("GlobalDataControl").GetComponent<SoundManager> ();
		color_control	= GetComponent<SpriteRenderer> ();
		if( buttonEffect ){
			color_control.color	= col_max;
		}

		// The button stays hidden until setButton activates it.
		gameObject.SetActive (false);
	}
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// disable sets this flag and turns the component off. The first Update after enable clears
		// any press in progress and returns to IDLE.
		if( is_disable ){
			is_trigger		= false;
			step_timer		= 0.0f;
			step			= STEP.IDLE;
			next_step		= STEP.NONE;
			is_disable		= false;
			return;
		}
		if( is_trigger ){
			// A new press while the flash or the reset is still running restarts at full color
			// from IDLE.
			if( step == STEP.COLOR || step == STEP.FINISH ){
				changeColor(col_max);
				step_timer = 0.0f;
				step			= STEP.IDLE;
			}
		}
		switch( step ){
		case STEP.IDLE:
			if( is_trigger ){
				step_timer += Time.deltaTime;
				// Color.Lerp clamps its fraction, so the tint reaches col_min at col_interval and
				// then stays there.
				changeColor(Color.Lerp(col_max,col_min,step_timer/col_interval));
				// With the defaults, the push fires on the first frame past 0.3 s. For example, a
				// timer of 0.31 is already at least 0.1, so the state goes straight to FINISH and
				// skips COLOR.
				if( step_timer > step_interval ){
					if( buttonPos ){
						// The position overload is used only if it was registered, because
						// buttonPos is set only there.
						pushCallBackPos(button_id,mousePos);
					}else{
						pushCallBack(button_id);
					}
					is_trigger	= false;
					if( buttonEffect == false || step_timer >= col_interval ){
						next_step	= STEP.FINISH;
					}
					else{
						next_step	= STEP.COLOR;
					}
				}
			}
		break;
		case STEP.COLOR:
			step_timer += Time.deltaTime;
			changeColor(Color.Lerp(col_max,col_min,step_timer/col_interval));
			if( step_timer >= col_interval ){
				next_step	= STEP.FINISH;
			}
			break;
		case STEP.FINISH:
			changeColor(col_max);
			step_timer = 0.0f;
			next_step			= STEP.IDLE;
		break;
		}

		if( next_step != STEP.NONE ){
			step		= next_step;
			next_step	= STEP.NONE;
		}

	}
	private void changeColor(Color color){
		if( buttonEffect ){
			color_control.color  = color;
		}
	}
	private void OnMouseDown(){
		if( is_trigger ){
			return;
		}
		// A press is accepted only if the check callback allows it. A press that comes in while
		// one is pending is ignored.
		if( checkCallBack(button_id) ){
			// Sound plays only if an id is set and soundEffect is on. setButton and changeSE
			// control that flag.
			if( sound_id != SOUND_SE.NONE && soundEffect ){
				sound_control.PlaySE(sound_id);
			}	
			mousePos				= Input.mousePosition;
			is_trigger =	true;
		}
	}
	public void setButton(CheckCallBack check, PushCallBack push, int button){
		pushCallBack = push;
		setButton ( check, button );
	}
	public void setButton(CheckCallBack check, PushCallBackPos push, int button){
		pushCallBackPos = push;
		buttonPos = true;
		setButton ( check, button );
	}
	private void setButton(CheckCallBack check, int button){
		checkCallBack = check;
		button_id =	button;
		if( sound_id != SOUND_SE.NONE ){
			soundEffect = true;
		}
		if( buttonEffect == false ){
			col_interval = 0.0f;
		}
		gameObject.SetActive (true);
	}
	/// <summary>
	/// A NONE id keeps the current sound and only toggles playback.
	/// </summary>
	public void changeSE(bool se_on, SOUND_SE sound_id = SOUND_SE.NONE){
		soundEffect = se_on;
		if( sound_id != SOUND_SE.NONE ){
			this.sound_id = sound_id;
		}
	}
	public void disable(bool col_chg = true){
		if( enabled ){
			is_disable				= true;
			// Turning the component off stops Update, so the staged reset waits for enable.
			color_control.color		= col_chg ? col_dis : Color.white;
			enabled					= false;
		}
	}
	public void enable(){
		if( enabled == false ){
			color_control.color		= Color.white;
			enabled					= true;
		}
	}
}
