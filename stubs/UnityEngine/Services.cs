// Stand-in for the Unity engine's services (UnityEngine): Time, Random, Input, Screen, Application,
// Debug, PlayerPrefs (kept in a file in the data folder), WWW/WWWForm (real HTTP through HttpClient),
// and plain stand-ins for rendering, GUI and animation that only keep the state the game reads back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime = 0.02f;
		internal static float fps { get { return Settings.GetInt("fps", 30); } }

		internal static void Reset() { timeScale = 1; deltaTime = 0; time = 0; realtimeSinceStartup = 0; }
		internal static void Advance()
		{
			// Each frame lasts exactly 1/fps seconds, taken from the fps setting (30 by default),
			// unlike Unity, where deltaTime is the measured time of the last frame.
			unscaledDeltaTime = 1f / fps;
			deltaTime = unscaledDeltaTime * timeScale;
			time += deltaTime;
			realtimeSinceStartup += unscaledDeltaTime;
		}
	}

	public static class Random
	{
		static System.Random generator;
		static System.Random Generator
		{
			get
			{
				if (generator == null)
				{
					string seed = Settings.Get("seed", "");
					generator = seed.Length > 0 ? new System.Random(int.Parse(seed)) : new System.Random();
				}
				return generator;
			}
		}
		public static void InitState(int seed) { generator = new System.Random(seed); }
		/// <summary>Starts over from the seed setting.</summary>
		public static void Reseed() { generator = null; }
		public static int Range(int min, int max) { return max <= min ? min : Generator.Next(min, max); }
		/// <summary>
		/// NextDouble never returns 1, so max itself never comes out, unlike Unity's float Range,
		/// whose upper bound is inclusive.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)Generator.NextDouble() * (max - min); }
		public static float value { get { return (float)Generator.NextDouble(); } }
	}

	public enum KeyCode { None, Escape, Space, Return, Menu }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
		public int fingerId { get; set; }
	}

	/// <summary>Input for the current frame, fed by the host before each frame; "down" and "up" last one frame.</summary>
	public static class Input
	{
		static bool held, down, up;
		static Vector3 mouse;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly List<Touch> touches = new List<Touch>();

		public static Vector3 mousePosition { get { return mouse; } }
		/// <summary>
		/// Only button 0 is tracked, and other buttons always read false, unlike Unity.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		/// <summary>
		/// keys is cleared at EndFrame, so GetKey is true only in the frame the key was fed, unlike
		/// Unity, where it stays true while the key is held; GetKeyDown gives the same answer.
		/// </summary>
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static void Press(Vector3 at) { held = down = true; mouse = at; touches.Add(new Touch { phase = TouchPhase.Began, position = at }); }
		public static void Drag(Vector3 to) { held = true; mouse = to; touches.Add(new Touch { phase = TouchPhase.Moved, position = to }); }
		public static void Release(Vector3 at) { held = false; up = true; mouse = at; touches.Add(new Touch { phase = TouchPhase.Ended, position = at }); }
		public static void Key(KeyCode key) { keys.Add(key); }

		internal static void EndFrame() { down = up = false; keys.Clear(); touches.Clear(); }
		internal static void Reset() { held = false; EndFrame(); }
	}

	public static class Screen
	{
		public static int width { get { return Settings.GetInt("screenWidth", 720); } }
		public static int height { get { return Settings.GetInt("screenHeight", 1280); } }
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }
	public static class QualitySettings { public static int vSyncCount { get; set; } }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	/// <summary>
	/// Always Desktop, unlike Unity, which reports the device the game runs on.
	/// </summary>
	public static class SystemInfo { public static DeviceType deviceType { get { return DeviceType.Desktop; } } }

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		public static string loadedLevelName { get { return Engine.sceneName; } }
		public static string lastOpenedURL { get; private set; }
		public static void LoadLevel(string name) { Engine.RequestScene(name, false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.RequestScene(levelName, true); }
		/// <summary>
		/// Only records and logs the URL, while Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("[engine] open URL " + url); }
		public static void Quit() { Debug.Log("[engine] quit"); Engine.Quit(); }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Engine.Log?.Invoke(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// Warnings and errors go out as plain log lines with no log type, unlike Unity.
		/// </summary>
		public static void LogWarning(object message) { Log(message); }
		public static void LogError(object message) { Log(message); }
	}

	/// <summary>PlayerPrefs kept as JSON in the data folder.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> store;
		static string loadedFrom;
		static string FilePath { get { return Path.Combine(Settings.DataFolder, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Store
		{
			get
			{
				if (store == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					store = File.Exists(loadedFrom)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
						: new Dictionary<string, string>();
				}
				return store;
			}
		}

		/// <summary>
		/// Each change writes the whole file at once, while Unity keeps changes in memory until
		/// PlayerPrefs.Save or quit.
		/// </summary>
		static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Store)); }
		public static bool HasKey(string key) { return Store.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Store.Remove(key)) Save(); }
		public static void SetString(string key, string value) { Store[key] = value ?? ""; Save(); }
		public static string GetString(string key, string fallback = "") { return Store.TryGetValue(key, out string v) ? v : fallback; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static int GetInt(string key, int fallback = 0) { return Store.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : fallback; }
		public static void SetFloat(string key, float value) { SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key, float fallback = 0) { return Store.TryGetValue(key, out string v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : fallback; }
		/// <summary>Forgets the cached copy so the file is read again (a new start of the program).</summary>
		public static void Reload() { store = null; }
	}

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<Tuple<string, byte[], string>> files = new List<Tuple<string, byte[], string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { files.Add(Tuple.Create(fieldName, contents, fileName)); }
	}

	/// <summary>An HTTP request made through HttpClient; the frame loop waits for it before the next frame.</summary>
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		readonly System.Threading.Tasks.Task<byte[]> task;
		string failure;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			task = Fetch(url, form);
			Engine.requests.Add(this);
		}

		async System.Threading.Tasks.Task<byte[]> Fetch(string address, WWWForm form)
		{
			try
			{
				HttpResponseMessage response;
				if (form == null) response = await client.GetAsync(address).ConfigureAwait(false);
				else if (form.files.Count == 0) response = await client.PostAsync(address, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
				else
				{
					var multipart = new MultipartFormDataContent();
					foreach (var f in form.fields) multipart.Add(new StringContent(f.Value), f.Key);
					foreach (var f in form.files) multipart.Add(new ByteArrayContent(f.Item2), f.Item1, f.Item3);
					response = await client.PostAsync(address, multipart).ConfigureAwait(false);
				}
				if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			}
			catch (Exception e) { failure = e.Message; return new byte[0]; }
		}

		internal void Wait() { try { task.Wait(TimeSpan.FromSeconds(30)); } catch (AggregateException) { } }

		public string url { get; }
		public bool isDone { get { return task.IsCompleted; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? task.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		/// <summary>
		/// A new blank 1x1 texture whatever was downloaded, while Unity decodes the image data.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(1, 1, TextureFormat.RGB24, false); } }
	}

	public enum TextureFormat { RGB24, RGBA32, ARGB32 }
	public class Texture : Object { }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public int width { get; }
		public int height { get; }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		public byte[] EncodeToPNG() { return new byte[0]; }
	}
	public class TextAsset : Object
	{
		public byte[] bytes { get; set; } = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}
	public class Material : Object
	{
		public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string name, float value) { floats[name] = value; }
	}
	public class Renderer : Component { public Material material { get; set; } = new Material(); }
	public class AnimationState { public float speed = 1f; public float time; }
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string lastPlayed { get; private set; }
		public bool Play(string animation) { lastPlayed = animation; return true; }
		/// <summary>
		/// An unknown name makes and keeps a new state here, where Unity returns null.
		/// </summary>
		public AnimationState this[string name] { get { return states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState(); } }
	}
	public static class GUI { public static void DrawTexture(Rect position, Texture image) { } }
	public static class GUIUtility { public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { } }
	public class GUIStyleState { public Color textColor { get; set; } }
	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public int fontSize { get; set; }
	}
}
