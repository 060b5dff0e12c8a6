// Stand-in for Unity's static services: Time (simulated: fixed frames, timeScale scales deltaTime and WaitForSeconds,
// realtimeSinceStartup runs unscaled), Input (touches and keys injected by the start), Screen, Application (Android, as
// shipped; persistentDataPath from a setting; scene loading; Quit and OpenURL recorded), Debug (to a writer, with
// Application.RegisterLogCallback), PlayerPrefs (a file under persistentDataPath), Network.player (this machine's address, or
// none while the device is offline) and AndroidJNI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime = 1f / 30f;
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; private set; }
		internal static float timeSinceLevelLoadStart;
		internal static float fixedAccumulator;
		static float scale = 1f;
		public static float timeScale
		{
			get { return scale; }
			set { if (value < 0f || value > 100f) Debug.LogError("Time.timeScale is out of range."); else scale = value; }
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = fixedAccumulator = timeSinceLevelLoadStart = 0f;
			frameCount = 0;
			scale = 1f;
		}

		internal static void BeginFrame(float frame)
		{
			frameCount++;
			unscaledDeltaTime = frame;
			unscaledTime += frame;
			deltaTime = frame * scale;
			time += deltaTime;
			fixedDeltaTime = frame;
		}
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323 }

	public static class Input
	{
		static Touch[] current = new Touch[0];
		static readonly List<Touch> nextTouches = new List<Touch>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly List<KeyValuePair<KeyCode, bool>> nextKeys = new List<KeyValuePair<KeyCode, bool>>();

		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int index) { return current[index]; }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		/// <summary>The device: a touch that the next frame will report.</summary>
		public static void QueueTouch(Touch touch) { nextTouches.Add(touch); }
		/// <summary>The device: a key pressed (or released) in the next frame.</summary>
		public static void QueueKey(KeyCode key, bool pressed) { nextKeys.Add(new KeyValuePair<KeyCode, bool>(key, pressed)); }

		internal static void Reset()
		{
			current = new Touch[0];
			nextTouches.Clear(); nextKeys.Clear(); down.Clear(); held.Clear(); up.Clear();
		}

		internal static void BeginFrame()
		{
			current = nextTouches.ToArray();
			nextTouches.Clear();
			down.Clear(); up.Clear();
			foreach (KeyValuePair<KeyCode, bool> k in nextKeys)
			{
				if (k.Value) { down.Add(k.Key); held.Add(k.Key); }
				else { up.Add(k.Key); held.Remove(k.Key); }
			}
			nextKeys.Clear();
		}
	}

	public static class Screen
	{
		public static int width = 800;
		public static int height = 1200;
		public static float dpi = 320f;
	}


	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Vietnamese = 39, Unknown = 42 }

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
		public static string version = "1.0";
		/// <summary>The addresses that OpenURL was asked to open, in order.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();

		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		public static void Quit() { EngineLoop.QuitRequested = true; }
		public static void OpenURL(string url) { OpenedURLs.Add(url); }
		public static void LoadLevel(int index) { EngineLoop.LoadLevel(index, null); }
		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation op = new AsyncOperation { allowSceneActivation = true };
			EngineLoop.LoadLevel(index, op);
			return op;
		}
	}

	public static class Debug
	{
		/// <summary>Where log lines go; null to drop them.</summary>
		public static TextWriter Out = Console.Error;

		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }
		public static void LogException(Exception exception)
		{
			EngineLoop.Exceptions.Add(exception);
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
		}

		static void Write(LogType type, object message, string stack)
		{
			string text = message == null ? "Null" : message.ToString();
			if (Out != null) Out.WriteLine("[" + type + "] " + text + (stack != null ? "\n" + stack : ""));
			if (Application.logCallback != null) Application.logCallback(text, stack ?? "", type);
		}
	}

	// Kept in memory and written to <persistentDataPath>/PlayerPrefs.json at the end of each frame that changed them.
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string loadedFrom;
		static bool dirty;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); dirty = true; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void Save() { dirty = true; Flush(); }

		/// <summary>Writes pending changes to the file (the engine loop calls it every frame).</summary>
		public static void Flush()
		{
			if (!dirty || values == null) return;
			dirty = false;
			Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
			File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
		}

		/// <summary>Forgets what is in memory, so the next read loads the file again (a restart of the player).</summary>
		public static void Reload() { values = null; dirty = false; }
	}

	public struct NetworkPlayer
	{
		public string ipAddress
		{
			get
			{
				if (!Network.Connected) return "0.0.0.0";
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (ni.OperationalStatus != OperationalStatus.Up) continue;
					foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
						if (a.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address)) return a.Address.ToString();
				}
				return "127.0.0.1";
			}
		}
	}

	public static class Network
	{
		/// <summary>Whether the device has a connection (the start's `network on|off`): without one the address is 0.0.0.0 and WWW fails.</summary>
		public static bool Connected = true;
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
}
