using UnityEngine;

/// <summary>
/// Item widget showing a duration (given in minutes) in its label.
/// </summary>
public class TimeAmount : MonoBehaviour
{
	[SerializeField]
	private UILabel m_label = null;

	/// <summary>
	/// Shows the minutes as a time; a zero time shows zeroText when given.
	/// </summary>
	public void Setup(float minutes, string zeroText = null)
	{
		if (m_label == null)
		{
			m_label = GetComponentInChildren<UILabel>();
		}
		if (m_label == null)
		{
			return;
		}
		if (minutes <= 0f && zeroText != null)
		{
			m_label.text = zeroText;
		}
		else
		{
			m_label.text = TimeString.GetFormatedTimeString(minutes);
		}
	}
}
