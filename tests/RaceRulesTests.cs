/*
 * Checks the rules of a race: lap counting, ranking, the finish, and the results screen. Some
 * tests drive real laps with Play.DriveThreeLaps. Others call OnTriggerEnter on the player's
 * Vehicle with colliders from game_manager_script.checkpoints, and cp[1], cp[2], cp[0] in that
 * order make one lap. Play.Finish completes an opponent's laps the same way. The results table is
 * read from the show output through Play.Column.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceRulesTests
{
	[Fact]
	public void ThreeLapsEndTheRaceWithRankMedalAndTheResultsTable()
	{
		string printed = Play.Race(seconds: 20) + Play.DriveThreeLaps();
		// lapNum ends one past the last lap, so 4 after three laps.
		Assert.Equal(4, game_manager_script.lapNum);
		// The player's truckClass is the last entry of truckArray.
		truckClass ann = game_manager_script.truckArray.Last();
		// An opponent finishes just behind and passes the player's slowed truck.
		var ia = Engine.Behaviours().OfType<vehicleia>().First();
		Play.Finish(ia);
		ia.transform.position = GameObject.FindWithTag("Player").transform.TransformPoint(new Vector3(0, 0, 30));
		string shown = Play.Do("wait 3", "show");
		// The rank line gives the player's final place from 1 to 6; only places 1 to 3 also show a
		// medal panel, so rank 2 adds med2.
		int rank = int.Parse(System.Text.RegularExpressions.Regex.Match(shown, "rank: ([1-6])\n").Groups[1].Value);
		Assert.Contains("Name: Ann\n", shown);
		Assert.Contains("on: race" + (rank <= 3 ? ", med" + rank : "") + ", endPanel\n", shown);
		// The stored score is the player's total time, and bestLap equals the shortest of the
		// three lap timers to one decimal.
		Assert.Equal(ann.totalTime, scene_manager_script.score);
		Assert.Equal(new[] { game_manager_script.lap1, game_manager_script.lap2, game_manager_script.lap3 }.Min(), ann.bestLap, 1);
		shown = Play.Do("wait 5.1", "show");
		printed += shown;
		Assert.Contains("LoadLevel GUI_fin 2", shown);
		// Unfinished times show as ---; mapping them to 9, above any leading digit, lets an
		// ordinal sort put them last, so the check means the column runs from fastest to slowest.
		string[] times = Play.Column(shown, 3).Select(t => t == "---" ? "9" : t).ToArray();
		Assert.Equal(times.OrderBy(t => t, System.StringComparer.Ordinal), times);
		int place = System.Array.IndexOf(Play.Column(shown, 1), "Ann") + 1;
		// The pattern's 0[01] minutes means the player's own time is a finished one under two
		// minutes.
		Assert.Matches("0[01]' [0-5][0-9]'' [0-9]{3}", Play.Column(shown, 3)[place - 1]);
		Assert.Equal(place, rank);
		// The highlighted row, sel plus a number, matches the player's place in the table.
		Assert.Contains("on: sel" + place + ", menuClassement\n", shown);
		Assert.DoesNotContain("Exception", printed);
	}

	[Fact]
	public void SuspendingAsTheTruckCrossesTheLineLoadsTheResultsOnce()
	{
		string printed = Play.Race(seconds: 20);
		var truck = GameObject.FindWithTag("Player").GetComponent<Vehicle>();
		Collider[] cp = game_manager_script.checkpoints;
		for (int lap = 1; lap <= 3; lap++)
		{
			truck.OnTriggerEnter(cp[1]);
			truck.OnTriggerEnter(cp[2]);
			// On the third lap, suspend comes just before the finish-line trigger, and the results
			// level must still load exactly once.
			if (lap == 3) printed += Play.Do("suspend");
			truck.OnTriggerEnter(cp[0]);
		}
		printed += Play.Do("wait 9", "show");
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(printed, "LoadLevel GUI_fin 2"));
		Assert.Contains("Ann", Play.Column(printed, 1));
		Assert.DoesNotContain("Exception", printed);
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
		// Jumping from cp[2] to the line without cp[1] does not count a lap.
		Assert.Equal(lap, truck.truckClassReference.lap);
		truck.OnTriggerEnter(cp[1]);
		truck.OnTriggerEnter(cp[2]);
		truck.OnTriggerEnter(cp[0]);
		Assert.Equal(lap + 1, truck.truckClassReference.lap);
		Assert.Equal(laps + 1, game_manager_script.lapNum);
		// Finishing the first lap stores lap1 and resets the lap timer to 0.
		Assert.True(game_manager_script.lap1 > 0 && game_manager_script.lapTimer == 0);
		// On a track of four checkpoints a lap takes all four; one passed again is let be.
		game_manager_script.checkpoints = cp.Append(new GameObject("cp4").AddComponent<BoxCollider>()).ToArray();
		foreach (int i in new[] { 1, 2, 1, 0 }) truck.OnTriggerEnter(game_manager_script.checkpoints[i]);
		Assert.Equal(lap + 1, truck.truckClassReference.lap);
		// This sequence passes the added fourth checkpoint and then the line, so the lap now
		// counts.
		foreach (int i in new[] { 3, 1, 0 }) truck.OnTriggerEnter(game_manager_script.checkpoints[i]);
		Assert.Equal(lap + 2, truck.truckClassReference.lap);
	}

	[Fact]
	public void OpponentsTimeShowsAsUnfinishedUntilTheirLastLap()
	{
		Play.Race(seconds: 30);
		var ia = Engine.Behaviours().OfType<vehicleia>().First();
		// An opponent that has not finished has a totalTime above 3000, which the results show as
		// ---; the player's time stays below that.
		Assert.All(game_manager_script.truckArray.Take(5), t => Assert.True(t.totalTime > 3000));
		Assert.True(game_manager_script.truckArray.Last().totalTime < 3000);
		Play.Finish(ia);
		Play.Do("wait 0.02");
		float time = ia.truckClassReference.totalTime;
		// Once finished, the opponent's time is fixed between 10 and 30 s and is unchanged a
		// second later.
		Assert.InRange(time, 10, 30);
		Play.Do("wait 1");
		Assert.Equal(time, ia.truckClassReference.totalTime);
	}

	[Fact]
	public void RanksGoByLapThenWaypointThenDistance()
	{
		Play.Boot();
		var game = new GameObject("game").AddComponent<game_manager_script>();
		game_manager_script.waypoints = new Transform[10];
		truckClass Truck(int lap, int point, float dist) => new truckClass { lap = lap, curvePoint = point, curvePointDist = dist };
		// Given as (lap, waypoint, distance), lap 2 ranks first and waypoint 7 second; the two
		// trucks at waypoint 5 rank by distance, with 2 ahead of 3, which gives ranks 4, 1, 3, 2.
		game_manager_script.truckArray = new[] { Truck(1, 5, 3), Truck(2, 1, 9), Truck(1, 5, 2), Truck(1, 7, 9) };
		game.playerTruckClass = game_manager_script.truckArray[0];
		game.computeRanks();
		Assert.Equal(new[] { 4, 1, 3, 2 }, game_manager_script.truckArray.Select(t => t.rank));
		game_manager_script.truckArray[1].curvePoint = 9;
		game_manager_script.truckArray[0].lap = 3;
		game.computeRanks();
		// After the lap and waypoint changes, a second computeRanks still gives the same ranks.
		Assert.Equal(new[] { 4, 1, 3, 2 }, game_manager_script.truckArray.Select(t => t.rank));
	}
}
