// Part of the engine stand-in, not a Unity class: the player loop that Unity runs and the start and tests drive here.
// One Step() is one frame of simulated time: pending Starts, FixedUpdate and physics, Update, coroutines and Invokes,
// LateUpdate, OnGUI, end-of-frame coroutines, then destruction and scene loading, as Unity orders them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> tracked = new List<Component>();
		// The scripts still waiting for their Start, and those that take a per-frame message (FixedUpdate, Update, ...).
		static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>(), framed = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static int pendingLevel = -1;
		static AsyncOperation pendingLoad;

		/// <summary>What the scenes held, built in code by the start: level index to builder.</summary>
		public static readonly Dictionary<int, Action> SceneBuilders = new Dictionary<int, Action>();
		/// <summary>Exceptions the game's code raised (Unity logs them and goes on).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Simulated length of one frame, in seconds.</summary>
		public static float FrameTime = 1f / 30f;
		public static bool QuitRequested { get; internal set; }
		public static int LoadedLevel { get; private set; }
		static long clockStartTicks = DateTimeOffset.UtcNow.UtcTicks;
		/// <summary>The simulated clock (UTC ticks): when the player started, plus its simulated running time.</summary>
		public static long ClockUtcTicks { get { return clockStartTicks + (long)((double)Time.unscaledTime * TimeSpan.TicksPerSecond); } }

		class InvokeCall { public MonoBehaviour target; public string method; public float time; public float repeat; }

		/// <summary>Empties the world and restarts the clock, as a fresh start of the player: the clock starts at the wall
		/// clock, or at notBefore (UTC ticks: where the last run's clock had reached) when that is later.</summary>
		public static void Reset(long notBefore = 0)
		{
			foreach (GameObject go in objects.ToArray()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); tracked.Clear(); unstarted.Clear(); framed.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			SceneBuilders.Clear(); Exceptions.Clear();
			pendingLevel = -1; pendingLoad = null; QuitRequested = false; LoadedLevel = 0;
			clockStartTicks = Math.Max(DateTimeOffset.UtcNow.UtcTicks, notBefore);
			Time.Reset();
			// Each start of the player draws the same random numbers, so that a run is repeatable from its commands.
			Random.InitState(0);
			Input.Reset();
			Physics.Reset();
			Resources.UnloadAll();
		}

		internal static void AddObject(GameObject go) { objects.Add(go); }
		internal static void Track(Component c)
		{
			tracked.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			unstarted.Add(mb);
			if (Messages.FrameMask(mb) != 0) framed.Add(mb);
		}
		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed) yield return go;
		}
		/// <summary>Live objects of the scene, in creation order.</summary>
		public static List<GameObject> AllObjects() { return new List<GameObject>(SceneObjects()); }

		public static Type FindType(string name)
		{
			Type t;
			if (types.TryGetValue(name, out t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) break;
			}
			types[name] = t;
			return t;
		}

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();
			RunStarts();
			Time.fixedAccumulator += Time.deltaTime;
			while (Time.fixedAccumulator >= Time.fixedDeltaTime * 0.999f && Time.fixedDeltaTime > 0f)
			{
				Time.fixedAccumulator -= Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				CallAll("FixedUpdate", 1);
				Physics.Simulate(Time.fixedDeltaTime);
			}
			CallAll("Update", 2);
			ResumeCoroutines(false);
			RunInvokes();
			CallAll("LateUpdate", 4);
			CallAll("OnGUI", 8);
			ResumeCoroutines(true);
			ProcessDestroys();
			ProcessSceneLoad();
			PlayerPrefs.Flush();
		}

		/// <summary>The player is suspended (the app in the background) for that long: the clock moves on, no frame runs.</summary>
		public static void Suspend(float seconds) { clockStartTicks += (long)((double)seconds * TimeSpan.TicksPerSecond); }

		/// <summary>Runs frames for the given simulated time (at least one).</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in unstarted.ToArray())
			{
				if (mb.destroyed) { unstarted.Remove(mb); continue; }
				if (!mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				unstarted.Remove(mb);
				mb.started = true;
				Messages.Invoke(mb, "Start", null, false);
			}
		}

		static void CallAll(string message, int bit)
		{
			foreach (MonoBehaviour mb in framed.ToArray())
			{
				if ((Messages.FrameMask(mb) & bit) == 0) continue;
				if (!mb.started || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				Messages.Invoke(mb, message, null, false);
			}
		}

		/// <summary>Sends an application event (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every active script.</summary>
		public static void SendToAll(string message, object arg)
		{
			foreach (Component c in tracked.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
				Messages.Invoke(mb, message, arg, arg != null);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine, methodName);
			coroutines.Add(co);
			co.Advance();
			return co;
		}

		internal static void StopCoroutinesOf(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == owner && (methodName == null || co.methodName == methodName)) co.Stop();
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in coroutines) if (co.owner == owner && co.routine == routine) co.Stop();
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.Stop(); continue; }
				if (co.Ready(endOfFrame)) co.Advance();
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
		{
			invokes.Add(new InvokeCall { target = target, method = method, time = Time.time + delay, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return invokes.Exists(i => i.target == (object)target && (method == null || i.method == method));
		}
		static void RunInvokes()
		{
			foreach (InvokeCall call in invokes.ToArray())
			{
				if (!invokes.Contains(call) || call.time > Time.time + 1e-5f) continue;
				if (call.target.destroyed) { invokes.Remove(call); continue; }
				if (call.repeat > 0f) call.time += call.repeat; else invokes.Remove(call);
				Messages.Invoke(call.target, call.method, null, false);
			}
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? Time.time + delay : -1f));
		}

		static void ProcessDestroys()
		{
			foreach (KeyValuePair<Object, float> pair in destroyQueue.ToArray())
			{
				if (pair.Value > Time.time + 1e-5f) continue;
				destroyQueue.Remove(pair);
				DestroyNow(pair.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.isAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
				if (go.activeInHierarchy) go.DeactivateTree();
				DestroyTree(go);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
				if (c.gameObject.isAsset) return;
				c.OnBecameInactive();
				if (c.awoken) c.OnDestroyed();
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				Forget(c);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) if (c.awoken && !c.destroyed) c.OnDestroyed();
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			go.destroyed = true;
			foreach (Component c in go.components) { c.destroyed = true; Forget(c); }
			objects.Remove(go);
		}

		static void Forget(Component c)
		{
			tracked.Remove(c);
			// Its coroutines and Invokes end at their next turn, where their owner is found destroyed.
			if (c is MonoBehaviour) { unstarted.Remove((MonoBehaviour)c); framed.Remove((MonoBehaviour)c); }
			Physics.Forget(c);
		}

		// ---- scenes ----
		internal static void LoadLevel(int index, AsyncOperation op)
		{
			pendingLevel = index;
			pendingLoad = op;
		}

		static void ProcessSceneLoad()
		{
			if (pendingLevel < 0) return;
			if (pendingLoad != null && !pendingLoad.allowSceneActivation) { pendingLoad.progress = 0.9f; return; }
			int level = pendingLevel;
			AsyncOperation op = pendingLoad;
			pendingLevel = -1; pendingLoad = null;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			LoadedLevel = level;
			Time.timeSinceLevelLoadStart = Time.time;
			Action build;
			if (SceneBuilders.TryGetValue(level, out build)) build();
			if (op != null) { op.progress = 1f; op.isDone = true; }
		}
	}
}
