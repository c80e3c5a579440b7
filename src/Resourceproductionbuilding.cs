/*
 * Accumulates the output of finished resource crafts and turns it into player food, wood or stone
 * when collected, never pushing a currency past its cap. Each completed craft adds its amount to a
 * stored float; collecting works out how much of that fits under the cap, grants it, and keeps the
 * excess as overflow. While overflow is above zero the primary function is disabled and the
 * overlay icon can show a full state, until ConsumeResourceOverflow clears it. A crafting effect
 * object is created on the first production start, then shown on each start and hidden on each
 * completion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ResourceProductionBuilding : CraftBuilding
{
	public static Action<BuildingCategory,int> OnResourceCollected ;

	/// <summary>
	/// Points produced but not yet collected; after a collect it holds whatever did not fit under
	/// the cap.
	/// </summary>
	private float m_storedResourcePoints	= 0;
	/// <summary>
	/// Part of the stored points that would exceed the currency cap, as set by CalculateOverflow;
	/// zero when everything fits.
	/// </summary>
	private float m_overflow 				= 0;

	/// <summary>
	/// Flat array of the CraftableItems value lists, built in Initialise; IsIdlingSpecific only
	/// checks whether it is null or empty.
	/// </summary>
	protected List<GameItem> [] m_craftableItemsFlatList;

	// Crafting FX
	private GameObject mCraftingFX;

	public float storedResourcePoints
	{
		get
		{
			return m_storedResourcePoints;
		}
	}

	public ResourceProductionBuilding(BuildingDescription desc, string strName) : base(desc, strName)
	{}

	public override void Initialise()
	{
		base.Initialise();

		m_craftableItemsFlatList = new List<GameItem> [CraftableItems.Values.Count];
		CraftableItems.Values.CopyTo(m_craftableItemsFlatList, 0);
	}

	public override bool HasResourceOverflow
	{
		get { return (m_overflow > 0.0f); } 
	}

	/// <summary>
	/// Discards both the stored points and the overflow, so nothing remains to collect, and hides
	/// the overlay icon.
	/// </summary>
	public void ConsumeResourceOverflow()
	{
		m_overflow = 0;
		m_storedResourcePoints = 0;

		m_overlayIcon.SetActive(false);
	}

	protected override void OnProductionStart(GameItem item)
	{
		base.OnProductionStart(item);

		// The effect is instantiated only once per building and reused, parented to the building
		// with unit scale at its origin.
		if (mCraftingFX == null)
		{
			mCraftingFX = UnityEngine.Object.Instantiate(FxManager.Instance.m_craftingBuildingFX) as GameObject;

			mCraftingFX.transform.parent = UnityObject.transform;
			mCraftingFX.transform.localScale = Vector3.one;
			mCraftingFX.transform.localPosition = Vector3.zero;
		}

		mCraftingFX.SetActive(true);						
	}

	protected override void OnProductionComplete(CraftQueueItem cqItem)
	{
		base.OnProductionComplete(cqItem);
		// Assumes every crafted item here is a ResourcesItem.
		m_storedResourcePoints += (cqItem.item as ResourcesItem).amount;

		// Turn off crafting FX
		if (mCraftingFX != null)
		{
			mCraftingFX.SetActive(false);
		}
	}

	public override bool IsAnythingReadyToCollect()
	{
		return m_storedResourcePoints > 0;
	}

	protected override void CollectSpecific()
	{
		OnCollectResource();
	}

	protected override CollectFxType GetCollectFxType()
	{
		switch(Desc.Category)
		{
			case BuildingCategory.FoodProduction:	return CollectFxType.FoodCraft;
			case BuildingCategory.WoodProduction:	return CollectFxType.WoodCraft;
			case BuildingCategory.StoneProduction:	return CollectFxType.StoneCraft;
			default:
				return CollectFxType.None;
		}
	}

	public override void Update()
	{
		base.Update ();
		if(m_overlayIcon!=null)
		{
			switch(Desc.Category)
			{
			case BuildingCategory.FoodProduction:	
				// The full state needs both a currency already at its cap and a leftover overflow;
				// other categories leave the icon untouched.
				m_overlayIcon.GetComponent<BuildingCollect>().SetFull(App.Instance.LRPlayer.Currencies.Food 	== App.Instance.LRPlayer.Currencies.MaxFood && m_overflow > 0); 
				break;
			case BuildingCategory.WoodProduction:	
				m_overlayIcon.GetComponent<BuildingCollect>().SetFull(App.Instance.LRPlayer.Currencies.Wood 	== App.Instance.LRPlayer.Currencies.MaxWood && m_overflow > 0); 
				break;
			case BuildingCategory.StoneProduction:	
				m_overlayIcon.GetComponent<BuildingCollect>().SetFull(App.Instance.LRPlayer.Currencies.Stone 	== App.Instance.LRPlayer.Currencies.MaxStone && m_overflow > 0); 
				break;
			}
		}
	}
	protected override CollectFxType GetIdlingFxType()
	{
		switch(Desc.Category)
		{
		case BuildingCategory.FoodProduction:	return CollectFxType.FoodCraft;
		case BuildingCategory.WoodProduction:	return CollectFxType.WoodCraft;
		case BuildingCategory.StoneProduction:	return CollectFxType.StoneCraft;
		default:
			return CollectFxType.None;
		}
	}
	protected override bool IsIdlingSpecific()
	{
		// Idle only while the queue still has a free unlocked slot and the building is
		// operational.
		if (m_craftQueue.Count >= kMaxNumSlots- lockedProductionSlots || !IsOperational())
		{
			return false;
		}

		if (m_craftableItemsFlatList == null || m_craftableItemsFlatList.Length == 0)
		{
			return false;
		}

		return true;
	}
	public override bool PrimaryFunctionEnable()
	{
		return base.PrimaryFunctionEnable() && m_overflow <= 0;
	}
	public override bool CanUpgrade()
	{
		Building.BuildingFailType failReason = CheckUpgradePossible();
		// An upgrade also needs no work in progress and an empty craft queue.
		return failReason != Building.BuildingFailType.NoUpgrade && !IsHavingWorkDone() && m_craftQueue.Count == 0;
	}
	private void CalculateOverflow()
	{
		// Example: food 90, cap 100, stored 25.5 gives a full quantity of 115.5 and an overflow of
		// 15.5; if food plus stored stays under the cap the overflow is 0. Categories other than
		// the three leave the overflow unchanged.
		float fFullQuantity = 0;
		switch(Desc.Category)
		{
		case BuildingCategory.FoodProduction:	
			fFullQuantity = App.Instance.LRPlayer.Currencies.Food + m_storedResourcePoints; 
			m_overflow = Mathf.Max(0, fFullQuantity - App.Instance.LRPlayer.Currencies.MaxFood); 
			break;
		case BuildingCategory.WoodProduction:	
			fFullQuantity = App.Instance.LRPlayer.Currencies.Wood + m_storedResourcePoints; 
			m_overflow = Mathf.Max(0, fFullQuantity - App.Instance.LRPlayer.Currencies.MaxWood); 
			break;
		case BuildingCategory.StoneProduction:	
			fFullQuantity = App.Instance.LRPlayer.Currencies.Stone + m_storedResourcePoints; 
			m_overflow = Mathf.Max(0, fFullQuantity - App.Instance.LRPlayer.Currencies.MaxStone); 
			break;
		}
	}
	private void OnCollectResource()
	{
		// The overflow must be computed before the amount, which is the part that fits under the
		// cap.
		CalculateOverflow();

		// Round the amount
		int amount = (int)(m_storedResourcePoints - m_overflow);
		
		switch (Desc.Category)
		{
		case BuildingCategory.FoodProduction:    	App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Food, 	amount, Currencies.IncomeContext.CraftingCollect, Desc.SwrveID, Desc.UpgradeLevel,true); break;
		case BuildingCategory.WoodProduction:   	App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Wood, 	amount, Currencies.IncomeContext.CraftingCollect, Desc.SwrveID, Desc.UpgradeLevel,true); break;
		case BuildingCategory.StoneProduction:   	App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Stone, 	amount, Currencies.IncomeContext.CraftingCollect, Desc.SwrveID, Desc.UpgradeLevel,true); break;
		}

		if (OnResourceCollected != null)
		{
			OnResourceCollected(Desc.Category,amount);
		}

		if (m_overlayIcon != null)
		{
			m_overlayIcon.GetComponent<BuildingCollect>().ProcessCollect(UnityObject, amount, m_overflow > 0);
		}

		// The excess stays stored for a later collect, so with the figures above 15.5 points
		// remain.
		m_storedResourcePoints = m_overflow;

		// Nothing fitted, so the currency is already at its cap and the building menu is opened
		// instead.
		if (amount == 0 && m_storedResourcePoints > 0)
		{
			MenuManager.Instance.ShowBuildingMenu(this);
		}
	}
	protected override void OnWriteSaveData()
	{
		base.OnWriteSaveData();
		// The same keys are written for every category.
		OBROFENSaveData.Dico.SetValue("StoredFoodPoints",m_storedResourcePoints);
		OBROFENSaveData.Dico.SetValue("Overflow",m_overflow);
	}

	protected override void OnReadSaveData()
	{
		base.OnReadSaveData();
		m_storedResourcePoints			= OBROFENSaveData.Dico.GetValue("StoredFoodPoints",	0.0f);
		m_overflow			= OBROFENSaveData.Dico.GetValue("Overflow",0.0f);
	}

	protected override List<GameItem> GetRemainingItemsToQueue(List<string> itemIds)
	{
		List<GameItem> items = new List<GameItem>();

		foreach (string itemId in itemIds)
		{
			// One item per id, in order; a repeated id gives a separate entry with this building's
			// craft modifiers applied.
			ResourcesItem item = App.Instance.GameDB.QueryResource(itemId).GetClone();
			item.ApplyBuildingCraftModifiers(Desc);
			items.Add(item);
		}

		return items;
	}
}
