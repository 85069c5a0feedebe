// Stand-in for the Unity engine: value types, time, input, settings, resources and logging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float SqrMagnitude() { return x * x + y * y; }
		public float magnitude { get { return (float)Math.Sqrt(SqrMagnitude()); } }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).SqrMagnitude() < 1e-10f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector2 && this == (Vector2)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode(); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return "(" + x.ToString("0.0") + ", " + y.ToString("0.0") + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static float SqrMagnitude(Vector3 v) { return v.x * v.x + v.y * v.y + v.z * v.z; }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static bool operator ==(Vector3 a, Vector3 b) { return SqrMagnitude(a - b) < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
		public override string ToString() { return "(" + x.ToString("0.0") + ", " + y.ToString("0.0") + ", " + z.ToString("0.0") + ")"; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color green { get { return new Color(0, 1, 0); } }
		public static Color red { get { return new Color(1, 0, 0); } }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public bool Contains(Vector3 point, bool allowInverse)
		{
			float xMin = x, yMin = y, w = width, h = height;
			if (allowInverse && w < 0) { xMin += w; w = -w; }
			if (allowInverse && h < 0) { yMin += h; h = -h; }
			return point.x >= xMin && point.x < xMin + w && point.y >= yMin && point.y < yMin + h;
		}
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public static float Clamp(float v, float min, float max) { return v < min ? min : (v > max ? max : v); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 1, so every run draws the same sequence, unlike Unity, whose generator
		/// starts from a different seed each run.
		/// </summary>
		static readonly System.Random random = new System.Random(1);
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }

		/// Simulated time: every frame is 1/60 s of real time, scaled by timeScale for game time.
		internal static void BeginFrame()
		{
			realtimeSinceStartup += 1f / 60f;
			deltaTime = timeScale / 60f;
		}
	}

	public enum KeyCode
	{
		None, Escape, W, A, S, D, Q, E, Z, X, UpArrow, DownArrow, LeftArrow, RightArrow,
		Keypad1, Keypad3, Keypad7, Keypad9, LeftControl, RightControl, Alpha1, Alpha2, Alpha3, Alpha4
	}

	/// Input as the host sets it for each frame. A key or button "up" lasts the frame after its release.
	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>();
		static readonly HashSet<string> released = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		/// Fingers on the screen: index to position, as the host puts them down, moves and lifts them.
		public static readonly SortedDictionary<int, Vector2> fingers = new SortedDictionary<int, Vector2>();

		/// <summary>
		/// An axis the host never set reads 0 here, while Unity throws for an axis name that is not
		/// set up in its input settings.
		/// </summary>
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
		public static bool GetKey(KeyCode key) { return held.Contains(key.ToString()); }
		public static bool GetKeyUp(KeyCode key) { return released.Contains(key.ToString()); }
		public static bool GetKeyUp(string name) { return released.Contains("Alpha" + name) || released.Contains(name); }
		public static bool GetButtonUp(string name) { return released.Contains(name); }
		public static bool GetMouseButton(int button) { return held.Contains("Mouse" + button); }
		public static bool GetMouseButtonUp(int button) { return released.Contains("Mouse" + button); }

		/// Host: hold down or let go of a key ("Escape", "Alpha1"), a button ("FireBlaster") or a mouse button ("Mouse1").
		public static void SetHeld(string name, bool down)
		{
			if (down) held.Add(name);
			else { held.Remove(name); released.Add(name); }
		}

		public static void SetAxis(string name, float value) { axes[name] = value; }

		internal static void EndFrame() { released.Clear(); }

		internal static void Reset() { held.Clear(); released.Clear(); axes.Clear(); fingers.Clear(); }
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
	}

	public enum LogType { Log, Warning, Error }

	public static class Debug
	{
		/// Where the host hears the game's log; the console by default.
		public static Action<LogType, string> sink = (type, text) => Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
		public static void Log(object message) { sink(LogType.Log, message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { sink(LogType.Warning, message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { sink(LogType.Error, message == null ? "Null" : message.ToString()); }
	}

	/// Player preferences, kept in the file that TCT_PREFS names (playerprefs.json by default).
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string loadedFrom;

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("TCT_PREFS") ?? "playerprefs.json";
				if (values == null || loadedFrom != path)
				{
					loadedFrom = path;
					values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key) { return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0; }
		public static string GetString(string key, string defaultValue)
		{
			return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}
		public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void Save() { File.WriteAllText(loadedFrom ?? "playerprefs.json", JsonSerializer.Serialize(Values)); }
	}

	public class TextAsset : Object { public string text; }
	public class Texture : Object {}

	public class Texture2D : Texture
	{
		/// <summary>
		/// Keeps no pixels: the size, SetPixel and Apply are all ignored, where Unity's texture
		/// stores the pixels and uploads them.
		/// </summary>
		public Texture2D(int width, int height) {}
		public void SetPixel(int x, int y, Color color) {}
		public void Apply() {}
	}

	/// Reads the Resources folder beside the game's assembly: .txt as TextAsset, .png as Texture2D.
	public static class Resources
	{
		public static Object Load(string path)
		{
			string root = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (File.Exists(root + ".txt")) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(root + ".txt") };
			if (File.Exists(root + ".png")) return new Texture2D(1, 1) { name = Path.GetFileName(path) };
			return null;
		}
	}

	public static class GUI
	{
		public static Color color;
		/// <summary>
		/// Draws nothing, unlike Unity's, which draws the texture in the GUI pass.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) {}
	}

	public class AudioClip : Object {}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static int targetFrameRate;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string loadedLevelName = string.Empty;
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		/// <summary>
		/// Only logs the address, where Unity opens it; Quit below likewise only logs instead of
		/// closing the application.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); }
	}

	public static class QualitySettings
	{
		public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int level = 3;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}

	public static class SystemInfo
	{
		public static string deviceName { get { return Environment.MachineName; } }
		/// <summary>
		/// Fixed values here, where Unity reports the real device's model and memory size.
		/// </summary>
		public static string deviceModel { get { return "Engine stand-in"; } }
		public static int systemMemorySize { get { return 2048; } }
	}

	/// The platform's leaderboard service: nothing to show here, so it says what it would show.
	public static class Social
	{
		public static void ShowLeaderboardUI() { Debug.Log("Social: leaderboard UI would show here"); }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public static class GameCenterPlatform
	{
		public static void ResetAllAchievements(Action<bool> callback)
		{
			// Logs and calls back with true at once, where Unity's call goes to Game Center and
			// reports its result later.
			Debug.Log("GameCenter: achievements reset");
			callback(true);
		}
	}
}
