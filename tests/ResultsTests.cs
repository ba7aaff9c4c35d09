/*
 * Checks the results screen, the mail form, score upload and the leaderboard against a
 * ScoreServer. Results boots the game, names the player and opens the results level without
 * running a race, so track, name and score are set by hand. Mail saves an address in PlayerPrefs,
 * presses through the mail form and presses submit again, and returns everything printed. Tests
 * that need their own server declare it with using, so it is disposed at the end. Setting
 * scene_manager_script.scoreServer redirects later requests to another server.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ResultsTests
{
	/// <summary>The results screen of a race that was not run, for the player Ann on this server.</summary>
	static GUI_fin_functions_script Results(string serverUrl)
	{
		// The given server replaces the shared default server for this boot.
		Play.Boot(serverUrl: serverUrl);
		Play.Do("type Ann", "wait 0.1", "press validName");
		scene_manager_script.gotoPage("GUI_fin 2");
		Play.Do("wait 0.1");
		return Play.Script<GUI_fin_functions_script>();
	}

	static string Mail(string address)
	{
		// The address goes in through PlayerPrefs, not through typed input.
		PlayerPrefs.SetString("email", address);
		return Play.Do("press submit", "press validMail", "wait 0.1", "show", "press submit");
	}

	[Fact]
	public void UploadedScoreShowsInTheLeaderboard()
	{
		using var server = new ScoreServer();
		Play.Race(seconds: 20);
		// Set after Race, so the upload at the end of the laps goes to this test's own server.
		scene_manager_script.scoreServer = server.Url;
		Play.DriveThreeLaps();
		// Waiting 9 s reaches the results screen before submit opens the mail form.
		string shown = Play.Do("wait 9", "press submit", "type ann@mail.com", "wait 0.1", "press validMail", "wait 0.1", "show");
		Assert.Contains("log: score successfully sent.\n", shown);
		// After a successful send, the mail panel is gone from the active panels.
		Assert.DoesNotContain("menuMail", shown.Split('\n').First(l => l.StartsWith("on: ")));
		Assert.Equal("ann@mail.com", PlayerPrefs.GetString("email"));
		shown = Play.Do("press home", "wait 0.1", "press togClass", "wait 0.1", "show");
		// The uploaded time is the first row of list1, shown as minutes, seconds and milliseconds
		// with no spaces.
		Assert.Matches("list1 \\| 1 \\| Ann \\| [01]'[0-5][0-9]''[0-9]{3}\n", shown);
		Assert.Contains("on: menuBase, panel1\n", shown);
	}

	[Fact]
	public void LeaderboardListsTheScoresFastestFirstAndFailsWithoutServer()
	{
		using var server = new ScoreServer();
		Results(server.Url);
		// Two times on track 2, 75.4321 s and 61.5 s, are uploaded under different names.
		foreach (var (name, track, score) in new[] { ("Bob", 2, 75.4321f), ("Cy", 2, 61.5f) })
		{
			scene_manager_script.player_name = name;
			scene_manager_script.track = track;
			scene_manager_script.score = score;
			Assert.Contains("score successfully sent.", Mail("someone@mail.com"));
		}
		string shown = Play.Do("press home", "wait 0.1", "press togClass", "wait 0.1", "show");
		// Both uploads are for track 2, so list1 shows no rows.
		Assert.DoesNotContain("list1 |", shown);
		Assert.Contains("on: menuBase, panel1\n", Play.Do("press togClass", "press togClass", "wait 0.1", "show"));
		Play.Script<GUI_functions_script>().wizard.BringIn(1);
		Play.Get<UIScrollList>("list1").ScrollListTo(0.5f);
		Play.Get<UIScrollList>("list2").ScrollListTo(0.5f);
		// Both lists were scrolled to the middle; updateList reloads list2 fastest first and
		// resets only list2 to position 0, while list1 stays at 0.5.
		shown = Play.Do("press updateList", "show");
		// 61.5 s shows as 1'01''500 and 75.4321 s as 1'15''432.
		Assert.Contains("list2 | 1 | Cy | 1'01''500\n  list2 | 2 | Bob | 1'15''432\n", shown);
		Assert.Equal((0.5f, 0f), (Play.Get<UIScrollList>("list1").scrollPosition, Play.Get<UIScrollList>("list2").scrollPosition));
		scene_manager_script.scoreServer = "http://127.0.0.1:9";
		// With the server pointed where the test expects no answer, reopening the board shows the
		// loading failure.
		Assert.Contains("msgLoading: Loading fail.", Play.Do("press togClass", "press togClass", "wait 0.1", "show"));
	}

	[Fact]
	public void MailIsCheckedAndTheSavedAddressIsSent()
	{
		using var server = new ScoreServer();
		Results(server.Url);
		// Rejected are a one-letter name, a one-letter domain, a one-letter ending, a missing dot
		// and a doubled @; two letters in each part pass.
		foreach (string bad in new[] { "a@cd.ef", "ab@c.ef", "ab@cd.e", "ab@cd", "ab@@cd.ef" })
			Assert.Contains("log: invalid email.\n", Mail(bad));
		Assert.Contains("log: score successfully sent.\n", Mail("ab@cd.ef"));
		Mail("x@y");
		// The log panel shows after a message and is hidden again within 3.1 s.
		Assert.True(Play.Find("log").active);
		Play.Do("wait 3.1");
		Assert.False(Play.Find("log").active);
		scene_manager_script.scoreServer = "http://127.0.0.1:9";
		Assert.Contains("log: submit fail.\n", Mail("ab@cd.ef"));
		// decoName on the results screen returns to the menu and deletes both the saved address
		// and the saved name.
		Assert.Contains("LoadLevel GUI_menu 2", Play.Do("press decoName", "wait 0.1"));
		Assert.False(PlayerPrefs.HasKey("email") || PlayerPrefs.HasKey("Player Name"));
	}

	[Fact]
	public void ResultsSortByTimeAndPointsAndFormatTimes()
	{
		var fin = Results(Play.ServerUrl);
		truckClass T(string name, float time, int points) => new truckClass { Name = name, totalTime = time, totalPoints = points };
		// Sorting by time is ascending, so 65.2, 70, then the unfinished 3050 last; sorting by
		// points is descending, so 9, 4, 1.
		var byTime = fin.setTabPerTime(new UnityScript.Lang.Array(T("a", 3050, 1), T("b", 70, 9), T("c", 65.2f, 4)));
		Assert.Equal("cba", string.Concat(byTime.Cast<truckClass>().Select(t => t.Name)));
		var byPoints = fin.setTabPerPoint(new UnityScript.Lang.Array(T("a", 3050, 1), T("b", 70, 9), T("c", 65.2f, 4)));
		Assert.Equal("bca", string.Concat(byPoints.Cast<truckClass>().Select(t => t.Name)));
		// 75.4321 s gives 01 minutes, 15 seconds and 432 ms, and 5.0075 s pads to 007 ms.
		Assert.Equal("01' 15'' 432", fin.transformInTime(75.4321f));
		Assert.Equal("00' 05'' 007", fin.transformInTime(5.0075f));
		// 3000 shows as ---, the mark used for an unfinished time.
		Assert.Equal("---", fin.transformInTime(3000));
		Assert.Contains("LoadLevel GUI_menu 2", Play.Do("press home", "wait 0.1"));
	}

	[Fact]
	public void ChampionshipRunsThreeTracksWithPointsByPlace()
	{
		// The championship drives all three tracks in turn, moving on with next and then next2.
		string printed = Play.Race("championSel", seconds: 20);
		bool restarted = false;
		for (int track = 1; track <= 3; track++)
		{
			Assert.Equal(track, scene_manager_script.track);
			printed += Play.DriveThreeLaps();
			string shown = Play.Do("wait 9", "show");
			Assert.Contains("trackNum: " + track + "/3\n", shown);
			int place = System.Array.IndexOf(Play.Column(shown, 1), "Ann");
			shown = Play.Do("press next", "show");
			// Column 2 now holds the running points totals, which must be in descending order.
			int[] totals = Play.Column(shown, 2).Select(int.Parse).ToArray();
			Assert.Equal(totals.OrderByDescending(t => t), totals);
			// Each track gives out 10+8+6+4+2+1 = 31 points, so the sum after track n is 31n.
			Assert.Equal(31 * track, scene_manager_script.playersPts.Cast<int>().Sum());
			// Place index 0 to 5 gives the player 10, 8, 6, 4, 2 or 1 points.
			Assert.Equal(new[] { 10, 8, 6, 4, 2, 1 }[place], game_manager_script.truckArray.Last().points);
			// Restarting track 2 once drops that track's points, bringing the total back to 31;
			// decrementing track makes the loop run track 2 again.
			if (track == 2 && !restarted)
			{
				Assert.Contains("LoadLevel game_manager", Play.Do("press restart", "wait 0.1"));
				Assert.Equal(31, scene_manager_script.playersPts.Cast<int>().Sum());
				printed += Play.Do("wait 20");
				track--;
				restarted = true;
				continue;
			}
			// After track 3, next2 returns to the menu; otherwise it loads the next track, with 20
			// s for that race to get going.
			shown = Play.Do("press next2", "wait " + (track == 3 ? "0.1" : "20"));
			printed += shown;
			Assert.Contains(track == 3 ? "LoadLevel GUI_menu 2" : "LoadLevel game_manager", shown);
		}
		Assert.DoesNotContain("Exception", printed);
	}
}
