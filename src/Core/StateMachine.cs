using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Called when a state is left by its default route.
/// </summary>
public delegate void ExitDelegate();

/// <summary>
/// A stack machine of named states. States are registered once with AddState; SwapState replaces
/// the state on top, Push pauses it under a new one and Pop returns to it. Each frame the state on
/// top is updated, between PreUpdate and PostUpdate.
/// </summary>
public class StateMachine : MonoBehaviour
{
	private Dictionary<string, OBROFENState> m_states = new Dictionary<string, OBROFENState>();

	// The last entry is the active state.
	private List<OBROFENState> m_stack = new List<OBROFENState>();

	public int StackCount
	{
		get { return m_stack.Count; }
	}

	public int NumStatesOnStack
	{
		get { return m_stack.Count; }
	}

	/// <summary>
	/// Registers a state under a name; args go to its OnCreate. A name given twice keeps the
	/// latest state.
	/// </summary>
	public void AddState(string name, OBROFENState state, params object[] args)
	{
		m_states[name] = state;
		if (state != null)
		{
			state.name = name;
			state.stateMachine = this;
			state.OnCreate(args ?? new object[0]);
		}
	}

	public OBROFENState GetState(string name)
	{
		OBROFENState state = null;
		m_states.TryGetValue(name, out state);
		return state;
	}

	public OBROFENState GetCurrentState()
	{
		return m_stack.Count > 0 ? m_stack[m_stack.Count - 1] : null;
	}

	/// <summary>
	/// The state at a depth of the stack, 0 being the bottom.
	/// </summary>
	public OBROFENState GetStateAt(int index)
	{
		return m_stack[index];
	}

	/// <summary>
	/// Leaves the active state (if any) and enters the named one in its place; a state entered
	/// without arguments gets null for them, as the states expect.
	/// </summary>
	public void SwapState(string name, params object[] args)
	{
		OBROFENState next = FindState(name);
		OBROFENState previous = GetCurrentState();
		if (previous != null)
		{
			m_stack.RemoveAt(m_stack.Count - 1);
			previous.OnExit(next);
		}
		if (next != null)
		{
			m_stack.Add(next);
			next.OnEnter(previous, args != null && args.Length > 0 ? args : null);
		}
	}

	/// <summary>
	/// Pauses the active state and enters the named one on top of it; without arguments the state
	/// gets null for them.
	/// </summary>
	public void Push(string name, params object[] args)
	{
		OBROFENState next = FindState(name);
		OBROFENState previous = GetCurrentState();
		if (previous != null)
		{
			previous.OnPause(next);
		}
		if (next != null)
		{
			m_stack.Add(next);
			next.OnEnter(previous, args != null && args.Length > 0 ? args : null);
		}
	}

	/// <summary>
	/// Leaves the active state and resumes the one under it.
	/// </summary>
	public void Pop()
	{
		Pop(true);
	}

	/// <summary>
	/// Leaves the active state; the state under it is resumed only when resumePrevious is true.
	/// </summary>
	public void Pop(bool resumePrevious)
	{
		if (m_stack.Count == 0)
		{
			return;
		}
		OBROFENState popped = m_stack[m_stack.Count - 1];
		m_stack.RemoveAt(m_stack.Count - 1);
		OBROFENState next = GetCurrentState();
		popped.OnExit(next);
		if (resumePrevious && next != null)
		{
			next.OnResume(popped);
		}
	}

	/// <summary>
	/// Leaves the active state without resuming the one under it.
	/// </summary>
	public void RemoveCurrentState()
	{
		Pop(false);
	}

	/// <summary>
	/// Leaves every active state, top first; the registered states stay.
	/// </summary>
	public void ClearActiveStates()
	{
		while (m_stack.Count > 0)
		{
			OBROFENState popped = m_stack[m_stack.Count - 1];
			m_stack.RemoveAt(m_stack.Count - 1);
			popped.OnExit(GetCurrentState());
		}
	}

	/// <summary>
	/// Leaves every active state and forgets every registered one, clearing each.
	/// </summary>
	public void CleanupStates()
	{
		ClearActiveStates();
		foreach (OBROFENState state in m_states.Values)
		{
			if (state != null)
			{
				state.OnClear();
				state.stateMachine = null;
			}
		}
		m_states.Clear();
	}

	protected virtual void PreUpdate()
	{
	}

	protected virtual void DoUpdate()
	{
		OBROFENState state = GetCurrentState();
		if (state != null)
		{
			state.OnUpdate();
		}
	}

	protected virtual void PostUpdate()
	{
	}

	protected virtual void DoLateUpdate()
	{
	}

	private void Update()
	{
		PreUpdate();
		DoUpdate();
		PostUpdate();
	}

	private void LateUpdate()
	{
		DoLateUpdate();
	}

	private OBROFENState FindState(string name)
	{
		OBROFENState state = null;
		if (!m_states.TryGetValue(name, out state))
		{
			Debug.LogError("StateMachine " + this.name + ": no state named " + name);
		}
		return state;
	}
}
