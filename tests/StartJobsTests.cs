using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The start: a new city with its HUD, moving around the map, leaving and coming back.
public class StartJobsTests
{
	[Fact]
	public void NewCityShowsItsHudWithTheStartResources()
	{
		var run = HostRun.Start("wait 14\nscreen\nquit\n");
		var screen = Shown.Screens(run.Output).Single();
		Assert.Contains(screen, s => s.Name == "Level_1b_castle");
		Assert.Contains(screen, s => s.Kind == "text" && s.Name == "300" && s.Y > 700);
		Assert.Contains(screen, s => s.Kind == "text" && s.Name == "1" && s.X < 60 && s.Y > 700);
		Assert.Contains(screen, s => s.Kind == "text" && s.Name == "10" && s.X > 600 && s.Y > 700);
		Assert.StartsWith("300}40}40}5}10}10}0}", run.Prefs["player_save"]);
		// Every scene, prefab and sprite that the start asks for is there.
		Assert.DoesNotContain("not found", run.Output);
	}

	[Fact]
	public void DraggingMovesTheMapAndTheWheelZooms()
	{
		// Last, zooming out at the map's right edge keeps the view inside the map: a drag to the edge
		// then moves nothing.
		var run = HostRun.Start("wait 14\nscreen\ndrag 600 300 500 250\nwait 2\nscreen\nwheel 1\nwait 2\nscreen\nwheel -1\nwheel -1\nwait 2\nscreen\n"
			+ "drag 900 400 100 400\nwait 1\nwheel -1\nwait 2\nscreen\ndrag 900 400 100 400\nwait 2\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Shown Castle(int i) => screens[i].Single(s => s.Name == "Level_1b_castle");
		float Span(int i) => Math.Abs(screens[i].Single(s => s.Name == "house_small").X - Castle(i).X);
		Assert.True(Castle(1).X < Castle(0).X - 50 && Castle(1).Y < Castle(0).Y - 25);
		Assert.True(Span(2) > Span(1));
		Assert.True(Span(3) < Span(2));
		Assert.Equal(Castle(4), Castle(5));
	}

	[Fact]
	public void LeavingWithTheBackKeySavesTheCityThatTheNextStartLoads()
	{
		var first = HostRun.Start("wait 25\nclick 452 354\nwait 7\nkey escape\nwait 1\nclick 412 268\nwait 2\n");
		string saved = first.Prefs["player_save"];
		Assert.StartsWith("310}", saved);
		var second = HostRun.Start("wait 14\nscreen\nquit\n", first.PrefsFile);
		var screen = Shown.Screens(second.Output).Single();
		Assert.Contains(screen, s => s.Kind == "text" && s.Name == "310" && s.Y > 700);
		Assert.Contains(screen, s => s.Name == "house_small" && s.X == 452 && s.Y == 354);
		Assert.StartsWith("310}", second.Prefs["player_save"]);
	}

	// The device profile picked from the screen at the start: a phone of 720 pixels at 4.6 inches
	// gets the phone layout, a tablet keeps the default one.
	[Fact]
	public void APhoneScreenGetsThePhoneLayoutAndATabletTheDefault()
	{
		int w = GJScreenCore.width, h = GJScreenCore.height;
		try
		{
			(Screen.width, Screen.height, Screen.dpi) = (1280, 720, 320);
			GJScreenCore.InitZoomScreenMode(1);
			Assert.Equal("iPhone/", new GamePreferences().GUI_SCENES_PATH);
			(Screen.width, Screen.height, Screen.dpi) = (1024, 768, 160);
			GJScreenCore.InitZoomScreenMode(1);
			Assert.Equal("", new GamePreferences().GUI_SCENES_PATH);
		}
		finally { (GJScreenCore.width, GJScreenCore.height) = (w, h); }
	}
}
