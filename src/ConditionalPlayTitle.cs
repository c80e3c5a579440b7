using UnityEngine;

public class ConditionalPlayTitle : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// Title music is skipped when returning from a friend's village or while spectating.
		if( SocialManager.Instance.ReturningFromVisitingFriend || SocialManager.Instance.IsSpectatorMode )
		{
			return;
		}

		audio.Play();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
