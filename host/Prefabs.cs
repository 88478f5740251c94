// The prefab builders: the objects each prefab field of the scripts takes, as the prefab files would hold them.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Scenes;

/// <summary>
/// Builds each prefab object on its first request and gives the cached object to later callers.
/// Builders can call one another, as GlobalDataController does to fill four of its fields.
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// Each field holds the object its builder last returned. P fills the field on first use and
	/// reuses it while it is not null.
	/// </summary>
	static GameObject globalData, popUp, fade, option, adGameFeat, gameCenter, piece, effect01, effect02, effect03, effect05;

	// One stand-in prefab per name, made again if an engine reset destroyed it.
	static GameObject P(ref GameObject cached, string name, Func<GameObject> build)
	{
		// The build delegate is handed on only when the cache is empty. Child prefabs built inside
		// a builder, such as PopUpController inside GlobalDataController, come from their own
		// caches and are shared rather than duplicated.
		if (cached == null) cached = GameObject.Prefab(name, build);
		return cached;
	}

	public static GameObject GlobalDataController()
	{
		return P(ref globalData, "GlobalDataController", () =>
		{
			// A root object without a parent. MessageControl.Awake finds it by the tag set next
			// and reads GlobalDataControl, DataLoadManager and ImageControl from it, so all three
			// components must stay on this one object.
			GameObject go = Make("GlobalDataController", null);
			go.tag = "GlobalDataControl";
			GlobalDataControl g = go.AddComponent<GlobalDataControl>();
			g.popupCtrl_prefab = PopUpController();
			g.fadeCtrl_prefab = FadeController();
			g.OpCtrl_prefab = OptionController();
			g.GameFeat_prefab = AdGameFeat();
			// All three flags copy World.debug as it is when this prefab is built. A later change
			// of World.debug does not reach the cached prefab.
			g.debug_mode = g.debug_log = g.debug_purchace = World.debug;
			go.AddComponent<RankManager>();
			SoundManager s = go.AddComponent<SoundManager>();
			// BGM clips are 60 seconds long and sound effects 1 second.
			s.BGM = Clips<SOUND_BGM>(60f);
			s.SE = Clips<SOUND_SE>(1f);
			go.AddComponent<DataLoadManager>();
			ImageControl i = go.AddComponent<ImageControl>();
			// Every sprite in an atlas gets the same size: 400 by 800 in the two chatlas sets and
			// 300 by 600 in otatlas.
			i.chatlas1 = Atlas("chatlas1", 400, 800, "ch010", "ch011", "ch012", "ch013", "ch014", "ch015", "ch016");
			i.chatlas2 = Atlas("chatlas2", 400, 800, "ch020", "ch021", "ch022", "ch023", "ch024", "ch025", "ch026");
			i.otatlas = Atlas("otatlas", 300, 600, "ch101", "ch105", "ch106", "ch107", "ch108");
			return go;
		});
	}

	// Silent placeholder clips, one per enum value from 0 up (NONE is -1), with a length.
	static AudioClip[] Clips<E>(float length) where E : Enum
	{
		List<AudioClip> clips = new List<AudioClip>();
		// Values below zero are skipped, so NONE gets no clip. Each clip is named after its enum
		// value in lower case.
		foreach (E e in Enum.GetValues(typeof(E)))
			if (Convert.ToInt32(e) >= 0) clips.Add(new AudioClip(e.ToString().ToLowerInvariant(), length));
		return clips.ToArray();
	}

	static UIAtlas Atlas(string name, int width, int height, params string[] sprites)
	{
		// An atlas is an asset: a prefab object holding the UIAtlas, never put in a scene.
		UIAtlas atlas = GameObject.Prefab(name, null).AddComponent<UIAtlas>();
		atlas.spriteList = new List<UISpriteData>();
		// Only the names differ between sprites of one atlas.
		foreach (string s in sprites) atlas.spriteList.Add(new UISpriteData { name = s, width = width, height = height });
		return atlas;
	}

	public static GameObject PopUpController()
	{
		return P(ref popUp, "PopUpController", () =>
		{
			GameObject go = Make("PopUpController", null);
			PopUpControl p = go.AddComponent<PopUpControl>();
			Label("Message", go);
			// Three slots in left, centre and right order, each button with its own child named
			// Label.
			p.Button = new Transform[3];
			string[] names = { "LeftButton", "CenterButton", "RightButton" };
			for (int i = 0; i < 3; i++)
			{
				GameObject b = Button(names[i], go);
				Label("Label", b);
				p.Button[i] = b.transform;
			}
			return go;
		});
	}

	public static GameObject FadeController()
	{
		return P(ref fade, "FadeController", () =>
		{
			// FadeManager sits on the root, and the only child, Filter, carries the UISprite.
			GameObject go = Make("FadeController", null, typeof(FadeManager));
			Make("Filter", go, typeof(UISprite));
			return go;
		});
	}

	public static GameObject OptionController()
	{
		return P(ref option, "OptionController", () =>
		{
			GameObject go = Make("OptionController", null);
			OptionControl o = go.AddComponent<OptionControl>();
			o.soundButton = Button("soundButton", go);
			o.soundStatus = Label("soundStatus", go);
			o.backButton = Button("backButton", go);
			o.homeButton = Button("homeButton", go);
			o.initButton = Button("initButton", go);
			o.exitButton = Button("exitButton", go);
			o.facebookButton = Button("facebookButton", go);
			o.twitterButton = Button("twitterButton", go);
			o.lineButton = Button("lineButton", go);
			o.achvButton = Button("achvButton", go);
			// gameCButton is the only button here that also carries a UISprite and a Label child
			// of its own, apart from the separate gameCLabel.
			o.gameCButton = Button("gameCButton", go, typeof(UISprite));
			Label("Label", o.gameCButton);
			o.gameCLabel = Label("gameCLabel", go);
			o.point = new GameObject[4];
			// The labels are named point0 to point3 and fill o.point in index order.
			for (int i = 0; i < 4; i++) o.point[i] = Label("point" + i, go);
			o.backGround = Make("backGround", go, typeof(UITexture));
			return go;
		});
	}

	public static GameObject AdGameFeat()
	{
		return P(ref adGameFeat, "AdGameFeat", () =>
		{
			GameObject go = Make("AdGameFeat", null, typeof(GameFeatObserver));
			Button("BtnList", go);
			// Banner is a button that also shows a texture, while BtnList is a plain button.
			Button("Banner", go, typeof(UITexture));
			return go;
		});
	}

	public static GameObject GameCenterController()
	{
		return P(ref gameCenter, "GameCenterController", () => Make("GameCenterController", null, typeof(GameCenterControl)));
	}

	// Game1's item to find: a tap on it runs PieceControl.TouchToPiece.
	public static GameObject Piece()
	{
		return P(ref piece, "Piece", () =>
		{
			GameObject go = Make("Piece", null, typeof(UISprite), typeof(UIButton), typeof(TweenColor), typeof(CircleCollider2D), typeof(PieceControl));
			// EventDelegate.Set replaces the click list, so TouchToPiece is the only click
			// handler. CircleCollider2D gives the button a shape to be hit.
			EventDelegate.Set(go.GetComponent<UIButton>().onClick, go.GetComponent<PieceControl>().TouchToPiece);
			// The colour tween lasts one second, with its colours left at their defaults.
			go.GetComponent<TweenColor>().duration = 1f;
			return go;
		});
	}

	// Tap pointer: grows and fades out in half a second, then removes itself.
	public static GameObject Effect01()
	{
		return P(ref effect01, "Effect_01", () =>
		{
			GameObject go = Make("Effect_01", null, typeof(UISprite), typeof(TweenScale), typeof(TweenColor), typeof(Effect_01));
			TweenScale s = go.GetComponent<TweenScale>();
			s.duration = 0.5f; s.from = new Vector3(1f, 1f, 1f); s.to = new Vector3(2f, 2f, 1f);
			TweenColor c = go.GetComponent<TweenColor>();
			c.duration = 0.5f; c.from = new Color(1f, 1f, 1f, 1f); c.to = new Color(1f, 1f, 1f, 0f);
			// Only the colour tween's end is hooked. This works because both tweens last 0.5 s; a
			// longer scale tween would still be running when endPointer is called.
			EventDelegate.Set(c.onFinished, go.GetComponent<Effect_01>().endPointer);
			return go;
		});
	}

	// Score label: rises and fades for a second (the script sets position and colours), then removes itself.
	public static GameObject Effect02()
	{
		return P(ref effect02, "Effect_02", () =>
		{
			GameObject go = Make("Effect_02", null, typeof(UILabel), typeof(TweenPosition), typeof(TweenColor), typeof(TweenScale), typeof(Effect_02));
			go.GetComponent<TweenPosition>().duration = 1f;
			TweenColor c = go.GetComponent<TweenColor>();
			c.duration = 1f;
			EventDelegate.Set(c.onFinished, go.GetComponent<Effect_02>().endLabel);
			TweenScale s = go.GetComponent<TweenScale>();
			// The pop from half size to full size takes 0.3 s, well inside the 1 s colour tween
			// whose end calls endLabel.
			s.duration = 0.3f; s.from = new Vector3(0.5f, 0.5f, 1f); s.to = new Vector3(1f, 1f, 1f);
			return go;
		});
	}

	public static GameObject Effect03()
	{
		// A particle system and its script on one root object, with no settings changed here.
		return P(ref effect03, "Effect_03", () => Make("Effect_03", null, typeof(ParticleSystem), typeof(Effect_03)));
	}

	public static GameObject Effect05()
	{
		return P(ref effect05, "Effect_05", () =>
		{
			GameObject go = Make("Effect_05", null, typeof(UISprite), typeof(Effect_05));
			// Only the sprite name is set; atlas and size stay as the component starts them.
			go.GetComponent<UISprite>().spriteName = "shine";
			return go;
		});
	}
}
