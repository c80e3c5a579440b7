using UnityEngine;

/// <summary>
/// Content of a spending tip's offer popup: who gives the tip, its title, text and icon.
/// </summary>
public class SpendingTipsPanelContent : MonoBehaviour
{
	[SerializeField]
	private UILabel m_titleLabel;

	[SerializeField]
	private UILabel m_descriptionLabel;

	[SerializeField]
	private UILabel m_messageLabel;

	[SerializeField]
	private UILabel m_characterNameLabel;

	[SerializeField]
	private UISprite m_icon;

	public SpendingTipsData Data { get; private set; }

	public void SetData(SpendingTipsData data)
	{
		Data = data;

		m_titleLabel.text = StringLocalisation.Localise(data.Title);
		m_descriptionLabel.text = StringLocalisation.Localise(data.Description);
		m_messageLabel.text = StringLocalisation.Localise(data.Message);
		m_characterNameLabel.text = StringLocalisation.Localise(data.CharacterName);
		m_icon.spriteName = data.Icon;
	}
}
