// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the lifecycle as Unity runs it (Awake when added to an
// active object, OnEnable/OnDisable with activation, Start once before the first Update, OnDestroy), coroutines, Invoke,
// SendMessage, and Unity 4's shortcut properties (rigidbody, collider, audio, camera).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] GameObject mGameObject;
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool enableCalled;
		[NonSerialized] internal bool started;

		public GameObject gameObject { get { return mGameObject; } internal set { mGameObject = value; } }
		public Transform transform { get { return mGameObject.transform; } }
		public override string name { get { return mGameObject != null ? mGameObject.name : base.name; } set { if (mGameObject != null) mGameObject.name = value; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
		/// <summary>
		/// Compares the strings plainly, so an undefined tag just gives false; Unity logs an error
		/// for a tag that isn't defined.
		/// </summary>
		public bool CompareTag(string t) { return mGameObject.tag == t; }

		internal virtual bool IsEnabledFlag { get { return true; } }

		// Called when this component's object becomes active in the hierarchy (or it is added to an active object).
		internal void OnBecameActive()
		{
			if (destroyed) return;
			if (!awoken)
			{
				awoken = true;
				EngineLoop.Track(this);
				OnAwake();
				if (!gameObject.activeInHierarchy || destroyed) return;
			}
			if (IsEnabledFlag && !enableCalled)
			{
				enableCalled = true;
				OnEnabled();
			}
		}

		internal void OnBecameInactive()
		{
			if (enableCalled)
			{
				enableCalled = false;
				OnDisabled();
			}
			if (this is MonoBehaviour) EngineLoop.StopCoroutinesOf((MonoBehaviour)this, null);
		}

		internal virtual void OnAwake() { }
		internal virtual void OnEnabled() { }
		internal virtual void OnDisabled() { }
		internal virtual void OnDestroyed() { }

		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return mGameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return mGameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return mGameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return mGameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { mGameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { mGameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { mGameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { mGameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { mGameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { mGameObject.BroadcastMessage(methodName, parameter, options); }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		internal override bool IsEnabledFlag { get { return m_Enabled; } }

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (gameObject == null || !awoken || !gameObject.activeInHierarchy) return;
				if (value && !enableCalled) { enableCalled = true; OnEnabled(); }
				else if (!value && enableCalled) { enableCalled = false; OnDisabled(); }
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal override void OnAwake() { Messages.Invoke(this, "Awake", null, false); }
		internal override void OnEnabled() { Messages.Invoke(this, "OnEnable", null, false); }
		internal override void OnDisabled() { Messages.Invoke(this, "OnDisable", null, false); }
		internal override void OnDestroyed() { Messages.Invoke(this, "OnDestroy", null, false); }

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messages.Call(this, methodName, value) as IEnumerator;
			if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { EngineLoop.StopCoroutinesOf(this, methodName); }
		public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutine(this, routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutinesOf(this, null); }

		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
		public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
		public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// An unknown class name makes FindType give null, so Activator.CreateInstance throws here;
		/// Unity logs an error and returns null instead.
		/// </summary>
		public static ScriptableObject CreateInstance(string className) { return CreateInstance(EngineLoop.FindType(className)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.Invoke(so, "Awake", null, false);
			Messages.Invoke(so, "OnEnable", null, false);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
