// Stand-in for the Unity 3 engine (UnityEngine.dll): the player loop, scenes, coroutines, Invoke,
// Time, Application, Screen, Input, PlayerPrefs and Debug. The host program drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host's side of the engine: scene builders, frames, what is loaded.</summary>
	public static class Engine
	{
		public const float FrameTime = 0.02f;
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static readonly List<string> Loaded = new List<string>();
		public static string Typed = "", Field = "";
		/// <summary>Whether a text field was drawn in the last frame.</summary>
		public static bool FieldShown => fieldFrame == frame && frame > 0;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Call> invokes = new List<Call>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<(string name, bool additive)> pending = new List<(string, bool)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<int, string> sceneNames = new Dictionary<int, string>();
		internal static int building, sceneIndex, frame, fieldFrame;

		internal class Call
		{
			public MonoBehaviour owner; public string method; public float time;
			public Call(MonoBehaviour owner, string method, float time) { this.owner = owner; this.method = method; this.time = time; }
		}

		class Routine
		{
			public MonoBehaviour owner; public IEnumerator body; public object wait; public float until; public int frame; public Coroutine handle;
		}

		public static void Reset()
		{
			foreach (GameObject g in objects) g.Destroy();
			objects.Clear(); invokes.Clear(); routines.Clear(); pending.Clear(); Loaded.Clear(); sceneNames.Clear();
			building = sceneIndex = frame = 0;
			Typed = "";
			Time.time = 0; Time.timeScale = 1; Time.deltaTime = FrameTime;
			Input.Reset();
			Random.rng = new System.Random(1);
			Physics.Reset();
			Texture.all.Clear();
			Application.isEditor = Application.isWebPlayer = false;
			Application.systemLanguage = SystemLanguage.English;
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
			System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		}

		/// <summary>Loads a scene at once (the first scene); the game's own loads wait for the frame's end.</summary>
		public static void Load(string name)
		{
			pending.Add((name, false));
			LoadPending();
		}

		/// <summary>Every behaviour on the objects that are not destroyed, active or not.</summary>
		public static IEnumerable<MonoBehaviour> Behaviours() =>
			objects.Where(g => !g.destroyed).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

		/// <summary>Takes a hierarchy out of the scene, as a prefab: only its copies live.</summary>
		public static GameObject MakePrefab(GameObject g)
		{
			foreach (GameObject o in g.Hierarchy()) objects.Remove(o);
			return g;
		}

		internal static void Destroy(GameObject g)
		{
			g.transform.SetParentLocal(null);
			foreach (GameObject o in g.Hierarchy().ToList()) { o.Destroy(); objects.Remove(o); }
		}

		public static IEnumerable<GameObject> Objects() => objects.Where(g => !g.destroyed && g.active).ToList();
		public static int SceneOf(GameObject g) => g.scene;

		public static void Frame()
		{
			frame++;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();
			var list = Behaviours();
			foreach (MonoBehaviour b in list) Prepare(b);
			// One FixedUpdate and one physics step run per frame, and none while timeScale is 0;
			// Unity runs as many fixed steps as the elapsed time holds.
			if (Time.timeScale > 0)
			{
				foreach (MonoBehaviour b in list) Send(b, "FixedUpdate");
				Physics.Step(Time.deltaTime);
			}
			foreach (MonoBehaviour b in list) Send(b, "Update");
			foreach (Routine r in routines.ToList()) Resume(r);
			foreach (Call c in invokes.Where(c => c.time <= Time.time).ToList())
			{
				invokes.Remove(c);
				if (c.owner) Invoke(c.owner, c.method);
			}
			foreach (MonoBehaviour b in list) Send(b, "LateUpdate");
			// OnGUI is sent once per frame here, whereas Unity calls it several times a frame, for
			// layout and again for each event and the repaint.
			foreach (MonoBehaviour b in list) Send(b, "OnGUI");
			LoadPending();
			Input.EndFrame();
		}

		public static void Run(float seconds)
		{
			for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--) Frame();
		}

		static bool Live(MonoBehaviour b) => b && b.gameObject.active;

		/// <summary>Awake, then Main, once the object is active; Start before the first update of an enabled behaviour.</summary>
		static void Prepare(MonoBehaviour b)
		{
			if (!Live(b)) return;
			if (!b.awoken) { b.awoken = true; Invoke(b, "Awake"); }
			if (!b.mainDone) { b.mainDone = true; Invoke(b, "Main"); }
			if (b.enabled && !b.started)
			{
				b.started = true;
				if (Invoke(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
			}
		}

		/// <summary>Sends a message to a behaviour, as the engine does: only enabled ones on active objects.</summary>
		public static void Send(MonoBehaviour b, string message, params object[] args)
		{
			if (!Live(b) || !b.enabled) return;
			Prepare(b);
			Invoke(b, message, args);
		}

		internal static void Awaken(IEnumerable<GameObject> created, MonoBehaviour only = null)
		{
			var list = created.ToList().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => only == null || b == only).ToList();
			foreach (MonoBehaviour b in list)
				if (Live(b) && !b.awoken) { b.awoken = true; Invoke(b, "Awake"); }
			foreach (MonoBehaviour b in list)
				if (Live(b) && b.awoken && !b.mainDone) { b.mainDone = true; Invoke(b, "Main"); }
		}

		public static MethodInfo Method(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out MethodInfo m))
			{
				for (Type t = type; m == null && t != null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name);
				methods[(type, name)] = m;
			}
			return m;
		}

		/// <summary>Calls a method by name; an exception is printed, as the engine's console does, and the game goes on.</summary>
		public static object Invoke(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = Method(b.GetType(), name);
			if (m == null || m.GetParameters().Length != args.Length) return null;
			try { return m.Invoke(b, args); }
			catch (TargetInvocationException e) { Error(e.InnerException, b.GetType().Name + "." + name); return null; }
		}

		static void Error(Exception e, string where)
		{
			Console.WriteLine(e.GetType().Name + ": " + e.Message + " (" + where + ")");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			var r = new Routine { owner = owner, body = body, handle = new Coroutine() };
			routines.Add(r);
			Advance(r);
			return r.handle;
		}

		static void Resume(Routine r)
		{
			// A routine ends only when its owner is destroyed and otherwise runs on. Unity also
			// stops an object's coroutines when that object is deactivated.
			if (!r.owner) { routines.Remove(r); r.handle.done = true; return; }
			if (r.frame == frame) return;
			bool ready = r.wait is WaitForSeconds ? Time.time >= r.until : r.wait is Coroutine c ? c.done : true;
			if (ready) Advance(r);
		}

		static void Advance(Routine r)
		{
			r.frame = frame;
			bool more;
			try { more = r.body.MoveNext(); }
			catch (Exception e) { Error(e, r.owner.GetType().Name + " coroutine"); more = false; }
			if (!more) { routines.Remove(r); r.handle.done = true; return; }
			r.wait = r.body.Current;
			if (r.wait is WaitForSeconds w) r.until = Time.time + w.seconds;
		}

		/// <summary>A later LoadLevel in the same frame takes the place of an earlier one.</summary>
		internal static void Queue(string name, bool additive)
		{
			if (!additive) pending.RemoveAll(p => !p.additive);
			pending.Add((name, additive));
		}

		static void LoadPending()
		{
			while (pending.Count > 0)
			{
				var (name, additive) = pending[0];
				pending.RemoveAt(0);
				if (!Scenes.ContainsKey(name)) { Console.WriteLine("Level '" + name + "' couldn't be loaded: no such scene"); continue; }
				Console.WriteLine((additive ? "LoadLevelAdditive " : "LoadLevel ") + name);
				if (!additive)
				{
					foreach (GameObject g in objects.Where(g => !g.keep).ToList()) { g.Destroy(); objects.Remove(g); }
					routines.RemoveAll(r => !r.owner);
					invokes.RemoveAll(c => !c.owner);
					Loaded.RemoveAll(s => !objects.Any(g => sceneNames.GetValueOrDefault(g.scene) == s));
				}
				sceneNames[++sceneIndex] = name;
				Loaded.Add(name);
				building++;
				try { Scenes[name](); }
				finally { building--; }
				Awaken(objects.Where(g => g.scene == sceneIndex));
			}
		}
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction { internal bool done; }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		public static float time, deltaTime = Engine.FrameTime, timeScale = 1;
	}

	public enum SystemLanguage { English, French }

	public static class Application
	{
		public static bool isEditor, isWebPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static void LoadLevel(string name) => Engine.Queue(name, false);
		public static void LoadLevelAdditive(string name) => Engine.Queue(name, true);
		/// <summary>
		/// These are fixed answers: every name counts as fully streamed, even one that
		/// Engine.Scenes lacks. Unity's web player reports false and partial progress until a
		/// level's data has arrived.
		/// </summary>
		public static bool CanStreamedLevelBeLoaded(string name) => true;
		public static float GetStreamProgressForLevel(string name) => 1;
		/// <summary>Calls the web page's script: printed in the web player, nothing elsewhere.</summary>
		public static void ExternalCall(string functionName, params object[] args)
		{
			// The call is only printed, whereas Unity's web player calls the named function in the
			// page's JavaScript.
			if (isWebPlayer) Console.WriteLine("ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
		}
	}

	public static class Screen
	{
		public static int width = 1024, height = 768;
	}

	public enum KeyCode { P, V, Space }

	/// <summary>Set by the host: held keys with the frames they stay down, touches and tilt.</summary>
	public static class Input
	{
		public static Vector3 acceleration;
		public static int touchCount;
		static bool pressed;
		public static bool anyKey => held.Count > 0;
		public static bool anyKeyDown { get; private set; }
		public static bool GetKey(KeyCode key) => held.ContainsKey(key);

		static readonly Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();

		/// <summary>Held for this many frames (frames, so a key is let go while time is stopped too).</summary>
		public static void Hold(KeyCode key, int frames)
		{
			held[key] = frames;
			pressed = true;
		}

		internal static void Reset() { held.Clear(); acceleration = Vector3.zero; touchCount = 0; pressed = anyKeyDown = false; }
		internal static void BeginFrame() { anyKeyDown = pressed; pressed = false; }

		internal static void EndFrame()
		{
			foreach (var k in held.ToList())
				if (k.Value <= 1) held.Remove(k.Key);
				else held[k.Key] = k.Value - 1;
		}
	}

	/// <summary>Kept in the file the host names: read at start, written whenever the game changes a
	/// value; in memory only when no file is named.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		static string file;

		public static void Open(string path)
		{
			file = path;
			prefs.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string[] p in File.ReadAllLines(path).Select(l => l.Split('\t', 3)).Where(p => p.Length == 3))
				prefs[p[0]] = p[1] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : p[2];
		}

		static void Save()
		{
			if (file == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
			File.WriteAllLines(file, prefs.Select(p => p.Key + (p.Value is float f ? "\tf\t" + f.ToString("R", CultureInfo.InvariantCulture) : "\ts\t" + p.Value)));
		}

		public static bool HasKey(string key) => prefs.ContainsKey(key);
		public static void DeleteKey(string key) { prefs.Remove(key); Save(); }
		/// <summary>
		/// A key stored as a string makes this cast throw InvalidCastException, whereas Unity
		/// returns the default, 0, for a key of the wrong type.
		/// </summary>
		public static float GetFloat(string key) => prefs.TryGetValue(key, out object v) ? (float)v : 0;
		public static void SetFloat(string key, float value) { prefs[key] = value; Save(); }
		/// <summary>
		/// A key stored as a float throws here, whereas Unity returns an empty string.
		/// </summary>
		public static string GetString(string key) => prefs.TryGetValue(key, out object v) ? (string)v : "";
		public static void SetString(string key, string value) { prefs[key] = value; Save(); }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Resources
	{
		/// <summary>
		/// Only textures are searched, whereas Unity returns every loaded object of the type,
		/// assets included.
		/// </summary>
		public static Object[] FindObjectsOfTypeAll(Type type) => Object.ArrayOf(type, Texture.all);
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
