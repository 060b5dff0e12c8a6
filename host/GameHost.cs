// The start and the device: builds the splash scene (the game scene follows through Application.LoadLevelAsync(1)), points
// the game at its settings, and carries out the device's commands, one a line:
//   tap NAME          NGUI's click on the active object of that name (with an enabled collider); the newest one when
//                     several match; NAME#k takes the k-th in creation order; A/B takes a B under an A
//   wait SECONDS      runs the game for that much simulated time
//   show              the renderer's stand-in: the current screen, popups, notices and debug tools with their visible labels and buttons
//                     (a slider with its value, a toggle with on/off, an input with its text: NAME=VALUE)
//   key Escape        Android's back key (pressed and released); while the offer wall is open, it closes the wall
//   type NAME TEXT    types TEXT into the UIInput NAME and submits it
//   slide NAME VALUE  moves the UISlider NAME to VALUE (0 to 1)
//   pause / resume    the app goes to the background and comes back (OnApplicationPause, OnApplicationFocus); in
//                     between, wait runs no frames: only the clock goes on
//   network off / on  the device loses its connection and gets it back
//   touch A           a finger down at A in one frame and lifted there in the next (the battle's touch)
//   swipe A B [SEC]   a finger down at A, moved frame by frame toward B and lifted at B SEC seconds of simulated
//                     time later (default 0.4; the battle throws on 50 or more units in 0.01 to 1.5 s, faster for a
//                     shorter swipe time). A and B are screen points "x,y" (pixels, origin bottom-left, 800x1200 by
//                     default) or names of active objects as for tap (their screen point through the UI camera; a
//                     named B is followed while it moves, and may turn active after the finger went down)
//   quit              ends the program
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace Host
{
	public class GameHost : IDisposable
	{
		readonly GameOptions options;
		readonly string clockFile;
		bool paused;
		TextWriter log;

		public bool Ended { get { return EngineLoop.QuitRequested; } }

		public GameHost(GameOptions options)
		{
			this.options = options;
			// The clock is kept with the data folder: a start never goes back before the time the last run had reached.
			clockFile = Path.Combine(options.DataPath, "clock");
			EngineLoop.Reset(File.Exists(clockFile) ? long.Parse(File.ReadAllText(clockFile)) : 0);
			ResetStatics();
			Directory.CreateDirectory(options.DataPath);
			Application.persistentDataPath = options.DataPath;
			string[] screen = (options.ScreenSize ?? "800x1200").Split('x');
			Screen.width = int.Parse(screen[0]);
			Screen.height = int.Parse(screen[1]);
			PlayerPrefs.Reload();
			log = options.LogPath == "-" ? Console.Error : new StreamWriter(options.LogPath ?? Path.Combine(options.DataPath, "game.log"), true) { AutoFlush = true };
			UnityEngine.Debug.Out = log;
			FB.LocalPlayerPath = options.FacebookPlayer;
			Network.Connected = true;
			EngineLoop.SceneBuilders[1] = BuildGameScene;
			Scenes.BuildSplash();
		}

		// A fresh start of the player: the static state of the game's scripts and the stand-ins goes back to the values
		// their initializers gave (taken when this process first ran them). Util's initializer looks up the scene's
		// Utilizer, so Util's state is taken, and given back, once the game scene is built.
		static readonly Dictionary<FieldInfo, object> initialStatics = new Dictionary<FieldInfo, object>();

		static void ResetStatics()
		{
			foreach (System.Type t in typeof(GameHost).Assembly.GetTypes())
			{
				if ((t.Namespace == null || t.Namespace == "Facebook") && !t.IsGenericTypeDefinition && t != typeof(Util) && !t.IsDefined(typeof(CompilerGeneratedAttribute)))
					ResetType(t);
				// A generic base closed over a class of the game's (e.g. an SDK view kind) holds statics of its own.
				if (t.BaseType != null && t.BaseType.IsConstructedGenericType && t.BaseType.Assembly == t.Assembly)
					ResetType(t.BaseType);
			}
		}

		static void ResetType(System.Type t)
		{
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsLiteral) continue;
				object initial;
				if (!initialStatics.TryGetValue(f, out initial)) { initialStatics[f] = f.GetValue(null); continue; }
				if (f.IsInitOnly) { if (f.GetValue(null) is System.Collections.IList) ((System.Collections.IList)f.GetValue(null)).Clear(); continue; }
				bool fresh = initial is System.Collections.ICollection || initial != null && initial.GetType().IsGenericType && initial.GetType().GetGenericTypeDefinition() == typeof(BetterList<>);
				f.SetValue(null, fresh ? Activator.CreateInstance(initial.GetType()) : initial);
			}
		}

		void BuildGameScene()
		{
			Scenes.BuildGame();
			ResetType(typeof(Util));
			GameObject utilizer = GameObject.FindGameObjectWithTag("Utilizer");
			typeof(Util).GetField("goUtilizer", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, utilizer);
			Util.utilizer = utilizer.GetComponent<Utilizer>();
			if (!string.IsNullOrEmpty(options.ServerUrl))
			{
				Util.SERVER_URL = Util.SERVER_TEST = options.ServerUrl;
				// The base folder, one above the API's folder (as .../ninja/ is to .../ninja/ninja_api/requestApi).
				Util.BASE_URL = Util.BASE_URL_TEST = new Uri(new Uri(options.ServerUrl), "../").ToString();
			}
		}

		void Save()
		{
			PlayerPrefs.Flush();
			File.WriteAllText(clockFile, EngineLoop.ClockUtcTicks.ToString());
		}

		public void Dispose()
		{
			Save();
			if (log != Console.Error) log.Dispose();
			UnityEngine.Debug.Out = Console.Error;
		}

		// ---- running ----
		public void Step(int frames = 1)
		{
			for (int i = 0; i < frames && !Ended; i++) EngineLoop.Step();
		}

		// In the background (between pause and resume) the app runs no frames; only the clock goes on.
		public void Wait(float seconds) { if (paused) EngineLoop.Suspend(seconds); else EngineLoop.Run(seconds); }

		/// <summary>Runs frames until the condition holds (true) or the time is up (false).</summary>
		public bool WaitUntil(Func<bool> condition, float maxSeconds)
		{
			for (float t = 0f; t < maxSeconds && !Ended; t += EngineLoop.FrameTime)
			{
				if (condition()) return true;
				EngineLoop.Step();
			}
			return condition();
		}

		public string Execute(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return "";
			try
			{
				switch (words[0])
				{
					case "tap": return words.Length > 1 ? Tap(string.Join(" ", words.Skip(1))) : "usage: tap NAME";
					case "wait":
						float seconds;
						if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return "usage: wait SECONDS";
						Wait(seconds);
						return Ended ? "the game has quit" : "";
					case "show": return Show();
					case "key": return words.Length > 1 ? Key(words[1]) : "usage: key Escape";
					case "type": return words.Length > 2 ? Type(words[1], words[2]) : "usage: type NAME TEXT";
					case "slide":
						float value;
						if (words.Length < 3 || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return "usage: slide NAME VALUE";
						return Slide(words[1], value);
					case "network":
						if (words.Length < 2 || words[1] != "on" && words[1] != "off") return "usage: network on|off";
						Network.Connected = words[1] == "on";
						return "";
					case "touch": return words.Length > 1 ? Touch(words[1]) : "usage: touch A";
					case "swipe": return words.Length > 2 ? Swipe(words[1], words[2]) : "usage: swipe A B [SECONDS]";
					// OnApplicationFocus follows OnApplicationPause, going to the background and coming back.
					case "pause": paused = true; EngineLoop.SendToAll("OnApplicationPause", true); EngineLoop.SendToAll("OnApplicationFocus", false); return "";
					case "resume": paused = false; EngineLoop.SendToAll("OnApplicationPause", false); EngineLoop.SendToAll("OnApplicationFocus", true); return "";
					case "quit": EngineLoop.SendToAll("OnApplicationQuit", null); Application.Quit(); return "";
					default: return "unknown command: " + words[0];
				}
			}
			finally { Save(); }
		}

		// ---- the device ----
		/// <summary>The active object that a command names (see the commands above), or null.</summary>
		public GameObject Find(string spec)
		{
			int index = 0;
			int hash = spec.LastIndexOf('#');
			if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out index)) spec = spec.Substring(0, hash);
			string[] parts = spec.Split('/');
			List<GameObject> found = EngineLoop.AllObjects().FindAll(go => go.name == parts[parts.Length - 1] && go.activeInHierarchy && Under(go.transform.parent, parts, parts.Length - 2));
			if (found.Count == 0) return null;
			if (index > 0) return index <= found.Count ? found[index - 1] : null;
			return found[found.Count - 1];
		}

		static bool Under(Transform t, string[] parts, int i)
		{
			if (i < 0) return true;
			for (; t != null; t = t.parent) if (t.name == parts[i]) return Under(t.parent, parts, i - 1);
			return false;
		}

		string Tap(string name)
		{
			GameObject go = Find(name);
			if (go == null) return "tap: no active object named " + name;
			Collider c = go.GetComponent<Collider>();
			if (c == null || !c.enabled) return "tap: " + name + " can't be touched (no enabled collider)";
			UICamera.Tap(go);
			return "";
		}

		// A screen point: "x,y" in pixels, or the screen point of the named active object through the UI camera.
		bool ScreenPoint(string spec, out Vector2 point)
		{
			point = Vector2.zero;
			string[] xy = spec.Split(',');
			float x, y;
			if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
			{
				point = new Vector2(x, y);
				return true;
			}
			GameObject go = Find(spec);
			Camera cam = UICamera.mainCamera;
			if (go == null || cam == null) return false;
			Vector3 p = cam.WorldToScreenPoint(go.transform.position);
			point = new Vector2(p.x, p.y);
			return true;
		}

		const int FingerId = 0;

		void Finger(TouchPhase phase, Vector2 at, Vector2 from)
		{
			Input.QueueTouch(new UnityEngine.Touch { fingerId = FingerId, phase = phase, position = at, deltaPosition = at - from, deltaTime = EngineLoop.FrameTime, tapCount = 1 });
			Step();
		}

		string Touch(string spec)
		{
			Vector2 at;
			if (!ScreenPoint(spec, out at)) return "touch: no screen point or active object " + spec;
			Finger(TouchPhase.Began, at, at);
			Finger(TouchPhase.Ended, at, at);
			return "";
		}

		string Swipe(string from, string rest)
		{
			string[] parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			float seconds = 0.4f;
			if (parts.Length > 1 && !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return "usage: swipe A B [SECONDS]";
			Vector2 a, b = Vector2.zero;
			if (!ScreenPoint(from, out a)) return "swipe: no screen point or active object " + from;
			bool found = false;
			Vector2 last = a;
			Finger(TouchPhase.Began, a, a);
			int frames = Math.Max(1, (int)Math.Round(seconds / EngineLoop.FrameTime));
			for (int i = 1; i <= frames; i++)
			{
				Vector2 now;
				if (ScreenPoint(parts[0], out now)) { b = now; found = true; }
				Vector2 at = found ? a + (b - a) * ((float)i / frames) : a;
				Finger(i < frames ? TouchPhase.Moved : TouchPhase.Ended, at, last);
				last = at;
			}
			return found ? "" : "swipe: no screen point or active object " + parts[0];
		}

		string Key(string key)
		{
			KeyCode code;
			if (!Enum.TryParse(key, true, out code)) return "key: unknown key " + key;
			// On the device the back key closes the offer wall while it is open, and the game does not see it.
			if (code == KeyCode.Escape && TapjoyPlugin.OfferWallOpen) { TapjoyPlugin.CloseOffers(); Step(); return ""; }
			Input.QueueKey(code, true);
			Step();
			Input.QueueKey(code, false);
			Step();
			return "";
		}

		string Type(string name, string text)
		{
			GameObject go = Find(name);
			UIInput input = go != null ? go.GetComponent<UIInput>() : null;
			if (input == null) return "type: no active input named " + name;
			input.Submit(text);
			return "";
		}

		string Slide(string name, float value)
		{
			GameObject go = Find(name);
			UISlider slider = go != null ? go.GetComponent<UISlider>() : null;
			if (slider == null) return "slide: no active slider named " + name;
			slider.value = value;
			return "";
		}

		// ---- the renderer's stand-in ----

		static string PartKind(GameObject go)
		{
			if (go.GetComponent<SimpleNoticePad>() != null) return "notice";
			if (go.GetComponent<FloatingInfoPad>() != null) return "info";
			if (go.GetComponent<UIPopUp>() != null) return "popup";
			if (go.GetComponent<InfoBar>() != null) return "infobar";
			if (go.GetComponent<BasicScreen>() != null) return "screen";
			if (go.GetComponent<TimeMachine>() != null || go.GetComponent<FPS>() != null) return "debug";
			return null;
		}

		/// <summary>What is on the screen: each screen, popup, notice, the InfoBar and the debug tools with their visible labels and buttons.</summary>
		public string Show()
		{
			StringBuilder sb = new StringBuilder();
			if (EngineLoop.LoadedLevel == 0) sb.AppendLine("[splash]");
			foreach (GameObject go in EngineLoop.AllObjects())
			{
				string kind = go.activeInHierarchy ? PartKind(go) : null;
				if (kind == null) continue;
				sb.AppendLine("[" + kind + " " + go.name.Replace("(Clone)", "") + "]");
				List<string> buttons = new List<string>();
				// A debug tool that is itself a control (the TimeMachine slider) is listed as one.
				if (kind == "debug" && go.GetComponent<UISlider>() != null) buttons.Add(go.name + State(go.transform));
				Describe(go.transform, go.transform, sb, buttons);
				if (buttons.Count > 0) sb.AppendLine("  buttons: " + string.Join(" ", buttons));
			}
			if (TapjoyPlugin.OfferWallOpen) sb.AppendLine("[offer wall open]");
			return sb.ToString().TrimEnd();
		}

		// What a control shows beside its name: a slider's position, a toggle's check, an input's text.
		static string State(Transform t)
		{
			UISlider slider = t.GetComponent<UISlider>();
			if (slider != null) return "=" + slider.value.ToString("0.##", CultureInfo.InvariantCulture);
			UIToggle toggle = t.GetComponent<UIToggle>();
			if (toggle != null) return toggle.value ? "=on" : "=off";
			UIInput input = t.GetComponent<UIInput>();
			return input != null ? "=" + input.value : "";
		}

		static void Describe(Transform part, Transform t, StringBuilder sb, List<string> buttons)
		{
			if (t != part && PartKind(t.gameObject) != null || !t.gameObject.activeInHierarchy) return;
			UILabel label = t.GetComponent<UILabel>();
			if (label != null && label.isVisible && !string.IsNullOrEmpty(label.text))
				sb.AppendLine("  " + t.name + ": " + label.text.Replace("\n", " / "));
			Collider c = t.GetComponent<Collider>();
			if (t != part && c != null && c.enabled && (t.GetComponent<UIEventListener>() != null || t.GetComponent<UIButton>() != null || t.GetComponent<UIToggle>() != null || t.GetComponent<UISlider>() != null || t.GetComponent<UIInput>() != null))
				buttons.Add(t.name + State(t));
			for (int i = 0; i < t.childCount; i++) Describe(part, t.GetChild(i), sb, buttons);
		}
	}
}
