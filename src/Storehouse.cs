/*
 * Shows an idle hint on the storehouse when the weapon suggestions list gains entries the player
 * has not yet been shown. The idle flag and the baseline list of suggestions are static, so every
 * storehouse shares them. Inventory additions trigger a recheck through an event subscribed in
 * Initialise and removed in Finalise, and InvalidateIdle resets the baseline and clears the flag.
 * Only the idle flag is saved, and it reads back as true when absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Storehouse : Building
{
	public Storehouse(BuildingDescription desc, string strName) : base(desc, strName)
	{}

	private static bool 						m_isIdling		= false;
	private static List<EquipmentItem>			m_suggestions 	= new List<EquipmentItem>();

	public override void Initialise()
	{
		base.Initialise();

		// A saved idle state is rechecked against the current baseline; otherwise the current
		// suggestions become the baseline.
		if(m_isIdling)
		{
			CheckIsIdling();
		}
		else
		{
			m_suggestions =  EquipmentSuggestionsManager.Instance.GetWeaponEquipSuggestions();
		}

		PlayerInventory.OnInventoryItemAdded += OnInventoryItemAdded;
	}

	public override void Finalise()
	{
		base.Finalise();
		PlayerInventory.OnInventoryItemAdded -= OnInventoryItemAdded;
	}

	protected override void OnConstructionCollected()
	{
		App.Instance.LRPlayer.Currencies.UpdateMaxFoodQuantity();
		App.Instance.LRPlayer.Currencies.UpdateMaxWoodQuantity();
		App.Instance.LRPlayer.Currencies.UpdateMaxSilverQuantity();
	}

	protected override bool OnTapSpecific() 
	{ 
		if(!MenuManager.Instance.Locked())
		{
			// Tapping any storehouse removes the new effect from all of them while menus are
			// unlocked; returning false leaves the tap unhandled here.
			TreeManager.Instance.BuildingGraph.RemoveNewFXFromAllBuildings(typeof(Storehouse));
		}
		return false; 
	}
	public override bool PrimaryFunctionEnable()
	{
		return !IsUnderConstruction();
	}

	public override void ShowInterior(ShowInteriorReason reason)
	{
		base.ShowInterior(reason);

		if (Interior != null)
		{
			Interior.SendMessage("OnShow");	// Activate interior to see the next badge that's available, custom per building
		}
	}
	protected override CollectFxType GetIdlingFxType()
	{
		return CollectFxType.Loot;
	}
	protected override bool IsIdlingSpecific()
	{
		return m_isIdling && !IsUnderConstruction();
	}	
	private void OnInventoryItemAdded(InventoryItem item)
	{
		// Inventory changes seen while spectating do not affect the idle state.
		if (SocialManager.Instance.IsSpectatorMode)
		{
			return;
		}
		CheckIsIdling();
	}

	public void InvalidateIdle()
	{
		m_suggestions = EquipmentSuggestionsManager.Instance.GetWeaponEquipSuggestions();
		m_isIdling = false;
	}


	/// <summary>
	/// Idle when there are more suggestions than in the baseline, or any suggestion whose id and
	/// suggested character match no baseline entry; an empty or null list leaves it false.
	/// </summary>
	public void CheckIsIdling()
	{
		m_isIdling = false;
		List<EquipmentItem> suggestions =  EquipmentSuggestionsManager.Instance.GetWeaponEquipSuggestions();
		if(suggestions != null && suggestions.Count > 0)
		{
			if(m_suggestions == null || suggestions.Count > m_suggestions.Count)
			{
				m_isIdling = true;
				return;
			}
			else
			{
				foreach(EquipmentItem cItem in suggestions)
				{
					EquipmentItem item = cItem;
					EquipmentItem old = m_suggestions.Find(x=>x.id == item.id && x.SuggestedCharacter == item.SuggestedCharacter);
					if(old == null)
					{
						m_isIdling = true;
						return;
					}
				}
			}
		}
	}

	public override string GetNotificationContent()
	{
		List<EquipmentItem> suggestions =  EquipmentSuggestionsManager.Instance.GetWeaponEquipSuggestions();
		// Assumes the suggestions list is not null; the badge shows its count, or an empty string
		// when there are none.
		if(suggestions.Count > 0)
		{
			return suggestions.Count.ToString();
		}
		return string.Empty;

	}

	protected override void OnWriteSaveData()
	{
		// The base save data is not written or read here, only the shared idle flag.
		OBROFENSaveData.Dico.SetValue("isIdling",m_isIdling);
	}
	
	protected override void OnReadSaveData()
	{
		m_isIdling = OBROFENSaveData.Dico.GetValue("isIdling",true);
	}

}
