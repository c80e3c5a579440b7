/*
 * Lets a particle effect finish and then removes it: Trigger, at once or after a delay in seconds,
 * detaches the object and stops emission and looping on it and every child system, and Update
 * destroys the object once no particles remain alive.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{
	private bool m_active;
	
	private ParticleSystem m_particles;

	public void Trigger(int duration)
	{
		Invoke("Trigger", (float)duration);
	}
	
	public void Trigger()
	{
		m_active = true;

		transform.parent = null;

		m_particles = GetComponent<ParticleSystem> ();

		m_particles.enableEmission = false;
		m_particles.loop = false;

		// if we're a parent particle system, switch off all the children too
		ParticleSystem[] childSystems = m_particles.GetComponentsInChildren<ParticleSystem> ();
		foreach (ParticleSystem childSys in childSystems) {
			childSys.enableEmission = false;
			childSys.loop = false;
		}
	}
	
	void OnDestroy()
	{
		CancelInvoke("Trigger");
	}
	
	void Update()
	{
		if (m_active && !m_particles.IsAlive (true)) {
			GameObject.Destroy (gameObject);
		}
	}
}
