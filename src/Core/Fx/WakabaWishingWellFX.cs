using UnityEngine;
using System;

/// <summary>
/// Wakaba's wish animation at the wishing well (an amber or a token wish); tells when it ends.
/// </summary>
public class WakabaWishingWellFX : MonoBehaviour
{
	[SerializeField] private float m_duration = 3f;
	[SerializeField] private string m_amberAnimation = "WishAmber";
	[SerializeField] private string m_tokenAnimation = "WishToken";

	public event Action OnAnimationEnd;

	private float m_elapsed = -1f;

	public void WishWithAmber(bool amber)
	{
		if (animation != null)
		{
			animation.Play(amber ? m_amberAnimation : m_tokenAnimation);
		}
		m_elapsed = 0f;
	}

	private void Update()
	{
		if (m_elapsed < 0f)
		{
			return;
		}
		m_elapsed += Time.deltaTime;
		if (m_elapsed >= m_duration)
		{
			m_elapsed = -1f;
			if (OnAnimationEnd != null)
			{
				OnAnimationEnd();
			}
		}
	}
}
