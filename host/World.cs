// The host's world: starts the game on a data folder, runs frames, taps buttons and shows the screen (tests reuse it).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class World
{
	static bool registered;

	/// <summary>Debug mode: the GlobalDataController prefab's debug_mode, debug_log and debug_purchace ticks.</summary>
	public static bool debug;

	/// <summary>Starts afresh on dataDir: resets the engine, applies the settings and loads scene Load.</summary>
	public static void Start(string dataDir, bool offline = false, bool debug = false)
	{
		Engine.Reset();
		Directory.CreateDirectory(dataDir);
		Application.persistentDataPath = dataDir;
		Application.internetReachability = offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
		World.debug = debug;
		if (!registered) { Scenes.Register(); registered = true; }
		Engine.LoadLevelNow("Load");
	}

	/// <summary>Runs frames at the engine's fixed step for the given game time.</summary>
	public static void Wait(float seconds)
	{
		int frames = (int)System.Math.Round(seconds / Engine.step);
		for (int i = 0; i < frames && !Engine.quitRequested; i++) Engine.Frame();
	}

	/// <summary>Clicks the first active, enabled button whose object's path ends with name, then runs one frame.</summary>
	public static bool Tap(string name)
	{
		foreach (GameObject go in Matches(name))
		{
			UIButton b = go.GetComponent<UIButton>();
			if (b == null || !b.enabled || !b.isEnabled) continue;
			Input.mousePosition = ScreenPoint(go.transform.position);
			bool clicked = b.Click();
			Engine.Frame();
			return clicked;
		}
		Engine.Print("no button " + name);
		return false;
	}

	/// <summary>Sets a toggle (true/false) or an input's text.</summary>
	public static bool Set(string name, string value)
	{
		foreach (GameObject go in Matches(name))
		{
			UIToggle t = go.GetComponent<UIToggle>();
			if (t != null) { t.value = value.Trim().ToLowerInvariant() == "true"; return true; }
			UIInput i = go.GetComponent<UIInput>();
			if (i != null) { i.value = value; return true; }
		}
		Engine.Print("no toggle or input " + name);
		return false;
	}

	/// <summary>The scene's name, its active labels (path and text) and sprites (path, sprite name and screen position),
	/// active enabled buttons and, in Game1, the placed items with their screen positions.</summary>
	public static string Show()
	{
		StringBuilder sb = new StringBuilder("scene " + Application.loadedLevelName + "\n");
		List<string> buttons = new List<string>(), pieces = new List<string>();
		foreach (GameObject go in Active())
		{
			UILabel l = go.GetComponent<UILabel>();
			if (l != null) sb.Append("  " + PathOf(go) + " = " + (l.text ?? "").Replace("\n", "\\n") + "\n");
			UISprite sp = go.GetComponent<UISprite>();
			if (sp != null && !string.IsNullOrEmpty(sp.spriteName)) sb.Append("  " + PathOf(go) + " = sprite " + sp.spriteName + " " + Pixels(go) + "\n");
			if (go.GetComponent<PieceControl>() != null) { pieces.Add(go.name + " " + Pixels(go)); continue; }
			UIButton b = go.GetComponent<UIButton>();
			if (b != null && b.enabled && b.isEnabled) buttons.Add(go.name);
		}
		sb.Append("buttons: " + string.Join(", ", buttons) + "\n");
		if (Application.loadedLevelName == "Game1") sb.Append("items: " + string.Join(", ", pieces) + "\n");
		return sb.ToString();
	}

	/// <summary>Sends OnApplicationPause to every behaviour.</summary>
	public static void Pause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }

	/// <summary>The first object whose path is nameOrPath or ends with "/nameOrPath", active ones first.</summary>
	public static GameObject Find(string nameOrPath)
	{
		return Matches(nameOrPath).FirstOrDefault() ?? All(nameOrPath).FirstOrDefault();
	}

	/// <summary>The object's path from its root, "A/B/C".</summary>
	public static string PathOf(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.gameObject.name + "/" + path;
		return path;
	}

	static IEnumerable<GameObject> Active() { return Engine.AllObjects.Where(go => go.activeInHierarchy).ToList(); }

	static IEnumerable<GameObject> All(string name)
	{
		return Engine.AllObjects.Where(go => { string p = PathOf(go); return p == name || p.EndsWith("/" + name); }).ToList();
	}

	static IEnumerable<GameObject> Matches(string name) { return All(name).Where(go => go.activeInHierarchy); }

	static string Pixels(GameObject go)
	{
		Vector3 p = ScreenPoint(go.transform.position);
		return "(" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.y) + ")";
	}

	// Screen pixels of a world point: the inverse of Camera.ScreenToWorldPoint on the UI-root camera.
	static Vector3 ScreenPoint(Vector3 world)
	{
		GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
		Vector3 c = cam != null ? cam.transform.position : Vector3.zero;
		float s = cam != null ? cam.transform.lossyScale.x : Scenes.UI_SCALE;
		return new Vector3((world.x - c.x) / s + Screen.width / 2f, (world.y - c.y) / s + Screen.height / 2f, 0f);
	}
}
