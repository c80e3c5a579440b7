/// <summary>
/// One state of a StateMachine: created once when added, then entered, updated while on top,
/// paused under a pushed state, resumed, left and cleared.
/// </summary>
public class OBROFENState
{
	/// <summary>
	/// The name the state was added under.
	/// </summary>
	public string name;

	/// <summary>
	/// The machine the state was added to.
	/// </summary>
	public StateMachine stateMachine;

	public virtual void OnCreate(params object[] args)
	{
	}

	public virtual void OnEnter(OBROFENState previousState, params object[] args)
	{
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void OnPause(OBROFENState nextState)
	{
	}

	public virtual void OnResume(OBROFENState previousState)
	{
	}

	public virtual void OnExit(OBROFENState nextState)
	{
	}

	public virtual void OnClear()
	{
	}
}
