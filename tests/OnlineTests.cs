// Jobs 8, 9 and 12: achievements reported and reset, the ad banner per screen and the house banner, share addresses and the offline notice.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class OnlineTests
{
	/// <summary>
	/// Clearing scene 1 reports its easy achievement at 100. Losing scene 2 reports the ending's
	/// achievement, and scene 2's own achievement is never reported.
	/// </summary>
	[Fact]
	public void ASceneClearAndAnEndingReportTheirAchievementsAndInitialiseResetsThem()
	{
		Play.ToTitle();
		Play.ToSearch();
		ProgressTests.ClearSearch();
		Assert.True(Play.Printed("ReportProgress ach_scene01_easy 100"));
		Play.PageOn("Game1");
		ProgressTests.LoseSearch();
		Assert.True(Play.Printed("ReportProgress ach_end01 100"));
		Assert.False(Play.Printed("ReportProgress ach_scene02_easy"));

		// Menu, initialise, then LeftButton confirms. That returns the game to Title and reports
		// each achievement earned so far again, now at 0.
		Play.Tap("menuButton");
		Play.Tap("initButton");
		Play.Tap("LeftButton", 2);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.True(Play.Printed("ReportProgress ach_scene01_easy 0"));
		Assert.True(Play.Printed("ReportProgress ach_end01 0"));
		Play.NoErrors();
	}

	[Fact]
	public void TheHouseBannerFromTheAdFileShowsOnTheTitleAndHidesInPlay()
	{
		byte[] png = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources/Texture/BG/bg010.png"));
		// Binding to port 0 lets the system choose a free port. The probe stops at once so that
		// the HttpListener can take that same port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HttpListener server = new HttpListener();
		// Any host name: through the proxy the requests name the ad server, not 127.0.0.1.
		server.Prefixes.Add("http://+:" + port + "/");
		server.Start();
		// On a background thread, the ad-file path gets four comma-separated fields, among them
		// the banner image address and the address opened on tap. The image path gets the PNG
		// bytes, and any other path gets an empty body.
		Task.Run(() =>
		{
			// Next returns null once the listener is stopped, which ends the loop. The loop's step
			// closes each response after its body has been written.
			for (HttpListenerContext c; (c = Next(server)) != null; c.Response.Close())
			{
				string path = c.Request.Url.AbsolutePath;
				byte[] body = path.EndsWith("/android2.php") ? Encoding.UTF8.GetBytes("true,http://ads.example/house.png,http://ads.example/house,false")
					: path == "/house.png" ? png : new byte[0];
				c.Response.OutputStream.Write(body);
			}
		});
		// The proxy variable sends the game's web requests to the local server. The finally block
		// clears it and stops the server even if ToTitle fails, so later tests start without it.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		try
		{
			Play.ToTitle();
		}
		finally
		{
			Environment.SetEnvironmentVariable("http_proxy", null);
			server.Stop();
		}
		// On the title the house banner replaces the button list, and its texture comes from the
		// served image.
		Assert.True(World.Find("AdGameFeat/Banner").activeInHierarchy);
		Assert.False(World.Find("AdGameFeat/BtnList").activeInHierarchy);
		Assert.NotNull(Play.Get<UITexture>("AdGameFeat/Banner").mainTexture);
		Play.Tap("Banner");
		Assert.True(Play.Printed("OpenURL http://ads.example/house"));

		Play.Tap("StartButton");
		Play.Tap("NewButton");
		Play.Tap("EasyButton", 4);
		Assert.Equal("Game0", Application.loadedLevelName);
		// Entering play hides the banner, and GlobalDataControl records that it is inactive.
		Assert.False(World.Find("AdGameFeat/Banner").activeInHierarchy);
		Assert.False(Play.Data().getAdBannerActive());
		Play.NoErrors();
	}

	static HttpListenerContext Next(HttpListener server)
	{
		// GetContext throws one of these once the listener is stopped or closed, and the serving
		// loop takes that as its end.
		try { return server.GetContext(); } catch (HttpListenerException) { return null; } catch (ObjectDisposedException) { return null; }
	}

	[Fact]
	public void EachShareButtonOpensItsServiceWithTheRecordsAndOfflineShowsTheNotice()
	{
		Play.ToTitle(OptionsTests.WithRecords());
		Play.Tap("OptionButton");
		// The high-score text that WithRecords stored, escaped as it must appear inside each share
		// address.
		string score = Uri.EscapeDataString("最高得点:4321点");
		foreach ((string button, string address) in new[] { ("facebookButton", "https://www.facebook.com/sharer/sharer.php?quote="),
			("twitterButton", "https://twitter.com/intent/tweet?text="), ("lineButton", "https://line.me/R/msg/text/?") })
		{
			Play.Tap(button);
			Assert.Contains(Engine.Output, l => l.StartsWith("OpenURL " + address) && l.Contains(score));
		}
		Play.NoErrors();

		// Offline, a share tap shows the not-connected notice and no OpenURL is printed at all.
		Play.ToTitle(offline: true);
		Play.Tap("OptionButton");
		Play.Tap("twitterButton");
		Assert.Equal("ネットワークに接続されていません", Play.Label("PopUpController/Message"));
		Assert.False(Play.Printed("OpenURL"));
		Play.NoErrors();
	}
}
