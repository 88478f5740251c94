/*
 * Runs the title screen: it loads the background, fills the preview of the last save, and wires
 * every button through SetBtnCallBack so a shared guard blocks overlapping clicks. Start builds
 * the Top, Level, PlaySelect and PlayNew panels under MainPanel; choosing Continue or a difficulty
 * starts the ChangeNextScene coroutine, which hands off to GlobalDataControl. At the end of Start,
 * SetDebugMode builds either the debug jump panel or, outside debug mode, the Special panel with
 * its Android in-app purchase flow. Purchase state lives in specialenabled and specialloadok and
 * is written through PlayerPrefControl, and store callbacks arrive as events registered with the
 * purchase manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MonoBehaviour for the title scene; most panels are reached by child name under MainPanel, so
/// renaming a child in the scene breaks the matching lookup here.
/// </summary>
public class TitleSceneControl : MonoBehaviour {
    /// <summary>
    /// Root of the title UI; Top, Level, Special, Purchase, Debug and BackGround are all looked up
    /// beneath it by name.
    /// </summary>
    public GameObject MainPanel;
    public GameObject StartButton;
    public GameObject OptionButton;
    public GameObject TitleButton;
    public GameObject NewButton;
    public GameObject ContinueButton;
    public GameObject EasyButton;
    public GameObject NormalButton;
    public GameObject HardButton;
    public GameObject ReturnButton;
    public GameObject NextButton;

    /// <summary>
    /// Components taken from the tagged global object in Awake, so every later method depends on
    /// Awake having run first.
    /// </summary>
    private GlobalDataControl data_control;
    private DataLoadManager load_control;
    private ImageControl image_control;
    private SoundManager sound_control;
    private PopUpControl popup_control;

    /// <summary>
    /// Set while a button callback runs; SetBtnCallBack ignores any click arriving while it is
    /// true.
    /// </summary>
    private bool IsOtherActive = false;
    /// <summary>
    /// Set once a scene change has begun and never cleared here, so after ChangeNextScene starts,
    /// every button wired through SetBtnCallBack stops responding.
    /// </summary>
    private bool IsLoadWait = false;
    /// <summary>
    /// True once the special product is known to be owned, from the store inventory or a successful
    /// purchase event.
    /// </summary>
    private bool specialenabled = false;
    /// <summary>
    /// Paired with specialenabled; SpecialModeCheck opens the Special panel only when both are
    /// true.
    /// </summary>
    private bool specialloadok = false;
    /// <summary>
    /// Marks that InappPurchaceLoad has registered the product and listeners, so the store is set
    /// up at most once per instance.
    /// </summary>
    private bool shop_IsInited = false;
    /// <summary>
    /// Difficulty picked inside the Special panel by changeNowMode; saved as the play mode when a
    /// Special scene button is pressed.
    /// </summary>
    private PLAY_MODE selectPlayMode;
    /// <summary>
    /// Scene and ending numbers parsed from a clicked button's name; SetParameter reads both to
    /// decide between a story jump and an ending jump.
    /// </summary>
    private int sceneNo;
    private int endNo;
    /// <summary>
    /// Seconds ChangeNextScene waits before leaving the scene.
    /// </summary>
    private float load_interval = 1.5f;

    /// <summary>
    /// Difficulty chosen on the normal start path; stays NONE for Continue so ChangeNextScene keeps
    /// the existing save.
    /// </summary>
    private PLAY_MODE selectMode = PLAY_MODE.NONE;

    /// <summary>
    /// Template with an ##ADD## slot; Start fills it with defaultMessageAdd when a save exists and
    /// with an empty string otherwise.
    /// </summary>
    private string defaultMessage = "最初からプレイする場合は「New」\n##ADD##を選択して下さい！";
    private string defaultMessageAdd = "\n前回の続きからプレイする場合は\n「Continue」";
    private string modeNewMessage = "モードを選択して下さい♪\n\nEasy > Normal > Hard の順に\n難しくなっていきます。";
    /// <summary>
    /// Templates whose ##MODE## and ##PLACE## markers are replaced with the mode name and the saved
    /// place before display.
    /// </summary>
    private string modeSelectMessage = "「##MODE##」モードで\n最初からプレイします";
    private string continueMessage = "「##PLACE##(##MODE##)」\nからプレイします";
    /// <summary>
    /// Resolved title message, kept so Title, Return and setContinueInit can restore it.
    /// </summary>
    private string defMessage = string.Empty;
    
    /// <summary>
    /// Product identifier passed to the purchase manager; InappPurchaceLoad may swap it for
    /// productid_test before registering.
    /// </summary>
    private string productid = "com.example.treasurehunt2.sp300";
    private string googlebase64EncodedPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    private string productid_test = "android.test.purchased";

	/// <summary>
	/// Caches the components of the object tagged GlobalDataControl; the popup control comes from
	/// GlobalDataControl itself rather than from that object.
	/// </summary>
	private void Awake () {
        GameObject obj = GameObject.FindGameObjectWithTag("GlobalDataControl");
        data_control = obj.GetComponent<GlobalDataControl>();
        load_control = obj.GetComponent<DataLoadManager>();
        image_control = obj.GetComponent<ImageControl>();
        sound_control = obj.GetComponent<SoundManager>();
        popup_control = data_control.popup_control;
    }

    /// <summary>
    /// Builds the title UI. The background is loaded first and read back through image_control, and
    /// the preview shows saved data only when a previous place name exists.
    /// </summary>
    void Start () {
        load_control.LoadBGImage(BACKGROUND.DEFAULT);
        // LoadBGImage sets the current layer-0 image, which getNowBGImage then returns; the same
        // pattern fills the preview image below.
        MainPanel.transform.FindChild("BackGround").GetComponent<UITexture>().mainTexture = image_control.getNowBGImage(LAYER.LAYER0);

        string pre_mode = string.Empty;
        string pre_place = string.Empty;

        Transform tfPreView = MainPanel.transform.FindChild("Level").FindChild("PlaySelect").FindChild("PreView");
        // A null or empty pre_place counts as no save: the preview is hidden and Continue is
        // disabled.
        if (data_control.saveData.pre_place != null && data_control.saveData.pre_place != string.Empty) {
            // With a save but no background id, the image is hidden and ImageBase shown in its
            // place.
            if (data_control.saveData.pre_bg_id != BACKGROUND.NONE) {
                load_control.LoadBGImage(data_control.saveData.pre_bg_id);
                tfPreView.FindChild("Image").GetComponent<UITexture>().mainTexture = image_control.getNowBGImage(LAYER.LAYER0);
            } else {
                NGUITools.SetActive(tfPreView.FindChild("Image").gameObject, false);
                NGUITools.SetActive(tfPreView.FindChild("ImageBase").gameObject, true);
            }
            
            // Chained assignment writes the text into the label and keeps a copy, so the Continue
            // message can reuse the mode and place later.
            pre_mode = tfPreView.FindChild("Mode").GetComponent<UILabel>().text = data_control.getModeName(data_control.saveData.pre_mode);
            pre_place = tfPreView.FindChild("Title").GetComponent<UILabel>().text = data_control.saveData.pre_place;
            defMessage = defaultMessage.Replace("##ADD##", defaultMessageAdd);
        } else {
            // With no save, Continue is disabled so its callback cannot fire.
            NGUITools.SetActive(tfPreView.gameObject, false);
            ContinueButton.GetComponent<UIButton>().isEnabled = false;
            defMessage = defaultMessage.Replace("##ADD##", string.Empty);
        }

        MainPanel.transform.FindChild("Level").FindChild("Message").GetComponent<UILabel>().text = defMessage;

        // Registers callbacks so GlobalDataControl can show or hide this panel and clear the
        // continue preview later.
        data_control.setSceneCallBack(this.setSceneActive);
        data_control.setContinueInit(this.setContinueInit);
        data_control.viewAdBanner(true);
        SingletonMonoBehaviour<GameCenterControl>.Instance.Login(true, data_control.getAchievementIds());

        // Start swaps Top for Level inside playFade's callback, so the switch happens during the
        // fade.
        SetBtnCallBack(StartButton, () => {
            data_control.playFade(() => {
                NGUITools.SetActive(MainPanel.transform.FindChild("Top").gameObject, false);
                NGUITools.SetActive(MainPanel.transform.FindChild("Level").gameObject, true);
            });
        }, SOUND_SE.SELECT);

        // Returns to Top and resets Level to its PlaySelect state with the default message, so
        // reopening Level starts clean.
        SetBtnCallBack(TitleButton, () => {
            data_control.playFade(() => {
                NGUITools.SetActive(MainPanel.transform.FindChild("Level").gameObject, false);
                NGUITools.SetActive(MainPanel.transform.FindChild("Level").FindChild("PlayNew").gameObject, false);
                NGUITools.SetActive(MainPanel.transform.FindChild("Level").FindChild("PlaySelect").gameObject, true);
                MainPanel.transform.FindChild("Level").FindChild("Message").GetComponent<UILabel>().text = defMessage;
                NGUITools.SetActive(MainPanel.transform.FindChild("Top").gameObject, true);
            });
        }, SOUND_SE.SELECT);

        // Shows the difficulty buttons and the mode explanation in place of the New/Continue
        // choice.
        SetBtnCallBack(NewButton, () => {
            NGUITools.SetActive(MainPanel.transform.FindChild("Level").FindChild("PlaySelect").gameObject, false);
            NGUITools.SetActive(MainPanel.transform.FindChild("Level").FindChild("PlayNew").gameObject, true);
            MainPanel.transform.FindChild("Level").FindChild("Message").GetComponent<UILabel>().text = modeNewMessage;
        }, SOUND_SE.SELECT);

        // Hides New and locks Continue in its pressed colour so it cannot be clicked twice, then
        // starts the scene change with selectMode left at NONE.
        SetBtnCallBack(ContinueButton, () => {
            NGUITools.SetActive(NewButton, false);
            ContinueButton.GetComponent<UIButton>().isEnabled = false;
            // The colour tween is stopped before defaultColor is set to the pressed colour;
            // otherwise the tween could keep changing the button's colour.
            if (ContinueButton.GetComponent<TweenColor>() != null) { ContinueButton.GetComponent<TweenColor>().enabled = false; }
            ContinueButton.GetComponent<UIButton>().defaultColor = ContinueButton.GetComponent<UIButton>().pressed;
            selectMode = PLAY_MODE.NONE;
            // Example: with a saved place "Cave" and mode "Easy", the message becomes the continue
            // text with those two names filled in.
            MainPanel.transform.FindChild("Level").FindChild("Message").GetComponent<UILabel>().text = continueMessage.Replace("##PLACE##", pre_place).Replace("##MODE##", pre_mode);
            NGUITools.SetActive(MainPanel.transform.FindChild("Level").FindChild("Next").gameObject, true);
            StartCoroutine(ChangeNextScene());
        }, SOUND_SE.SELECT);

        // The three difficulty handlers share one shape: hide the other choices and Return, freeze
        // the pressed button, record the mode, show the Next panel and start ChangeNextScene.
        SetBtnCallBack(EasyButton, () => {
            NGUITools.SetActive(NormalButton, false);
            NGUITools.SetActive(HardButton, false);
            NGUITools.SetActive(ReturnButton, false);
            EasyButton.GetComponent<UIButton>().isEnabled = false;
            if (EasyButton.GetComponent<TweenColor>() != null) { EasyButton.GetComponent<TweenColor>().enabled = false; }
            EasyButton.GetComponent<UIButton>().defaultColor = EasyButton.GetComponent<UIButton>().pressed;
            selectMode = PLAY_MODE.EASY;
            string mode = data_control.getModeName(selectMode);
            MainPanel.transform.FindChild("Level").FindChild("Message").GetComponent<UILabel>().text = modeSelectMessage.Replace("##MODE##", mode);
            NGUITools.SetActive(MainPanel.transform.FindChild("Level").FindChild("Next").gameObject, true);
            StartCoroutine(ChangeNextScene());
        }, SOUND_SE.SELECT);

        SetBtnCallBack(NormalButton, () => {
            NGUITools.SetActive(EasyButton, false);
            NGUITools.SetActive(HardButton, false);
            NGUITools.SetActive(ReturnButton, false);
            NormalButton.GetComponent<UIButton>().isEnabled = false;
            if (NormalButton.GetComponent<TweenColor>() != null) { NormalButton.GetComponent<TweenColor>().enabled = false; }
            NormalButton.GetComponent<UIButton>().defaultColor = NormalButton.GetComponent<UIButton>().pressed;
            selectMode = PLAY_MODE.NORMAL;
            string mode = data_control.getModeName(selectMode);
            MainPanel.transform.FindChild("Level").FindChild("Message").GetComponent<UILabel>().text = modeSelectMessage.Replace("##MODE##", mode);
            NGUITools.SetActive(MainPanel.transform.FindChild("Level").FindChild("Next").gameObject, true);
            StartCoroutine(ChangeNextScene());
        }, SOUND_SE.SELECT);

        SetBtnCallBack(HardButton, () => {
            NGUITools.SetActive(EasyButton, false);
            NGUITools.SetActive(NormalButton, false);
            NGUITools.SetActive(ReturnButton, false);
            HardButton.GetComponent<UIButton>().isEnabled = false;
            if (HardButton.GetComponent<TweenColor>() != null) { HardButton.GetComponent<TweenColor>().enabled = false; }
            HardButton.GetComponent<UIButton>().defaultColor = HardButton.GetComponent<UIButton>().pressed;
            selectMode = PLAY_MODE.HARD;
            string mode = data_control.getModeName(selectMode);
            MainPanel.transform.FindChild("Level").FindChild("Message").GetComponent<UILabel>().text = modeSelectMessage.Replace("##MODE##", mode);
            NGUITools.SetActive(MainPanel.transform.FindChild("Level").FindChild("Next").gameObject, true);
            StartCoroutine(ChangeNextScene());
        }, SOUND_SE.SELECT);

        // Leaves the difficulty list and restores PlaySelect with the default message.
        SetBtnCallBack(ReturnButton, () => {
            NGUITools.SetActive(MainPanel.transform.FindChild("Level").FindChild("PlayNew").gameObject, false);
            NGUITools.SetActive(MainPanel.transform.FindChild("Level").FindChild("PlaySelect").gameObject, true);
            MainPanel.transform.FindChild("Level").FindChild("Message").GetComponent<UILabel>().text = defMessage;
        }, SOUND_SE.SELECT);

        // NextButton is kept disabled; it only serves as the visible panel while the scene change
        // runs.
        NextButton.GetComponent<UIButton>().isEnabled = false;

        // Opens the options screen with empty and NONE arguments, as used from the title.
        SetBtnCallBack(OptionButton, () => {
            data_control.viewOption(string.Empty, STORY_STATUS.NONE, SOUND_BGM.NONE);
        }, SOUND_SE.SELECT);

        // Must run last, since SetDebugMode wires extra buttons inside panels that Start has
        // already configured.
        SetDebugMode();
	}

    /// <summary>
    /// Wraps every button so a click is dropped while global triggering is off, another callback is
    /// running, or a scene load is pending. EventDelegate.Set replaces any handler already on
    /// onClick, so a later call for the same button overrides the earlier one.
    /// </summary>
    private void SetBtnCallBack (GameObject btnObj, EventDelegate.Callback callBack, SOUND_SE soundId = SOUND_SE.NONE) {
        EventDelegate.Set(btnObj.GetComponent<UIButton>().onClick, () => {
            // The three guards are checked before any sound plays, so a blocked click is silent.
            if (!data_control.IsTriggerPermission || IsOtherActive || IsLoadWait) { return; }
            IsOtherActive = true;
            if (soundId != SOUND_SE.NONE) { sound_control.PlaySE(soundId); }
            callBack();
            // Cleared after the callback returns; coroutines the callback starts keep running, and
            // IsLoadWait guards them instead.
            IsOtherActive = false;
        });
    }

    /// <summary>
    /// Coroutine that locks the UI, waits load_interval, plays the walk sound and changes scene.
    /// </summary>
    IEnumerator ChangeNextScene () {
        // Set first so no button can act during the wait.
        IsLoadWait = true;

        // Title, debug and special buttons are hidden so nothing else appears clickable.
        NGUITools.SetActive(TitleButton, false);
        Transform tfLevel = MainPanel.transform.FindChild("Level");
        NGUITools.SetActive(tfLevel.FindChild("BtnDebug").gameObject, false);
        NGUITools.SetActive(tfLevel.FindChild("BtnSpecial").gameObject, false);

        yield return new WaitForSeconds(load_interval);
        sound_control.PlaySE(SOUND_SE.WALK);

        // Continue leaves selectMode at NONE; a mode outside the EASY..HARD range by enum order
        // changes scene with the save untouched, while a mode in that range first resets save data
        // and stores the mode.
        if (selectMode < PLAY_MODE.EASY || PLAY_MODE.HARD < selectMode) {
            data_control.viewAdBanner(false);
            data_control.changeNextScene();
        } else {
            // initSaveData runs before savePlayModeToPlayerPrefs, so the chosen mode is stored
            // after the reset.
            data_control.initSaveData();
            data_control.savePlayModeToPlayerPrefs(selectMode);
            data_control.viewAdBanner(false);
            data_control.changeNextScene();
        }
    }

    /// <summary>
    /// Handles the Buy button. If the store is set up and reports the product owned, it unlocks,
    /// saves the flag and calls itself once to reach the open-panel branch; if not owned, it clears
    /// the saved flag and receipt and starts a purchase.
    /// </summary>
    private void SpecialModeCheck () {
        if (!specialenabled) {
            if (shop_IsInited) {
                PlayerPrefControl ppc = new PlayerPrefControl();
                // Checks the inventory filled by retrieveProducDetails in OnBillingConnected.
                if (Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(productid)) {
                    specialloadok = true;
                    specialenabled = true;
                    data_control.setPurchasedSpecial(true);
                    ppc.SetCipherData(PLAYERDATA.SPECIALBOUGHTKEY, "1");
                    ppc.SaveData();
                    // The recursive call now finds specialenabled true and, with specialloadok
                    // also true, opens the Special panel.
                    SpecialModeCheck();
                } else {
                    specialenabled = false;
                    ppc.SetCipherData(PLAYERDATA.SPECIALBOUGHTKEY, "0");
                    ppc.SetCipherData(PLAYERDATA.SPECIALRECEIPTKEY, string.Empty);
                    ppc.SaveData();
                    // The result arrives later through OnProductPurchased, not from this call.
                    Singleton<AndroidInAppPurchaseManager>.instance.purchase(productid);
                }
            } else {
                AndroidMessage.Create("Success", "ご購入ありがとうございました！");
            }
        } else {
            // When specialenabled is set but specialloadok is not, a waiting message is shown
            // instead of the panel.
            if (specialenabled && specialloadok) {
                Transform tfSpecial = MainPanel.transform.FindChild("Special");
                NGUITools.SetActive(tfSpecial.gameObject, true);
            } else {
                AndroidMessage.Create("Waiting", "スペシャル機能を確認中です");
            }
        }
    }

    /// <summary>
    /// Closes the purchase panel.
    /// </summary>
    private void SpecialModeRestore () {
        Transform tfPurchase = MainPanel.transform.FindChild("Purchase");
        NGUITools.SetActive(tfPurchase.gameObject, false);
    }

    /// <summary>
    /// Non-debug setup: loads the store, wires the Special and Purchase panels and builds the
    /// scene-jump buttons for each difficulty.
    /// </summary>
    private void SetSpecialMode () {
        // Starts the store connection so ownership is known by the time the player opens the
        // Special panel.
        InappPurchaceLoad();

        Transform tfPurchase = MainPanel.transform.FindChild("Purchase");
        Transform tfSpecial = MainPanel.transform.FindChild("Special");

        Transform tfLevel = MainPanel.transform.FindChild("Level");

        // Owners get the Special panel; others get the Purchase panel.
        SetBtnCallBack(tfLevel.FindChild("BtnSpecial").gameObject, () => {
            if (specialenabled) {
                NGUITools.SetActive(tfSpecial.gameObject, true);
            } else {
                NGUITools.SetActive(tfPurchase.gameObject, true);
            }
        }, SOUND_SE.SELECT);

        NGUITools.SetActive(tfLevel.FindChild("BtnSpecial").gameObject, true);

        // Close and Title both just hide the Special panel.
        SetBtnCallBack(tfSpecial.FindChild("BtnClose").gameObject, () => {
            NGUITools.SetActive(tfSpecial.gameObject, false);
        }, SOUND_SE.SELECT);

        SetBtnCallBack(tfSpecial.FindChild("Title").gameObject, () => {
            NGUITools.SetActive(tfSpecial.gameObject, false);
        }, SOUND_SE.SELECT);

        // lstScene is subtracted from MAX_SCENE, so Easy offers Scene01 to Scene08, Normal Scene01
        // to Scene09 and Hard Scene01 to Scene10.
        int MAX_SCENE = 10;
        int[] lstScene = new int[] { 2, 1, 0 };
        string[] lstName = new string[] {"Easy","Normal","Hard"};
        for (int i = 0; i < lstScene.Length; i++) {
            Transform btnTarget = tfSpecial.FindChild("Btn" + lstName[i]);
            // Each tab calls changeNowMode with NONE, which reads the pressed button's name rather
            // than the loop index.
            SetBtnCallBack(btnTarget.gameObject, () => {
                changeNowMode(PLAY_MODE.NONE);
            }, SOUND_SE.NONE);

            for (int j = 0; j < MAX_SCENE - lstScene[i]; j++) {
                Transform objScene = tfSpecial.FindChild(lstName[i] + "Mode").FindChild("Scene" + (j+1).ToString("00"));
                // A scene button missing from the panel is skipped, so the panel may hold fewer
                // buttons than the loop allows.
                if (objScene == null) {
                    continue;
                }

                // One handler body serves every scene button; it reads UIButton.current instead of
                // capturing j.
                SetBtnCallBack(objScene.gameObject, () => {
                    GameObject _obj = UIButton.current.gameObject;
                    // Example: a button named "Scene03" becomes "03" and parses to 3.
                    sceneNo = int.Parse(_obj.name.Replace("Scene", string.Empty));
                    // Jumps into the story at sceneNo with no ending and the final flag off.
                    data_control.story.story_now = data_control.saveData.nextno = sceneNo;
                    data_control.story.ending = data_control.saveData.endno = 0;
                    data_control.saveData.storyfinal = false;
                    // Saves the difficulty from the Special tabs, not selectMode.
                    data_control.savePlayModeToPlayerPrefs(selectPlayMode);
                    data_control.viewAdBanner(false);
                    data_control.changeNextScene();
                }, SOUND_SE.SELECT);
	        }
        }

        // Opens the panel on the Easy tab, which also sets selectPlayMode before any scene button
        // can be pressed.
        changeNowMode(PLAY_MODE.EASY);

        // Buy runs the check, then hides the Purchase panel whatever the check did.
        SetBtnCallBack(tfPurchase.FindChild("BtnBuy").gameObject, () => {
            SpecialModeCheck();
            NGUITools.SetActive(tfPurchase.gameObject, false);
        }, SOUND_SE.SELECT);

        SetBtnCallBack(tfPurchase.FindChild("BtnBack").gameObject, () => {
            NGUITools.SetActive(tfPurchase.gameObject, false);
        }, SOUND_SE.SELECT);

        // Restore is hidden, and Buy and Back are resized and placed at -90 and 90 on x to fill
        // the row, keeping their y and z.
        NGUITools.SetActive(tfPurchase.FindChild("BtnRestore").gameObject, false);
        tfPurchase.FindChild("BtnBuy").GetComponent<UIWidget>().width = 170;
        Vector3 pos = tfPurchase.FindChild("BtnBuy").localPosition;
        tfPurchase.FindChild("BtnBuy").localPosition = new Vector3(-90, pos.y, pos.z);

        tfPurchase.FindChild("BtnBack").GetComponent<UIWidget>().width = 170;
        pos = tfPurchase.FindChild("BtnBack").localPosition;
        tfPurchase.FindChild("BtnBack").localPosition = new Vector3(90, pos.y, pos.z);
    }

    /// <summary>
    /// Switches the Special panel to one difficulty: shows that mode's scene list, disables its
    /// tab, enables the other two and sets selectPlayMode.
    /// </summary>
    private void changeNowMode (PLAY_MODE mode = PLAY_MODE.NONE) {
        string btnName = string.Empty;
        // NONE means a tab was clicked, so the tab's name decides the mode.
        if (mode == PLAY_MODE.NONE) {
            GameObject _obj = UIButton.current.gameObject;
            btnName = _obj.name;
        } else {
            if (mode == PLAY_MODE.EASY) {
                btnName = "BtnEasy";
            } else if (mode == PLAY_MODE.NORMAL) {
                btnName = "BtnNormal";
            } else {
                btnName = "BtnHard";
            }
        }

        // Any name other than BtnEasy or BtnNormal lands in the Hard branch.
        Transform tfSpecial = MainPanel.transform.FindChild("Special");
        if (btnName == "BtnEasy") {
            NGUITools.SetActive(tfSpecial.FindChild("NormalMode").gameObject, false);
            NGUITools.SetActive(tfSpecial.FindChild("HardMode").gameObject, false);
            NGUITools.SetActive(tfSpecial.FindChild("EasyMode").gameObject, true);
            tfSpecial.FindChild("BtnEasy").GetComponent<UIButton>().isEnabled = false;
            tfSpecial.FindChild("BtnNormal").GetComponent<UIButton>().isEnabled = true;
            tfSpecial.FindChild("BtnHard").GetComponent<UIButton>().isEnabled = true;
            selectPlayMode = PLAY_MODE.EASY;
        } else if (btnName == "BtnNormal") {
            NGUITools.SetActive(tfSpecial.FindChild("EasyMode").gameObject, false);
            NGUITools.SetActive(tfSpecial.FindChild("HardMode").gameObject, false);
            NGUITools.SetActive(tfSpecial.FindChild("NormalMode").gameObject, true);
            tfSpecial.FindChild("BtnNormal").GetComponent<UIButton>().isEnabled = false;
            tfSpecial.FindChild("BtnEasy").GetComponent<UIButton>().isEnabled = true;
            tfSpecial.FindChild("BtnHard").GetComponent<UIButton>().isEnabled = true;
            selectPlayMode = PLAY_MODE.NORMAL;
        } else {
            NGUITools.SetActive(tfSpecial.FindChild("EasyMode").gameObject, false);
            NGUITools.SetActive(tfSpecial.FindChild("NormalMode").gameObject, false);
            NGUITools.SetActive(tfSpecial.FindChild("HardMode").gameObject, true);
            tfSpecial.FindChild("BtnHard").GetComponent<UIButton>().isEnabled = false;
            tfSpecial.FindChild("BtnEasy").GetComponent<UIButton>().isEnabled = true;
            tfSpecial.FindChild("BtnNormal").GetComponent<UIButton>().isEnabled = true;
            selectPlayMode = PLAY_MODE.HARD;
        }
    }

    /// <summary>
    /// Unregisters the purchase listener when the scene object is destroyed.
    /// </summary>
    void OnDestroy () {
        Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("google_on_product_purchased",new DataEventHandlerFunction(OnProductPurchased));
    }

    /// <summary>
    /// Registers the product and store listeners and connects to the store, at most once per
    /// instance.
    /// </summary>
    private void InappPurchaceLoad () {
        // Debug purchase mode swaps in the test product before it is registered, so later checks
        // use the same id.
        if (data_control.debug_purchace) {
            productid = productid_test;
        }
        if (!shop_IsInited) {
            Singleton<AndroidInAppPurchaseManager>.instance.addProduct(productid);
            Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("google_on_product_purchased",new DataEventHandlerFunction(OnProductPurchased));
            Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("google_on_billing_setup_finished",new DataEventHandlerFunction(OnBillingConnected));
            Singleton<AndroidInAppPurchaseManager>.instance.loadStore(googlebase64EncodedPublicKey);
            // Set after loadStore is called, not when the connection succeeds; the real result
            // comes in OnBillingConnected.
            shop_IsInited = true;
        }
    }

    /// <summary>
    /// On a successful purchase of this product, saves the bought flag, thanks the player, opens
    /// the Special panel and sets both unlock flags.
    /// </summary>
    private void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) {
        // Purchases of any other SKU are ignored.
        if (productid == purchase.SKU) {
            PlayerPrefControl ppc = new PlayerPrefControl();
            ppc.SetCipherData(PLAYERDATA.SPECIALBOUGHTKEY, "1");
            ppc.SaveData();

            AndroidMessage.Create("Success", "ご購入ありがとうございました！");

            Transform tfSpecial = MainPanel.transform.FindChild("Special");
            NGUITools.SetActive(tfSpecial.gameObject, true);

            specialenabled = true;
            specialloadok = true;
            data_control.setPurchasedSpecial(true);
        }
    }

    /// <summary>
    /// Receives purchase results; success goes to OnProcessingPurchasedProduct, anything else shows
    /// a cancelled-purchase message.
    /// </summary>
    void OnProductPurchased(CEvent e) {
        BillingResult billingResult = e.data as BillingResult;
        if(billingResult.isSuccess) {
            OnProcessingPurchasedProduct(billingResult.purchase);
        } else {
            AndroidMessage.Create("Fail","購入処理が中断されました");
        }
    }
    /// <summary>
    /// Step two of setup: detaches itself, then on success requests product details, continuing in
    /// OnRetriveProductsFinised.
    /// </summary>
    void OnBillingConnected(CEvent e) {
        BillingResult result = e.data as BillingResult;
        Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("google_on_billing_setup_finished",new DataEventHandlerFunction(OnBillingConnected));
        if(result.isSuccess) {
            Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("google_on_retrieve_produc_finished",new DataEventHandlerFunction(OnRetriveProductsFinised));
            Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
        }
    }
    /// <summary>
    /// Final setup step: syncs the saved bought flag with the store inventory. Owned sets both
    /// flags; not owned clears the flag and receipt. A failed retrieval changes nothing, leaving
    /// specialloadok false.
    /// </summary>
    void OnRetriveProductsFinised(CEvent e) {
        BillingResult result = e.data as BillingResult;
        Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("google_on_retrieve_produc_finished",new DataEventHandlerFunction(OnRetriveProductsFinised));
        if(result.isSuccess) {
            if (Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(productid)) {
                specialloadok = true;
                specialenabled = true;
                data_control.setPurchasedSpecial(true);
                PlayerPrefControl ppc = new PlayerPrefControl();
                ppc.SetCipherData(PLAYERDATA.SPECIALBOUGHTKEY, "1");
                ppc.SaveData();
            } else {
                specialenabled = false;
                PlayerPrefControl ppc = new PlayerPrefControl();
                ppc.SetCipherData(PLAYERDATA.SPECIALBOUGHTKEY, "0");
                ppc.SetCipherData(PLAYERDATA.SPECIALRECEIPTKEY, string.Empty);
                ppc.SaveData();
            }
        }
    }

    /// <summary>
    /// In normal builds only the Special panel is set up; in debug mode the Debug panel is built
    /// instead and BtnSpecial stays hidden.
    /// </summary>
    private void SetDebugMode () {
        if (!data_control.debug_mode) {
            SetSpecialMode();
            return;
        }

        Transform tfDebug = MainPanel.transform.FindChild("Debug");
        Transform tfLevel = MainPanel.transform.FindChild("Level");
        Transform tfParameter = tfDebug.FindChild("Parameter");

        SetBtnCallBack(tfLevel.FindChild("BtnDebug").gameObject, () => {
            NGUITools.SetActive(tfDebug.gameObject, true);
        }, SOUND_SE.SELECT);

        NGUITools.SetActive(tfLevel.FindChild("BtnDebug").gameObject, true);

        SetBtnCallBack(tfDebug.FindChild("Filter").gameObject, () => {
            NGUITools.SetActive(tfDebug.gameObject, false);
        }, SOUND_SE.SELECT);

        // Wires Scene01 to Scene10 when present; choosing one resets endNo so SetParameter makes a
        // story jump.
        int MAX_SCENE = 10;
        for (int i = 0; i < MAX_SCENE; i++) {
            Transform tfTarget = tfDebug.FindChild("Scene" + (i+1).ToString("00"));
            if (tfTarget == null) {
                continue;
            }
            
            // The clicked button's name gives the scene number, shown in the Parameter panel.
            SetBtnCallBack(tfTarget.gameObject, () => {
                GameObject _obj = UIButton.current.gameObject;
                sceneNo = int.Parse(_obj.name.Replace("Scene", string.Empty));
                endNo = 0;
                tfParameter.FindChild("Scene").GetComponent<UILabel>().text = "Scene" + sceneNo.ToString("00");
                NGUITools.SetActive(tfParameter.gameObject, true);
            }, SOUND_SE.SELECT);
        }

        int MAX_ENDING = 6;
        for (int i = 0; i < MAX_ENDING; i++) {
            // Ending names are End01 to End05, with the last slot as End99: i equals 5 maps to 99.
            string strTarget = "End" + (i == MAX_ENDING - 1 ? 99 : (i + 1)).ToString("00");
            Transform tfTarget = tfDebug.FindChild(strTarget);
            if (tfTarget == null) {
                continue;
            }

            // Choosing an ending sets endNo but keeps sceneNo, and SetParameter gives endNo
            // priority.
            SetBtnCallBack(tfTarget.gameObject, () => {
                GameObject _obj = UIButton.current.gameObject;
                endNo = int.Parse(_obj.name.Replace("End", string.Empty));
                tfParameter.FindChild("Scene").GetComponent<UILabel>().text = "End" + endNo.ToString("00");
                NGUITools.SetActive(tfParameter.gameObject, true);
            }, SOUND_SE.SELECT);
        }

        SetBtnCallBack(tfParameter.FindChild("Filter").gameObject, () => {
            NGUITools.SetActive(tfParameter.gameObject, false);
        }, SOUND_SE.SELECT);

        // Changes scene only when SetParameter accepts the form.
        SetBtnCallBack(tfParameter.FindChild("Button").gameObject, () => {
            if (!SetParameter()) { return; }
            data_control.viewAdBanner(false);
            data_control.changeNextScene();
        }, SOUND_SE.WALK);

        // Cleared so no debug start is pending until SetParameter succeeds.
        data_control.gameDebug.start = false;
    }

    /// <summary>
    /// Reads the debug form into gameDebug and the save data; returns false, with start left false,
    /// when not in debug mode or when none of the game types is checked.
    /// </summary>
    private bool SetParameter () {
        if (!data_control.debug_mode) { return false; }
        data_control.gameDebug.start = false;

        Transform tfDebug = MainPanel.transform.FindChild("Debug");
        Transform tfParameter = tfDebug.FindChild("Parameter");

        Transform tfMode = tfParameter.FindChild("Mode");
        // If no mode toggle is on, gameDebug.mode keeps its previous value.
        if (tfMode.FindChild("Easy").GetComponent<UIToggle>().value) {
            data_control.gameDebug.mode = PLAY_MODE.EASY;
        } else if (tfMode.FindChild("Normal").GetComponent<UIToggle>().value) {
            data_control.gameDebug.mode = PLAY_MODE.NORMAL;
        } else if (tfMode.FindChild("Hard").GetComponent<UIToggle>().value) {
            data_control.gameDebug.mode = PLAY_MODE.HARD;
        }

        Transform tfGame = tfParameter.FindChild("Game");
        data_control.gameDebug.silhouette = tfGame.FindChild("Silhouette").GetComponent<UIToggle>().value;
        data_control.gameDebug.text = tfGame.FindChild("Text").GetComponent<UIToggle>().value;
        data_control.gameDebug.anagram = tfGame.FindChild("Anagram").GetComponent<UIToggle>().value;
        data_control.gameDebug.light = tfGame.FindChild("Light").GetComponent<UIToggle>().value;
        // Light alone does not count; at least one of silhouette, text or anagram is needed.
        if (!data_control.gameDebug.silhouette && !data_control.gameDebug.text && !data_control.gameDebug.anagram) {
            popup_control.ResetCallback();
            popup_control.Open("[Game]のチェックはLight以外で最低1つ必要です","確認");
            return false;
        }

        Transform tfZoom = tfParameter.FindChild("Zoom");
        data_control.gameDebug.zoom = tfZoom.FindChild("Zoom").GetComponent<UIToggle>().value;
        // Unparsable input becomes 0. Zoom is then turned off unless both count and time are at
        // least 1: count "0" or time "0.5" disables it.
        if (data_control.gameDebug.zoom) {
            string strZoomCount = tfZoom.FindChild("Count").GetComponent<UIInput>().value;
            if (!int.TryParse(strZoomCount, out data_control.gameDebug.zoomcount)) {
                data_control.gameDebug.zoomcount = 0;
            }
            string strZoomTime = tfZoom.FindChild("Time").GetComponent<UIInput>().value;
            if (!float.TryParse(strZoomTime, out data_control.gameDebug.zoomtime)) {
                data_control.gameDebug.zoomtime = 0;
            }

            if (data_control.gameDebug.zoomcount < 1 || data_control.gameDebug.zoomtime < 1) {
                data_control.gameDebug.zoom = false;
            }
        }

        // Unparsable pattern text becomes 0.
        string strPattern = tfParameter.FindChild("Pattern").GetComponent<UIInput>().value;
        if (!int.TryParse(strPattern, out data_control.gameDebug.pattern)) {
            data_control.gameDebug.pattern = 0;
        }

        // Set only after every check has passed.
        data_control.gameDebug.start = true;

        // An ending jump zeroes the next scene and marks the story final; otherwise the jump goes
        // to sceneNo with no ending.
        if (endNo > 0) {
            data_control.story.story_now = data_control.saveData.nextno = 0;
            data_control.story.ending = data_control.saveData.endno = endNo;
            data_control.saveData.storyfinal = true;
        } else {
            data_control.story.story_now = data_control.saveData.nextno = sceneNo;
            data_control.story.ending = data_control.saveData.endno = 0;
            data_control.saveData.storyfinal = false;
        }

        // Stores the debug mode as the play mode for the next scene.
        data_control.savePlayModeToPlayerPrefs(data_control.gameDebug.mode);

        return true;
    }

    /// <summary>
    /// Callback given to GlobalDataControl; shows or hides the whole title panel.
    /// </summary>
    public void setSceneActive (bool value) {
        NGUITools.SetActive(MainPanel,value);
    }

    /// <summary>
    /// Callback given to GlobalDataControl; puts the screen in its no-save state by hiding the
    /// preview, disabling Continue and resetting the default message.
    /// </summary>
    public void setContinueInit () {
        Transform tfPreView = MainPanel.transform.FindChild("Level").FindChild("PlaySelect").FindChild("PreView");
        NGUITools.SetActive(tfPreView.gameObject, false);
        ContinueButton.GetComponent<UIButton>().isEnabled = false;
        defMessage = defaultMessage.Replace("##ADD##", string.Empty);
        MainPanel.transform.FindChild("Level").FindChild("Message").GetComponent<UILabel>().text = defMessage;
    }
}
