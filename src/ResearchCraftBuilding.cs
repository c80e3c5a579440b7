using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A finished research item waits in m_researchForCollection. Dismissing the toast panel applies it
/// to the player and characters.
/// </summary>
public class ResearchCraftBuilding : CraftBuilding
{
	// Action to broadcast that the player has collected a research item.
	public static Action<ResearchItem>			OnResearchCollected = null;
	
	#region private vars	
	private GameObject m_craftingFX;
	#endregion
		
	private bool m_cameraStateZoomedOut;
	private bool m_hasResearchAvailable;
	private ResearchItem m_researchForCollection;
	
	public ResearchCraftBuilding(BuildingDescription desc, string strName) : base(desc, strName)
	{
	} 
	
	#region overrides	
	public override void Initialise()
	{
		base.Initialise();
		CheckResearchAvailable();
	}
	
	public override bool PrimaryFunctionEnable()
	{
		// Off while researching, having work done or upgrading.
		return !IsResearching() && !IsHavingWorkDone() && !IsUpgrading();
	}
	
	protected override CollectFxType GetIdlingFxType()
	{
		return CollectFxType.Research;
	}
	
	protected override void CollectSpecific()
	{
		if( !IsAnythingReadyToCollect() )
		{
			return;
		}
		
		// Collecting research items
		if( m_overlayIcon != null && m_overlayIcon.activeSelf )
		{
			// Hiding the icon makes another tap skip this block until the toast is dismissed.
			m_overlayIcon.SetActive(false);
			
			GameObject go = UnityEngine.Object.Instantiate(GUIMenuDatabase.Instance.PopupPanelTrainingCongratsPrefab) as GameObject;
			ToastPanel tp = go.GetComponent<ToastPanel>();
			tp.OnPanelDismiss = OnToastPanelDismiss;
			
			string message;
			
			// Special-move research names the hero; every other stat names the character class.
			if( m_researchForCollection.statModified == EResearchStats.specialMoveChargeRate )
			{
				// Hard coding characters because their names seem hard to parse from character class
				string characterName = MonoSingleton<App>.Instance.CharacterManager.GetHeroName(m_researchForCollection.classId);
				
				// Names not listed here keep the raw hero name.
				if (characterName.Equals("Robin")) characterName = StringLocalisation.Localise("STRING_NAME_SHORT_ROBIN");
				else if (characterName.Equals("Lucius")) characterName = StringLocalisation.Localise("STRING_NAME_SHORT_LUCIUS");
				else if (characterName.Equals("Turk")) characterName = StringLocalisation.Localise("STRING_NAME_SHORT_TURK");
				else if (characterName.Equals("Emelia")) characterName = StringLocalisation.Localise("STRING_NAME_SHORT_EMELIA");
				else if (characterName.Equals("Sara")) characterName = StringLocalisation.Localise("STRING_NAME_SHORT_SARA");

				message = string.Format(StringLocalisation.Localise("STRING_RESEARCH_COLLECTION_TEXT_RESEARCH"), StringLocalisation.Localise(m_researchForCollection.name), characterName);
			}
			else
			{
				string researchClass = MonoSingleton<App>.Instance.CharacterManager.GetCharacterClassString(m_researchForCollection.classId, true);
				message = string.Format(StringLocalisation.Localise("STRING_RESEARCH_COLLECTION_TEXT_COPY"), StringLocalisation.Localise(m_researchForCollection.name), researchClass);
			}
			
			tp.Setup(StringLocalisation.Localise("STRING_RESEARCH_COLLECTION_TEXT_TITLE"), message);
			
			// Camera work
			m_cameraStateZoomedOut = Camera.main.GetComponent<TreeCamera>().IsZoomedOut;
			// Popped in OnToastPanelDismiss; the push and pop must stay paired.
			Camera.main.GetComponent<TreeCamera>().PushLimitMode(TreeCamera.LimitMode.NoSnapBack); // To stop it snapping back - as buildings aren't useless
			Camera.main.GetComponent<TreeCamera>().ZoomIn(UnityObject.transform.position + Vector3.up * 100);
			Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(false);
		}
	}

	protected override bool IsIdlingSpecific()
	{
		return !IsHavingWorkDone() && !IsResearching() && m_hasResearchAvailable;
	}
	
	protected override bool OnTapSpecific()
	{
		// If we are currently crafting, touching the icon should bring up a menu. If we haven't collected research items,
		// then the same behaviour as the crafting needs to happen (see above).
		if( IsResearching() )
		{
			MenuData menuData = new MenuData();
			menuData.DataObject = this;
			menuData.TriggerGameObject = UnityObject; 
			menuData.Title = InfoPanel.GetBuildingNameString(this);
			menuData.Subtitle = InfoPanel.GetLevelString(Desc.UpgradeLevel);
			menuData.MenuDesc = GUIMenuDatabase.Instance.GUIResearchHurryMenu;
			menuData.Portrait = InfoBoxContentFactory.GetPortraitSpriteName(Desc.Type);
			MenuManager.Instance.ShowMenu(MenuManager.eMenus.eRadialMenu, menuData);
			return true;
		}	
			
		return false;
	}
	
	protected override void OnBuildingWorkCompletedPost()
	{
		base.OnBuildingWorkCompletedPost();
		
		// Check for new research available
		CheckResearchAvailable();
	}

	public override bool SpeedUpPrimaryFunctionEnable()
	{
		// Porting Notes: Crafting and other things take care of themselves.
		// In an old build it used to also call Building.PrimaryFunctionEnable() (Task speedup) - but this doesnt seem correct
		return IsResearching();
	}

	protected override bool GetBuildingTaskTimeLeft( out float minutesLeft )
	{
		// Base building task time takes priority over research time.
		if( base.GetBuildingTaskTimeLeft( out minutesLeft ) )
		{
			return true;
		}
		
		if (IsResearching())
		{
			minutesLeft = GetRemainingProductionTime();
			return true;
		}
		
		return false;
	}
	
	public override bool CanUpgrade()
	{
		// No upgrade while the craft queue holds anything.
		if (IsResearching())
		{
			return false;
		}
		
		return base.CanUpgrade();
	}
	
	protected override void OnWriteSaveData()
	{
		base.OnWriteSaveData();
		// An empty string means nothing is waiting, and reading treats it the same way.
		string rcIdStr = m_researchForCollection != null ?  m_researchForCollection.id : String.Empty;
		OBROFENSaveData.Dico.SetValue( "researchCollectionID", rcIdStr );
	}

	protected override void OnReadSaveData()
	{
		base.OnReadSaveData();
		string rcIdStr = OBROFENSaveData.Dico.GetValue<string>("researchCollectionID", String.Empty);
		if( !string.IsNullOrEmpty( rcIdStr ) )
		{
			m_researchForCollection = MonoSingleton<App>.Instance.GameDB.QueryResearchItem( rcIdStr );
		}
	}
	#endregion
		
	#region protected internal methods	
	protected override void OnProductionStart( GameItem item )
	{
		base.OnProductionStart(item);
		
		// Animated Smithfire *so* doesnt work properly (Smithfire is bullshit) for crafting buildings, here is the solution
		if( m_craftingFX == null ) 
		{
			m_craftingFX = UnityEngine.Object.Instantiate( FxManager.Instance.m_craftingBuildingFX ) as GameObject;
			m_craftingFX.transform.parent = UnityObject.transform;
			m_craftingFX.transform.localScale = Vector3.one;
			m_craftingFX.transform.localPosition = Vector3.zero;
		}
			
		m_craftingFX.SetActive(true);
		
		// Update build time text position.
		Vector3 progressPosition = m_ProgressBar.transform.localPosition;
		// Moves the progress bar 50 units down from its current position.
		progressPosition.y -= 50.0f;
		m_ProgressBar.transform.localPosition = progressPosition;
	}
	
	protected override void OnProductionComplete( CraftQueueItem cqItem )
	{
		if( m_craftingFX != null )
		{
			m_craftingFX.SetActive(false);
		}
		
		// Set before the base call, so IsAnythingReadyToCollect is already true while the base
		// handling runs.
		m_researchForCollection = (ResearchItem)cqItem.item;
		base.OnProductionComplete( cqItem );
	}
		
	public override bool IsAnythingReadyToCollect()
	{
		return m_researchForCollection != null;
	}
	
	protected override CollectFxType GetCollectFxType()
	{
		return CollectFxType.Research;
	}
		
	protected override List<GameItem> GetRemainingItemsToQueue( List<string> itemIds )
	{
		List<GameItem> remainingItems = new List<GameItem>();
		foreach (string itemId in itemIds)
		{
			remainingItems.Add( MonoSingleton<App>.Instance.GameDB.QueryResearchItem(itemId) );
		}
		
		return remainingItems;
	}
	#endregion
	
	#region public methods	
	public bool MaxResearchReached( ECharacterClass charClass, EResearchStats stat )
	{
		ResearchItem item = MonoSingleton<App>.Instance.PlayerInventory.GetResearchItem( stat, charClass );
		
		// Maxed only when the owned item reached this building's level and the building has no
		// further upgrade.
		return item != null && item.craftLevel >= Desc.UpgradeLevel && Desc.UpgradesTo == null;
	}
	
	public bool IsResearchAvailable( int itemLevel )
	{
		// Each crafter may have multiple items they can process. The highest level research item they know dictates what new research they can learn.
		return itemLevel <= Desc.UpgradeLevel;
	}
	
	public void StartResearch( ResearchItem item )
	{
		EnqueueItemForCrafting(item, false);
	}
	#endregion
			
	#region private methods	
	private void CheckResearchAvailable()
	{
		int researchedCount = 0;
		// Research counts as available while some item is unresearched or below this building's
		// level.
		int minLevel = MonoSingleton<App>.Instance.PlayerInventory.MinResearchItemLevel(out researchedCount);
		
		// If we haven't researched everything, OR we are not at max level for all items, then we have new research available.
		m_hasResearchAvailable = researchedCount < MonoSingleton<App>.Instance.GameDB.NumResearchItems || minLevel < Desc.UpgradeLevel;
	}

	private bool IsResearching()
	{
		// Any queued item counts as researching.
		return m_craftQueue.Count > 0;
	}
	
	private void OnToastPanelDismiss( ToastPanel toastComp )
	{
		// Camera is snapping back, i think because of this limit mode (some other object)
		TreeCamera tc = Camera.main.GetComponent<TreeCamera>();
		// Pops the limit mode pushed in CollectSpecific.
		tc.PopLimitMode();
		tc.StopFollowingTarget();
		tc.AllowManualcontrol(true);
		if (m_cameraStateZoomedOut)
		{
			tc.ZoomOut();
			m_cameraStateZoomedOut = false;
		}
		
		// Apply research item and update characters (only level stat will actually change)
		MonoSingleton<App>.Instance.PlayerInventory.SetResearchItem( m_researchForCollection );
		
		// Fame is granted once the zoom ends; the handler unsubscribes itself so it runs once.
		if (tc.IsZooming)
		{
			TreeCamera.OnZoomFinished += OnCameraZoomFinished;
		}
		else
		{
			OnCameraZoomFinished();
		}
		
		// Only health research needs current health rescaled.
		bool healthBarDirty = m_researchForCollection.statModified == EResearchStats.healthPoints;
		
		// Update characters immediately
        List<Character> chars = MonoSingleton<App>.Instance.CharacterManager.GetCharactersOfClass(m_researchForCollection.classId, true);
		foreach (Character c in chars)
		{
			float oldHealthNorm = 0.0f;
			if (healthBarDirty && c.GetCharacterClassType() == m_researchForCollection.classId)
			{
				oldHealthNorm = c.GetHealthNormalised();
			}
			
			c.ApplyResearchStats();
			
			// Restore to old normalised value, so that health isn't immediately maxed
			if (healthBarDirty && c.GetCharacterClassType() == m_researchForCollection.classId)
			{
				// Example: 40 of 100 health (0.4) with a new full health of 120 gives 48.
				c.CharacterData.CurrentHealth = Mathf.FloorToInt( oldHealthNorm * c.GetFullHealth() );
			}
		}

		if (OnResearchCollected != null)
		{
			OnResearchCollected( m_researchForCollection );
		}
		
		// Cleared after the broadcast, so listeners still receive the item; afterwards nothing is
		// ready to collect.
		m_researchForCollection = null;
		CheckResearchAvailable();
	}
	
	private void OnCameraZoomFinished()
	{
		TreeCamera.OnZoomFinished -= OnCameraZoomFinished;
		
		// Collecting research items gives us fame points.
		MonoSingleton<App>.Instance.LRPlayer.IncreaseFamePoints(UnityObject.transform);
	}
	#endregion
}
