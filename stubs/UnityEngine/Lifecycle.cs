// Stand-in for Unity's engine (UnityEngine): the messages Unity sends to scripts (Awake, OnEnable,
// Start, OnDisable, OnDestroy, SendMessage), found by name as Unity finds them, private ones too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		private static MethodInfo[] FindMethods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_methods.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				s_methods[type] = byName;
			}
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
						continue;
					bool overridden = false;
					foreach (MethodInfo seen in list)
					{
						if (seen.GetBaseDefinition() == m.GetBaseDefinition() && m.IsVirtual)
							overridden = true;
					}
					if (!overridden)
						list.Add(m);
				}
			}
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		private static MethodInfo Pick(MethodInfo[] methods, object arg, bool hasArg)
		{
			if (hasArg)
			{
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
						return m;
				}
			}
			foreach (MethodInfo m in methods)
			{
				if (m.GetParameters().Length == 0)
					return m;
			}
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg)))
					return m;
			}
			return null;
		}

		internal static bool HasMethod(object target, string name)
		{
			return FindMethods(target.GetType(), name).Length > 0;
		}

		// Calls target.name(arg) (or name()); a thrown exception is logged. Returns what the method returns.
		internal static object CallMethod(object target, string name, object arg, bool hasArg)
		{
			MethodInfo m = Pick(FindMethods(target.GetType(), name), arg, hasArg);
			if (m == null)
				return null;
			return Invoke(target, m, arg);
		}

		private static object Invoke(object target, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target as Object);
			}
			catch (Exception e)
			{
				Debug.LogException(e, target as Object);
			}
			return null;
		}

		// A message Unity sends (no argument): a coroutine if the method returns IEnumerator.
		internal static void CallMessage(object target, string name)
		{
			CallMessage(target, name, null, false);
		}

		internal static void CallMessage(object target, string name, object arg)
		{
			CallMessage(target, name, arg, true);
		}

		private static readonly Dictionary<Type, Dictionary<string, Func<object, object>>> s_calls = new Dictionary<Type, Dictionary<string, Func<object, object>>>();

		// The message without argument, compiled once per type: the frame loop sends it often.
		private static Func<object, object> MessageCall(Type type, string name)
		{
			Dictionary<string, Func<object, object>> byName;
			if (!s_calls.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, Func<object, object>>();
				s_calls[type] = byName;
			}
			Func<object, object> call;
			if (byName.TryGetValue(name, out call))
				return call;
			MethodInfo m = Pick(FindMethods(type, name), null, false);
			if (m != null && m.GetParameters().Length == 0)
			{
				ParameterExpression p = Expression.Parameter(typeof(object));
				Expression invoke = Expression.Call(Expression.Convert(p, m.DeclaringType), m);
				Expression body = m.ReturnType == typeof(void) ? Expression.Block(invoke, Expression.Constant(null)) : (Expression)Expression.Convert(invoke, typeof(object));
				call = Expression.Lambda<Func<object, object>>(body, p).Compile();
			}
			else if (m != null)
			{
				call = target => Invoke(target, m, null);
			}
			byName[name] = call;
			return call;
		}

		private static void CallMessage(object target, string name, object arg, bool hasArg)
		{
			if (!hasArg)
			{
				Func<object, object> call = MessageCall(target.GetType(), name);
				if (call == null)
					return;
				object value = null;
				try
				{
					value = call(target);
				}
				catch (Exception e)
				{
					Debug.LogException(e, target as Object);
				}
				StartIfRoutine(target, value);
				return;
			}
			MethodInfo[] methods = FindMethods(target.GetType(), name);
			if (methods.Length == 0)
				return;
			MethodInfo m = Pick(methods, arg, hasArg);
			if (m == null)
				return;
			StartIfRoutine(target, Invoke(target, m, arg));
		}

		// A message that returns IEnumerator runs as a coroutine (Start, SendMessage...).
		private static void StartIfRoutine(object target, object result)
		{
			// Any message that returns IEnumerator is started as a coroutine here, Awake included,
			// whereas Unity reports an error when Awake is written as a coroutine.
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour b = target as MonoBehaviour;
			if (routine != null && b != null && !Object.IsNull(b))
				Scheduler.StartCoroutine(b, routine, null);
		}

		// SendMessage to every script on one object; true when one had the method.
		internal static bool SendMessageTo(GameObject go, string name, object arg)
		{
			if (Object.IsNull(go) || !go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || Object.IsNull(b) || b.m_removed)
					continue;
				MethodInfo m = Pick(FindMethods(b.GetType(), name), arg, true);
				if (m == null)
					continue;
				received = true;
				StartIfRoutine(b, Invoke(b, m, arg));
			}
			return received;
		}

		// Lifecycle.

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (Object.IsNull(go))
				throw new NullReferenceException("AddComponent on a destroyed GameObject");
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (t != null && t != type && go.GetComponent(t) == null && !t.IsAbstract)
						AddComponent(go, t);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = go;
			go.m_components.Add(c);
			Engine.RegisterComponent(c);
			try
			{
				Filler.FillData(c);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			Engine.BuildContext ctx = Engine.CurrentBuild;
			if (ctx != null)
			{
				ctx.added.Add(c);
				return c;
			}
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !go.m_isAsset && go.activeInHierarchy)
			{
				Awake(b);
				if (!Object.IsNull(b))
					Enable(b);
			}
			return c;
		}

		internal static void Awake(MonoBehaviour b)
		{
			if (b.m_awoken)
				return;
			b.m_awoken = true;
			CallMessage(b, "Awake");
		}

		internal static void Enable(MonoBehaviour b)
		{
			if (b.m_onEnableCalled || !b.m_enabled || !b.m_awoken || !b.m_gameObject.activeInHierarchy)
				return;
			b.m_onEnableCalled = true;
			CallMessage(b, "OnEnable");
		}

		internal static void Disable(MonoBehaviour b)
		{
			if (!b.m_onEnableCalled)
				return;
			b.m_onEnableCalled = false;
			CallMessage(b, "OnDisable");
		}

		internal static void CallStart(MonoBehaviour b)
		{
			if (b.m_started)
				return;
			b.m_started = true;
			CallMessage(b, "Start");
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			MonoBehaviour b = behaviour as MonoBehaviour;
			if (b == null || Object.IsNull(b) || b.m_gameObject == null || b.m_gameObject.m_isAsset)
				return;
			if (Engine.CurrentBuild != null && !b.m_awoken)
				return;
			if (b.m_enabled)
			{
				if (!b.m_gameObject.activeInHierarchy)
					return;
				Awake(b);
				Enable(b);
			}
			else
			{
				Disable(b);
			}
		}

		// The objects of the subtree whose activeInHierarchy follows go's.
		private static void CollectActive(GameObject go, List<GameObject> result)
		{
			result.Add(go);
			foreach (Transform child in go.m_transform.m_children)
			{
				if (child.m_gameObject.m_activeSelf)
					CollectActive(child.m_gameObject, result);
			}
		}

		internal static void HierarchyActiveChanged(GameObject go, bool active)
		{
			List<GameObject> objects = new List<GameObject>();
			CollectActive(go, objects);
			bool building = Engine.CurrentBuild != null;
			foreach (GameObject o in objects)
			{
				foreach (Component c in o.m_components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null || Object.IsNull(b))
						continue;
					if (active)
					{
						if (building && !b.m_awoken)
							continue;
						Awake(b);
						if (!Object.IsNull(b))
							Enable(b);
					}
					else
					{
						Disable(b);
						Scheduler.StopAllCoroutines(b);
					}
				}
			}
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (Object.IsNull(go))
				return;
			List<GameObject> objects = new List<GameObject>();
			CollectAll(go, objects);
			foreach (GameObject o in objects)
			{
				foreach (Component c in o.m_components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && !Object.IsNull(b))
						Disable(b);
				}
			}
			// Unity destroys an object's components last to first (the Transform last), so a component
			// gets OnDestroy before those it requires, which it may still use then.
			foreach (GameObject o in objects)
			{
				Component[] components = o.m_components.ToArray();
				for (int i = components.Length - 1; i >= 0; i--)
				{
					MonoBehaviour b = components[i] as MonoBehaviour;
					if (b != null && !Object.IsNull(b) && b.m_awoken)
						CallMessage(b, "OnDestroy");
				}
			}
			Transform parent = go.m_transform.m_parent;
			if (parent != null)
				parent.m_children.Remove(go.m_transform);
			foreach (GameObject o in objects)
			{
				foreach (Component c in o.m_components)
				{
					MarkDestroyed(c);
				}
				o.m_destroyed = true;
				Engine.Unregister(o);
			}
		}

		private static void CollectAll(GameObject go, List<GameObject> result)
		{
			result.Add(go);
			foreach (Transform child in go.m_transform.m_children.ToArray())
				CollectAll(child.m_gameObject, result);
		}

		private static void MarkDestroyed(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				Scheduler.StopAllCoroutines(b);
				Scheduler.CancelInvoke(b, null);
			}
			c.m_destroyed = true;
			c.m_removed = true;
			Engine.Unregister(c);
			c.OnEngineDestroy();
		}

		internal static void DestroyComponent(Component c)
		{
			if (Object.IsNull(c) || c.m_removed)
				return;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				Disable(b);
				if (b.m_awoken)
					CallMessage(b, "OnDestroy");
			}
			// This stub removes any component, including a Transform or a component that another
			// component on the object requires; Unity refuses both removals and logs an error
			// instead.
			c.m_gameObject.m_components.Remove(c);
			MarkDestroyed(c);
		}
	}
}
