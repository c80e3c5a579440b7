using UnityEngine;

/// <summary>
/// Base for components of which one instance lives at a time, placed in a scene. Instance finds the
/// live one; it is null when none is loaded (e.g. while the application quits).
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T s_instance = null;

	private bool m_initialised = false;

	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(T)) as T;
				if (s_instance == null)
				{
					return null;
				}
				s_instance.Initialise();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// True once InitialiseMonoSingleton has reported that it finished.
	/// </summary>
	public bool IsMonoSingletonInitialised
	{
		get { return m_initialised; }
	}

	protected virtual void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this as T;
		}
		if (s_instance == this)
		{
			Initialise();
		}
	}

	protected virtual void OnDestroy()
	{
		if (s_instance == this)
		{
			FinaliseMonoSingleton();
			s_instance = null;
		}
	}

	private bool m_initialising = false;

	private void Initialise()
	{
		// Runs once per instance: the getter and Awake may both reach here.
		if (m_initialising)
		{
			return;
		}
		m_initialising = true;
		m_initialised = InitialiseMonoSingleton();
	}

	/// <summary>
	/// Called once when the singleton instance is created. Returns true when the singleton has
	/// finished its initialisation, false when it goes on over later frames.
	/// </summary>
	public virtual bool InitialiseMonoSingleton()
	{
		return true;
	}

	/// <summary>
	/// Called when the singleton is destroyed.
	/// </summary>
	public virtual void FinaliseMonoSingleton()
	{
	}
}
