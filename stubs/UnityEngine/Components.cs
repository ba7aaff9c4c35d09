// Stand-in for the Unity 3 engine (UnityEngine.dll): the components and assets the game's scripts use.
// Art and sound are blank placeholders: nothing is drawn or heard, a movie never becomes ready.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal static readonly List<Texture> all = new List<Texture>();
		public float mipMapBias;
		public Texture() { all.Add(this); }
	}

	public class Texture2D : Texture { }

	public class MovieTexture : Texture
	{
		public AudioClip audioClip = new AudioClip();
		/// <summary>
		/// Here a movie is never ready and never playing, whatever Play is called. In Unity a
		/// streamed movie becomes ready once loaded and plays after Play.
		/// </summary>
		public bool isReadyToPlay => false;
		public bool isPlaying => false;
		public void Play() { }
		public void Stop() { }
	}

	public class AudioClip : Object { }

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public Material material = new Material();
		public Vector3 size = Vector3.one;
		public Bounds bounds => new Bounds(transform.position, size);
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Pause() => isPlaying = false;
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public static Camera main
		{
			get
			{
				foreach (GameObject g in Engine.Objects())
					if (g.tag == "MainCamera" && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
				return null;
			}
		}
	}

	public class AnimationState
	{
		public float speed = 1, normalizedTime;
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		internal override void Cloned() => states = new Dictionary<string, AnimationState>();
		/// <summary>
		/// An unknown name gets a new state in this stub, whereas Unity returns null for a clip the
		/// Animation does not have.
		/// </summary>
		public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : states[name] = new AnimationState();
	}

	public static class GUI
	{
		/// <summary>The field as drawn, with what the host typed since the last frame added, cut at maxLength.</summary>
		public static string TextField(Rect position, string text, int maxLength)
		{
			text += Engine.Typed;
			Engine.Typed = "";
			Engine.Field = text.Length > maxLength ? text.Substring(0, maxLength) : text;
			Engine.fieldFrame = Engine.frame;
			return Engine.Field;
		}
	}

	/// <summary>A real HTTP GET, finished when the constructor returns.</summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string text = "", error;
		public MovieTexture movie = new MovieTexture();

		/// <summary>
		/// This stub blocks until the answer is in, whereas Unity's WWW downloads in the background
		/// and sets isDone when finished.
		/// </summary>
		public WWW(string url)
		{
			try
			{
				using HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
				text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
		}

		public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
	}
}
