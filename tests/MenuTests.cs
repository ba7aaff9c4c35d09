/*
 * Checks the main menu by booting the game and feeding it commands: typing and validating a name,
 * pressing buttons, moving sliders and tilting. Named boots the game with a name entered and
 * returns everything printed; most tests start from it. The show command prints the active panels
 * as an on: line. The tests match that line with its trailing newline, so a longer list of panels
 * does not also match. Menu choices end up in static fields of scene_manager_script and in
 * PlayerPrefs, which the tests read directly.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Boot's output is joined with the command output, so callers can search both; 0.1 s passes
	/// between typing and pressing validName.
	/// </summary>
	static string Named(string name = "Ann") => Play.Boot() + Play.Do("type " + name, "wait 0.1", "press validName");

	[Fact]
	public void TypedNameIsValidatedWelcomedAndSaved()
	{
		string shown = Named() + Play.Do("show");
		Assert.Contains("msg: Welcome - Ann", shown);
		Assert.Contains("on: menuBase\n", shown);
		Assert.Equal("Ann", PlayerPrefs.GetString("Player Name"));
		Assert.Equal("Ann", scene_manager_script.player_name);
	}

	[Fact]
	public void EmptyNameLeavesTheNameScreenOpen()
	{
		Play.Boot();
		// Validating with nothing typed leaves menuName as the only active panel and writes no
		// name key.
		Assert.Contains("on: menuName\n", Play.Do("press validName", "wait 0.1", "show"));
		Assert.False(PlayerPrefs.HasKey("Player Name"));
	}

	[Fact]
	public void DecoNameForgetsTheSavedName()
	{
		Named();
		string shown = Play.Do("press decoName", "wait 0.1", "show");
		// Forgetting the name reloads the menu level, which shows as a printed LoadLevel line.
		Assert.Contains("LoadLevel GUI_menu 2", shown);
		Assert.Contains("on: menuName\n", shown);
		Assert.False(PlayerPrefs.HasKey("Player Name"));
	}

	[Fact]
	public void RaceSetupIsCarriedIntoTheGame()
	{
		Named();
		// Each race choice opens the next step: mode leads to tracks, a track to difficulty,
		// difficulty to trucks, and a truck to the start page.
		Assert.Contains("on: menuBase, trackPage, trackSelection\n", Play.Do("press togRace", "press raceSel", "show"));
		Assert.Contains("on: menuBase, trackPage, diffSelection\n", Play.Do("press trackSel2", "show"));
		Assert.Contains("on: menuBase, truckPage, truckSelection\n", Play.Do("press diffSel3", "show"));
		Assert.Contains("on: menuBase, truckPage, startPage\n", Play.Do("press truckSel2", "show"));
		// The menu truck model stays hidden while the setup pages are open.
		Assert.False(Play.Find("SPT_truck").active);
		// Race mode is stored as 2, with track 2, difficulty 3 and truck 2 as pressed.
		Assert.Equal((2, 2, 3, 2), (scene_manager_script.gameMode, scene_manager_script.track, scene_manager_script.diff, scene_manager_script.truck));
		Assert.Contains("LoadLevel game_manager", Play.Do("press loadGame", "wait 0.02"));
	}

	[Fact]
	public void SecondPressUndoesEachChoice()
	{
		Named();
		// A second press on training returns the mode to 0 and closes every page except menuBase.
		Play.Do("press togRace", "press trainingSel", "press trainingSel");
		Assert.Equal(0, scene_manager_script.gameMode);
		Assert.Contains("on: menuBase\n", Play.Do("show"));
		// Training skips difficulty, so picking a track goes straight to truck selection.
		Play.Do("press trainingSel", "press trackSel1");
		Assert.Contains("on: menuBase, truckPage, truckSelection\n", Play.Do("show"));
		Play.Do("press trackSel1");
		Assert.Equal(0, scene_manager_script.track);
		Assert.Contains("on: menuBase, trackPage, trackSelection\n", Play.Do("show"));
		Play.Do("press trackSel3", "press truckSel1", "press truckSel1");
		Assert.Equal(0, scene_manager_script.truck);
		Assert.Contains("on: menuBase, truckPage, truckSelection\n", Play.Do("show"));
		// Championship goes to difficulty with no track page and sets mode 3.
		Play.Do("press truckSel1", "press championSel");
		Assert.Equal(3, scene_manager_script.gameMode);
		Assert.Contains("on: menuBase, diffSelection\n", Play.Do("show"));
		Assert.Contains("on: menuBase, truckPage, startPage\n", Play.Do("press diffSel2", "press truckSel1", "show"));
		Assert.Equal(1, scene_manager_script.truck);
		Play.Do("press togRace");
		// Closing race setup shows the menu truck again.
		Assert.True(Play.Find("SPT_truck").active);
		Assert.Contains("on: menuBase, diffSelection\n", Play.Do("press togRace", "press championSel", "show"));
		Assert.Equal(3, scene_manager_script.gameMode);
	}

	[Fact]
	public void OptionSlidersSetSaveAndApplyTheVolumes()
	{
		Named();
		Assert.Contains("slider2 = 0.50", Play.Do("press togOpt", "show"));
		// Slider 2 set to 1.7 is saved as 1; reopening the options shows the saved values with two
		// decimals.
		Play.Do("slide slider1 0.8", "slide slider2 1.7", "slide slider3 0.1", "wait 0.02");
		Assert.Equal((0.8f, 1f, 0.1f), (PlayerPrefs.GetFloat("general"), PlayerPrefs.GetFloat("musique"), PlayerPrefs.GetFloat("fx")));
		Assert.Equal(0.1f, scene_manager_script.volumeFx);
		// The music source volume is compared with 0.8 to three decimals.
		Assert.Equal(0.8f, scene_manager_script.musiqueSource_S.volume, 3);
		Assert.Contains("slider1 = 0.80\n  slider2 = 1.00\n  slider3 = 0.10\n", Play.Do("press togOpt", "press togOpt", "show"));
	}

	[Fact]
	public void CreditsAndLinksCallThePage()
	{
		Named();
		Play.Do("press togCred");
		Assert.False(Play.Find("SPT_truck").active);
		// Each link button prints an ExternalCall to ouvrir; the first two are checked in order,
		// and one more uses the itms-apps scheme.
		string printed = Play.Do("press link1", "press link2", "press link3", "press link4", "press link5", "press togCred");
		// Closing the credits shows the menu truck again.
		Assert.Contains("ExternalCall ouvrir(http://corporate.northwind.example)\nExternalCall ouvrir(http://www.gamestudio.example)\n", printed);
		Assert.Contains("ExternalCall ouvrir(itms-apps://", printed);
		Assert.True(Play.Find("SPT_truck").active);
	}

	[Fact]
	public void BackdropScrollsAndWrapsTruckTiltsCameraFollows()
	{
		Named();
		// After 6.5 s at tilt 0.3, the two backdrop sprites sit near 2350 and 350 on screen, and
		// the menu truck rolls to 357 degrees, which is -3.
		Play.Do("tilt 0.3", "wait 6.5");
		Assert.InRange(Play.Get<PackedSprite>("spt1").screenPosition.x, 2300, 2400);
		Assert.InRange(Play.Get<PackedSprite>("spt2").screenPosition.x, 300, 400);
		Assert.Equal(-3, Play.Find("SPT_truck").transform.eulerAngles.z - 360, 1);
		Play.Do("tilt 0");
		Play.Find("SPT_truck").transform.position = new Vector3(10, 0, 0);
		Play.Do("wait 3");
		Transform cam = Play.Find("menuCamera").transform;
		// A dot product above 0.999 between the camera's forward and the direction to the moved
		// truck leaves at most about 2.6 degrees of error.
		Assert.True(Vector3.Dot(cam.forward, (new Vector3(10, 0, 0) - cam.position).normalized) > 0.999f);
		// With the tilt back at 0, the truck's roll returns to 0; the +180 modulo accepts both
		// 359.95 and 0.05.
		Assert.InRange((Play.Find("SPT_truck").transform.eulerAngles.z + 180) % 360, 179.9f, 180.1f);
	}
}
