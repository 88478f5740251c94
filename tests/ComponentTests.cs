/*
 * Checks game components under the stub engine. Tests that run the engine reset with Play.ToTitle,
 * build objects with Make, move game time with World.Wait, assert on colours, parents, destroyed
 * state or log lines, and end with Play.NoErrors. Piece places a scaled, rotated sprite with a
 * collider under a layer. The scale and Unix time tests use no engine state.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ComponentTests
{
	/// <summary>
	/// Parenting comes before SetActive. The stub's parent setter keeps world position, and every
	/// parent made here stays at the origin with scale 1, so children start at zero local values.
	/// </summary>
	static GameObject Make(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	[Fact]
	public void ButtonControlFiresItsCallbackAfterItsInterval()
	{
		Play.ToTitle();
		GameObject go = Make("Button");
		SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
		ButtonControl b = go.AddComponent<ButtonControl>();
		// Make left the object active, so this checks that adding ButtonControl hid it until
		// setButton.
		Assert.False(go.activeSelf);
		bool allow = false;
		List<int> pushed = new List<int>();
		// The first delegate decides whether a press counts; the second receives the id 7 when the
		// button fires.
		b.setButton(id => allow, id => { pushed.Add(id); return true; }, 7);
		Assert.True(go.activeSelf);

		Engine.Send(go, "OnMouseDown");
		World.Wait(0.5f);
		Assert.Empty(pushed);

		allow = true;
		Engine.Send(go, "OnMouseDown");
		// An allowed press calls back between 0.2 and 0.4 s later. At 0.2 s the sprite's blue
		// channel sits near half way.
		World.Wait(0.2f);
		Assert.Empty(pushed);
		Assert.InRange(sprite.color.b, 0.49f, 0.51f);
		World.Wait(0.2f);
		Assert.Equal(new[] { 7 }, pushed);
		World.Wait(0.1f);
		// By 0.5 s the colour is back at col_max, and one press never calls back twice.
		Assert.Equal(b.col_max, sprite.color);
		World.Wait(0.5f);
		Assert.Single(pushed);
		Play.NoErrors();
	}

	[Fact]
	public void FilterFlashesAndReturns()
	{
		Play.ToTitle();
		GameObject go = Make("filter");
		Material m = go.AddComponent<MeshRenderer>().material;
		FilterControl f = go.AddComponent<FilterControl>();

		Color blue = new Color(0f, 0f, 1f, 1f);
		f.startEffect();
		World.Wait(0.2f);
		// With default colours, 0.2 s in, red is full and alpha lies between 0.05 and 0.1.
		Assert.Equal(1f, m.color.r);
		Assert.InRange(m.color.a, 0.05f, 0.1f);
		f.startEffect(blue, blue);
		World.Wait(0.9f);
		Assert.Equal(f.col_max_def, m.color);

		f.startEffect(blue, blue);
		World.Wait(0.1f);
		Assert.Equal(1f, m.color.b);
		Assert.True(m.color.a > 0f);
		Play.NoErrors();
	}

	[Fact]
	public void EffectsEndAndRemoveThemselves()
	{
		Play.ToTitle();
		GameObject area = Make("EffectArea");
		// Each effect is expected to end up under this object. The stub's tag lookup only matches
		// active, undestroyed objects with this exact tag.
		area.tag = "EffectArea";
		GameObject e1 = (GameObject)Object.Instantiate(Prefabs.Effect01()), e2 = (GameObject)Object.Instantiate(Prefabs.Effect02());
		GameObject e3 = (GameObject)Object.Instantiate(Prefabs.Effect03()), e5 = (GameObject)Object.Instantiate(Prefabs.Effect05());
		e1.GetComponent<Effect_01>().startPointer(10, 20);
		e2.GetComponent<Effect_02>().startLabel("+100", 10, 20);
		e3.GetComponent<Effect_03>().startShine(10, 20);
		e5.GetComponent<Effect_05>().startShine(10, 20);
		// A found item's silhouette (Effect_04) fades and hides.
		GameObject item = Make("Item0");
		item.AddComponent<UISprite>();
		TweenColor fade = item.AddComponent<TweenColor>();
		fade.enabled = false;
		fade.duration = 0.5f;
		fade.to = new Color(1f, 1f, 1f, 0f);
		item.AddComponent<Effect_04>().startFadeOut();
		foreach (GameObject e in new[] { e1, e2, e3, e5 }) Assert.Same(area.transform, e.transform.parent);
		Assert.Equal("+100", e2.GetComponent<UILabel>().text);

		// Null checks rely on the stub's fake null for destroyed objects. e1 ends between 0.3 and
		// 0.7 s, e2 and e3 by 1.4 s, and e5 between 1.4 and 4.4 s, while the tagged parent stays.
		World.Wait(0.3f);
		Assert.True(e1 != null && item.activeSelf);
		World.Wait(0.4f);
		Assert.True(e1 == null && e2 != null && e3 != null);
		Assert.False(item.activeSelf);
		World.Wait(0.7f);
		Assert.True(e2 == null && e3 == null && e5 != null);
		World.Wait(3f);
		Assert.True(e5 == null);
		Assert.True(area != null);
		Play.NoErrors();
	}

	[Fact]
	public void ScalesFollowTheScreenAgainstTheReferenceLayout()
	{
		// The screen is 640x1136.
		GUIScale s = new GUIScale(320, 568);
		// Each factor is screen size over reference size: 640/320 and 1136/568 both give 2. The
		// (false, 284) case fits 1136/284 = 4, and a zero base gives 1 instead of a division.
		Assert.Equal(2f, s.scaleWidth);
		Assert.Equal(2f, s.scaleHeight);
		Assert.Equal(1f, new GUIScale().scaleHeight);
		Assert.Equal(4f, new GUIScale(false, 284).scaleBase);
		Assert.Equal(1f, new GUIScale(true, 0).scaleBase);
		// x and y scale by 640/320 = 2 and 1136/284 = 4, so 10, 20, 30, 40 become 20, 80, 60, 160.
		// The eight-argument form yields factors 2 and 0.5.
		RectScale r = new RectScale(10, 20, 30, 40, 320, 284);
		Assert.Equal(new[] { 20f, 80f, 60f, 160f }, new[] { r.rect.x, r.rect.y, r.rect.width, r.rect.height });
		r = new RectScale(10, 20, 30, 40, 640, 1136, 1280, 568);
		Assert.Equal(new[] { 20f, 10f, 60f, 20f }, new[] { r.x, r.y, r.w, r.h });
		Assert.Equal(20f, new FontSizeScale().size);
		Assert.Equal(40f, new FontSizeScale(20, true, 320).size);
	}

	[Fact]
	public void PlaceManagerLogsEachActivePieceInTabAndXmlForm()
	{
		Play.ToTitle();
		GameObject panel = Make("MainPanel");
		// The array is indexed [pattern 1..5, scene, layer], with pattern index 0 unused. Only
		// Pattern2, its Scene3 and layers other than 2 are active, so only p007 and p012 sit on a
		// fully active path.
		GameObject[,,] L = new GameObject[6, 10, 5];
		for (int j = 1; j <= 5; j++)
		{
			GameObject p = Make("Pattern" + j, panel, j == 2);
			for (int i = 0; i < 10; i++)
			{
				GameObject sc = Make("Scene" + i, p, i == 3);
				for (int u = 0; u < 5; u++) L[j, i, u] = Make("Layer" + u, sc, u != 2);
			}
		}
		CircleCollider2D small = Piece("p007", L[2, 3, 1], 0.4f), big = Piece("p012", L[2, 3, 1], 1f);
		Piece("p008", L[2, 3, 1], 1f).gameObject.SetActive(false);
		Piece("p009", L[2, 3, 2], 1f);
		Piece("p010", L[1, 3, 1], 1f);
		Piece("p011", L[2, 4, 1], 1f);
		foreach (bool xml in new[] { false, true })
		{
			PlaceManager pm = Make("PlaceManager").AddComponent<PlaceManager>();
			pm.MainPanel = panel;
			pm.xmlLog = xml;
		}
		World.Wait(0.1f);

		string tab = Engine.Output.Find(l => l.Contains("p007\t"));
		// 4 and 10 match the 0.4 and 1 scales times ten. 1.500 and -2.000 are the local position
		// and 30 is the z angle. In XML form the id drops the p and the zeros.
		Assert.Contains("■ Pattern2\n　 ▽ scene3\n　 　 ○p007\t4\t1\t50\t75\t1.500\t-2.000\t0\t0\t30\n　 　 ○p012\t10\t1\t50\t75\t1.500\t-2.000\t0\t0\t30\n", tab);
		Assert.Contains("○<item id=\"7\">7,4,1,50,75,1.500,-2.000,0,0,30</item>\n　 　 ○<item id=\"12\">12,10,1,", Engine.Output.Find(l => l.Contains("<item")));
		foreach (string hidden in new[] { "Pattern1", "scene4", "p008", "p009", "p010", "p011", "id=\"8\"" })
			Assert.DoesNotContain(hidden, string.Concat(Engine.Output));
		Assert.Equal(53.25f, small.radius, 3);
		Assert.Equal(42.6f, big.radius, 3);
		Play.NoErrors();
	}

	[Fact]
	public void UnixTimeCountsWholeSecondsOfTheSameInstantInAnyZone()
	{
		System.DateTime utc = new System.DateTime(2020, 1, 2, 3, 4, 5, 600, System.DateTimeKind.Utc);
		// 1577934245 counts whole seconds to 03:04:05 UTC, so the 600 ms are dropped. The
		// local-time form gives the same count, and converting back loses the milliseconds.
		long t = UnixTime.ToUnixTime(utc);
		Assert.Equal(1577934245L, t);
		Assert.Equal(t, UnixTime.ToUnixTime(utc.ToLocalTime()));
		Assert.Equal(utc.AddMilliseconds(-600), UnixTime.ToDateTime(t).ToUniversalTime());
	}

	static CircleCollider2D Piece(string name, GameObject layer, float scale)
	{
		GameObject go = Make(name, layer);
		go.transform.localScale = new Vector3(scale, scale, 1f);
		go.transform.localPosition = new Vector3(1.5f, -2f, 0f);
		go.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 30f));
		go.AddComponent<UISprite>().color = new Color(0.5f, 1f, 1f, 0.25f);
		return go.AddComponent<CircleCollider2D>();
	}
}
