/*
 * Keeps a single persistent popup with a message and up to three buttons, left, centre and right,
 * held in Button in that order. Open fills in the texts and shows the popup. Each button runs the
 * callback in its matching Callback slot, plays the select sound and then closes the popup. The
 * Set*Callback methods can replace a slot at any time, and ResetCallback points all three back to
 * Close.
 */
using UnityEngine;

public class PopUpControl : SingletonMonoBehaviour<PopUpControl> {

    //ポップアップボタンのコールバック
    private EventDelegate.Callback[] Callback = new EventDelegate.Callback[3]; 

	private GlobalDataControl data_control;
    private SoundManager sound_control;

	//ポップアップボタンの参照
	public Transform[] Button;

    /// <summary>
    /// Blocks a second click while a button's handler is still running.
    /// </summary>
    private bool IsOtherActive;

	void Awake() {
		// The base Awake destroys this component if another instance already exists.
		base.Awake ();
		DontDestroyOnLoad (gameObject);
		data_control = GameObject.FindGameObjectWithTag("GlobalDataControl").GetComponent<GlobalDataControl>();
        sound_control = data_control.GetComponent<SoundManager>();
		// Stays hidden until Open is called.
		NGUITools.SetActive(gameObject, false);
	}

	void Start () {
		// Each wrapper reads its Callback slot at click time, so later Set*Callback calls take
		// effect without rebinding the button.
		SetBtnCallBack(Button[0].gameObject, delegate { Callback[0](); }, SOUND_SE.SELECT);
		SetBtnCallBack(Button[1].gameObject, delegate { Callback[1](); }, SOUND_SE.SELECT);
		SetBtnCallBack(Button[2].gameObject, delegate { Callback[2](); }, SOUND_SE.SELECT);
	}	

    // ボタンにコールバックを設定する
    void SetBtnCallBack(GameObject btnObj, EventDelegate.Callback callBack, SOUND_SE soundId = SOUND_SE.NONE)
    {
        EventDelegate.Set(btnObj.GetComponent<UIButton>().onClick, delegate
        {
            // Clicks are ignored while global input permission is off or while another popup
            // button is being handled.
            if (!data_control.IsTriggerPermission || IsOtherActive)
                return;

            IsOtherActive = true;
            if (soundId != SOUND_SE.NONE) sound_control.PlaySE(soundId);
            if (callBack != null) callBack();

            // The popup closes after the callback returns.
            Close();
            IsOtherActive = false;
        });
    }

	//引数にとったテキストをポップアップウィンドウに表示
	public void Open(string message, string center, string left = "", string right = ""){
		SetButton( center, left, right);
		transform.FindChild("Message").GetComponent<UILabel>().text = message;
		NGUITools.SetActive(gameObject, true);
	}
	//ポップアップボタンの表示テキスト
	void SetButton(string center, string left , string right, bool eblCenter = true){
		string[] str = {left,center,right};
		for(int i=0; i< Button.Length; i++){
			bool eblButton = false;
			// An empty label hides that button; the loop indexes str, so Button may hold at most
			// three entries.
			if(str[i] != string.Empty){
				Button[i].FindChild("Label").GetComponent<UILabel>().text = str[i];
				eblButton = true;
			}
			NGUITools.SetActive(Button[i].gameObject, eblButton );
		}
	}
	
	//ポップアップを閉じる関数
	public void Close() {
		NGUITools.SetActive(gameObject, false);
	}

	//左ボタンにコールバックを設定する関数、resetがTrueの場合Closeに戻す
	public void SetLeftCallback(EventDelegate.Callback callback, bool reset = false) 
	{
		// With reset the method calls itself with Close as the callback, so the callback passed in
		// is ignored.
		if(reset) 
			SetLeftCallback(new EventDelegate.Callback(Close));
		else 
			Callback[0] = callback;
	}

	//中央ボタンにコールバックを設定する関数 resetがTrueの場合はCloseに戻す
	public void SetCenterCallback(EventDelegate.Callback callback, bool reset = false) 
	{
		if(reset)
			SetCenterCallback(new EventDelegate.Callback(Close));
		else
        		Callback[1] = callback;
	}

	//右ボタンにコールバックを設定する関数resetがTrueの場合はCloseに戻す
	public void SetRightCallback(EventDelegate.Callback callback, bool reset = false) 
	{
		if(reset)
			SetRightCallback(new EventDelegate.Callback(Close));
		else
			Callback[2] = callback;
	}

	//全ボタンのコールバックをCloseにリセット
	public void ResetCallback() 
	{
		SetLeftCallback(new EventDelegate.Callback(Close));
		SetCenterCallback(new EventDelegate.Callback(Close));
		SetRightCallback(new EventDelegate.Callback(Close));
	}
}
