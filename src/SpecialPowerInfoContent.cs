/*
 * Fills a special power panel with the power's name, its description (with parameters filled in
 * when present), the charge time and the icon texture. The old icon texture is released through
 * SceneAssetData when the icon changes.
 */
using UnityEngine;

public class SpecialPowerInfoContent : MonoBehaviour
{
	[SerializeField]
	private UILabel m_nameLabel;

	[SerializeField]
	private UILabel m_descriptionLabel;

	[SerializeField]
	private UILabel m_chargeTime;

	[SerializeField]
	private UITexture m_icon;

	public void Feed(PowerDescription item, Character c)
	{
		m_nameLabel.text = StringLocalisation.Localise(item.powerNameString);
		string[] paramDescriptions = item.ParamDescriptions;
		if (paramDescriptions != null && paramDescriptions.Length > 0)
		{
			m_descriptionLabel.text = string.Format(StringLocalisation.Localise(item.powerDescriptionString), (object[])paramDescriptions);
		}
		else
		{
			m_descriptionLabel.text = StringLocalisation.Localise(item.powerDescriptionString);
		}
		// Charge seconds equal points needed divided by the regain rate and then by the research
		// charge-rate modifier, formatted with two digits. For example, 100 / 5 / 1.25 = 16 shows
		// "16".
		m_chargeTime.text = string.Format(StringLocalisation.Localise("STRING_SPECIALMOVE_CHARGE_TIME"), (item.pointsNeeded / item.pointsRegainRate / c.CharacterData.ResearchModifier(EResearchStats.specialMoveChargeRate)).ToString("00"), StringLocalisation.Localise("STRING_UI_SECOND_ABBREVIATED"));
		Texture texture = SceneAssetData.Instance.GetTexture(item.iconName);
		// When the texture changes, the previous one is removed from SceneAssetData by name before
		// the new one is assigned.
		if ((Object)texture != (Object)m_icon.mainTexture)
		{
			if ((Object)m_icon.mainTexture != (Object)null)
			{
				SceneAssetData.Instance.RemoveTexture(m_icon.mainTexture.name);
			}
			m_icon.mainTexture = texture;
		}
	}
}
