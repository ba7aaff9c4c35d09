using System.Linq;
using UnityEngine;
using Xunit;

public class RaceRulesTests
{
	/// <summary>A race of mode 2 driven by tilt and the accelerate button until the player's three laps are done.</summary>
	static string DriveThreeLaps(string mode = "raceSel", int track = 1)
	{
		string printed = Play.Race(mode, track, seconds: 20) + Play.Do("tilt 0.07");
		for (int i = 0; i < 120 && game_manager_script.lapNum < game_manager_script.lapMax + 1; i++) printed += Play.Do("hold accelerate 1");
		return printed;
	}

	[Fact]
	public void ThreeLapsEndTheRaceWithRankMedalAndTheResultsTable()
	{
		DriveThreeLaps();
		Assert.Equal(4, game_manager_script.lapNum);
		truckClass ann = game_manager_script.truckArray.Last();
		Assert.Equal(1, ann.rank);
		Assert.Equal(1, game_manager_script.pos);
		string shown = Play.Do("wait 1", "show");
		Assert.Contains("rank: 1\n", shown);
		Assert.Contains("Name: Ann\n", shown);
		Assert.Contains("on: race, med1, endPanel\n", shown);
		Assert.Equal(ann.totalTime, scene_manager_script.score);
		Assert.Equal(new[] { game_manager_script.lap1, game_manager_script.lap2, game_manager_script.lap3 }.Min(), ann.bestLap, 1);
		shown = Play.Do("wait 7.1", "show");
		Assert.Contains("LoadLevel GUI_fin 2", shown);
		Assert.Contains("row1.1: Ann\n", shown);
		Assert.Matches("row1.3: 0[01]' [0-5][0-9]'' [0-9]{3}\n", shown);
		Assert.Contains("row6.3: ---\n", shown);
		Assert.Contains("on: sel1, menuClassement\n", shown);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CheckpointsCountALapOnlyInOrder()
	{
		Play.Race(seconds: 20);
		var truck = GameObject.FindWithTag("Player").GetComponent<Vehicle>();
		Collider[] cp = game_manager_script.checkpoints;
		int lap = truck.truckClassReference.lap, laps = game_manager_script.lapNum;
		Assert.Equal(1, lap);
		truck.OnTriggerEnter(cp[2]);
		truck.OnTriggerEnter(cp[0]);
		Assert.Equal(lap, truck.truckClassReference.lap);
		truck.OnTriggerEnter(cp[1]);
		truck.OnTriggerEnter(cp[2]);
		truck.OnTriggerEnter(cp[0]);
		Assert.Equal(lap + 1, truck.truckClassReference.lap);
		Assert.Equal(laps + 1, game_manager_script.lapNum);
		Assert.True(game_manager_script.lap1 > 0 && game_manager_script.lapTimer == 0);
	}

	[Fact]
	public void RanksGoByLapThenWaypointThenDistance()
	{
		Play.Boot();
		var game = new GameObject("game").AddComponent<game_manager_script>();
		game_manager_script.waypoints = new Transform[10];
		truckClass Truck(int lap, int point, float dist) => new truckClass { lap = lap, curvePoint = point, curvePointDist = dist };
		game_manager_script.truckArray = new[] { Truck(1, 5, 3), Truck(2, 1, 9), Truck(1, 5, 2), Truck(1, 7, 9) };
		game.playerTruckClass = game_manager_script.truckArray[0];
		game.computeRanks();
		Assert.Equal(new[] { 4, 1, 3, 2 }, game_manager_script.truckArray.Select(t => t.rank));
		Assert.Equal(4, game_manager_script.pos);
		game_manager_script.truckArray[1].curvePoint = 9;
		game_manager_script.truckArray[0].lap = 3;
		game.computeRanks();
		Assert.Equal(4, game_manager_script.pos);
	}
}
