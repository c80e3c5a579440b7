using UnityEngine;

/// <summary>
/// A panel's main button. Its click can be sent to another function for a while and set back; a
/// greyed-out button is tinted and does nothing.
/// </summary>
public class ActionButton : MonoBehaviour
{
	[SerializeField]
	private UISprite m_background;

	[SerializeField]
	private UILabel m_label;

	private UIButtonMessage m_message;
	private string m_defaultFunctionName;

	void Awake()
	{
		m_message = GetComponent<UIButtonMessage>();
		m_defaultFunctionName = m_message.functionName;
	}

	public void SetAction(string functionName)
	{
		m_message.functionName = functionName;
	}

	public void RestoreDefaultAction()
	{
		m_message.functionName = m_defaultFunctionName;
	}

	public void Greyout(bool greyOut)
	{
		m_message.enabled = !greyOut;
		m_background.color = greyOut ? Color.gray : Color.white;
		m_label.color = greyOut ? Color.gray : Color.white;
	}
}
