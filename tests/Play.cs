using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does and feeds it typed commands; each start resets the
/// game's static state.</summary>
public static class Play
{
	static readonly ScoreServer server = new ScoreServer();
	static readonly Dictionary<FieldInfo, object> initial = typeof(scene_manager_script).Assembly.GetTypes()
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => Copy(f.GetValue(null)));

	static object Copy(object value) => value is UnityScript.Lang.Array a ? new UnityScript.Lang.Array(a.Cast<object>().ToArray()) : value;
	public static string ServerUrl => server.Url;

	public static string Boot(bool iphone = false, string serverUrl = null, string prefsFile = null)
	{
		foreach (var field in initial) field.Key.SetValue(null, Copy(field.Value));
		return Capture(() => { Program.Start(iphone, serverUrl ?? ServerUrl, prefsFile); Engine.Run(0.1f); });
	}

	/// <summary>Names the player, sets up a race in the menu and starts it; returns what was printed.</summary>
	public static string Race(string mode = "raceSel", int track = 1, int diff = 1, int truck = 1, float seconds = 6)
	{
		string setup = mode == "championSel" ? "press diffSel" + diff : "press trackSel" + track + (mode == "trainingSel" ? "" : "\npress diffSel" + diff);
		return Boot() + Do(("type Ann\nwait 0.1\npress validName\npress togRace\npress " + mode + "\n" + setup + "\npress truckSel" + truck + "\npress loadGame\nwait " + seconds).Split('\n'));
	}

	/// <summary>Drives the started race as a player would, by tilt toward the road a few waypoints
	/// ahead and the accelerate button, until the player's three laps are done.</summary>
	public static string DriveThreeLaps()
	{
		string printed = "";
		for (int i = 0; i < 600 && game_manager_script.lapNum < game_manager_script.lapMax + 1; i++)
		{
			Transform truck = GameObject.FindWithTag("Player").transform;
			Transform[] road = game_manager_script.waypoints;
			Vector3 ahead = truck.InverseTransformPoint(road[(truck.GetComponent<Vehicle>().truckClassReference.curvePoint + 4) % road.Length].position);
			float speed = truck.InverseTransformDirection(truck.GetComponent<Rigidbody>().velocity).z * 3.6f;
			float angle = Mathf.Rad2Deg * (float)Math.Atan(4 * 2 * ahead.x / ahead.sqrMagnitude);
			float steer = Mathf.Clamp(angle / (45 / (1 + Mathf.Abs(speed) / 50)), -1, 1);
			printed += Do("tilt " + (-steer * 0.5f).ToString(System.Globalization.CultureInfo.InvariantCulture), "hold accelerate 0.2");
		}
		return printed;
	}

	/// <summary>Passes an opponent's checkpoints in order until its last lap is done.</summary>
	public static void Finish(vehicleia ia)
	{
		Collider[] cp = game_manager_script.checkpoints;
		FieldInfo check = typeof(vehicleia).GetField("check", BindingFlags.Instance | BindingFlags.NonPublic);
		while (ia.truckClassReference.lap <= game_manager_script.lapMax)
			ia.OnTriggerEnter(cp[(int)check.GetValue(ia) % cp.Length]);
	}

	/// <summary>Runs the commands and returns what they printed.</summary>
	public static string Do(params string[] lines) => Capture(() => { foreach (string l in lines) Commands.Run(l); });

	static string Capture(Action action)
	{
		TextWriter before = Console.Out;
		var text = new StringWriter();
		Console.SetOut(text);
		try { action(); }
		finally { Console.SetOut(before); }
		return text.ToString();
	}

	/// <summary>Column c (1-3) of the six rows of the results table, as shown.</summary>
	public static string[] Column(string shown, int c) =>
		Enumerable.Range(1, 6).Select(r => shown.Split('\n').First(l => l.StartsWith("  row" + r + "." + c + ": ")).Split(": ")[1]).ToArray();

	/// <summary>An object by name, active or not, in the hierarchies that hold the game's behaviours.</summary>
	public static GameObject Find(string name) => Engine.Behaviours().Select(b => b.transform.root).Distinct().SelectMany(Tree).FirstOrDefault(g => g.name == name);
	static IEnumerable<GameObject> Tree(Transform t) => new[] { t.gameObject }.Concat(t.Cast<Transform>().SelectMany(Tree));
	public static T Get<T>(string name) where T : Component => Find(name).GetComponent<T>();
	public static T Script<T>() where T : MonoBehaviour => Engine.Behaviours().OfType<T>().Last();
}
