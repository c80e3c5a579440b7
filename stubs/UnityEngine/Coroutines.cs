// Stand-in for Unity's engine (UnityEngine): coroutines (yield null, WaitForSeconds, WaitForEndOfFrame,
// nested IEnumerator and Coroutine, AsyncOperation, WWW) and Invoke/InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal object m_waitingOn;
		internal int m_yieldFrame;
		internal float m_resumeTime;
		internal bool m_endOfFrame;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;

		public bool isDone
		{
			get { return m_isDone; }
		}

		public float progress
		{
			// Progress is only ever 0 or 1 in this stub, unlike Unity, which reports fractional
			// progress while the operation runs.
			get { return m_isDone ? 1f : 0f; }
		}
	}

	internal static class Scheduler
	{
		private class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public float rate;
			public int frame;
		}

		private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();

		internal static void Clear()
		{
			s_coroutines.Clear();
			s_invokes.Clear();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (Object.IsNull(owner) || owner.m_gameObject.m_isAsset || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (Object.IsNull(owner) ? "null" : owner.name) + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		// Runs the coroutine until its next yield and notes what it waits for.
		private static void Advance(Coroutine co)
		{
			while (true)
			{
				if (co.m_done)
					return;
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, co.m_owner);
					Finish(co);
					return;
				}
				if (co.m_done)
					return;
				if (!moved)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0)
					{
						Finish(co);
						return;
					}
					continue;
				}
				object current = top.Current;
				co.m_yieldFrame = Time.frameCount;
				co.m_waitingOn = null;
				co.m_endOfFrame = false;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					co.m_stack.Push(nested);
					continue;
				}
				WaitForSeconds wait = current as WaitForSeconds;
				if (wait != null)
				{
					co.m_resumeTime = Time.time + wait.m_Seconds;
					co.m_waitingOn = wait;
					return;
				}
				if (current is WaitForEndOfFrame)
				{
					co.m_endOfFrame = true;
					return;
				}
				if (current is Coroutine || current is AsyncOperation || current is WWW)
				{
					co.m_waitingOn = current;
					return;
				}
				return;
			}
		}

		private static void Finish(Coroutine co)
		{
			co.m_done = true;
			s_coroutines.Remove(co);
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.m_endOfFrame != endOfFrame)
				return false;
			if (endOfFrame)
				return true;
			if (co.m_yieldFrame >= Time.frameCount)
				return false;
			object w = co.m_waitingOn;
			if (w == null)
				return true;
			if (w is WaitForSeconds)
				return Time.time >= co.m_resumeTime;
			Coroutine other = w as Coroutine;
			if (other != null)
				return other.m_done;
			AsyncOperation op = w as AsyncOperation;
			if (op != null)
				return op.isDone;
			WWW www = w as WWW;
			if (www != null)
				return www.isDone;
			return true;
		}

		internal static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done)
					continue;
				if (Object.IsNull(co.m_owner))
				{
					Finish(co);
					continue;
				}
				if (Ready(co, endOfFrame))
					Advance(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine, Coroutine coroutine)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_owner != owner && !ReferenceEquals(co.m_owner, owner))
					continue;
				if ((methodName != null && co.m_methodName == methodName) || (routine != null && co.m_routine == routine) || (coroutine != null && co == coroutine))
					Finish(co);
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (ReferenceEquals(co.m_owner, owner))
					Finish(co);
			}
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay, float rate)
		{
			s_invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + delay, rate = rate, frame = Time.frameCount });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_invokes.RemoveAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_invokes.Exists(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
		}

		internal static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(e))
					continue;
				if (Object.IsNull(e.owner))
				{
					s_invokes.Remove(e);
					continue;
				}
				if (e.frame >= Time.frameCount || e.due > Time.time)
					continue;
				if (e.rate > 0f)
				{
					e.due += e.rate;
					e.frame = Time.frameCount;
				}
				else
				{
					s_invokes.Remove(e);
				}
				if (!Lifecycle.HasMethod(e.owner, e.method))
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
					continue;
				}
				Lifecycle.CallMethod(e.owner, e.method, null, false);
			}
		}
	}
}
