// The scene builders: the objects, names, tags, components and field values of each scene (shared/SCENES.md).
using System;
using UnityEngine;

/// <summary>
/// Builds every scene in code from the helpers below. Prefabs imports these helpers with using
/// static and builds its prefabs with them.
/// </summary>
public static class Scenes
{
	/// <summary>NGUI's root scale: 1136 pixels are two world units.</summary>
	public const float UI_SCALE = 2f / 1136f;

	public static void Register()
	{
		// World.Start calls Register once, guarded by a flag, and then loads Load.
		Engine.RegisterScene("Load", Load);
		Engine.RegisterScene("Title", Title);
		Engine.RegisterScene("Game0", Game0);
		Engine.RegisterScene("Game1", Game1);
		Engine.RegisterScene("Game2", Game2);
	}

	// ---- helpers ----

	/// <summary>A new object under parent (local position 0, local scale 1) with the given components.</summary>
	public static GameObject Make(string name, GameObject parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		// Assigning transform.parent keeps the world position. The local position and scale are
		// therefore reset afterwards, so the child sits at its parent's origin at its parent's
		// scale. Root objects keep the defaults of a new object.
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		// Components are added in the order given. For example, Piece gets UISprite, UIButton,
		// TweenColor, CircleCollider2D and then PieceControl.
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static GameObject Button(string name, GameObject parent, params Type[] more)
	{
		// The extra types are added before UIButton, so Button("Banner", go, typeof(UITexture))
		// carries the texture first.
		GameObject go = Make(name, parent, more);
		go.AddComponent<UIButton>();
		return go;
	}

	public static GameObject Label(string name, GameObject parent) { return Make(name, parent, typeof(UILabel)); }

	/// <summary>
	/// Returns its argument, so a call can wrap a Make, as in Inactive(Make(...)).
	/// </summary>
	public static GameObject Inactive(GameObject go) { go.SetActive(false); return go; }

	/// <summary>The descendant at path "A/B" under go.</summary>
	public static GameObject At(GameObject go, string path)
	{
		// Each segment is one FindChild step from the current object. A name that is not found
		// makes FindChild return null, and reading gameObject then throws, so every path must
		// match names built earlier.
		foreach (string n in path.Split('/')) go = go.transform.FindChild(n).gameObject;
		return go;
	}

	/// <summary>Children prefix+from … prefix+to (numbers in format fmt, e.g. Scene01 or Item0), made by make(name, parent).</summary>
	public static GameObject[] Each(GameObject parent, string prefix, int from, int to, Func<string, GameObject, Type[], GameObject> make, string fmt = "00", params Type[] components)
	{
		// Both ends are inclusive and the result is indexed from 0. With the default format "00",
		// from 1 to 8 gives Scene01 to Scene08 in list[0] to list[7]. Layer with format "0" from 0
		// to 4 gives Layer0 to Layer4.
		GameObject[] list = new GameObject[to - from + 1];
		// Both Make and Button fit the make parameter, because their params Type[] is passed as
		// the plain array components.
		for (int i = from; i <= to; i++) list[i - from] = make(prefix + i.ToString(fmt), parent, components);
		return list;
	}

	/// <summary>The UI root: Main Camera (tag MainCamera) with NGUI's scale.</summary>
	static GameObject UiRoot()
	{
		// Every scene hangs its MainPanel under this root. World.ScreenPoint finds it by the
		// MainCamera tag to turn world positions into pixels.
		GameObject cam = Make("Main Camera", null, typeof(Camera));
		cam.tag = "MainCamera";
		// At 2/1136 per unit, a child 568 units from the root's centre is one world unit away.
		// World.ScreenPoint divides by this scale to get pixels back.
		cam.transform.localScale = new Vector3(UI_SCALE, UI_SCALE, UI_SCALE);
		return cam;
	}

	/// <summary>The tween as the prefab holds it: stopped until a script plays it, with its duration.</summary>
	static T Stopped<T>(GameObject go, float duration) where T : UITweener
	{
		// T must already be on go. GetComponent returns null otherwise, and setting duration would
		// throw. The tween is disabled so it does not play when the scene loads, and it is
		// returned so callers can set from and to.
		T t = go.GetComponent<T>();
		t.duration = duration;
		t.enabled = false;
		return t;
	}

	// ---- scenes ----

	static void Load()
	{
		GameObject panel = Make("MainPanel", UiRoot());
		Label("Dot", panel);
		// LoadControl sits on its own root object. Both controller prefabs come from Prefabs,
		// built on first use and cached after that.
		LoadControl c = Make("LoadControl", null).AddComponent<LoadControl>();
		c.MainPanel = panel;
		c.gblDtCtrl_prefab = Prefabs.GlobalDataController();
		c.GameCentCtrl_prefab = Prefabs.GameCenterController();
	}

	static void Title()
	{
		GameObject panel = Make("MainPanel", UiRoot());
		Make("BackGround", panel, typeof(UITexture));
		GameObject top = Make("Top", panel);
		GameObject startButton = Button("StartButton", top), optionButton = Button("OptionButton", top);
		GameObject level = Make("Level", panel);
		Label("Message", level);
		GameObject titleButton = Button("TitleButton", level);
		GameObject next = Make("Next", level);
		GameObject nextButton = Button("NextButton", next);
		Button("BtnDebug", level);
		Button("BtnSpecial", level);
		GameObject select = Make("PlaySelect", level);
		GameObject preview = Make("PreView", select);
		Make("Image", preview, typeof(UITexture));
		Make("ImageBase", preview);
		Label("Mode", preview);
		Label("Title", preview);
		GameObject newButton = Button("NewButton", select), continueButton = Button("ContinueButton", select);
		GameObject playNew = Make("PlayNew", level);
		GameObject easy = Button("EasyButton", playNew), normal = Button("NormalButton", playNew);
		GameObject hard = Button("HardButton", playNew), back = Button("ReturnButton", playNew);

		GameObject special = Make("Special", panel);
		// These five Special buttons are only created by name; no field here refers to them.
		foreach (string n in new[] { "BtnClose", "Title", "BtnEasy", "BtnNormal", "BtnHard" }) Button(n, special);
		// Eight, nine and ten buttons, named Scene01 upward, each set under its own mode object.
		Each(Make("EasyMode", special), "Scene", 1, 8, Button);
		Each(Make("NormalMode", special), "Scene", 1, 9, Button);
		Each(Make("HardMode", special), "Scene", 1, 10, Button);
		GameObject purchase = Make("Purchase", panel);
		Button("BtnBuy", purchase, typeof(UISprite));
		Button("BtnBack", purchase, typeof(UISprite));
		Button("BtnRestore", purchase);

		GameObject debugPanel = Make("Debug", panel);
		Button("Filter", debugPanel);
		// Debug holds Scene01 to Scene10 and End01 to End05 directly, plus End99.
		Each(debugPanel, "Scene", 1, 10, Button);
		Each(debugPanel, "End", 1, 5, Button);
		Button("End99", debugPanel);
		GameObject param = Make("Parameter", debugPanel);
		Label("Scene", param);
		// Debug also has a direct child named Filter, so the name Filter alone matches both
		// objects. A path such as Parameter/Filter picks this one, because World matches names by
		// path suffix.
		Button("Filter", param);
		Button("Button", param);
		GameObject mode = Make("Mode", param);
		foreach (string n in new[] { "Easy", "Normal", "Hard" }) Make(n, mode, typeof(UIToggle));
		GameObject game = Make("Game", param);
		foreach (string n in new[] { "Silhouette", "Text", "Anagram", "Light" }) Make(n, game, typeof(UIToggle));
		GameObject zoom = Make("Zoom", param);
		// The toggle shares its parent's name, so it is reached as Zoom/Zoom.
		Make("Zoom", zoom, typeof(UIToggle));
		Make("Count", zoom, typeof(UIInput));
		Make("Time", zoom, typeof(UIInput));
		Make("Pattern", param, typeof(UIInput));
		// Everything is built active and switched off here at the end. Each path is resolved by At
		// from MainPanel, so renaming a node above means changing these strings too. The Level
		// entry hides the whole level block, while Top stays visible.
		foreach (string n in new[] { "Level", "Level/Next", "Level/BtnDebug", "Level/BtnSpecial", "Level/PlaySelect/PreView/ImageBase",
			"Level/PlayNew", "Special", "Purchase", "Debug", "Debug/Parameter" }) Inactive(At(panel, n));

		// The controller gets the panel and ten buttons. The other nodes are reached only through
		// the panel and their names.
		TitleSceneControl c = Make("TitleSceneControl", null).AddComponent<TitleSceneControl>();
		c.MainPanel = panel;
		c.StartButton = startButton; c.OptionButton = optionButton; c.TitleButton = titleButton; c.NextButton = nextButton;
		c.NewButton = newButton; c.ContinueButton = continueButton;
		c.EasyButton = easy; c.NormalButton = normal; c.HardButton = hard; c.ReturnButton = back;
	}

	static void Game0()
	{
		GameObject panel = Make("MainPanel", UiRoot());
		GameObject bg = Make("BackGround", panel);
		// StoryScroll and MessageControl share one root object. StoryScroll gets the panel and the
		// six navigation buttons; MessageControl gets the labels, images and layers it draws.
		GameObject go = Make("StoryScroll", null);
		StoryScroll s = go.AddComponent<StoryScroll>();
		MessageControl m = go.AddComponent<MessageControl>();
		s.MainPanel = panel;
		// Layer0 to Layer4 under BackGround, each with a UITexture, in the index order of bgLayer.
		m.bgLayer = Each(bg, "Layer", 0, 4, Make, "0", typeof(UITexture));
		m.charaLeft = Make("charaLeft", panel, typeof(UISprite));
		m.charaRight = Make("charaRight", panel, typeof(UISprite));
		m.otherImg = new GameObject[3];
		// Three slots, otherImg0 to otherImg2, for the extra images of a page.
		for (int i = 0; i < 3; i++) m.otherImg[i] = Make("otherImg" + i, panel, typeof(UISprite));
		// MessageControl calls startEffect on this FilterControl for pages with efctFire set.
		m.filter = Make("filter", panel, typeof(MeshRenderer), typeof(FilterControl));
		m.nameLabel = Label("nameLabel", panel);
		m.messageLabel = Label("messageLabel", panel);
		s.playButton = Button("playButton", panel);
		s.firstButton = Button("firstButton", panel);
		s.prevButton = Button("prevButton", panel);
		s.nextButton = Button("nextButton", panel);
		s.skipButton = Button("skipButton", panel);
		s.menuButton = Button("menuButton", panel);
	}

	static void Game1()
	{
		GameObject panel = Make("MainPanel", UiRoot());
		// EffectArea gets a tag and no field refers to it.
		Make("EffectArea", panel).tag = "EffectArea";
		GameObject scroll = Make("LayerScroll", panel, typeof(UIScrollView), typeof(UIPanel));
		// Layer0 to Layer4 sit under Layers inside the scroll view. Each one gets a BackGround
		// child whose colour tween is stopped at 1 s.
		GameObject[] layers = Each(Make("Layers", scroll), "Layer", 0, 4, Make, "0");
		foreach (GameObject l in layers) Stopped<TweenColor>(Make("BackGround", l, typeof(UITexture), typeof(UIButton), typeof(TweenColor)), 1f);

		GameObject top = Make("TopMenu", panel);
		GameObject menuTxt = Label("menuTxt", top), modeTxt = Label("modeTxt", top);
		GameObject time = Make("time", top);
		GameObject timeLabel = Label("TimeLabel", time), timeBar = Make("TimeBar", time, typeof(UISprite));
		GameObject scoreLabel = Label("ScoreLabel", Make("score", top));
		GameObject comboLabel = Label("ComboLabel", Make("combo", top));
		GameObject shilhouette = Make("Shilhouette", top);
		// Six silhouette slots, Item0 to Item5, and below them four text slots, Item0 to Item3,
		// each tween prepared by Fade.
		foreach (GameObject i in Each(shilhouette, "Item", 0, 5, Make, "0", typeof(UISprite), typeof(TweenColor), typeof(Effect_04))) Fade(i);
		GameObject anagram = Make("TextAnagram", top);
		foreach (GameObject i in Each(anagram, "Item", 0, 3, Make, "0", typeof(UILabel), typeof(TweenColor), typeof(Effect_04))) Fade(i);

		GameObject under = Make("UnderMenu", panel);
		GameObject zoomButton = Button("zoomButton", under), actualButton = Button("actualButton", under);
		GameObject hintButton = Button("hintButton", under), optionButton = Button("optionButton", under);
		GameObject zoom = Make("zoom", under);
		GameObject zoomLabel = Label("ZoomLabel", zoom), zoomTime = Label("TimeLabel", zoom);

		GameObject filterNG = Make("filterNG", panel, typeof(UISprite), typeof(TweenColor));
		// The NG flash tween is stopped, with a duration of 0.3 s.
		Stopped<TweenColor>(filterNG, 0.3f);
		// The search light starts hidden, showing the sprite light.
		GameObject searchLight = Inactive(Make("SearchLight", panel, typeof(UISprite)));
		searchLight.GetComponent<UISprite>().spriteName = "light";
		GameObject otherObj = Inactive(Make("otherObj", panel, typeof(UISprite), typeof(TweenColor), typeof(TweenRotation), typeof(TweenScale)));
		// All three tweens of otherObj are stopped at one second.
		Stopped<TweenColor>(otherObj, 1f); Stopped<TweenRotation>(otherObj, 1f); Stopped<TweenScale>(otherObj, 1f);

		GameObject total = Make("TotalScore", panel);
		GameObject text = Make("Text", total);
		foreach (string n in new[] { "Clear", "Rank", "Time", "Score", "Combo", "Message" }) Label(n, text);
		Make("Character", total, typeof(UISprite));
		// Six result item slots, each hidden until a script shows it.
		foreach (GameObject i in Each(Make("Items", total), "Item", 0, 5, Make, "0", typeof(UISprite))) Inactive(i);
		GameObject nextButton = Button("nextButton", total), facebookButton = Button("facebookButton", total);
		GameObject twitterButton = Button("twitterButton", total), lineButton = Button("lineButton", total);
		// The result screen is hidden only after its children are built. The references taken
		// above still point at them.
		Inactive(total);

		// Each controller gets its own root object. GameControl receives their GameObjects, not
		// the components.
		ZoomControl z = Make("ZoomControl", null).AddComponent<ZoomControl>();
		z.ZoomArea = scroll; z.ZoomLabel = zoomLabel; z.TimeLabel = zoomTime; z.ZoomUpButton = zoomButton; z.ZoomActualButton = actualButton;
		TimeControl t = Make("TimeControl", null).AddComponent<TimeControl>();
		t.TimeLabel = timeLabel; t.TimeBar = timeBar;
		ScoreControl s = Make("ScoreControl", null).AddComponent<ScoreControl>();
		s.ScoreLabel = scoreLabel;
		ComboControl c = Make("ComboControl", null).AddComponent<ComboControl>();
		c.ComboLabel = comboLabel;

		GameObject gameObj = Make("GameControl", null);
		// GameControl is the only object here tagged GameController.
		gameObj.tag = "GameController";
		GameControl g = gameObj.AddComponent<GameControl>();
		PlayControl p = Make("PlayControl", null).AddComponent<PlayControl>();
		g.MainPanel = panel;
		g.zoomButton = zoomButton; g.actualButton = actualButton; g.hintButton = hintButton; g.optionButton = optionButton;
		g.nextButton = nextButton; g.facebookButton = facebookButton; g.twitterButton = twitterButton; g.lineButton = lineButton;
		g.timeControl = t.gameObject; g.scoreControl = s.gameObject; g.comboControl = c.gameObject;
		g.playControl = p.gameObject; g.zoomControl = z.gameObject;
		g.menuTxt = menuTxt; g.modeTxt = modeTxt;

		p.MainPanel = panel;
		p.Shilhouette = shilhouette;
		p.TextAnagram = anagram;
		p.Layer = layers;
		// A one-segment path: the BackGround child of Layer0 only.
		p.backGround = At(layers[0], "BackGround");
		p.filterNG = filterNG;
		p.SearchLight = searchLight;
		p.otherObj = otherObj;
		// The piece and effect prefabs are the cached objects from Prefabs, shared with any
		// earlier Game1 load while they exist.
		p.pieceObj = Prefabs.Piece();
		p.effe01_prefab = Prefabs.Effect01();
		p.effe02_prefab = Prefabs.Effect02();
		p.effe03_prefab = Prefabs.Effect03();
		p.effe05_prefab = Prefabs.Effect05();
	}

	// A found item's name or silhouette fades out in half a second (Effect_04).
	static void Fade(GameObject item)
	{
		// White, fading from alpha 1 to alpha 0 over half a second, and stopped until played.
		TweenColor t = Stopped<TweenColor>(item, 0.5f);
		t.from = new Color(1f, 1f, 1f, 1f);
		t.to = new Color(1f, 1f, 1f, 0f);
	}

	static void Game2()
	{
		GameObject panel = Make("MainPanel", UiRoot());
		GameObject total = Make("TotalScore", panel);
		Make("Items", total);
		GameObject text = Make("Text", total);
		foreach (string n in new[] { "Scene", "Clear", "Rank", "Time", "Score", "Combo", "Next", "Message" }) Label(n, text);
		// Game2's Scene label is built and then turned off. The other seven labels stay active
		// under the hidden TotalScore.
		Inactive(At(text, "Scene"));
		// Nests three levels: Background, then Title, then Label.
		Label("Label", Make("Title", Make("Background", total)));
		Make("Character", total, typeof(UISprite));
		GameObject nextButton = Button("nextButton", total), facebookButton = Button("facebookButton", total);
		GameObject twitterButton = Button("twitterButton", total), lineButton = Button("lineButton", total);
		FirstFinalControl f = Make("FirstFinalControl", null).AddComponent<FirstFinalControl>();
		f.MainPanel = panel;
		f.nextButton = nextButton; f.facebookButton = facebookButton; f.twitterButton = twitterButton; f.lineButton = lineButton;
		// As in Game1, the result block is hidden last, after FirstFinalControl holds its buttons.
		Inactive(total);
	}
}
