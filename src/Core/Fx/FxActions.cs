using UnityEngine;
using System;

/// <summary>
/// Runs actions when its effect appears and when it goes.
/// </summary>
public class FxActions : MonoBehaviour
{
	private Action m_onSpawn;
	private Action m_onDeath;
	private bool m_spawned = false;

	/// <summary>
	/// Runs on the effect's first frame (at once when it has already appeared).
	/// </summary>
	public void AddSpawnAction(Action action)
	{
		if (m_spawned)
		{
			action();
		}
		else
		{
			m_onSpawn += action;
		}
	}

	/// <summary>
	/// Runs when the effect is destroyed.
	/// </summary>
	public void AddDeathAction(Action action)
	{
		m_onDeath += action;
	}

	private void Start()
	{
		m_spawned = true;
		if (m_onSpawn != null)
		{
			m_onSpawn();
			m_onSpawn = null;
		}
	}

	private void OnDestroy()
	{
		if (m_onDeath != null)
		{
			m_onDeath();
			m_onDeath = null;
		}
	}
}
