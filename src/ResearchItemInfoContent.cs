/*
 * Fills a research info panel with the item's name, description and one-based level. It also shows
 * the base value and upgrade delta scaled to display units, and the stat's icon chosen from an
 * inspector list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResearchItemInfoContent : MonoBehaviour
{
	[Serializable]
	private class StatIcons
	{
		public EResearchStats stat = EResearchStats.All;

		public string icon = string.Empty;
	}

	[SerializeField]
	private UILabel m_nameLabel;

	[SerializeField]
	private UILabel m_descriptionLabel;

	[SerializeField]
	private UILabel m_levelLabel;

	[SerializeField]
	private UpgradableLabel m_upgradeLabel;

	[SerializeField]
	private UISprite m_icon;

	[SerializeField]
	private List<StatIcons> m_statIcons;

	public void Feed(ResearchItem item, float baseValue)
	{
		m_nameLabel.text = StringLocalisation.Localise(item.name);
		m_descriptionLabel.text = StringLocalisation.Localise(item.description);
		// craftLevel is zero-based, so a craftLevel of 0 is shown as level 1.
		m_levelLabel.text = StringLocalisation.Localise("STRING_LEVEL") + " " + (item.craftLevel + 1);
		// Values are scaled by 100 for display, or by 500 for the defense modifier. For example,
		// base 1.1 with modifier 1.25 shows base 110 and delta 15, each rounded to two decimals.
		float num = 100f;
		if (item.statModified == EResearchStats.defenseModifier)
		{
			num = 500f;
		}
		float num2 = (item.modifier - baseValue) * num;
		baseValue *= num;
		baseValue = (float)Math.Round((double)baseValue, 2);
		num2 = (float)Math.Round((double)num2, 2);
		// The percent suffix is added for every stat except enum value 0 and the defense modifier.
		if (item.statModified != 0 && item.statModified != EResearchStats.defenseModifier)
		{
			m_upgradeLabel.ValueSuffix("%");
		}
		m_upgradeLabel.Setup(baseValue, num2);
		// The first entry that matches the stat sets the icon. If no entry matches, the icon keeps
		// its previous sprite.
		foreach (StatIcons statIcon in m_statIcons)
		{
			if (statIcon.stat == item.statModified)
			{
				m_icon.spriteName = statIcon.icon;
				break;
			}
		}
	}
}
