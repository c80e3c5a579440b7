using UnityEngine;

/// <summary>
/// Keeps an object at the same size on screen whatever the camera's zoom, from the scale it was
/// given at the reference zoom.
/// </summary>
public class PixelPerfectTranformScale : MonoBehaviour
{
	[SerializeField] private float m_referenceOrthographicSize = 480f;

	private Vector3 m_initialScale = Vector3.one;

	public void SetInitialScale(Vector3 scale)
	{
		m_initialScale = scale;
		transform.localScale = scale;
	}

	private void Awake()
	{
		m_initialScale = transform.localScale;
	}

	private void LateUpdate()
	{
		Camera cam = Camera.main;
		if (cam != null && cam.orthographic && m_referenceOrthographicSize > 0f)
		{
			transform.localScale = m_initialScale * (cam.orthographicSize / m_referenceOrthographicSize);
		}
	}
}
