// Stand-in for UnityEngine.GameObject: components, activation with Unity's lifecycle, tags, Find, SendMessage and
// BroadcastMessage. An object loaded by Resources.Load is an asset (a prefab): it never wakes up or runs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelfFlag = true;
		[NonSerialized] internal bool isAsset;
		[NonSerialized] internal bool registered;
		[NonSerialized] internal bool keepOnLoad;
		[NonSerialized] Transform mTransform;

		/// <summary>
		/// Any string is accepted here; Unity throws when a tag that isn't defined in its tag list
		/// is assigned.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// No range check here; Unity accepts only layers 0 to 31 and logs an error for any other
		/// value.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.gameObject = this;
			components.Add(mTransform);
			if (register) Register();
		}

		internal void Register()
		{
			if (registered || isAsset) return;
			registered = true;
			EngineLoop.AddObject(this);
			foreach (Transform child in transform.children) child.gameObject.Register();
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>The scene the object lies in; an asset lies in none.</summary>
		public SceneManagement.Scene scene { get { return new SceneManagement.Scene(registered && !isAsset); } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isAsset || !registered || !activeSelfFlag) return false;
				Transform p = mTransform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value || destroyed) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			bool now = activeInHierarchy;
			if (!was && now) ActivateTree();
			else if (was && !now) DeactivateTree();
		}

		// Wakes up what is active in this subtree: Awake (once) then OnEnable for each enabled behaviour, object by object.
		internal void ActivateTree()
		{
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray()) c.OnBecameActive();
			foreach (Transform child in transform.children.ToArray()) child.gameObject.ActivateTree();
		}

		internal void DeactivateTree()
		{
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.activeSelfFlag) child.gameObject.DeactivateTree();
			foreach (Component c in components.ToArray()) c.OnBecameInactive();
		}

		// Creates the component without waking it: Instantiate and the view loader fill its fields first.
		internal Component AttachComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("AddComponent: invalid type " + type); return null; }
			foreach (RequireComponent rc in (RequireComponent[])type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type required in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (required != null && GetComponent(required) == null) AddComponent(required);
			Component c = AttachComponent(type);
			if (activeInHierarchy) c.OnBecameActive();
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(EngineLoop.FindType(className)); }

		public Component GetComponent(Type type)
		{
			if (type == null) return null;
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			return found.ToArray();
		}
		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components) if (!c.destroyed && c is T) found.Add((T)(object)c);
			return found.ToArray();
		}
		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy && !isAsset) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in transform.children)
			{
				c = child.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(found, includeInactive);
			return found.FindAll(c => type.IsInstanceOfType(c)).ToArray();
		}
		void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && !isAsset) return;
			foreach (Component c in components) if (!c.destroyed && c is T) found.Add((T)(object)c);
			foreach (Transform child in transform.children) child.gameObject.CollectInChildren(found, includeInactive);
		}
		public T GetComponentInParent<T>()
		{
			// Inactive parents are searched too, because GetComponent ignores activation; Unity's
			// GetComponentInParent returns only components on active objects.
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		/// <summary>
		/// An undefined tag just gives false here, where Unity logs an error.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && Messages.Invoke(c, methodName, value, true)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// Each object is sent DontRequireReceiver, so the options argument is ignored and no
			// missing-receiver error is ever logged, unlike Unity under RequireReceiver.
			for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			// Every level of the tree is sent DontRequireReceiver, so no error is logged when
			// nothing receives the message, though Unity logs one under RequireReceiver.
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in transform.children.ToArray()) child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in EngineLoop.SceneObjects())
					if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
					{
						Transform t = go.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in EngineLoop.SceneObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null here, unlike Unity, which throws.
			foreach (GameObject go in EngineLoop.SceneObjects())
				if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly bool valid;
		internal Scene(bool valid) { this.valid = valid; }
		public bool IsValid() { return valid; }
	}
}
