// Stand-in for the Unity 4 engine (UnityEngine): the player loop that a host drives, scenes, clock,
// input, screen and camera, PlayerPrefs, Resources and the other static services the game calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// The player: the host registers the scenes, then runs frames and feeds input.
	public static class Engine
	{
		public const double frameTime = 0.02;

		internal sealed class Invocation
		{
			public readonly MonoBehaviour target;
			public readonly string method;
			public readonly float rate;
			public double due;

			public Invocation(MonoBehaviour target, string method, float time, float rate)
			{
				this.target = target;
				this.method = method;
				this.rate = rate;
				due = now + time;
			}
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<GameObject> destroying = new List<GameObject>();
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static string loading;
		static double now;

		public static bool Quit { get; internal set; }

		// The loaded scene's objects, oldest first.
		public static IEnumerable<GameObject> Objects => objects;

		// A fresh engine: every object of the last one destroyed, the clock at 0, the cache in the folder given.
		public static void Reset(string cachePath = null)
		{
			foreach (var g in objects) g.isDestroyed = true;
			objects.Clear();
			behaviours.Clear();
			invokes.Clear();
			destroying.Clear();
			scenes.Clear();
			Physics2D.contacts.Clear();
			loading = null;
			Quit = false;
			now = 0;
			Time.timeScale = 1;
			Input.Clear();
			Random.generator = new System.Random(0);
			Social.Active = null;
			Application.temporaryCachePath = cachePath ?? Path.Combine(Path.GetTempPath(), "Vellazo");
			Directory.CreateDirectory(Application.temporaryCachePath);
		}

		// Scenes in build order: the index is what OnLevelWasLoaded receives.
		public static void AddScene(string name, Action build) => scenes.Add((name, build));

		// An object outside the scene: not updated, collided, found or tapped; Instantiate copies it.
		public static GameObject Prefab(string name) => new GameObject(name, true);

		public static void Tap(Vector3 screenPoint)
		{
			Input.mousePosition = screenPoint;
			Input.mouseDown = true;
		}

		public static void Press(KeyCode key) => Input.key = key;

		public static void Run(double seconds)
		{
			for (int frames = (int)Math.Round(seconds / frameTime); frames > 0 && !Quit; frames--) Frame();
		}

		// One frame: Start, physics, Update, the due invokes, then destroys and a scene load.
		public static void Frame()
		{
			for (int i = 0; i < behaviours.Count; i++)
			{
				var b = behaviours[i];
				if (!b.started && !b.destroyed)
				{
					b.started = true;
					b.SendMessage("Start");
				}
			}
			double step = frameTime * Time.timeScale;
			now += step;
			if (step > 0) Physics2D.Step((float)step);
			foreach (var b in behaviours.ToArray())
				if (b.started && !b.destroyed) b.SendMessage("Update");
			RunInvokes();
			Input.Clear();
			EndFrame();
		}

		static void RunInvokes()
		{
			while (true)
			{
				Invocation next = null;
				foreach (var i in invokes)
					if (i.due <= now + 1e-6 && (next == null || i.due < next.due)) next = i;
				if (next == null) return;
				if (next.rate > 0) next.due += next.rate;
				else invokes.Remove(next);
				next.target.SendMessage(next.method);
			}
		}

		static void EndFrame()
		{
			foreach (var g in destroying) g.isDestroyed = true;
			destroying.Clear();
			if (loading != null)
			{
				foreach (var g in objects)
					if (!g.keep) g.isDestroyed = true;
			}
			objects.RemoveAll(g => g.isDestroyed);
			behaviours.RemoveAll(b => b.destroyed);
			invokes.RemoveAll(i => i.target.destroyed);
			if (loading == null) return;
			string name = loading;
			loading = null;
			int index = scenes.FindIndex(s => s.name == name);
			Application.loadedLevelName = name;
			scenes[index].build();
			foreach (var b in behaviours.ToArray()) b.SendMessage("OnLevelWasLoaded", index);
		}
	}

	public static class Application
	{
		public static string temporaryCachePath { get; internal set; }
		public static string loadedLevelName { get; internal set; }

		// Loads at the end of the frame.
		public static void LoadLevel(string name) => Engine.loading = name;

		public static void Quit() => Engine.Quit = true;
	}

	public static class Time
	{
		public static float timeScale { get; set; } = 1;
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		internal static bool mouseDown;
		internal static KeyCode key;

		public static Vector3 mousePosition { get; internal set; }

		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

		public static bool GetKeyDown(KeyCode key) => Input.key == key;

		internal static void Clear()
		{
			mouseDown = false;
			key = KeyCode.None;
		}
	}

	public static class Random
	{
		internal static System.Random generator = new System.Random(0);

		// The max is left out.
		public static int Range(int min, int max) => min < max ? generator.Next(min, max) : min;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Screen
	{
		public static int width => 800;
		public static int height => 480;
	}

	// Orthographic, size 5, centred on the origin, 10 units in front of the scene.
	public class Camera
	{
		public static Camera main { get; } = new Camera();
		public float orthographicSize => 5;
		float halfWidth => orthographicSize * Screen.width / Screen.height;

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			return new Vector3((p.x * 2 - 1) * halfWidth, (p.y * 2 - 1) * orthographicSize, p.z - 10);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			return new Vector3((p.x / halfWidth + 1) / 2 * Screen.width, (p.y / orthographicSize + 1) / 2 * Screen.height, p.z + 10);
		}
	}

	// Ints kept in a file in the cache folder.
	public static class PlayerPrefs
	{
		static string file => Path.Combine(Application.temporaryCachePath, "PlayerPrefs.txt");

		static Dictionary<string, int> Read()
		{
			var values = new Dictionary<string, int>();
			if (File.Exists(file))
			{
				foreach (var line in File.ReadAllLines(file))
				{
					int eq = line.LastIndexOf('=');
					values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
				}
			}
			return values;
		}

		public static int GetInt(string key) => Read().TryGetValue(key, out int value) ? value : 0;

		public static void SetInt(string key, int value)
		{
			var values = Read();
			values[key] = value;
			var lines = new List<string>();
			foreach (var kv in values) lines.Add(kv.Key + "=" + kv.Value);
			File.WriteAllLines(file, lines);
		}
	}

	// Resources/PATH.wav beside the program; null when it is missing.
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object, new()
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".wav");
			return File.Exists(file) ? new T { name = Path.GetFileName(path) } : null;
		}
	}
}
