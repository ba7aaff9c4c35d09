/*
 * Checks how a race starts and what the in-race HUD, camera views and pause menu do. Each test
 * sets up a race through the menu with Play.Race and then steps time with Play.Do. Trucks returns
 * the GameObjects of the non-null entries in truckArray, where the five opponents come first and
 * the player last.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests
{
	static GameObject[] Trucks() => game_manager_script.truckArray.Where(t => t != null).Select(t => t.truck).ToArray();

	[Fact]
	public void RaceStartsWithFiveOpponentsCountdownAndHud()
	{
		string printed = Play.Race(truck: 2, seconds: 5);
		// The game level loads first, then the HUD and the scene of the chosen track, here scene_1
		// for track 1.
		Assert.Contains("LoadLevel game_manager\nLoadLevelAdditive gui_ingame 2\nLoadLevelAdditive scene_1", printed);
		Vector3 before = Play.Find("Main Camera").transform.position;
		Play.Do("wait 1");
		Assert.NotEqual(before, Play.Find("Main Camera").transform.position);
		Assert.True(scene_manager_script.loading_Static.active == false && Play.Find("fadePannel_S").active);
		Play.Do("key any 0.1", "wait 1");
		// The five opponent names come before the player's name, which is last.
		Assert.Equal(new[] { "Max", "Lea", "Tom", "Ines", "Hugo", "Ann" }, game_manager_script.truckArray.Select(t => t.Name));
		Assert.Equal(new Color(0, 0, 1), Trucks()[1].transform.Find("body/truck_body").renderer.material.color);
		// The player's truck uses the game's mat2 instance itself, not a copy.
		Assert.Same(Play.Script<game_manager_script>().mat2, Trucks()[5].transform.Find("truck_body").renderer.material);
		var panels = new System.Collections.Generic.List<string>();
		// Reads the on: line every 0.1 s for 8 s and records it only when it changes, so the
		// countdown appears as its distinct panels in order.
		for (int i = 0; i < 80; i++)
		{
			string on = Play.Do("wait 0.1", "show").Split('\n').First(l => l.StartsWith("on: "));
			if (panels.LastOrDefault() != on) panels.Add(on);
		}
		Assert.Equal(new[] { "on: ", "on: 3", "on: 2", "on: 1", "on: GO", "on: race" }, panels);
		Assert.True(Play.Script<game_manager_script>().soundStart2.isPlaying);
		string shown = Play.Do("show");
		Assert.Contains("PosMax: /6\n", shown);
		Assert.Contains("LapMax: /3\n", shown);
		// Right after GO the total time shows 0 to 2 seconds.
		Assert.Matches("TotalT: 00' 0[0-2]'' [0-9]{3}\n", shown);
		// The gam line shows a two-digit value from 10 to 99.
		Assert.Matches("gam: [1-9][0-9]\n", shown);
	}

	[Fact]
	public void TrainingSpawnsThePlayerAloneWithNoLapLimit()
	{
		string shown = Play.Race("trainingSel", track: 3, seconds: 20) + Play.Do("show");
		Assert.Contains("LoadLevelAdditive scene_3", shown);
		// Training spawns only the player's truck, and the lap limit shows as X.
		Assert.Single(Trucks());
		Assert.Contains("PosMax: /1\n", shown);
		Assert.Contains("Pos: P>1\n", shown);
		Assert.Contains("LapMax: /X\n", shown);
	}

	[Theory]
	[InlineData(1, 3, 3)]
	[InlineData(2, 2, 3)]
	[InlineData(3, 1, 2)]
	public void DifficultyGivesTheOpponentsTheirLevel(int diff, int low, int high)
	{
		Play.Race(diff: diff, seconds: 12);
		var levels = Engine.Behaviours().OfType<vehicleia>().Select(v => v.difficulty).ToList();
		Assert.Equal(5, levels.Count);
		Assert.All(levels, l => Assert.InRange(l, low, high));
	}

	[Fact]
	public void ViewSwitchesBetweenOutsideAndCockpit()
	{
		Play.Race(seconds: 20);
		GameObject player = GameObject.FindWithTag("Player");
		// The V key switches to internalCam, which shows the cockpit and hides the outer body.
		Assert.Contains("camera: cameraManager, internalCam", Play.Do("key V 0.1", "show"));
		Assert.True(player.transform.Find("cockpit").gameObject.active);
		Assert.False(player.transform.Find("truck_body").gameObject.active);
		Play.Do("tilt -0.3", "wait 0.5");
		// Holding tilt -0.3 for 0.5 s moves the steering wheel's steer animation past halfway.
		Assert.True(player.transform.Find("cockpit/steering_wheel").GetComponent<Animation>()["steer"].normalizedTime > 0.5f);
		Assert.Contains("camera: cameraManager, SmoothFollow", Play.Do("press vueBt", "wait 0.1", "show"));
		Assert.True(player.transform.Find("truck_body").gameObject.active);
	}

	[Fact]
	public void PauseStopsTimeAndResumesOnlyTheSoundsThatWerePlaying()
	{
		Play.Race(seconds: 3);
		// A quick pause and resume by key, then 20 s of play, must print no exception and end in
		// the race view.
		string printed = Play.Do("key P 0.1", "wait 1", "key P 0.1", "wait 20", "show");
		Assert.DoesNotContain("Exception", printed);
		Assert.Contains("on: race\n", printed);
		var game = Play.Script<game_manager_script>();
		AudioSource silent = game.soundStart2;
		// This sound is stopped before pausing, so after resume it must stay silent while a sound
		// that was playing restarts.
		silent.Stop();
		string shown = Play.Do("key P 0.1", "show");
		Assert.Equal(0, Time.timeScale);
		Assert.Contains("pauseMenu", shown);
		Assert.False(game.soundStart1.isPlaying);
		float time = Time.time;
		Play.Do("wait 1");
		// With timeScale 0, game time does not move during a one-second wait.
		Assert.Equal(time, Time.time);
		Play.Do("press resume", "wait 0.1");
		Assert.Equal(1, Time.timeScale);
		// After resume, a 0.1 s wait advances Time.time by 0.05 to 0.1 s.
		Assert.InRange(Time.time - time, 0.05f, 0.1f);
		Assert.True(game.soundStart1.isPlaying);
		Assert.False(silent.isPlaying);
		// Suspending pauses the game too, and pauseBt resumes it.
		Play.Do("suspend", "wait 0.1");
		Assert.Equal(0, Time.timeScale);
		Play.Do("press pauseBt", "wait 0.1");
		Assert.Equal(1, Time.timeScale);
		Assert.Contains("LoadLevel game_manager", Play.Do("press restart", "wait 0.1"));
		// After 14 more seconds, exit returns to the menu level.
		Assert.Contains("LoadLevel GUI_menu 2", Play.Do("wait 14", "press exit", "wait 0.3"));
	}
}
