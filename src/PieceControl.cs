/*
 * Drives one tappable piece through a small state machine: a tap via TouchToPiece arms it, and the
 * next Update asks the owner whether the piece is correct. A correct piece reports its success id,
 * then glides toward finished_position while spinning and shrinking, calls finishPiece on arrival
 * and destroys itself. An incorrect piece reports its failure id and returns to idle. All game
 * decisions come from delegates the owner must assign before the piece updates.
 */
using UnityEngine;

public class PieceControl : MonoBehaviour {

	/// <summary>
	/// NONE in next_step means no pending transition; step itself is NONE only until Start sets
	/// IDLE.
	/// </summary>
	private enum STEP{
		NONE = -1,
		IDLE,
		DRAGING,
		FINISHED,
		SNAPPING,
		
		NUM,
	};

	private static bool IS_ENABLE_GRAB_OFFSET = true;

	public int id = -1;
	public int button_id = -1;
	public int button_ng = -1;

	private Vector3 grab_offset = Vector3.zero;
	private STEP step = STEP.NONE;
	private STEP next_step = STEP.NONE;

	private float snap_rotation = 30f;
	/// <summary>
	/// The snap scale shrinks toward this value, starting from the current x scale times
	/// snap_scale.
	/// </summary>
	private float snap_scale_ed = 0.01f;
	private float snap_scale = 2f;

	/// <summary>
	/// Per-second movement bounds used during snapping; at 60 frames per second they allow 0.001 to
	/// 0.08 units per frame.
	/// </summary>
	private static float SNAP_SPEED_MIN= 0.06f;
	private static float SNAP_SPEED_MAX = 4.8f;

	private static float FLICK_DISTANCE = 0.000001f;

	private bool is_now_dragging = false;
	private bool is_trigger = false;

	// positions
	public Vector3	finished_position;
	public Vector3	start_position;

	// rotations
	public Quaternion start_rotation;

	// scales
	public Vector3 start_scale;

	public float height_offset = 0.5f;
	/// <summary>
	/// Set from outside or the inspector only; nothing in this class reads it.
	/// </summary>
	public float roll = 0.707f;

	// other settings
	private Vector3 flick_pos = new Vector3();

	// snap setting
	private STEP next_step_snap = STEP.NONE;
	private Vector3 snap_target;
	private float snap_scale_st;

	public delegate bool CheckCallBack(int button_id);
	public delegate void FinishPiece(PieceControl control);
	public delegate bool PieceChkCallBack(int piece_id);
	public delegate Vector3 PosChgCallBack(Vector3 mouse_pos);
	public delegate bool PushCallBackPos(int button_id, Vector3 pos);
	public delegate bool CheckInitTimeCallBack();

	public PushCallBackPos pushCallBackPos;
	public CheckCallBack checkCallBack;
	public PieceChkCallBack pieceChkCallBack;
	public PosChgCallBack posChgCallBack;
	public FinishPiece finishPiece;
	public CheckInitTimeCallBack checkInitTimeCallBack;

	void Awake(){
		this.finished_position = transform.position;
		this.start_position = transform.position;
		this.start_rotation = transform.localRotation;
		this.start_scale = transform.localScale;

	}

	// Use this for initialization
	void Start () {
		this.step = STEP.IDLE;
	
	}
	// Update is called once per frame
	void Update () {

		// While this callback returns true, the whole frame is skipped, including any snap in
		// progress.
		if(this.checkInitTimeCallBack()){
			return;
		}

		if(this.step == STEP.IDLE && this.is_trigger == true){
			// Assigned directly rather than through next_step, so begin_dragging does not run on
			// this path.
			this.step = STEP.DRAGING;
		}

		bool b_snap_start = false;
		switch(this.step){
		case STEP.DRAGING:
			{
				var mouse_position = Input.mousePosition;
                Vector3 touch_position = this.posChgCallBack(mouse_pos:mouse_position);

				// TouchToPiece clears is_now_dragging, so the first dragging frame after a tap
				// always starts the decision.
				if (!this.is_now_dragging){
					b_snap_start = true;
				}
				else if (Vector3.Distance(this.start_position, touch_position) >= FLICK_DISTANCE * 2f){
					this.is_now_dragging = false;
					b_snap_start = true;
				}
				
				if (b_snap_start){
					this.next_step = STEP.SNAPPING;

					if (this.is_ok_piece()){
						this.snap_target = finished_position;
						this.next_step_snap = STEP.FINISHED;

                        //揃ったことを下位クラスへ通知
                        this.pushCallBackPos(button_id, mouse_position);

					}else{
						// Overrides SNAPPING, so a wrong piece skips the glide and can be tapped
						// again since is_trigger is cleared.
						this.next_step = STEP.IDLE;
						this.is_trigger = false;
                        //揃わなかったことを下位クラスへ通知
                        this.pushCallBackPos(button_ng, mouse_position);
					}
				}
			}break;
		case STEP.SNAPPING:
			{
				// Arrival is judged by distance, and the move clamp below snaps the piece exactly
				// onto the target once steps get small.
				if( (transform.position - snap_target).magnitude < 0.0001f ){
					this.is_trigger = false;
					this.next_step = this.next_step_snap;
				}
			}break;
		}

		if (this.next_step != STEP.NONE)
		{
			this.step = this.next_step;
			this.next_step = STEP.NONE;
			
			switch (this.step)
			{
			case STEP.IDLE: break;
			case STEP.DRAGING: { this.begin_dragging(); } break;
            case STEP.FINISHED: 
                {
                   // Called on the frame of arrival; the second switch then destroys the object in
                   // the same Update.
                   this.finishPiece(this);
                }break;
			}
		}
		
		switch (this.step)
		{
		case STEP.DRAGING:  { this.do_dragging();      } break;
		case STEP.SNAPPING: 
			{
				Vector3 target;
                Vector3 gap = snap_target - transform.position;
				// Scaled so the piece covers a quarter of the remaining gap per frame at 60 frames
				// per second, independent of frame rate.
				gap *= 0.25f * (60f * Time.deltaTime);
				target = transform.position + gap;

                Vector3 move;
                move = target - transform.position;
                float min_move = SNAP_SPEED_MIN * Time.deltaTime;
                float max_move = SNAP_SPEED_MAX * Time.deltaTime;
                // Example at 60 frames per second: a remaining gap of 0.002 gives a move of
                // 0.0005, below 0.001, so the piece lands on the target.
                if (move.magnitude < min_move)
				{
					transform.position = snap_target;
				}
				else
				{
					if (move.magnitude > max_move)
					{
                        move *= max_move / move.magnitude;
                        target = transform.position + move;
					}
					transform.position = target;
				}
				
				if ((this.is_ok_piece()) && (this.next_step_snap == STEP.FINISHED) )
				{
					Vector3 now_rotation = transform.rotation.eulerAngles;
					// Adds 30 degrees around z every snapping frame, wrapped back below 360.
					now_rotation.z += this.snap_rotation;
					if( now_rotation.z >= 360f ){
						now_rotation.z -= 360f;
					}
					transform.rotation = Quaternion.Euler( now_rotation );
				}
				
				// b_snap_start is true only on the frame the decision was made, so the scale jumps
				// to double just once and later frames shrink it.
				if (this.is_ok_piece() && b_snap_start )
				{
					this.snap_scale_st = transform.localScale.x * this.snap_scale;
					transform.localScale = new Vector3(snap_scale_st, snap_scale_st, 1);

					if( GetComponent<TweenColor>() != null )
					{
						GetComponent<TweenColor>().enabled = false;
					}
					GetComponent<UISprite>().color = new Color(1, 1, 1, 1);
					GetComponent<UIButton>().defaultColor = new Color(1, 1, 1, 1);
				}
				else
				{
                    Vector3 total;
                    Vector3 moved;
                    total = snap_target - this.start_position;
					moved = target - this.start_position;

                    float total_x = Mathf.Abs(total.x);
                    float moved_x = Mathf.Abs(moved.x);
					
					// Uses horizontal progress from start_position, its Awake position; a purely
					// vertical path leaves the scale unchanged.
					if (total_x > 0f)
					{
                        float scale = Mathf.Lerp(this.snap_scale_st, this.snap_scale_ed, moved_x / total_x);
						transform.localScale = new Vector3(scale, scale, 1);
					}
				}

			}break;
		case STEP.FINISHED : Destroy(this.gameObject); break;
		}
	}

	private void begin_dragging(){
        Vector3 touch_position = this.posChgCallBack(Input.mousePosition);
		
        if( IS_ENABLE_GRAB_OFFSET ){
            // Keeps the point grabbed under the finger so the piece does not jump to the pointer.
            grab_offset = transform.position - touch_position;
		}
	}

	private void do_dragging(){
        Vector3 touch_position = this.posChgCallBack(Input.mousePosition);
		transform.position = touch_position + grab_offset;
	}

	private bool is_ok_piece(){
        return this.pieceChkCallBack(id); 
	}

	private Vector3 GetFinishedPosition(){
		return transform.position;
	}

	public void TouchToPiece(){
		// A piece already triggered ignores further taps until it finishes or resets.
		if(this.checkCallBack(button_id) && !this.is_trigger){
			this.is_trigger = true;
			this.is_now_dragging = false;
		}
	}
}
