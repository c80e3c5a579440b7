// Stand-in for Unity's engine (UnityEngine): Engine is not part of Unity. It is the host API of this
// stand-in: it points it at the data folders, registers what the scenes and prefabs hold and runs the
// frame loop (Start, trigger messages, Update, Invoke, coroutines, LateUpdate, destroys, level loads).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private class Scene
		{
			public int index;
			public Action build;
		}

		private class PendingLoad
		{
			public string name;
			public bool additive;
			public AsyncOperation operation;
		}

		private class PendingDestroy
		{
			public Object target;
			public float time;
		}

		// A scene, prefab or clone being built: Awake waits until it is all there.
		internal class BuildContext
		{
			public bool asset;
			public bool fill;
			public readonly List<Component> added = new List<Component>();
		}

		private static readonly Dictionary<string, Scene> s_scenes = new Dictionary<string, Scene>();
		private static readonly Dictionary<string, Action<GameObject>> s_prefabs = new Dictionary<string, Action<GameObject>>(StringComparer.OrdinalIgnoreCase);
		private static readonly List<GameObject> s_objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Component> s_ticking = new List<Component>();
		internal static readonly List<ScriptableObject> s_scriptables = new List<ScriptableObject>();
		private static readonly List<PendingDestroy> s_destroys = new List<PendingDestroy>();
		private static readonly List<PendingLoad> s_loads = new List<PendingLoad>();
		private static readonly List<BuildContext> s_builds = new List<BuildContext>();
		private static bool s_inFrame;

		internal static string s_streamingAssetsPath = "";
		internal static string s_resourcesPath = "";
		internal static string s_persistentDataPath = "";
		internal static string s_loadedLevelName = "";
		internal static int s_loadedLevel = -1;
		internal static bool s_isLoadingLevel;

		// Game time that one frame lasts (before Time.timeScale).
		public static float FrameTime = 1f / 30f;

		public static void Configure(string streamingAssetsPath, string resourcesPath, string persistentDataPath)
		{
			s_streamingAssetsPath = streamingAssetsPath ?? "";
			s_resourcesPath = resourcesPath ?? "";
			s_persistentDataPath = persistentDataPath ?? "";
			PlayerPrefs.Unload();
			Resources.ClearCache();
		}

		public static void RegisterScene(string name, Action build)
		{
			Scene scene;
			if (s_scenes.TryGetValue(name, out scene))
				scene.build = build;
			else
				s_scenes[name] = new Scene { index = s_scenes.Count, build = build };
		}

		public static void RegisterPrefab(string resourcesPath, Action<GameObject> build)
		{
			s_prefabs[NormalizePath(resourcesPath)] = build;
			Resources.ClearCache();
		}

		// One frame.
		public static void Step()
		{
			if (s_inFrame)
				throw new InvalidOperationException("Engine.Step called from inside a frame");
			s_inFrame = true;
			try
			{
				// What was destroyed between frames (a test's tap stands for input handled at the end
				// of the last frame) is gone before this frame's Update, as in Unity.
				RunDestroys();
				Time.Advance(FrameTime);
				RunStarts();
				Triggers.Step();
				foreach (MonoBehaviour b in s_behaviours.ToArray())
				{
					if (Object.IsNull(b) || !b.isActiveAndEnabled || !b.m_awoken)
						continue;
					if (!b.m_started)
						Lifecycle.CallStart(b);
					if (!Object.IsNull(b) && b.isActiveAndEnabled)
						Lifecycle.CallMessage(b, "Update");
				}
				foreach (Component c in s_ticking.ToArray())
				{
					if (!Object.IsNull(c))
						((ITicking)c).Tick();
				}
				Scheduler.RunInvokes();
				Scheduler.RunCoroutines(false);
				foreach (MonoBehaviour b in s_behaviours.ToArray())
				{
					if (!Object.IsNull(b) && b.m_started && b.isActiveAndEnabled)
						Lifecycle.CallMessage(b, "LateUpdate");
				}
				Scheduler.RunCoroutines(true);
				RunDestroys();
				RunLoads();
			}
			finally
			{
				s_inFrame = false;
			}
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				Step();
		}

		public static void RunFor(float gameSeconds)
		{
			float end = Time.time + gameSeconds;
			while (Time.time < end - 1E-06f)
			{
				float before = Time.time;
				Step();
				if (Time.time <= before && Time.timeScale <= 0f)
					break;
			}
		}

		// Runs frames until cond holds (checked before each frame) or maxGameSeconds have gone, counted
		// in frame time before Time.timeScale, so that a paused game (timeScale 0) still stops.
		public static bool RunUntil(Func<bool> cond, float maxGameSeconds)
		{
			float startReal = Time.realtimeSinceStartup;
			while (true)
			{
				if (cond())
					return true;
				if (Time.realtimeSinceStartup - startReal >= maxGameSeconds)
					return false;
				Step();
			}
		}

		// Destroys every object and forgets the loaded scene, the time and the pending work.
		public static void Reset()
		{
			// What the teardown itself makes (an OnDestroy that loads a kept object again) goes too.
			for (List<GameObject> roots = TeardownRoots(true); roots.Count > 0; roots = TeardownRoots(true))
			{
				foreach (GameObject go in roots)
				{
					if (!Object.IsNull(go) && go.m_transform.m_parent == null)
						DestroyNow(go);
				}
			}
			foreach (ScriptableObject so in s_scriptables.ToArray())
				DestroyNow(so);
			s_objects.Clear();
			s_behaviours.Clear();
			s_ticking.Clear();
			Triggers.Reset();
			s_scriptables.Clear();
			s_destroys.Clear();
			s_loads.Clear();
			s_builds.Clear();
			Scheduler.Clear();
			Resources.ClearCache();
			Time.Reset();
			s_loadedLevelName = "";
			s_loadedLevel = -1;
			s_isLoadingLevel = false;
			Application.s_quitRequested = false;
		}

		// Internal: registry.

		internal static void RegisterGameObject(GameObject go)
		{
			if (!go.m_isAsset)
				s_objects.Add(go);
		}

		internal static void RegisterComponent(Component c)
		{
			if (c.m_gameObject.m_isAsset)
				return;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
				s_behaviours.Add(b);
			if (c is ITicking)
				s_ticking.Add(c);
			Triggers.Register(c);
		}

		internal static void Unregister(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
				s_behaviours.Remove(b);
			if (c is ITicking)
				s_ticking.Remove(c);
			Triggers.Unregister(c);
		}

		internal static void Unregister(GameObject go)
		{
			s_objects.Remove(go);
		}

		internal static List<GameObject> SceneObjects()
		{
			return new List<GameObject>(s_objects);
		}

		internal static List<Object> FindObjects(Type type, bool includeInactive)
		{
			List<Object> result = new List<Object>();
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in s_objects)
				{
					if (!Object.IsNull(go) && (includeInactive || go.activeInHierarchy))
						result.Add(go);
				}
				return result;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				foreach (ScriptableObject so in s_scriptables)
				{
					if (!Object.IsNull(so) && type.IsAssignableFrom(so.GetType()))
						result.Add(so);
				}
				return result;
			}
			foreach (GameObject go in s_objects)
			{
				if (Object.IsNull(go) || (!includeInactive && !go.activeInHierarchy))
					continue;
				foreach (Component c in go.m_components)
				{
					if (GameObject.Matches(c, type))
						result.Add(c);
				}
			}
			return result;
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType(name, false);
				if (t != null)
					return t;
			}
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = asm.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t))
						return t;
				}
			}
			return null;
		}

		internal static string NormalizePath(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim('/');
		}

		internal static Action<GameObject> FindPrefab(string path)
		{
			Action<GameObject> build;
			s_prefabs.TryGetValue(NormalizePath(path), out build);
			return build;
		}

		internal static List<string> PrefabsUnder(string folder)
		{
			string prefix = NormalizePath(folder);
			List<string> result = new List<string>();
			foreach (string path in s_prefabs.Keys)
			{
				if (prefix.Length == 0 || path.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase))
					result.Add(path);
			}
			return result;
		}

		// Internal: building scenes, prefabs and clones.

		internal static BuildContext CurrentBuild
		{
			get { return s_builds.Count > 0 ? s_builds[s_builds.Count - 1] : null; }
		}

		internal static bool BuildingAsset
		{
			get { return s_builds.Count > 0 && s_builds[s_builds.Count - 1].asset; }
		}

		internal static BuildContext BeginBuild(bool asset, bool fill)
		{
			BuildContext ctx = new BuildContext { asset = asset, fill = fill };
			s_builds.Add(ctx);
			return ctx;
		}

		internal static void EndBuild(BuildContext ctx)
		{
			if (ctx.fill)
			{
				try
				{
					Filler.FillReferences(ctx);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			s_builds.Remove(ctx);
			if (ctx.asset)
				return;
			BuildContext parent = CurrentBuild;
			if (parent != null && !parent.asset)
			{
				parent.added.AddRange(ctx.added);
				return;
			}
			foreach (Component c in ctx.added)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || Object.IsNull(b) || !b.m_gameObject.activeInHierarchy)
					continue;
				Lifecycle.Awake(b);
				if (!Object.IsNull(b))
					Lifecycle.Enable(b);
			}
		}

		// Internal: destroying.

		internal static void ScheduleDestroy(Object obj, float t)
		{
			GameObject go = obj as GameObject;
			if (go != null && t <= 0f)
			{
				if (go.m_destroyScheduled)
					return;
				go.m_destroyScheduled = true;
			}
			s_destroys.Add(new PendingDestroy { target = obj, time = t > 0f ? Time.time + t : -1f });
		}

		private static void RunDestroys()
		{
			List<PendingDestroy> due = new List<PendingDestroy>();
			for (int i = 0; i < s_destroys.Count; i++)
			{
				if (s_destroys[i].time <= Time.time)
				{
					due.Add(s_destroys[i]);
					s_destroys.RemoveAt(i);
					i--;
				}
			}
			foreach (PendingDestroy d in due)
				DestroyNow(d.target);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				Lifecycle.DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					return;
				}
				Lifecycle.DestroyComponent(c);
				return;
			}
			obj.m_destroyed = true;
			ScriptableObject so = obj as ScriptableObject;
			if (so != null)
			{
				Lifecycle.CallMessage(so, "OnDisable");
				Lifecycle.CallMessage(so, "OnDestroy");
				s_scriptables.Remove(so);
			}
			obj.OnEngineDestroy();
		}

		// The roots a teardown destroys, in that order. A scene unload takes the scene's roots last made
		// first (Unity sets no order): what its scripts spawned (units, effects) goes before the scripts
		// that spawned them and still use them in OnDestroy. Reset, the game closed, first takes the roots
		// kept across scenes as made (the App first, which leaves its state as on quitting), then the scene.
		private static List<GameObject> TeardownRoots(bool keptToo)
		{
			List<GameObject> roots = s_objects.FindAll(go => !Object.IsNull(go) && go.m_transform.m_parent == null);
			List<GameObject> scene = roots.FindAll(go => !go.m_dontDestroyOnLoad);
			scene.Reverse();
			if (!keptToo)
				return scene;
			List<GameObject> order = roots.FindAll(go => go.m_dontDestroyOnLoad);
			order.AddRange(scene);
			return order;
		}

		// Internal: levels.

		internal static AsyncOperation LoadLevel(string name, bool additive, bool async)
		{
			AsyncOperation op = new AsyncOperation();
			if (!s_scenes.ContainsKey(name ?? ""))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				op.m_isDone = true;
				return op;
			}
			if (s_inFrame)
			{
				s_isLoadingLevel = true;
				s_loads.Add(new PendingLoad { name = name, additive = additive, operation = op });
			}
			else
			{
				DoLoad(name, additive, op);
			}
			return op;
		}

		private static void RunLoads()
		{
			while (s_loads.Count > 0)
			{
				PendingLoad load = s_loads[0];
				s_loads.RemoveAt(0);
				DoLoad(load.name, load.additive, load.operation);
			}
		}

		private static void DoLoad(string name, bool additive, AsyncOperation op)
		{
			Scene scene = s_scenes[name];
			s_isLoadingLevel = true;
			if (!additive)
			{
				foreach (GameObject go in TeardownRoots(false))
				{
					if (!Object.IsNull(go) && go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad)
						DestroyNow(go);
				}
				s_loadedLevelName = name;
				s_loadedLevel = scene.index;
			}
			BuildContext ctx = BeginBuild(false, true);
			try
			{
				if (scene.build != null)
					scene.build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				EndBuild(ctx);
				s_isLoadingLevel = s_loads.Count > 0;
			}
			op.m_isDone = true;
			if (!additive)
			{
				foreach (MonoBehaviour b in s_behaviours.ToArray())
				{
					if (!Object.IsNull(b) && b.m_gameObject.activeInHierarchy)
						Lifecycle.CallMessage(b, "OnLevelWasLoaded", scene.index);
				}
			}
		}

		private static void RunStarts()
		{
			bool any = true;
			for (int pass = 0; any && pass < 10; pass++)
			{
				any = false;
				foreach (MonoBehaviour b in s_behaviours.ToArray())
				{
					if (!Object.IsNull(b) && !b.m_started && b.m_awoken && b.isActiveAndEnabled)
					{
						Lifecycle.CallStart(b);
						any = true;
					}
				}
			}
		}

		// The player leaves the game (paused: true) or comes back to it: Unity sends
		// OnApplicationPause to every script at the end of a frame, so what the scripts destroy
		// then is gone before the next frame's Update.
		public static void Pause(bool paused)
		{
			SendToAll("OnApplicationPause", paused);
			RunDestroys();
		}

		internal static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!Object.IsNull(b) && b.m_gameObject.activeInHierarchy)
					Lifecycle.CallMessage(b, message, arg);
			}
		}
	}

	// Engine components that do something each frame (navmesh agents, animations, sounds).
	internal interface ITicking
	{
		void Tick();
	}
}
