// Stand-in for Unity's engine (UnityEngine): the trigger messages of the physics step. Once a frame,
// before Update, the world bounds of the enabled colliders on active objects are tested against
// each other; a pair that overlaps, where at least one is a trigger and at least one has a Rigidbody
// (on its object or a parent; kinematic counts), gets OnTriggerEnter(other) on its first frame,
// OnTriggerStay(other) on the next ones and OnTriggerExit(other) once they part. As in Unity, the
// messages go to every script on both objects (and on the Rigidbody's object), disabled ones too.
// A collider disabled, deactivated or destroyed while in a trigger leaves it at the next step: the
// side still there gets OnTriggerExit. With Time.timeScale 0 no physics step runs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Triggers
	{
		private static readonly string[] s_messages = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" };

		private static readonly List<Collider> s_colliders = new List<Collider>();
		private static readonly Dictionary<Type, bool> s_listenerTypes = new Dictionary<Type, bool>();
		private static readonly HashSet<Component> s_listeners = new HashSet<Component>();
		private static HashSet<Pair> s_pairs = new HashSet<Pair>();
		private static HashSet<Pair> s_next = new HashSet<Pair>();

		// Two colliders, the one made first in a.
		private struct Pair : IEquatable<Pair>
		{
			public readonly Collider a;
			public readonly Collider b;

			public Pair(Collider x, Collider y)
			{
				if (x.m_instanceID < y.m_instanceID)
				{
					a = x;
					b = y;
				}
				else
				{
					a = y;
					b = x;
				}
			}

			public bool Equals(Pair other)
			{
				return ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b);
			}

			public override bool Equals(object obj)
			{
				return obj is Pair && Equals((Pair)obj);
			}

			public override int GetHashCode()
			{
				return a.m_instanceID * 486187739 + b.m_instanceID;
			}
		}

		private static bool IsListener(Type type)
		{
			bool listens;
			if (!s_listenerTypes.TryGetValue(type, out listens))
			{
				listens = false;
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (Array.IndexOf(s_messages, m.Name) >= 0)
							listens = true;
					}
				}
				s_listenerTypes[type] = listens;
			}
			return listens;
		}

		internal static void Register(Component c)
		{
			Collider collider = c as Collider;
			if (collider != null)
				s_colliders.Add(collider);
			else if (c is MonoBehaviour && IsListener(c.GetType()))
				s_listeners.Add(c);
		}

		internal static void Unregister(Component c)
		{
			Collider collider = c as Collider;
			if (collider != null)
				s_colliders.Remove(collider);
			else
				s_listeners.Remove(c);
		}

		internal static void Reset()
		{
			s_colliders.Clear();
			s_listeners.Clear();
			s_pairs.Clear();
		}

		private static bool IsLive(Collider c)
		{
			return IsReachable(c) && c.enabled;
		}

		// Scripts on an active object that still exists hear of the pair it leaves, its collider
		// disabled or not.
		private static bool IsReachable(Collider c)
		{
			return !Object.IsNull(c) && !c.m_removed && c.m_gameObject.activeInHierarchy;
		}

		// The physics step of one frame.
		internal static void Step()
		{
			if (Time.timeScale <= 0f)
				return;
			if (s_listeners.Count == 0)
			{
				s_pairs.Clear();
				return;
			}
			List<Collider> live = new List<Collider>();
			foreach (Collider c in s_colliders)
			{
				if (IsLive(c))
					live.Add(c);
			}
			Bounds[] bounds = new Bounds[live.Count];
			Rigidbody[] bodies = new Rigidbody[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				if (live[i].isTrigger)
					bounds[i] = live[i].bounds;
			}
			bool[] measured = new bool[live.Count];
			bool[] found = new bool[live.Count];
			s_next.Clear();
			for (int i = 0; i < live.Count; i++)
			{
				if (!live[i].isTrigger)
					continue;
				for (int j = 0; j < live.Count; j++)
				{
					// Two triggers are tested once.
					if (j == i || (live[j].isTrigger && j < i))
						continue;
					if (!measured[j] && !live[j].isTrigger)
					{
						bounds[j] = live[j].bounds;
						measured[j] = true;
					}
					if (!bounds[i].Intersects(bounds[j]))
						continue;
					if (!found[i])
					{
						bodies[i] = live[i].attachedRigidbody;
						found[i] = true;
					}
					if (!found[j])
					{
						bodies[j] = live[j].attachedRigidbody;
						found[j] = true;
					}
					// Colliders of one Rigidbody do not touch each other; without any, nothing is sent.
					if (bodies[i] == bodies[j])
						continue;
					s_next.Add(new Pair(live[i], live[j]));
				}
			}
			HashSet<Pair> last = s_pairs;
			s_pairs = s_next;
			s_next = last;
			foreach (Pair p in last)
			{
				if (s_pairs.Contains(p))
					continue;
				// A side switched off or destroyed gets nothing; the other side still hears of it.
				if (IsReachable(p.a))
					SendTo(p.a, "OnTriggerExit", p.b);
				if (IsReachable(p.b))
					SendTo(p.b, "OnTriggerExit", p.a);
			}
			foreach (Pair p in s_pairs)
				Send(p, last.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			last.Clear();
		}

		private static void Send(Pair p, string message)
		{
			// A script may have switched either side off by an earlier message of this step.
			if (!IsLive(p.a) || !IsLive(p.b))
				return;
			SendTo(p.a, message, p.b);
			SendTo(p.b, message, p.a);
		}

		private static void SendTo(Collider self, string message, Collider other)
		{
			GameObject go = self.m_gameObject;
			Lifecycle.SendMessageTo(go, message, other);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.m_gameObject != go)
				Lifecycle.SendMessageTo(body.m_gameObject, message, other);
		}
	}
}
