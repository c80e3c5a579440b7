using UnityEngine;

/// <summary>
/// Keeps a battlefield object drawn in the right order under the top-down camera: the lower it
/// stands on screen (the smaller its z), the nearer the camera it is drawn. offsetZOnRender moves
/// the point that counts (an object drawn over a tall sprite sorts from higher up).
/// </summary>
public class CombatSceneObject : MonoBehaviour
{
	// Height gained per unit of z: small, so sorting never moves an object noticeably.
	private const float cDepthPerZ = -0.001f;

	public float offsetZOnRender = 0.0f;

	private void LateUpdate()
	{
		Vector3 position = transform.position;
		transform.position = new Vector3(position.x, (position.z + offsetZOnRender) * cDepthPerZ, position.z);
	}
}
