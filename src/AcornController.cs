/*
 * Shows and hides an acorn sprite that follows a house anchor. Awake hides the sprite object. Grow
 * shows it, plays the growing animation and the object's own tween, and points the main camera at
 * the acorn. OnTreeStopGrowth hides it again.
 */
using UnityEngine;

public class AcornController : MonoBehaviour
{
	[SerializeField] 
	GameObject m_spriteObject = null;

	public string m_AcornIdleAnim = string.Empty;
	public string m_AcornGrowingAnim = string.Empty;

	void Awake()
	{
		m_spriteObject.SetActive(false);
	}

	public void LinkAcornToPlayerHouseAnchor(GameObject anchor)
	{
		if (null == anchor)
		{
			transform.parent = null;
		}
		else
		{
			this.transform.parent = anchor.transform;
		}

		// Zeroing the local position puts the acorn on the anchor's origin, or at the world origin
		// when it is detached.
		this.transform.localPosition = Vector3.zero;
	}

	public void Grow()
	{
		m_spriteObject.SetActive(true);

		PlayAnim(m_AcornGrowingAnim);
		m_spriteObject.animation.Play();	// tweening

		// track grow
		SetAcornAsCameraTarget(TreeCamera.TargetMode.Track);
	}

	public void OnTreeStopGrowth()
	{
		m_spriteObject.SetActive(false);
	}

	void SetAcornAsCameraTarget(TreeCamera.TargetMode mode)
	{
		TreeCamera tc = Camera.main.GetComponent<TreeCamera>();
		if (null != tc)
		{
			tc.PointTo(transform.position, false, false);
		}
	}


	void PlayAnim(string animName)
	{
		exSpriteAnimation spriteAnim = GetComponentInChildren<exSpriteAnimation>();
		spriteAnim.Play(animName);
	}
}
