// Stand-in for Unity's engine (UnityEngine): layers, keys, physics and navmesh (plain: an open flat
// world), gizmos and immediate-mode GUI (no-ops), and AndroidJavaClass handing calls to a registered
// plug-in object.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly List<string> s_layers = new List<string>(new string[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" });

		private int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

		// Layers the project defines get numbers from 8 on, in the order they are first asked for.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			int i = s_layers.IndexOf(layerName);
			if (i >= 0)
				return i;
			if (s_layers.Count >= 32)
				return -1;
			// Unity returns -1 for a layer name the project does not define, but this stub adds
			// any unknown name as a new layer while fewer than 32 exist, so GetMask keeps a bit
			// for every non-empty name.
			s_layers.Add(layerName);
			return s_layers.Count - 1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0)
					mask |= 1 << l;
			}
			return mask;
		}
	}

	public enum KeyCode
	{
		None = 0,
		D = 100,
		E = 101,
		M = 109,
		P = 112,
		R = 114,
		W = 119
	}

	// No colliders are ever hit.
	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray) { return false; }
		public static bool Raycast(Ray ray, float distance) { return false; }
		public static bool Raycast(Ray ray, float distance, int layerMask) { return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Linecast(Vector3 start, Vector3 end) { return false; }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { return false; }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = new RaycastHit(); return false; }
	}

	public struct NavMeshHit
	{
		public Vector3 position;
		public Vector3 normal;
		public float distance;
		public int mask;
		public bool hit;
	}

	// The navmesh of the stand-in is everywhere and open: every point is on it, every straight line is free.
	public static class NavMesh
	{
		private static readonly List<string> s_layers = new List<string>(new string[] { "Default", "Not Walkable", "Jump" });

		public static int GetNavMeshLayerFromName(string layerName)
		{
			int i = s_layers.IndexOf(layerName);
			if (i >= 0)
				return i;
			if (s_layers.Count >= 32)
				return -1;
			// Unity gives -1 for a navmesh layer name the project does not define, but this stub
			// adds the unknown name as a new layer, up to 32.
			s_layers.Add(layerName);
			return s_layers.Count - 1;
		}

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask)
		{
			hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = allowedMask == -1 ? 1 : allowedMask, hit = true };
			return true;
		}

		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int passableMask)
		{
			hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = Vector3.Distance(sourcePosition, targetPosition), mask = passableMask, hit = false };
			return false;
		}
	}

	// Moves straight toward its destination at its speed each frame.
	public class NavMeshAgent : Behaviour, ITicking
	{
		private Vector3 m_destination;
		private bool m_hasPath;
		private bool m_stopped;

		public float speed { get; set; } = 3.5f;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public int walkableMask { get; set; } = -1;
		public Vector3 velocity { get; set; }

		/// <summary>
		/// Unity computes a path after SetDestination and can report it as pending meanwhile, but
		/// this stub never searches for a path and is never pending.
		/// </summary>
		public bool pathPending { get { return false; } }
		public bool hasPath { get { return m_hasPath; } }
		public Vector3 destination
		{
			get { return m_hasPath ? m_destination : transform.position; }
			set { SetDestination(value); }
		}

		public float remainingDistance
		{
			get { return m_hasPath ? Vector3.Distance(transform.position, m_destination) : 0f; }
		}

		public bool SetDestination(Vector3 target)
		{
			m_destination = target;
			m_hasPath = true;
			m_stopped = false;
			return true;
		}

		public void Stop()
		{
			m_stopped = true;
			velocity = Vector3.zero;
		}

		public void Stop(bool stopUpdates)
		{
			Stop();
		}

		public void Resume()
		{
			m_stopped = false;
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			return true;
		}

		public void Move(Vector3 offset)
		{
			transform.position += offset;
		}

		public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
		{
			return NavMesh.Raycast(transform.position, targetPosition, out hit, walkableMask);
		}

		void ITicking.Tick()
		{
			if (!enabled || !gameObject.activeInHierarchy || !m_hasPath || m_stopped)
				return;
			Vector3 pos = transform.position;
			Vector3 to = m_destination - pos;
			float dist = to.magnitude;
			if (dist <= stoppingDistance || dist < 1E-04f)
			{
				velocity = Vector3.zero;
				return;
			}
			float step = Mathf.Min(speed * Time.deltaTime, dist - stoppingDistance);
			Vector3 dir = to / dist;
			velocity = Time.deltaTime > 0f ? dir * speed : Vector3.zero;
			if (updatePosition)
				transform.position = pos + dir * step;
			if (updateRotation && (dir.x != 0f || dir.z != 0f))
				transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.z));
		}

		internal override void EngineCopyFrom(Component source)
		{
			NavMeshAgent a = (NavMeshAgent)source;
			speed = a.speed;
			stoppingDistance = a.stoppingDistance;
			radius = a.radius;
			height = a.height;
			walkableMask = a.walkableMask;
		}
	}

	public class NavMeshObstacle : Behaviour
	{
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
		public bool carving { get; set; }
		public Vector3 velocity { get; set; }

		internal override void EngineCopyFrom(Component source)
		{
			NavMeshObstacle o = (NavMeshObstacle)source;
			height = o.height;
			radius = o.radius;
			carving = o.carving;
		}
	}

	// Nothing is drawn.
	public static class Gizmos
	{
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public sealed class GUISkin : ScriptableObject
	{
	}

	// Immediate-mode GUI draws nothing and is never clicked.
	public static class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
		public static string TextArea(Rect position, string text) { return text; }
	}

	public static class GUILayout
	{
		public static bool Button(string text) { return false; }
	}

	// Java classes of the Android plug-ins. A stand-in plug-in object registered under the class name
	// receives the calls (method found by name through reflection); with none registered the call is
	// logged and gives the default value.
	public class AndroidJavaObject : IDisposable
	{
		private static readonly Dictionary<string, object> s_plugins = new Dictionary<string, object>();

		internal readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			// Unity creates a Java object and passes args to its constructor, but this stub
			// ignores args and creates nothing; it keeps only the class name that Dispatch looks
			// up.
			m_className = className;
		}

		internal static void Register(string className, object plugin)
		{
			if (plugin == null)
				s_plugins.Remove(className);
			else
				s_plugins[className] = plugin;
		}

		internal object Dispatch(string methodName, Type returnType, object[] args)
		{
			object plugin;
			if (!s_plugins.TryGetValue(m_className, out plugin))
			{
				Debug.Log("AndroidJavaClass " + m_className + "." + methodName + ": no plug-in on this platform");
				return Default(returnType);
			}
			args = args ?? new object[0];
			Type type = plugin as Type ?? plugin.GetType();
			object target = plugin is Type ? null : plugin;
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (m.Name != methodName || m.GetParameters().Length != args.Length)
					continue;
				if (m.IsStatic != (target == null) && !m.IsStatic)
					continue;
				try
				{
					object result = m.Invoke(m.IsStatic ? null : target, args);
					if (returnType == null || returnType == typeof(void))
						return null;
					if (result == null)
						return Default(returnType);
					return returnType.IsInstanceOfType(result) ? result : Convert.ChangeType(result, returnType);
				}
				catch (TargetInvocationException e)
				{
					throw new AndroidJavaException(e.InnerException != null ? e.InnerException.Message : e.Message);
				}
				catch (ArgumentException)
				{
					continue;
				}
			}
			Debug.LogError("AndroidJavaClass " + m_className + ": no method " + methodName + " with " + args.Length + " argument(s)");
			return Default(returnType);
		}

		private static object Default(Type t)
		{
			return t != null && t != typeof(void) && t.IsValueType ? Activator.CreateInstance(t) : null;
		}

		public void Call(string methodName, params object[] args) { Dispatch(methodName, null, args); }
		public T Call<T>(string methodName, params object[] args) { return (T)Dispatch(methodName, typeof(T), args); }
		public void CallStatic(string methodName, params object[] args) { Dispatch(methodName, null, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)Dispatch(methodName, typeof(T), args); }
		/// <summary>
		/// Unity reads the Java class's static field, but this stub calls a zero-argument method
		/// named "get_" plus the field name on the registered plug-in, so a C# property getter of
		/// that name answers.
		/// </summary>
		public T GetStatic<T>(string fieldName) { return (T)Dispatch("get_" + fieldName, typeof(T), null); }

		/// <summary>
		/// Unity releases the underlying Java reference here, but this stub holds none, so the body
		/// is empty.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}

		// Not Unity's: the stand-in plug-in object (or static class, as a Type) that answers for the
		// Java class className; null removes it.
		public static void RegisterPlugin(string className, object plugin)
		{
			Register(className, plugin);
		}
	}

	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message)
		{
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
		System.DateTime lastReportedDate { get; }
		void ReportProgress(System.Action<bool> callback);
	}
}
