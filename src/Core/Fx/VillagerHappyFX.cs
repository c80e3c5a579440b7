using UnityEngine;
using System;

/// <summary>
/// The burst played when a villager moves into a house: it follows the villager for its duration,
/// then reports that it finished and goes.
/// </summary>
public class VillagerHappyFX : MonoBehaviour
{
	[SerializeField] private float m_duration = 2f;

	public event Action OnVillagerInFxFinished;

	private Transform m_target;
	private float m_elapsed;

	public void SetTarget(Transform target)
	{
		m_target = target;
		m_elapsed = 0f;
	}

	private void Update()
	{
		if (m_target != null)
		{
			transform.position = m_target.position;
		}
		m_elapsed += Time.deltaTime;
		if (m_elapsed >= m_duration)
		{
			if (OnVillagerInFxFinished != null)
			{
				OnVillagerInFxFinished();
			}
			OnVillagerInFxFinished = null;
			Destroy(gameObject);
		}
	}
}
