/*
 * Checks that a fresh start passes the Load scene and reaches Title within five seconds, with a
 * StartButton and exactly one GlobalDataControl and one PopUpControl object.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheHostStartsPastTheLoadingScreenToTheTitle()
	{
		Play.Start();
		Assert.Equal("Load", Application.loadedLevelName);
		World.Wait(5);

		Assert.Equal("Title", Application.loadedLevelName);
		Assert.NotNull(World.Find("Top/StartButton").GetComponent<UIButton>());
		Assert.Single(Engine.AllObjects, go => go.GetComponent<GlobalDataControl>() != null);
		Assert.Single(Engine.AllObjects, go => go.GetComponent<PopUpControl>() != null);
		Play.NoErrors();
	}
}
