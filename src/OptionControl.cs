/*
 * Runs a persistent options screen that stays alive across scene loads and is shown or hidden
 * through setOptionActive. Start wires every button through SetBtnCallBack, which drops clicks
 * while data_control refuses input or another handler is running, plays the select sound, then
 * runs the handler. Opening the screen reloads the sound setting from player prefs, fills the four
 * record labels and the share text, redraws the Game Center area, and forces the ad banner on
 * after remembering its prior state. Update then redraws the Game Center area whenever its status
 * changes, and the back button restores the banner.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptionControl : SingletonMonoBehaviour<OptionControl> {

	/// <summary>
	/// The sound and image managers are components on the same tagged object as data_control,
	/// fetched once in Awake.
	/// </summary>
	private GlobalDataControl	data_control;
	private SoundManager		sound_control;
	private ImageControl		image_control;
    private PopUpControl popup_control;

    //      ---- < UI GameObject ---- //
    public GameObject soundButton;
    public GameObject soundStatus;
    public GameObject backButton;
    public GameObject homeButton;
    public GameObject initButton;
    public GameObject exitButton;
    public GameObject facebookButton;
    public GameObject twitterButton;
    public GameObject lineButton;
    public GameObject achvButton;
    public GameObject gameCButton;
    public GameObject gameCLabel;
    public GameObject[] point;
    public GameObject backGround;
    /// <summary>
    /// Suffixes matched by index to the four values built in setTotalPoint, so this array and point
    /// need at least four entries.
    /// </summary>
    public string[] unit = new string[] { "回", "％", "回", "点" };
    //      ---- UI GameObject > ---- //

    private BACKGROUND image_id = BACKGROUND.NONE;
    /// <summary>
    /// Maps the sound flag to the text shown in soundStatus.
    /// </summary>
    private Dictionary<bool,string> strSwitch = new Dictionary<bool, string>(){
		{ true , "ON" },
		{ false ,"OFF" }
	};

    public bool sound_switch;
    /// <summary>
    /// Whether the ad banner was visible before the options screen forced it on; the back button
    /// uses it to hide the banner again.
    /// </summary>
    private bool preAd;
    /// <summary>
    /// Set while a button handler runs, so a second click arriving during a handler is ignored.
    /// </summary>
    private bool IsOtherActive;
    private string shareTitle = string.Empty;
    private string shareComment = string.Empty;
    private bool optionActive = false;

    /// <summary>
    /// Game Center status seen on the previous frame; Update compares against it to redraw only on
    /// a change.
    /// </summary>
    private GameCenterControl.STATUS pre_gc_status = GameCenterControl.STATUS.NONE;

    private void Awake()
    {
        base.Awake();
        // シーン遷移時も削除されないオブジェクトに対して行う  
        DontDestroyOnLoad(this.gameObject);
        // Needs an object tagged GlobalDataControl in the scene before this Awake runs.
        data_control = GameObject.FindGameObjectWithTag("GlobalDataControl").GetComponent<GlobalDataControl>();
        popup_control = data_control.popup_control;
        image_control = data_control.GetComponent<ImageControl>();
        sound_control = data_control.GetComponent<SoundManager>();
    }

	void Start(){
        // Uses the serialized value of sound_switch here; the stored preference replaces it each
        // time setOptionActive(true) runs.
        soundStatus.GetComponent<UILabel>().text = strSwitch[sound_switch];
        gameCButton.GetComponent<UISprite>().spriteName = GameCenterControl.Instance.IsIconName;
        gameCLabel.GetComponent<UILabel>().text = GameCenterControl.Instance.IsDetail + "にログインすると\n達成状況が確認できます";

        NGUITools.SetActive(facebookButton, ShareControl.IsFacebook);
        NGUITools.SetActive(twitterButton, ShareControl.IsTwitter);
        NGUITools.SetActive(lineButton, ShareControl.IsLine);

        this.SetBtnCallBack (this.soundButton, delegate
        {
            // The mute calls receive the value being left, and the flipped value is then stored
            // under the BGM key, which setOptionActive reads back with a default of true.
            sound_control.MuteBGM(sound_switch);
            sound_control.MuteSE(sound_switch);
            sound_control.MuteVoice(sound_switch);
            sound_switch = !sound_switch;
            soundStatus.GetComponent<UILabel>().text = strSwitch[sound_switch];

            PlayerPrefControl.SetBool(PLAYERDATA.BGM, sound_switch);
        },SOUND_SE.SELECT);

        this.SetBtnCallBack (this.backButton, delegate
        {
            // setOptionActive forced the banner on, so it is hidden again only if it was off when
            // the screen opened.
            if(!this.preAd){
                data_control.viewAdBanner(false);
            }
			data_control.viewOption("", STORY_STATUS.NONE);
        },SOUND_SE.SELECT);

        this.SetBtnCallBack(this.homeButton, delegate
        {
            // popup_control is shared, so each handler resets its callbacks before registering its
            // own left-button action.
            popup_control.ResetCallback();
            popup_control.SetLeftCallback(delegate
            {
                data_control.viewTitle(false);
            }, false);

            popup_control.Open("タイトルに戻りますか？", "", "タイトル", "キャンセル");
        },SOUND_SE.SELECT);

        this.SetBtnCallBack (this.initButton, delegate {
            popup_control.ResetCallback();
            popup_control.SetLeftCallback(delegate
            {
                data_control.viewTitle(true);
                // Runs after the title is requested with true, so the save reset follows the
                // switch to the title screen.
                data_control.CallContinueInit();
            }, false);

            popup_control.Open("セーブデータを初期化しますか？", "", "初期化", "キャンセル");
        },SOUND_SE.SELECT);

        this.SetBtnCallBack (this.exitButton, delegate {

            bool directExit = false;
            // Without the own-banner condition the exit wall ad replaces the confirmation popup
            // entirely.
            if(!data_control.isAdMyBanner()){
                directExit = true;
            }

            if(directExit){
                data_control.viewAdExitWall();
            }else{
                popup_control.ResetCallback();
                popup_control.SetLeftCallback(delegate
                {
                    // Only the Android and iPhone players quit the application; every other
                    // platform returns to the title instead.
                    if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
                        Application.Quit();
                    }else{
                        data_control.viewTitle(false);
                    }
                }, false);

                popup_control.Open("ゲームを終了しますか？", "", "終了", "キャンセル");
            }


        },SOUND_SE.SELECT);

        this.SetBtnCallBack(this.achvButton, delegate
        {
            // Game Center and sharing need a connection; CheckNetwork shows its own popup when
            // offline, so the handler just returns.
            if (this.CheckNetwork() == false)
            {
                return;
            }
            GameCenterControl.Instance.ShowAchievement();
        },SOUND_SE.SELECT);

        this.SetBtnCallBack(this.gameCButton, delegate
        {
            if (this.CheckNetwork() == false)
            {
                return;
            }
            GameCenterControl.Instance.Login(false, data_control.getAchievementIds());
        },SOUND_SE.SELECT);

        this.SetBtnCallBack (this.facebookButton, delegate
        {
            if (this.CheckNetwork() == false)
            {
                return;
            }

            // The share text comes from setTotalPoint, so it reflects the records as of the last
            // time the screen was opened.
            ShareControl share = new ShareControl(ShareControl.SHARE_MODE.FACEBOOK, "", this.shareTitle, this.shareComment);
            share.OpenShare();
        },SOUND_SE.SELECT);

        this.SetBtnCallBack (this.twitterButton, delegate {
            if (this.CheckNetwork() == false)
            {
                return;
            }

            ShareControl share = new ShareControl(ShareControl.SHARE_MODE.TWITTER, "", this.shareTitle, this.shareComment);
            share.OpenShare();
        },SOUND_SE.SELECT);

        this.SetBtnCallBack (this.lineButton, delegate {
            if (this.CheckNetwork() == false)
            {
                return;
            }

            ShareControl share = new ShareControl(ShareControl.SHARE_MODE.LINE, "", this.shareTitle, this.shareComment);
            share.OpenShare();
        },SOUND_SE.SELECT);

        // The screen starts hidden; it is shown later through setOptionActive(true).
        this.setOptionActive(false);
    }


    /// <summary>
    /// EventDelegate.Set replaces the button's existing onClick list, so each button ends up with
    /// exactly this wrapper.
    /// </summary>
    private void SetBtnCallBack(GameObject btnObj, EventDelegate.Callback callBack, SOUND_SE soundId = SOUND_SE.NONE)
    {
        EventDelegate.Set(btnObj.GetComponent<UIButton>().onClick, delegate
        {
            if ((!data_control.IsTriggerPermission) || (this.IsOtherActive == true))
            {
                return;
            }

            this.IsOtherActive = true;

            if (soundId != SOUND_SE.NONE)
            {
                sound_control.PlaySE(soundId);
            }

            callBack();

            this.IsOtherActive = false;
        });
    }

    private bool CheckNetwork()
    {
        bool state = true;
        // Only the NotReachable state blocks; carrier or local network reachability both pass.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            popup_control.ResetCallback();
            // Opened with a single button label, leaving the popup as a notice with no actions.
            popup_control.Open("ネットワークに接続されていません", "確認", "", "");
            state = false;
        }
        return state;
    }

    private void Update()
    {
        if (this.pre_gc_status != GameCenterControl.Instance.IsStatus)
        {
            this.setGameCenterView();
        }

        this.pre_gc_status = GameCenterControl.Instance.IsStatus;
    }

    private void setTotalPoint()
    {
        // The achievement rate uses "#0.0", so 75 becomes "75.0" and 0.5 becomes "0.5"; the other
        // three use plain integer text.
        string[] strs = new string[] {   data_control.saveData.clearcount.ToString(),
                                            data_control.saveData.achievement.ToString("#0.0"),
                                            data_control.saveData.highcombomax.ToString(),
                                            data_control.saveData.highpoint.ToString()
                                            };

        // Label i gets value i followed by unit i, so for example a clear count of 12 shows as 12
        // followed by the first suffix.
        for (int i = 0; i < strs.Length; i++)
        {
            point[i].GetComponent<UILabel>().text = strs[i] + unit[i];
        }

        this.shareTitle = "ゲームスコア(記録)";
        this.shareComment = "クリア回数:" + strs[0] + "回、シナリオ達成率:" + strs[1] + "%、最高連続コンボ:" + strs[2] + "回、最高得点:" + strs[3] + "点";
    }

    private void setGameCenterView()
    {
        // When logged in, only the achievements button is shown; otherwise the login button and
        // its hint label replace it.
        if (GameCenterControl.Instance.IsStatus == GameCenterControl.STATUS.LOGIN)
        {
            NGUITools.SetActive(this.achvButton, true);
            NGUITools.SetActive(this.gameCLabel, false);
            NGUITools.SetActive(this.gameCButton, false);
        }
        else
        {
            NGUITools.SetActive(this.achvButton, false);
            NGUITools.SetActive(this.gameCLabel, true);
            NGUITools.SetActive(this.gameCButton, true);

            // The CONNECT status (a sign-in under way) disables the button and shows a connecting
            // label until a status arrives.
            if (GameCenterControl.Instance.IsStatus == GameCenterControl.STATUS.CONNECT)
            {
                this.gameCButton.GetComponent<UIButton>().isEnabled = false;
                this.gameCButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Connect...";
            }
            else
            {
                this.gameCButton.GetComponent<UIButton>().isEnabled = true;
                this.gameCButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Login";
            }
        }
    }

	public void setOptionActive(bool value, BACKGROUND image = BACKGROUND.NONE){
		if(value){
			// The texture comes from image_control's current layer-0 image, not from the image
			// argument, which only decides whether a swap happens.
			if(image != BACKGROUND.NONE && image != this.image_id){
                this.backGround.GetComponent<UITexture>().mainTexture = this.image_control.getNowBGImage(LAYER.LAYER0);
                this.image_id = image;
			}

            sound_switch = PlayerPrefControl.GetBool(PLAYERDATA.BGM, true);
            soundStatus.GetComponent<UILabel>().text = strSwitch[sound_switch];

			this.setTotalPoint();
            // Syncing the previous status here lets the direct redraw below replace the one Update
            // would otherwise trigger.
            this.pre_gc_status = GameCenterControl.Instance.IsStatus;
            this.setGameCenterView();
            // Captured before the banner is forced on, so it holds the banner state from outside
            // the options screen.
            this.preAd = data_control.getAdBannerActive();
            data_control.viewAdBanner(true);
		}
        // Hiding does nothing else; banner restoration happens only through the back button.
        this.optionActive = value;
		NGUITools.SetActive(this.gameObject, value);
	}

    public bool getOptionActive()
    {
        return this.optionActive;
    }
}
