/*
 * Shows one special power in a selection list: its name, its icon, its amber price and, when
 * locked, a red message saying where it unlocks. Button presses are raised as static events that
 * carry this controller, so a listener reads Data and the button objects from it. SetPowerActive
 * toggles the equipped effect and label separately from Setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpecialPowerItemController : MonoBehaviour
{
	public static Action<SpecialPowerItemController> OnEquipPowerEvent;
	public static Action<SpecialPowerItemController> OnBuyPowerEvent;

	[SerializeField]
	private UILabel m_powerNameLabel;
	[SerializeField]
	private UILabel m_messageLabel;
	[SerializeField]
	private UILabel m_equippedLabel;
	[SerializeField]
	private UISlicedSprite m_powerIcon;
	[SerializeField]
	private GameObject m_powerActivatedFX;
	[SerializeField]
	private GameObject m_equipButton;
	[SerializeField]
	private GameObject m_unlockButton;
	[SerializeField]
	private GameObject m_unlockDisableButton;
	[SerializeField]
	private UILabel m_unlockButtonLabel;
	[SerializeField]
	private UILabel m_unlockDisabledButtonLabel;

	private PowerDescription m_data;

	public PowerDescription Data
	{
		get { return this.m_data; }
	}
	
	public GameObject EquipButton
	{
		get { return m_equipButton; }
	}
	
	public GameObject UnlockButton
	{
		get { return m_unlockButton; }
	}
	
	public GameObject UnlockDisableButton
	{
		get { return m_unlockDisableButton; }
	}
	
	public void Setup(PowerDescription data, bool locked)
	{
		m_data = data;
		// A null description is stored, but every label is left unchanged.
		if (data == null)
			return;

		m_unlockButtonLabel.text = "[amber]" + data.buyAmber.ToString();
		m_unlockDisabledButtonLabel.text = "[amber]" + data.buyAmber.ToString();

		m_powerNameLabel.text = StringLocalisation.Localise(data.powerNameString);
		
		m_powerIcon.spriteName = data.iconName;
		m_powerIcon.color = locked ? App.Instance.ArtDB.Colours.LockedItemSiluette : Color.white;
		
		string msg = string.Empty;
		if(locked)
		{
			//get Section were the power has been unlocked
			List<MissionData> quests = App.Instance.GameDB.GetAllQuestMissions();
			int maxSection = App.Instance.MissionManager.CurrentSectionId;

			foreach(var section in App.Instance.GameDB.GetMapSections())
			{
				// A power counts for a section if any of the section's three power lists names it.
				bool hasPower = section.ESpecialPowersNames.Contains(data.powerName) || section.MSpecialPowersNames.Contains(data.powerName) || section.HSpecialPowersNames.Contains(data.powerName) ? true : false;

				if(hasPower)
				{
					// A section beyond the current one gets a message with its section id and its
					// quest's first mission name. A reached section gets the generic
					// mission-unlock text. Each match overwrites msg, so the last matching section
					// wins.
					if(section.SectionID > maxSection)
					{
						MissionData quest = App.Instance.GameDB.GetQuestMission(section.SectionID);
						msg = string.Format(StringLocalisation.Localise("STRING_MAP_CLOUDMARKER_DESC_UNLOCK"), section.SectionID.ToString(), StringLocalisation.Localise(quest.MissionNames[0]));
					}
					else
					{
						msg = StringLocalisation.Localise("STRING_SPECIALMOVE_MISSION_UNLOCK");
					}
				}
			}

			// Quest rewards are searched only when no map section named the power, and here too
			// the last matching mission wins.
			if(msg == string.Empty)
			{
				foreach(MissionData mission in quests)
				{
					if(mission.RewardID == data.powerName)
					{
						msg = string.Format(StringLocalisation.Localise("STRING_QUEST_COMPLETE2"), mission.MissionID.ToString(), StringLocalisation.Localise(mission.MissionNames[0]));
					}
				}
			}
		}
		
		// An unlocked power ends up with an empty message.
		m_messageLabel.color = App.Instance.ArtDB.Colours.Red;
		m_messageLabel.text = msg;
	}
	
	public void SetPowerActive(bool active)
	{
		m_powerActivatedFX.SetActive(active);
		m_equippedLabel.gameObject.SetActive(active);
		// Text and colour are set only when active; when inactive, the label is just hidden.
		if (active)
		{
			m_equippedLabel.text = StringLocalisation.Localise("STRING_EQUIPPED");
			m_equippedLabel.color = App.Instance.ArtDB.Colours.Yellow;
		}
	}
		
	private void EquipSpecialPower()
	{
		if(OnEquipPowerEvent != null)
		{
			OnEquipPowerEvent(this);
		}
	}

	private void BuySpecialPower()
	{
		if(OnBuyPowerEvent != null)
		{
			OnBuyPowerEvent(this);
		}
	}
}
