using UnityEngine;

/// <summary>
/// A currency gauge of the top bar; its bar effect draws the eye to it.
/// </summary>
public class ResourceGauge : MonoBehaviour
{
	[SerializeField]
	private GameObject m_barEffect;

	public void ShowResourceBarEffect(bool show)
	{
		m_barEffect.SetActive(show);
	}
}
