/*
 * Fills one entry of the research grid from a ResearchItem, and raises the static OnAction with
 * that item when its action button is pressed.
 */
using UnityEngine;
using System;

public class ResearchGridItem : GridItem
{
	public static Action<ResearchItem> OnAction;

	[SerializeField]
	private UILabel m_title;
	[SerializeField]
	private UILabel m_upgradeLabel;
	[SerializeField]
	private UISlicedSprite m_image;
	[SerializeField]
	private UISlicedSprite m_imageBG;
	[SerializeField]
	private UISlicedSprite m_costIcon;
	[SerializeField]
	private UILabel m_cost;
	[SerializeField]
	private CostAmount m_costAmount;
	[SerializeField]
	private UILabel m_time;
	[SerializeField]
	private UILabel m_buttonLabel;
	[SerializeField]
	private Color m_imageFaded;
	[SerializeField]
	private Color m_imageBGFaded;

	private ResearchItem m_researchItem;
	
	/// <summary>
	/// Data hold by this item
	/// </summary>
	public ResearchItem data
	{
		get { return m_researchItem;}
	}

	public void Setup(ResearchItem data, string upgradeText, string actionText, bool available, bool maxReached)
	{
		m_researchItem = data;
		// Levels are shown one-based: a craftLevel of 0 gives the title suffix 1 and a background
		// sprite ending in Lv1.
		m_title.text = StringLocalisation.Localise(data.name) + " " + (data.craftLevel + 1);

		m_image.spriteName = data.hiResPicture;
		m_imageBG.spriteName = "ui_Research_Lv" + (data.craftLevel + 1);
		// Silver cost uses the sprite named "silver" and every other currency uses "amber".
		m_costIcon.spriteName = data.currency == Currencies.Type.Silver ? "ui_map_miss_silver" : "ui_map_miss_amber";
		
		// Cost and time are shown only for an item that is available and below the maximum;
		// otherwise the cost is 0 and the time is a dash.
		if(!maxReached && available)
		{
			m_costAmount.Setup(data.currency, data.craftingCost);
		}
		else
		{
			m_costAmount.Setup(data.currency, 0);
		}
		
		if(!maxReached && available)
		{
			// A crafting time of about zero shows the imminent text instead of a formatted time.
			m_time.text = Mathf.Approximately(data.craftingTime, 0f) ? StringLocalisation.Localise("STRING_INMINENT") : TimeString.GetFormatedTimeString(data.craftingTime);
		}
		else
		{
			m_time.text = "-";
		}

		m_upgradeLabel.text = StringLocalisation.Localise(upgradeText);
		m_buttonLabel.text = StringLocalisation.Localise(actionText);
		
		if(!available)
		{		
			m_image.color = m_imageFaded;
			m_imageBG.color = m_imageBGFaded;
		}
		else
		{
			m_image.color = Color.white;
			m_imageBG.color = Color.white;
		}

		// Only reaching the maximum disables the action, so an unavailable item can still be
		// pressed.
		ActionEnabled = !maxReached;
	}
	
	private void ActionButtonPressed()
	{
		if(OnAction != null)
		{
			OnAction(m_researchItem);
		}
	}
}
