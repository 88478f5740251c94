/*
 * Drives the title scene through taps and waits, then reads game state from the GlobalDataControl
 * that Play.Data() returns. Each test begins with Play.ToTitle, sometimes in debug mode or with a
 * save directory from an earlier start. The tests then move through the start, continue, special,
 * purchase and debug panels by the object paths passed to Play.Tap and World.Find. The pop-up and
 * fade tests call PopUpControl and FadeManager directly. Every test ends with Play.NoErrors.
 */
using UnityEngine;
using Xunit;

/// <summary>The title: new game, continue, purchase, debug start; the shared pop-up and fade.</summary>
public class TitleTests
{
	// TitleSceneControl's product id (debug_purchace is off without debug mode).
	const string SKU = "com.example.treasurehunt2.sp300";

	[Fact]
	public void NewEasyPlaysTheOpeningAndContinueResumesTheStoryAfterARestart()
	{
		string dir = Play.ToTitle();
		Assert.False(Play.Get<UIButton>("ContinueButton").isEnabled);
		Assert.False(World.Find("PlaySelect/PreView").activeSelf);
		Pages.NewEasy();
		Assert.Equal(STORY_STATUS.OPENING, Play.Data().story.status);
		Pages.PlayOn();
		World.Wait(2);
		Assert.Equal(STORY_STATUS.START, Play.Data().story.status);
		Play.NoErrors();

		// Passing back the directory from the first start brings back what the finished opening
		// saved: Easy mode, 99 lives, pre_no 1, and a preview of the scene to continue.
		Play.ToTitle(dir);
		Assert.Equal(PLAY_MODE.EASY, Play.Data().saveData.mode);
		Assert.Equal(99, Play.Data().saveData.life);
		Assert.Equal(1, Play.Data().saveData.pre_no);
		Play.Tap("StartButton");
		Assert.Equal("Easy", Play.Label("PreView/Mode"));
		Assert.Equal("Thornwick Manor Hall", Play.Label("PreView/Title"));
		Play.Tap("ContinueButton", 0.1f);
		Assert.Equal("「Thornwick Manor Hall(Easy)」\nからプレイします", Play.Label("Level/Message"));
		World.Wait(3);
		Assert.Equal("Game0", Application.loadedLevelName);
		Assert.Equal(PLAY_MODE.EASY, Play.Data().saveData.mode);
		Play.NoErrors();
	}

	[Fact]
	public void BuyingAnswersUnpaidAndABoughtCopyOpensSceneSelectWithUnlimitedContinues()
	{
		Play.ToTitle();
		Play.Tap("StartButton");
		Play.Tap("BtnSpecial");
		Play.Tap("Purchase/BtnBuy");
		Assert.True(Play.Printed("AndroidInAppPurchaseManager.purchase " + SKU));
		Assert.True(Play.Printed("AndroidMessage Fail"));
		Assert.False(World.Find("Special").activeSelf);
		Assert.False(World.Find("Purchase").activeSelf);
		Assert.False(Play.Data().IsPurchasedSpecial);

		// The product is added after Start but before the five-second wait, and on this second
		// start BtnSpecial opens the Special panel instead of the purchase flow.
		Play.Start();
		AndroidInAppPurchaseManager.instance.AddPurchase(SKU);
		World.Wait(5);
		Play.Tap("StartButton");
		Play.Tap("BtnSpecial");
		Assert.True(World.Find("Special").activeSelf);
		Play.Tap("Special/BtnHard");
		Play.Tap("HardMode/Scene05", 2);
		GlobalDataControl data = Play.Data();
		Assert.Equal("Game0", Application.loadedLevelName);
		Assert.Equal(5, data.story.story_now);
		Assert.Equal(PLAY_MODE.HARD, data.saveData.mode);
		// Hard mode starts this scene with life 0, yet a bought copy reports continueLifeMax
		// continues and not the zero-continue case.
		Assert.Equal(0, data.saveData.life);
		Assert.Equal(data.continueLifeMax, data.checkContinueCount());
		Assert.False(data.checkContinueZero());
		Play.NoErrors();
	}

	[Fact]
	public void DebugModeStartsTheChosenSceneWithItsParameters()
	{
		Play.ToTitle(debug: true);
		Play.Tap("StartButton");
		Play.Tap("BtnDebug");
		Play.Tap("Debug/Scene03");
		Assert.Equal("Scene03", Play.Label("Parameter/Scene"));
		World.Set("Mode/Normal", "true");
		// With no Game checkbox set, the start is refused with a pop-up and the level stays Title.
		Play.Tap("Parameter/Button");
		Assert.Equal("[Game]のチェックはLight以外で最低1つ必要です", Play.Label("PopUpController/Message"));
		Assert.Equal("Title", Application.loadedLevelName);

		// CenterButton closes that pop-up, and Game/Text satisfies the checkbox rule; the zoom
		// fields are set as text and reach the story as 2 and 10f.
		Play.Tap("CenterButton");
		World.Set("Game/Text", "true");
		World.Set("Zoom/Zoom", "true");
		World.Set("Zoom/Count", "2");
		World.Set("Zoom/Time", "10");
		Play.Tap("Parameter/Button", 2);
		GlobalDataControl data = Play.Data();
		Assert.Equal("Game0", Application.loadedLevelName);
		Assert.Equal(STORY_STATUS.START, data.story.status);
		Assert.Equal(3, data.story.story_now);
		Assert.Equal(PLAY_MODE.NORMAL, data.saveData.mode);
		Assert.Equal("Manor Kitchen", data.story.place);
		Assert.True(data.story.normaltext && !data.story.silhouette);
		Assert.Equal(2, data.story.zoomupcount);
		Assert.Equal(10f, data.story.zoomuptime);
		Play.NoErrors();
	}

	[Fact]
	public void PopUpButtonsRunTheirCallbacksAndClose()
	{
		Play.ToTitle();
		PopUpControl popup = Play.Data().popup_control;
		int[] runs = new int[3];
		popup.SetLeftCallback(() => runs[0]++);
		popup.SetCenterCallback(() => runs[1]++);
		popup.SetRightCallback(() => runs[2]++);
		string[] buttons = { "LeftButton", "CenterButton", "RightButton" };
		// The callbacks are set once before the loop and still fire on each later Open; the
		// running total i + 1 shows that a tap runs only its own button's callback.
		for (int i = 0; i < 3; i++)
		{
			popup.Open("Sure?", "OK", "No", "Yes");
			World.Wait(0.1f);
			Assert.Equal("No", Play.Label("LeftButton/Label"));
			Play.Tap(buttons[i], 0.1f);
			Assert.Equal(1, runs[i]);
			Assert.Equal(i + 1, runs[0] + runs[1] + runs[2]);
			Assert.False(popup.gameObject.activeSelf);
		}

		// After the center callback is cleared, opening with one label shows only the center
		// button, and its tap closes the pop-up while runs[1] stays 1.
		popup.SetCenterCallback(null, true);
		popup.Open("Done", "OK");
		Assert.False(World.Find("LeftButton").activeSelf);
		Assert.False(World.Find("RightButton").activeSelf);
		Play.Tap("CenterButton", 0.1f);
		Assert.Equal(1, runs[1]);
		Assert.False(popup.gameObject.activeSelf);
		Play.NoErrors();
	}

	[Fact]
	public void AFadeRunsItsCallbackAtBlackBlocksTriggersAndALaterFadeTakesOver()
	{
		Play.ToTitle();
		GlobalDataControl data = Play.Data();
		FadeManager fade = SingletonMonoBehaviour<FadeManager>.Instance;
		UISprite filter = World.Find("FadeController/Filter").GetComponent<UISprite>();
		float black = -1;
		bool second = false;
		// While a fade runs, triggers are denied and a second playFade returns false.
		Assert.True(data.playFade(() => black = filter.color.a, 0.5f));
		Assert.False(data.IsTriggerPermission);
		Assert.False(data.playFade(() => { }, 0.5f));
		// At 0.3 s the callback has not run yet, and by 0.6 s it has read a filter alpha between
		// 0.9 and 1, so it fires at or near full black.
		Play.Tap("StartButton", 0.3f);
		Assert.Equal(-1, black);
		World.Wait(0.3f);
		Assert.InRange(black, 0.9f, 1f);
		World.Wait(0.2f);                               // clearing: triggers allowed, the filter still on
		Assert.False(fade.is_Fading);
		Assert.True(fade.gameObject.activeSelf);
		// Once is_Fading is false, a new playFade is accepted even though the filter object is
		// still active, and its callback runs within 0.8 s.
		Assert.True(data.playFade(() => second = true, 0.5f));
		World.Wait(0.8f);
		Assert.True(second);
		World.Wait(0.6f);
		Assert.False(fade.gameObject.activeSelf);
		Assert.False(World.Find("Level").activeSelf);   // the tap during the fade did nothing

		Play.Tap("StartButton");
		Assert.True(World.Find("Level").activeSelf);
		Play.NoErrors();
	}

	[Fact]
	public void ASceneChosenAfterAnEndingStartsTheScene()
	{
		Play.ToTitle(debug: true);
		Play.Tap("StartButton");
		Play.Tap("BtnDebug");
		// Choosing a scene after an ending starts that scene, with ending reset to 0 and status
		// START.
		Play.Tap("Debug/End04");
		Play.Tap("Debug/Scene03");
		World.Set("Game/Text", "true");
		Play.Tap("Parameter/Button", 2);
		Assert.Equal(3, Play.Data().story.story_now);
		Assert.Equal(0, Play.Data().story.ending);
		Assert.Equal(STORY_STATUS.START, Play.Data().story.status);
		Play.NoErrors();
	}

	[Fact]
	public void APurchaseIsAnsweredOnceAfterAStoryAndBackToTheTitle()
	{
		Play.ToTitle();
		Pages.NewEasy();
		Play.Tap("menuButton");
		Play.Tap("homeButton");
		Play.Tap("LeftButton", 3);
		Assert.Equal("Title", Application.loadedLevelName);
		Play.Tap("StartButton");
		Play.Tap("BtnSpecial");
		Play.Tap("Purchase/BtnBuy");
		// The title has loaded twice in this run, but one buy still prints exactly one fail
		// message.
		Assert.Single(Engine.Output, l => l.Contains("AndroidMessage Fail"));
		Play.NoErrors();
	}
}
