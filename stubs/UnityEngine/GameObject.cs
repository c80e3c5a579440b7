// Stand-in for Unity's engine (UnityEngine): GameObject, with its components, activation,
// tags, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_dontDestroyOnLoad;
		internal bool m_isAsset;
		internal bool m_isPlaceholder;
		internal bool m_destroyScheduled;
		private string m_tag = "Untagged";

		/// <summary>
		/// Any int is stored here, unlike Unity, which rejects a layer outside 0 to 31 with an
		/// error.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, null)
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_isAsset = Engine.BuildingAsset;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Engine.RegisterGameObject(this);
			if (components != null)
			{
				foreach (Type t in components)
					AddComponent(t);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return m_tag; }
			// Any string is accepted here, unlike Unity, which throws for a tag not defined in the
			// project's tag list; null is stored as "Untagged".
			set { m_tag = value ?? "Untagged"; }
		}

		public bool CompareTag(string tag)
		{
			// A tag that is not defined just compares unequal here, whereas Unity also logs an
			// error for it.
			return m_tag == tag;
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_activeSelf)
					return false;
				Transform p = m_transform.m_parent;
				return p == null || p.m_gameObject.activeInHierarchy;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
				return;
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			bool isActive = activeInHierarchy;
			if (wasActive != isActive && !m_isAsset)
				Lifecycle.HierarchyActiveChanged(this, isActive);
		}

		// Components.

		public Component AddComponent(Type componentType)
		{
			return Lifecycle.AddComponent(this, componentType);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type t = Engine.FindType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: no component class named " + className);
				return null;
			}
			return AddComponent(t);
		}

		internal static bool Matches(Component c, Type type)
		{
			return !IsNull(c) && !c.m_removed && type.IsAssignableFrom(c.GetType());
		}

		internal static bool Matches(Component c, string typeName)
		{
			return !IsNull(c) && !c.m_removed && (c.GetType().Name == typeName || c.GetType().FullName == typeName);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (Matches(c, type))
					return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			// T is not checked in this stub; Unity throws an ArgumentException when T is neither a
			// Component type nor an interface.
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				if (Matches(c, type))
					return c;
			}
			return null;
		}

		// As in Unity, the array is of the type asked for.
		internal static Component[] TypedArray(Type type, List<Component> found)
		{
			Component[] result = typeof(Component).IsAssignableFrom(type) ? (Component[])Array.CreateInstance(type, found.Count) : new Component[found.Count];
			found.CopyTo(result);
			return result;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			foreach (Component c in m_components)
			{
				if (Matches(c, type))
					result.Add(c);
			}
			return TypedArray(type, result);
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_components)
			{
				if (Matches(c, typeof(T)))
					result.Add((T)(object)c);
			}
			return result.ToArray();
		}

		internal void CollectInChildren(Type type, bool includeInactive, List<Component> result, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_components)
			{
				if (Matches(c, type))
				{
					result.Add(c);
					if (firstOnly)
						return;
				}
			}
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				child.m_gameObject.CollectInChildren(type, includeInactive, result, firstOnly);
				if (firstOnly && result.Count > 0)
					return;
			}
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			CollectInChildren(type, includeInactive, result, true);
			return result.Count > 0 ? result[0] : null;
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T), false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			CollectInChildren(type, includeInactive, result, false);
			return TypedArray(type, result);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, found, false);
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++)
				result[i] = (T)(object)found[i];
			return result;
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!t.m_gameObject.activeInHierarchy)
					continue;
				Component c = t.m_gameObject.GetComponent(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!includeInactive && !t.m_gameObject.activeInHierarchy)
					continue;
				result.AddRange(t.m_gameObject.GetComponents(type));
			}
			return TypedArray(type, result);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			Component[] found = GetComponentsInParent(typeof(T), includeInactive);
			T[] result = new T[found.Length];
			for (int i = 0; i < found.Length; i++)
				result[i] = (T)(object)found[i];
			return result;
		}

		// The old shortcut properties.
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		// Messages.

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Lifecycle.SendMessageTo(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = m_transform; t != null; t = t.m_parent)
				received |= Lifecycle.SendMessageTo(t.m_gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		private bool Broadcast(string methodName, object parameter)
		{
			bool received = Lifecycle.SendMessageTo(this, methodName, parameter);
			foreach (Transform child in m_transform.m_children.ToArray())
				received |= child.m_gameObject.Broadcast(methodName, parameter);
			return received;
		}

		// Finding.

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			if (name.IndexOf('/') >= 0)
			{
				bool fromRoot = name[0] == '/';
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				string rest = slash < 0 ? null : path.Substring(slash + 1);
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (Object.IsNull(go) || go.name != first || !go.activeInHierarchy)
						continue;
					if (fromRoot && go.m_transform.m_parent != null)
						continue;
					if (rest == null)
						return go;
					Transform found = go.m_transform.Find(rest);
					if (found != null && found.gameObject.activeInHierarchy)
						return found.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!Object.IsNull(go) && go.name == name && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			// A tag that is not defined just yields null here, unlike Unity, which throws for it.
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!Object.IsNull(go) && go.m_tag == tag && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!Object.IsNull(go) && go.m_tag == tag && go.activeInHierarchy)
					result.Add(go);
			}
			return result.ToArray();
		}
	}
}
