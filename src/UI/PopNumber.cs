using UnityEngine;

/// <summary>
/// A number or short text that pops up over the battle with an icon, then puts itself away
/// (inactive, ready for reuse) after its lifetime.
/// </summary>
public class PopNumber : MonoBehaviour
{
	[SerializeField]
	private UILabel m_label;

	[SerializeField]
	private UISprite m_icon;

	[SerializeField]
	private float m_lifetime = 1.5f;

	public Color LabelColor
	{
		get { return m_label.color; }
		set { m_label.color = value; }
	}

	public void Setup(int amount, string iconName)
	{
		Setup("+" + amount.ToString(), iconName);
	}

	public void Setup(string text, string iconName)
	{
		gameObject.SetActive(true);
		m_label.text = text;
		m_label.color = Color.white;
		m_icon.spriteName = iconName;

		CancelInvoke("Hide");
		Invoke("Hide", m_lifetime);
	}

	private void Hide()
	{
		gameObject.SetActive(false);
	}
}
