// The start: does the engine's part for the game's scripts. It starts the score-server stand-in
// (unless --server URL names one), loads the logo scene and reads one command a line.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		bool iphone = args.Contains("--iphone");
		int at = Array.IndexOf(args, "--server");
		// Without --server a local ScoreServer is created here and disposed when Main returns;
		// with --server it stays null and the URL is the argument that follows the flag.
		using var server = at < 0 ? new ScoreServer() : null;
		Start(iphone, at < 0 ? server.Url : args[at + 1], PrefsFile);
		string line;
		while ((line = Console.ReadLine()) != null) Commands.Run(line);
		return 0;
	}

	/// <summary>Where the game's saved settings are kept between starts.</summary>
	public static readonly string PrefsFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "truck-racing", "prefs.txt");

	/// <summary>A new run: the engine reset, the saved settings read (none without a file), the scenes
	/// registered, the server set, the logo loaded.</summary>
	public static void Start(bool iphone, string serverUrl, string prefsFile = null)
	{
		// The reset comes first, so every Start, a repeated one included, builds its settings,
		// scenes and server on a fresh engine.
		Engine.Reset();
		PlayerPrefs.Open(prefsFile);
		Scenes.Register(iphone);
		// The URL is set before the logo loads, so that scene's scripts can already read it.
		scene_manager_script.scoreServer = serverUrl;
		Engine.Load("logo");
	}
}

public static class Commands
{
	public const string Help = "commands: press METHOD | hold METHOD SECONDS | type TEXT | slide FIELD VALUE | key KEY SECONDS | tilt Y | suspend | wait SECONDS | show";

	public static void Run(string line)
	{
		// The line splits into at most two parts, the command word and the rest; "hold accelerate
		// 0.2" gives arg "accelerate 0.2" and two = ["accelerate", "0.2"].
		string[] w = line.Trim().Split(' ', 2);
		string arg = w.Length > 1 ? w[1].Trim() : "";
		string[] two = arg.Split(' ');
		// The invariant culture makes "0.5" parse the same under every locale.
		float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
		switch (w[0])
		{
			case "": break;
			case "press": Press(arg); break;
			case "hold":
				// The press repeats once per frame; with a frame time of 0.02 s, "hold accelerate
				// 0.2" presses and steps 10 times.
				for (int i = Frames(Number(two[1])); i > 0; i--) { Press(two[0]); Engine.Frame(); }
				break;
			case "type": Engine.Typed += arg; break;
			case "slide":
				// The first object with that name that has a UISlider; a same-named object without
				// one is passed over.
				UISlider slider = Engine.Objects().Select(g => g.name == two[0] ? g.GetComponent<UISlider>() : null).FirstOrDefault(s => s != null);
				if (slider == null) { Console.WriteLine("no slider " + two[0]); break; }
				// The value is kept in 0..1, so "slide volume 1.5" sets 1.
				slider.Value = Mathf.Clamp01(Number(two[1]));
				Engine.Invoke(slider.scriptWithMethodToInvoke, slider.methodToInvoke);
				break;
			case "key":
				int frames = Frames(Number(two[1]));
				// "any" stands for Space. The key is held for the same number of frames that the
				// loop below then runs.
				Input.Hold(two[0] == "any" ? KeyCode.Space : Enum.Parse<KeyCode>(two[0], true), frames);
				for (int i = frames; i > 0; i--) Engine.Frame();
				break;
			case "tilt": Input.acceleration = new Vector3(0, Number(arg), 0); break;
			case "suspend":
				foreach (MonoBehaviour b in Engine.Behaviours()) Engine.Send(b, "OnApplicationPause");
				break;
			case "wait": Engine.Run(Number(arg)); break;
			case "show": Console.Write(Show()); break;
			default: Console.WriteLine(Help); break;
		}
	}

	/// <summary>
	/// Rounds to whole frames and never goes below one, so "wait"-like durations of 0 still step
	/// one frame.
	/// </summary>
	static int Frames(float seconds) => Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime));

	/// <summary>A button wired to that public method: of the behaviours that have it, the one in the scene loaded last.</summary>
	public static void Press(string method)
	{
		// Only behaviours with a public, parameterless instance method of that name count.
		// Inactive objects sort first (false before true), then by scene, so the last is an active
		// one in the latest scene if any exists.
		MonoBehaviour target = Engine.Behaviours()
			.Where(b => b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
			.OrderBy(b => b.gameObject.active).ThenBy(b => Engine.SceneOf(b.gameObject)).LastOrDefault();
		if (target == null) { Console.WriteLine("no button " + method); return; }
		// A method that returns an IEnumerator is started as a coroutine on the target, not just
		// called.
		if (Engine.Invoke(target, method) is IEnumerator routine) target.StartCoroutine(routine);
	}

	/// <summary>What the screen shows: the scenes, each active text, list rows, sliders, pages and images that are on, the view.</summary>
	public static string Show()
	{
		var s = new System.Text.StringBuilder();
		s.AppendLine("scenes: " + string.Join(", ", Engine.Loaded));
		var live = Engine.Objects().ToList();
		foreach (GameObject g in live)
		{
			// Text inside a scroll list is skipped here because each row is printed below with its
			// list.
			if (g.GetComponent<SpriteText>() is SpriteText t && t.Text != "" && !InList(g)) s.AppendLine("  " + g.name + ": " + t.Text);
			if (g.GetComponent<UISlider>() is UISlider sl) s.AppendLine("  " + g.name + " = " + sl.Value.ToString("0.00", CultureInfo.InvariantCulture));
			if (g.GetComponent<PackedSprite>() is PackedSprite sp) s.AppendLine("  " + g.name + " at " + sp.screenPosition + ", roll " + g.transform.eulerAngles.z.ToString("0.0", CultureInfo.InvariantCulture));
			if (g.GetComponent<Camera>() is Camera c && c.enabled) s.AppendLine("  " + g.name + " at " + g.transform.position + " looking " + g.transform.forward);
			// Each active row prints as the list name followed by its children's texts joined with
			// " | ".
			if (g.GetComponent<UIScrollList>() is UIScrollList list)
				foreach (GameObject row in list.rows.Where(r => r.active))
					s.AppendLine("  " + g.name + " | " + string.Join(" | ", row.transform.Cast<Transform>().Select(c => c.GetComponent<SpriteText>()?.Text)));
		}
		if (Engine.FieldShown) s.AppendLine("  text field: [" + Engine.Field + "]");
		// An object counts as on if it has a panel, or a GUITexture whose alpha is above zero.
		s.AppendLine("on: " + string.Join(", ", live.Where(g => g.GetComponent<UIPanelBase>() != null || g.GetComponent<GUITexture>() is GUITexture gt && gt.color.a > 0).Select(g => g.name)));
		if (Camera.main is Camera cam)
			s.AppendLine("camera: " + string.Join(", ", Engine.Behaviours().Where(b => b.gameObject == cam.gameObject && b.enabled).Select(b => b.GetType().Name)));
		s.AppendLine("time: " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + (Time.timeScale == 0 ? " (stopped)" : ""));
		return s.ToString();
	}

	/// <summary>
	/// Walks up the parents, so text nested at any depth under a scroll list counts as in it.
	/// </summary>
	static bool InList(GameObject g) => g.transform.parent != null && (g.transform.parent.GetComponent<UIScrollList>() != null || InList(g.transform.parent.gameObject));
}
