/*
 * Scales its UI root by screen width over 640 on Awake and forwards IntroDisplayed to the
 * OnIntroDisplayed callback. It can also replay its animation backward.
 */
using UnityEngine;

public class IntroUI : MonoBehaviour {	
	public const float kReferenceScreenWidth = 640;
	
	[SerializeField] private GameObject m_scaleRoot = null;
	
	public System.Action OnIntroDisplayed;
	
	void Awake()
	{
		//Scale our screen		
		float newScale = 0.0015625f * OBROFENScreen.width;
		
		m_scaleRoot.transform.localScale = new Vector3(newScale,newScale,newScale);
	}
	
	void IntroDisplayed()
	{
		if (OnIntroDisplayed != null)
		{
			OnIntroDisplayed();
		}
	}
	
	public void PlayReverse()
	{
		animation[animation.clip.name].time = animation.clip.length;
		// Starting at the clip's end with the speed negated plays the clip backward.
		animation[animation.clip.name].speed *= -1;
		animation.Play();
	}
}
