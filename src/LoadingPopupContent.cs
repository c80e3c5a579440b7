/*
 * Shows a loading message with an icon; SetError swaps the message and hides the icon.
 */
using UnityEngine;

public class LoadingPopupContent : MonoBehaviour {

	[SerializeField]
	private UILabel m_loadingText;
	[SerializeField]
	private UISprite m_loadingIcon;

	public void Setup(string loadingText, string loadingIconName) {
		m_loadingText.text = loadingText;
		m_loadingIcon.spriteName = loadingIconName;
	}

	public void SetError(string text) {
		m_loadingText.text = text;
		m_loadingIcon.enabled = false;
	}
}
