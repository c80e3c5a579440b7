using UnityEngine;
using System;

/// <summary>
/// Moves the layers of the tree scene at their own speeds as the camera moves, for depth.
/// </summary>
public class ParallaxCamera2 : MonoBehaviour
{
	[Serializable]
	public class Layer
	{
		public string name;
		public Transform root;
		// 1 moves with the camera's world, below 1 lags behind (farther away).
		public Vector2 speed = Vector2.one;
	}

	[SerializeField] private Layer[] m_layers = new Layer[0];

	private static ParallaxCamera2 s_instance;
	private Vector3 m_lastPosition;

	/// <summary>
	/// The parallax camera of the loaded scene, or null.
	/// </summary>
	public static ParallaxCamera2 Get()
	{
		if (s_instance == null)
		{
			s_instance = FindObjectOfType(typeof(ParallaxCamera2)) as ParallaxCamera2;
		}
		return s_instance;
	}

	/// <summary>
	/// The speed of the named layer; an unknown layer moves at speed 1.
	/// </summary>
	public Vector2 GetLayerSpeed(string layerName)
	{
		foreach (Layer layer in m_layers)
		{
			if (layer.name == layerName)
			{
				return layer.speed;
			}
		}
		return Vector2.one;
	}

	private void Start()
	{
		m_lastPosition = transform.position;
	}

	private void LateUpdate()
	{
		Vector3 delta = transform.position - m_lastPosition;
		m_lastPosition = transform.position;
		foreach (Layer layer in m_layers)
		{
			if (layer.root != null)
			{
				// A layer slower than the camera is carried along by the difference.
				layer.root.position += new Vector3(delta.x * (1f - layer.speed.x), delta.y * (1f - layer.speed.y), 0f);
			}
		}
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}
}
