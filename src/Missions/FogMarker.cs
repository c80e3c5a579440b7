using UnityEngine;

/// <summary>
/// Fog over a map region that is not reached yet; lifted, with its fade animation or at once,
/// when the quest enters the region.
/// </summary>
public class FogMarker : MonoBehaviour
{
	public string mapRegion = string.Empty;

	private bool m_removing = false;

	public void RemoveFog(bool animate)
	{
		Animation anim = GetComponent<Animation>();
		if (animate && anim != null && anim.clip != null)
		{
			m_removing = true;
			anim.Play();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public bool IsAnimating()
	{
		return m_removing;
	}

	private void Update()
	{
		if (m_removing)
		{
			Animation anim = GetComponent<Animation>();
			if (!anim.isPlaying)
			{
				m_removing = false;
				gameObject.SetActive(false);
			}
		}
	}
}
