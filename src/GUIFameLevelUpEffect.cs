/*
 * Sets the message text and level text shown by a fame level-up effect.
 */
using UnityEngine;

public class GUIFameLevelUpEffect : MonoBehaviour
{
	[SerializeField]
	private UILabel m_messageLabel;

	[SerializeField]
	private UILabel m_levelLabel;

	public void SetText(string msg, string level)
	{
		m_messageLabel.text = msg;
		m_levelLabel.text = level;
	}
}
