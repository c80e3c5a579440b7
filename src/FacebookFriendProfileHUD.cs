/*
 * Shows the visited friend's name and picture, or hides this HUD when no friend is being visited.
 */
using UnityEngine;

public class FacebookFriendProfileHUD : MonoBehaviour
{	
	[SerializeField] private UILabel m_friendNameLabel;
	
	[SerializeField] private UITexture m_friendAvatar;
	
	private void Awake()
	{
		if(SocialManager.Instance.FriendToBeVisited == null)
		{
			gameObject.SetActive(false);
			return;
		}

		//Reset to default
		m_friendAvatar.mainTexture = (Texture)null;
		
		m_friendNameLabel.text = SocialManager.Instance.FriendToBeVisited.Name;
		SocialManager.Instance.FriendToBeVisited.GetPicture(OnFriendPictureDownloaded);
	}
	
	void OnFriendPictureDownloaded(FacebookFriend friend)
	{
		// A picture that finishes downloading after the visited friend has changed is ignored.
		if(SocialManager.Instance.FriendToBeVisited == friend)
		{
			m_friendAvatar.mainTexture = friend.Picture;
		}
	}
}
