/*
 * Lists characters as selectable rows and reuses them for five jobs: moving into a house, training
 * at a building, equipping an inventory item, filling a squad slot, or browsing by class tab. The
 * runtime type of DataObject picks the job. OnMenuLoaded builds every row and the tabs once. Each
 * OnMenuOpened then picks the context, hides rows that are not candidates and reorders the grid
 * through SortVillagerSelectItems. A row click goes to OnVillagerSelected, which runs a command
 * for the context; in Equip it plays a burst and uses Invoke to chain timed callbacks that share
 * m_equipFx and a queue of rows. OnMenuExit destroys the rows, so the next load builds them again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VillagerSelectPanelContent : PanelContent
{
	/// <summary>
	/// Set in OnMenuOpened from DataObject's type. It decides what a row click does in
	/// OnVillagerSelected, whether current HP is shown and whether the click sound plays.
	/// </summary>
	public enum ESelectionContext
	{
		MoveIn,
		Train,
		Equip,
		Search,
		SquadSelection
	}
	
	/// <summary>
	/// Raised at the end of each OnMenuOpened, after the rows are sorted and the grid is
	/// repositioned.
	/// </summary>
	public static Action<VillagerSelectPanelContent> OnVillagerSelectionPanelOpened;

	/// <summary>
	/// Raised with the chosen character in SquadSelection. It is raised with null when the empty
	/// row is clicked, and also on every close while the context is SquadSelection.
	/// </summary>
	public static Action<Character> OnCharacterSelected;
	/// <summary>
	/// Raised after CmdEquipCharacter runs, with the item that was equipped.
	/// </summary>
	public static Action<InventoryItem> OnItemEquipped;

	[SerializeField]
	private UITabs m_tabs;
	[SerializeField]
	private UIDraggablePanel m_draggablePanel;
	[SerializeField]
	private UIGrid m_grid;
	[SerializeField]
	private UILabel m_emptyLabel;
	[SerializeField]
	private UILabel m_title;
	[SerializeField]
	private GameObject m_tabButtonPrefab;
	[SerializeField]
	private GameObject m_tabButtonSmallPrefab;
	/// <summary>
	/// Cell width used with m_tabButtonPrefab; m_tabSmallWidth goes with the small prefab, which is
	/// chosen when more than four heroes are in the tree.
	/// </summary>
	[SerializeField]
	private float m_tabWidth;
	[SerializeField]
	private float m_tabSmallWidth;
	[SerializeField]
	private GameObject m_equipFxPrefab;
	[SerializeField]
	private GameObject m_villagerSelectPrefab;
	[SerializeField]
	private GameObject m_villagerSelectEmptyPrefab;

	/// <summary>
	/// Non-null while an equip burst plays. OnVillagerSelected ignores every click while it is set,
	/// so one equip must finish before the next starts.
	/// </summary>
	private GameObject m_equipFx;

	/// <summary>
	/// In Equip this is the DataObject list itself, not a new list, so removing equipped items also
	/// shrinks the caller's list. Index 0 is always the item being equipped.
	/// </summary>
	private List<InventoryItem> m_invItems = new List<InventoryItem>();

	/// <summary>
	/// Rows waiting to be hidden after an equip. ExitAfterEquip or OnDisappearAnimationFinished
	/// removes them; WaitForEquipFX only peeks.
	/// </summary>
	private Queue<VillagerSelectItem> m_villagerItemsQueuedToDisappear = new Queue<VillagerSelectItem>();

	/// <summary>
	/// Filled by SortVillagerSelectItems in sorted order. It holds hidden rows too but never the
	/// empty-slot row.
	/// </summary>
	private List<VillagerSelectItem> m_characterItems = new List<VillagerSelectItem>();

	/// <summary>
	/// True means the next OnMenuLoaded must build rows and tabs; OnMenuExit sets it back.
	/// </summary>
	private bool m_createTabPanelContent = true;

	private ESelectionContext m_context;

	/// <summary>
	/// Candidates whose level meets the item's levelRequirement, minus one per equip. When it
	/// reaches zero, the panel leaves after the burst.
	/// </summary>
	private int m_equippableCharactersCount;

	/// <summary>
	/// The row clicked last; OnInventoryItemRemoved updates it.
	/// </summary>
	private VillagerSelectItem m_selectedItem;

	
	/// <summary>
	/// Returns the live list, which the next sort clears and refills.
	/// </summary>
	public List<VillagerSelectItem> CharacterItems
	{
		get { return m_characterItems;}
	}
	
	#region PanelContent
	protected override bool OnMenuLoaded()
	{
		base.OnMenuLoaded();

		if( m_createTabPanelContent )
		{
			m_createTabPanelContent = false;

			// One row is made per entry across raiders, camp villagers and camp heroes. Later
			// contexts only show or hide these rows, so a character missing from these lists can
			// never appear.
			List<Character> characterList = MonoSingleton<App>.Instance.CharacterManager.ListRaiders(true);

			// add all the non-raider characters
			characterList.AddRange( MonoSingleton<App>.Instance.CharacterManager.ListVillagersInCamp() );
			characterList.AddRange( MonoSingleton<App>.Instance.CharacterManager.ListHeroesInCamp() );

			for( int i = 0 ; i < characterList.Count; ++i )
			{
				CreateItem(characterList[i]);
			}
			CreateTabs();
		}

		return false;
	}

	protected override void OnMenuExit()
	{
		base.OnMenuExit();
		// The rows are made again on the next load, so that villagers who joined since are listed;
		// an equip's burst still playing, and the row queued to shrink after it, go with them.
		m_createTabPanelContent = true;
		// Pending Invoke callbacks must stop here. OnDisappearAnimationFinished dequeues without
		// checking, and would throw on the queue cleared next.
		CancelInvoke();
		m_villagerItemsQueuedToDisappear.Clear();
		Destroy(m_equipFx);
		m_equipFx = null;
		// DestroyImmediate is needed: Destroy only removes the object at the end of the frame, so
		// childCount would never drop and this loop would not end.
		while (m_grid.transform.childCount > 0)
		{
			DestroyImmediate(m_grid.transform.GetChild(0).gameObject);
		}
	}
	
	protected override void OnMenuOpened()
	{
		base.OnMenuOpened();

		//create the tabs again if the heroes in the tree is not the same number
		if (MonoSingleton<App>.Instance.CharacterManager.NumHeroesInTree(true) != m_tabs.Count-2)
		{
			CreateTabs();
		}
		else
		{
			RefreshTabCounters();
		}
		
		// Subscribed on every open and removed in OnMenuClosed, so open/close pairs keep one
		// subscription each.
		m_tabs.OnTabSelected += OnTabSelected;
		PlayerInventory.OnInventoryItemRemoved += OnInventoryItemRemoved;

		if (DataObject != m_invItems)
		{
			m_invItems.Clear();
		}

		// Stays null outside Equip, so every row's SetCompareItem gets null there.
		InventoryItem equipSelectedItem		= null;
		string emptyLabel					= StringLocalisation.Localise("STRING_PANEL_VILLAGE_TITLE_MOVEIN_NO_VILLAGER");
		m_title.gameObject.SetActive(true);
		m_title.color = Color.white;

		if (DataObject is House)
		{
			List<Character> charList = new List<Character>();

			if (DataObject is HeroHouse)
			{
				m_title.text = StringLocalisation.Localise("STRING_PANEL_HERO_TITLE_MOVEIN");
				HeroHouse hh = (DataObject as HeroHouse);
				// A hero house offers only the hero tied to it.
				charList.Add(MonoSingleton<App>.Instance.CharacterManager.GetCharacter(hh.Desc.TiedHero));
			}
			else
			{
				m_title.text = StringLocalisation.Localise("STRING_PANEL_VILLAGE_TITLE_MOVEIN");
				charList = MonoSingleton<App>.Instance.CharacterManager.ListVillagersInCamp();
			}
			m_tabs.ShowTabs(false);
			m_context = ESelectionContext.MoveIn;

			SortVillagerSelectItems(charList, DefaultSort);
		}
		else if (DataObject is TrainingBuilding)
		{
			// The key is built from the class name in upper case; a class value Mage would give
			// STRING_CLASS_MAGE.
			string classLabel = "STRING_CLASS_" + (DataObject as TrainingBuilding).CurrentTraining.characterClass.ToString().ToUpper();
			m_title.text			= string.Format(StringLocalisation.Localise("STRING_PANEL_VILLAGE_TITLE_TRAIN"), StringLocalisation.Localise(classLabel));
			emptyLabel				= StringLocalisation.Localise("STRING_PANEL_VILLAGE_DESC_TRAIN_NO_VILLAGER");
			m_tabs.ShowTabs(false);
			m_context = ESelectionContext.Train;

			List<Character> untrainedVillagers = GetTrainableVillagers();

			SortVillagerSelectItems(untrainedVillagers, UntrainedSort);
		}
		else if (DataObject is List<InventoryItem>)
		{
			m_title.text			= StringLocalisation.Localise( "STRING_SELECT_CHARACTER_FOR_EQUIP" );
			emptyLabel				= StringLocalisation.Localise( "STRING_STOREHOUSE_EQUIP_NOCHARACTERS" );
			m_tabs.ShowTabs(false);
			m_context				= ESelectionContext.Equip;
			m_invItems				= (DataObject as List<InventoryItem>);
			// Only the first item is used. An empty list leaves chars empty, so every row is
			// hidden and the empty label applies.
			if (m_invItems.Count > 0)
			{
				equipSelectedItem	= m_invItems[0];
			}
			

			List<Character> chars	= new List<Character>();
			if (equipSelectedItem != null)
			{
				chars				= MonoSingleton<App>.Instance.CharacterManager.ListCharactersToEquip(equipSelectedItem.m_itemData);
			}

			// SortByWhoWouldBenefitTheMost reads m_invItems[0], so m_invItems must be assigned
			// above before this sort.
			SortVillagerSelectItems(chars, SortByWhoWouldBenefitTheMost, true);

			m_equippableCharactersCount = 0;
			foreach (Character c in chars)
			{
				// This loop only runs when chars was filled, and that needs equipSelectedItem to
				// be non-null.
				if ( equipSelectedItem.m_itemData.levelRequirement <= c.CharacterData.Level)
				{
					m_equippableCharactersCount++;
				}
			}
		}
		else if (DataObject is SquadSlot)
		{
			emptyLabel = StringLocalisation.Localise("STRING_VILLAGERS_SELECTION_TROOPS_NO_VILLAGERS");
			m_title.text = StringLocalisation.Localise("STRING_VILLAGERS_SELECTION_TROOPS_TITLE");
			m_tabs.ShowTabs(false);
			m_context = ESelectionContext.SquadSelection;
			List<Character> charList = GetVillagersForCombat();

			SortVillagerSelectItems(charList, SortCombatChars);
		}
		else	/// default from BottomBar
		{
			List<Character> chars	= MonoSingleton<App>.Instance.CharacterManager.ListRaiders(true);
			
			SortVillagerSelectItems(chars, DefaultSort);
			m_title.gameObject.SetActive(false);
			m_tabs.ShowTabs(true);
			m_tabs.SelectTab("ALL");
			m_context				= ESelectionContext.Search;
		}

		/// update all the characters
		for( int i = 0; i < m_characterItems.Count; ++i )
		{
			if (m_characterItems[i].gameObject.activeInHierarchy)
			{
				m_characterItems[i].RefreshCharacter();
				m_characterItems[i].SetCompareItem( equipSelectedItem );
				m_characterItems[i].ShowCurrentHP(m_context == ESelectionContext.SquadSelection || m_context == ESelectionContext.Search);
			}
		}

		m_emptyLabel.text = emptyLabel;

		// Runs after the rows are reparented, so the grid lays them out in sorted order.
		m_grid.Reposition();
		m_draggablePanel.ResetPosition();

		// tell other items that the panel was opened with villagers
		if( OnVillagerSelectionPanelOpened != null )
		{
			OnVillagerSelectionPanelOpened(this);
		}
	}

	protected override bool OnMenuClosed()
	{
		// Both handlers are removed here to pair with the subscriptions in OnMenuOpened.
		m_tabs.OnTabSelected -= OnTabSelected;
		PlayerInventory.OnInventoryItemRemoved -= OnInventoryItemRemoved;

		if (m_context == ESelectionContext.SquadSelection && OnCharacterSelected != null)
		{
			OnCharacterSelected(null);
		}

		return base.OnMenuClosed();
	}
	#endregion

	#region UICollection
	/// <summary>
	/// A non-null character gets a full row wired to OnVillagerSelected. Null gets the empty-slot
	/// row, whose UIButtonMessage calls OnEmptyVillagerSelect on this object by name, so renaming
	/// that method breaks the button.
	/// </summary>
	private GameObject CreateItem(Character c)
	{
		GameObject go;
		if (c != null)
		{
			go = Instantiate(m_villagerSelectPrefab) as GameObject;
			VillagerSelectItem vsc = go.GetComponent<VillagerSelectItem>();
			vsc.Setup(c);

			vsc.OnVillagerSelected += OnVillagerSelected;
		}
		else
		{
			go = Instantiate(m_villagerSelectEmptyPrefab) as GameObject;
			go.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
			go.GetComponentInChildren<UIButtonMessage>().functionName = "OnEmptyVillagerSelect";
		}

		go.transform.parent		= m_grid.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = -Vector3.forward;

		return go;
	}
	
	private void CreateTabs()
	{
		// Clearing first lets OnMenuOpened call this again when the hero count changed.
		m_tabs.Clear();
		
		//determine which tab button we use, the root tab or a heroes
		bool useSmallButton				= MonoSingleton<App>.Instance.CharacterManager.NumHeroesInTree(true) > 4;
		GameObject prefab				= (useSmallButton)?m_tabButtonSmallPrefab:m_tabButtonPrefab;
		m_tabs.cellWidth				= (useSmallButton)?m_tabSmallWidth:m_tabWidth;
		
		// ALL counts ListRaiders(true); the class tabs use NumCharacterOfClass with false.
		AddTabButton(prefab, "ALL", "ui_tab_class_all", MonoSingleton<App>.Instance.CharacterManager.ListRaiders(true).Count);

		CharacterClassData untrained = null;
		
		// Tab order is ALL, then unlocked classes in GameDB order. Untrained is held back in the
		// loop and appended last.
		foreach( CharacterClassData c in MonoSingleton<App>.Instance.GameDB.CharacterClassData )
		{
			if (MonoSingleton<App>.Instance.CharacterManager.IsHeroClassUnlocked(c.name))
			{
				AddTabButton(prefab, c.name.ToString(), c.icon, MonoSingleton<App>.Instance.CharacterManager.NumCharacterOfClass(c.name, false));
			}
			else if (c.name == ECharacterClass.Untrained)
			{
				untrained = c;
			}
		}

		AddTabButton(prefab, untrained.name.ToString(), untrained.icon, MonoSingleton<App>.Instance.CharacterManager.NumCharacterOfClass(untrained.name, false));
	}
	
	/// <summary>
	/// Updates counters on existing tabs without rebuilding. Each hero in the tree looks up its
	/// class tab by enum name; the ALL counter keeps the value set by CreateTabs.
	/// </summary>
	private void RefreshTabCounters()
	{
		List<Character> list = MonoSingleton<App>.Instance.CharacterManager.ListHeroesInTree(true);
		for (int t = 0; t < list.Count; t++)
		{
			ECharacterClass cc = list[t].GetCharacterClassType();
			UITabButton btn = m_tabs.GetButton(cc.ToString());
			btn.Counter = MonoSingleton<App>.Instance.CharacterManager.NumCharacterOfClass(cc, false).ToString();
		}

		//get the update counter for the untraineds
		foreach( CharacterClassData c in MonoSingleton<App>.Instance.GameDB.CharacterClassData )
		{
			if (c.name == ECharacterClass.Untrained)
			{
				UITabButton btn = m_tabs.GetButton(c.name.ToString());
				btn.Counter = MonoSingleton<App>.Instance.CharacterManager.NumCharacterOfClass(c.name, false).ToString();
				break;
			}
		}
	}
	
	private void AddTabButton(GameObject prefab, string id, string iconName, int count)
	{
		GameObject go				= (GameObject)Instantiate(prefab);
		UITabButton tabButton		= go.GetComponent<UITabButton>();
		tabButton.TabId				= id;
		tabButton.IconName			= iconName;
		tabButton.Counter			= count.ToString();
		
		m_tabs.AddTab(tabButton);
	}
	
	private void OnTabSelected(string tabId)
	{
		// Tab ids are ECharacterClass names set in CreateTabs, so Enum.Parse matches them; any
		// other id but ALL would throw.
		ECharacterClass cs = (tabId == "ALL")?ECharacterClass.None:(ECharacterClass)Enum.Parse(typeof(ECharacterClass), tabId);
		foreach( Transform child in m_grid.transform )
		{
			// The empty-slot row has no VillagerSelectItem, so it is hidden on every tab.
			VillagerSelectItem child_vsi = child.GetComponent<VillagerSelectItem>();
			
			// if not empty vill, visibile flag is up if we want all (input none)
			// or we want the particular class tab and he's trained
			bool visible = child_vsi != null && child_vsi.Character.IsInTree() && 
				(cs == ECharacterClass.None || child_vsi.Character.GetCharacterClassType() == cs);
			
			child.gameObject.SetActive( visible );
		}
		
		m_grid.Reposition();
		m_draggablePanel.ResetPosition();
	}
	private void OnVillagerSelected(Character c, VillagerSelectItem itemController)
	{
		// Clicks during an equip burst and its shrink animation are ignored until m_equipFx is
		// destroyed.
		if( m_equipFx != null )
			return;

		m_selectedItem = itemController;

		switch( m_context )
		{
		case ESelectionContext.Equip:
			if (m_equipFx != null)
			{
				return;
			}

			EquipmentItem currentPrimary	= c.CharacterData.GetPrimaryEquipment();
			EquipmentItem currentSecondary	= c.CharacterData.GetSecondaryEquipment();
			// Compares both equipped slots against the item's id, so clicking a character already
			// holding it does nothing.
			if ( ( currentPrimary != null && ( currentPrimary.id == m_invItems[0].m_itemData.id ) ) || 
			     ( currentSecondary != null && ( currentSecondary.id == m_invItems[0].m_itemData.id ) ) )
			{
				// Don't equip the same thing twice
				return;
			}

			InventoryItem itemToEquip		= m_invItems[0];

			// A Default-category item is never removed from m_invItems. Each equip instead gives
			// m_invItems[0] a new EquipmentItem built from its data, so the same entry can be
			// given to several characters.
			bool isDefaultItem				= (m_invItems[0].m_itemData.equipmentItemCategory == EEquipmentItemCategory.Default);

			if (isDefaultItem == true)
			{
				itemToEquip.m_itemData		= new EquipmentItem(m_invItems[0].m_itemData);
			}


			new CmdEquipCharacter { Character = c, Item = itemToEquip }.Execute();

			if (OnItemEquipped != null)
			{
				OnItemEquipped(itemToEquip);
			}

			itemController.UpdateItem(itemToEquip);

			m_equipFx					= Instantiate(m_equipFxPrefab) as GameObject;
			m_equipFx.transform.position= itemController.EquipFXAnchor.position;

			m_equippableCharactersCount--;
			
			if (isDefaultItem == false)
			{
				m_invItems.Remove(m_invItems[0]);
			}
	
			m_villagerItemsQueuedToDisappear.Enqueue(itemController);

			// Example: two items and three eligible characters. The first equip leaves one item
			// and two eligible, so WaitForEquipFX runs. The second leaves zero items, so
			// ExitAfterEquip runs. Default items only stop when the eligible count reaches zero.
			if ((!isDefaultItem && m_invItems.Count <= 0) || m_equippableCharactersCount <= 0)
			{
				// Invoke calls by method name after the burst's particle duration, so these method
				// names must not change.
				Invoke("ExitAfterEquip", m_equipFx.particleSystem.duration);
			}
			else
			{
				Invoke("WaitForEquipFX", m_equipFx.particleSystem.duration);
			}

			break;
			
		case ESelectionContext.MoveIn:
			MenuManager.Instance.Exit();
			new CmdMoveInCharacter { Character = c, House = DataObject as House }.Execute();
			break;
			
		case ESelectionContext.Train:
			// Retraining a character that already has a class asks for confirmation; an Untrained
			// one trains at once.
			if( c.GetCharacterClassType() != ECharacterClass.Untrained )
			{
				// Ask if they are sure
				ConfirmPopup.ShowDefaultPopup(StringLocalisation.Localise("STRING_CONFIRM"), StringLocalisation.Localise("STRING_BUTTON_WARNING"), StringLocalisation.Localise("STRING_ACADEMY_RETRAIN_WARNING"),
					(Confirm) =>{
						DoTrainCharacter( c );
						Confirm.Close();
					}, (Cancel) =>{
						Cancel.Close();
					}, false, true, false);
			}
			else
			{
				DoTrainCharacter( c );
			}
			break;
			
		case ESelectionContext.Search:
			MenuManager.Instance.Exit();
			new CmdSelectVillager { ForceRadialMenu = true, Character = c }.Execute();
			break;

		case ESelectionContext.SquadSelection:
			if (OnCharacterSelected != null)
			{
				OnCharacterSelected(c);
			}
			MenuManager.Instance.GoBack();
			break;
		}


		// Equip plays the burst instead of the click sound.
		if (m_context != ESelectionContext.Equip)
		{
			MonoSingleton<SFXPlayer>.Instance.PlaySFX(ESFXEvent.UIButtonClick);
		}
	}

	/// <summary>
	/// Reached only through the empty row's UIButtonMessage, and it does something only in
	/// SquadSelection.
	/// </summary>
	private void OnEmptyVillagerSelect()
	{
		if (m_context == ESelectionContext.SquadSelection)
		{
			if (OnCharacterSelected != null)
			{
				OnCharacterSelected(null);
			}
			MenuManager.Instance.GoBack();
		}
	}
	
	private void DoTrainCharacter(Character c)
	{
		MenuManager.Instance.Exit();
		new CmdTrainCharacter { Character = c, TrainingBuilding = DataObject as CraftBuilding }.Execute();
	}

	/// <summary>
	/// Hides the queued row at once, with no shrink animation, and resets its TweenScale so the row
	/// starts from its reset state when it is shown again. Then it clears the burst and goes back.
	/// </summary>
	private void ExitAfterEquip()
	{
		if (m_villagerItemsQueuedToDisappear.Count > 0)
		{
			VillagerSelectItem item		= m_villagerItemsQueuedToDisappear.Dequeue();
			TweenScale scale			= item.gameObject.GetComponent<TweenScale>();
			scale.Reset();
			item.gameObject.SetActive(false);
		}

		Destroy(m_equipFx);
		m_equipFx						= null;
		MenuManager.Instance.GoBack();
	}

	/// <summary>
	/// Peek, not Dequeue: the row stays queued until OnDisappearAnimationFinished removes it.
	/// Enabling the tween starts the shrink, and the callback waits its duration plus 0.1 seconds.
	/// </summary>
	private void WaitForEquipFX()
	{
		if (m_villagerItemsQueuedToDisappear.Count > 0)
		{
			VillagerSelectItem item		= m_villagerItemsQueuedToDisappear.Peek();
			TweenScale scale			= item.gameObject.GetComponent<TweenScale>();
			scale.enabled				= true;

			Invoke("OnDisappearAnimationFinished", scale.duration+0.1f);
		}
	}

	/// <summary>
	/// Destroying m_equipFx last re-enables clicks only after the row is hidden and the grid has
	/// closed the gap.
	/// </summary>
	private void OnDisappearAnimationFinished()
	{
		VillagerSelectItem item			= m_villagerItemsQueuedToDisappear.Dequeue();
		TweenScale scale				= item.gameObject.GetComponent<TweenScale>();
		scale.Reset();
		item.gameObject.SetActive(false);

		m_grid.Reposition();
		m_draggablePanel.ResetPosition();

		Destroy(m_equipFx);
		m_equipFx						= null;
	}

	/// <summary>
	/// m_selectedItem is set only by a row click in OnVillagerSelected.
	/// </summary>
	private void OnInventoryItemRemoved( InventoryItem item )
	{
		m_selectedItem.UpdateItem(item);
	}


	private List<Character> GetVillagersForCombat()
	{
		SquadSlot s = (DataObject as SquadSlot);

		List<Character> list;
		if (s.IsHero)
		{
			// A required hero slot limits the list to its class; otherwise None is passed.
			ECharacterClass heroType = (s.IsSlotRequired) ? s.SlotType : ECharacterClass.None;
			list = MonoSingleton<App>.Instance.ArmyManager.GetUnusedHeros(heroType);
		}
		else
		{
			list = MonoSingleton<App>.Instance.ArmyManager.GetUnusedFollowersOfType(s.SlotType);
		}
		return list;
	}

	/// <summary>
	/// The blacklist starts with Untrained and gains the class taught by the first item of each
	/// non-empty item type whose enum name starts with Training. It is passed with the current
	/// training class to ListCharactersTrainableAs.
	/// </summary>
	private List<Character> GetTrainableVillagers()
	{
		List<Character> characters					= new List<Character>();

		TrainingBuilding trainingb					= DataObject as TrainingBuilding;
		Dictionary<EItemType, List<GameItem> > d	= MonoSingleton<App>.Instance.GameDB.ListCraftableItems(trainingb.Desc);
		List<ECharacterClass> blacklist				= new List<ECharacterClass>();
		blacklist.Add(ECharacterClass.Untrained);

		//get list of training items we can make with this building
		foreach (EItemType itemEnum in Enum.GetValues(typeof(EItemType)))
		{
			if ( Enum.GetName(typeof(EItemType), itemEnum).StartsWith("Training") 
			     && d.ContainsKey(itemEnum) && d[itemEnum].Count > 0)
			{//this is a training item
				TrainingItem ti = d[itemEnum][0] as TrainingItem;
				blacklist.Add(ti.characterClass);
			}
		}
		characters									= MonoSingleton<App>.Instance.CharacterManager.ListCharactersTrainableAs(trainingb.CurrentTraining.characterClass, blacklist);

		return characters;
	}
	#endregion

	#region Sort
	private void SortVillagerSelectItems(List<Character> characterList, Comparison<VillagerSelectItem> comp)
	{
		SortVillagerSelectItems(characterList, comp, false);
	}

	/// <summary>
	/// Every grid child is detached: rows are shown only if their character is in characterList,
	/// sorted, then reattached in that order with the empty row last. Because reattaching appends,
	/// child order equals sorted order.
	/// </summary>
	private void SortVillagerSelectItems(List<Character> characterList, Comparison<VillagerSelectItem> comp, bool useUtilSort)
	{
		m_characterItems.Clear();
		Transform emptyVillagerItem = null;
		while (m_grid.transform.childCount > 0)
		{
			Transform kid = m_grid.transform.GetChild(0);

			VillagerSelectItem vsi = kid.GetComponent<VillagerSelectItem>();
			
			if (vsi == null)
			{
				emptyVillagerItem = kid;
			}
			else
			{
				// Items are never destroyed here. Those not in the current candidate list are only
				// hidden, so each context reuses the items made in OnMenuLoaded.
				bool active = characterList.Contains(vsi.Character);
				vsi.gameObject.SetActive(active);
				m_characterItems.Add(vsi);
			}
			
			kid.parent = null;
		}
		
		if (useUtilSort)
		{
			ObjectUtility.BubbleSort(m_characterItems, comp);
		}
		else
		{
			m_characterItems.Sort(comp);
		}

		for (int i = 0; i < m_characterItems.Count; ++i)
		{
			m_characterItems[i].transform.parent = m_grid.transform;
		}

		if (emptyVillagerItem != null)
		{
			emptyVillagerItem.transform.parent = m_grid.transform;
		}
	}

	/// <summary>
	/// Inactive rows sort after active ones; this overload then orders the characters.
	/// </summary>
	private int DefaultSort(VillagerSelectItem a, VillagerSelectItem b)
	{
		if (!a.gameObject.activeInHierarchy)
		{
			return 1;
		}
		else if (!b.gameObject.activeInHierarchy)
		{
			return -1;
		}
		return DefaultSort(a.Character, b.Character);
	}
	
	/// <summary>
	/// Higher level comes first; at equal level, heroes come before non-heroes; null characters
	/// come last. For example, a level 5 villager precedes a level 3 hero, and a level 4 hero
	/// precedes a level 4 villager.
	/// </summary>
	private int DefaultSort(Character p1, Character p2)
	{
		if (p1 == null)
			return 1;
		if (p2 == null)
			return -1;
	
		if (p1.CharacterData.Level > p2.CharacterData.Level)
			return -1;
		if (p1.CharacterData.Level < p2.CharacterData.Level)
			return 1;
		
		if( p1.IsHero() && p2.IsHero() )
		{
			return 0;
		} else if( p1.IsHero() )
		{
			return -1;
		} else if( p2.IsHero() )
		{
			return 1;
		}
		else
			return 0;
	}

	/// <summary>
	/// Untrained characters come first, then lower level before higher, which is the opposite of
	/// DefaultSort. For example, Untrained level 6 precedes trained level 2, which precedes trained
	/// level 4.
	/// </summary>
	private int UntrainedSort(VillagerSelectItem a, VillagerSelectItem b)
	{
		if (!a.gameObject.activeInHierarchy)
		{
			return 1;
		}
		else if (!b.gameObject.activeInHierarchy)
		{
			return -1;
		}

		Character char1 = a.Character;
		Character char2 = b.Character;

		if (char1 == char2)
			return 0;

		if (char1 == null)
			return 1;
		if (char2 == null)
			return -1;

		if (char1.GetCharacterClassType() == ECharacterClass.Untrained)
			return -1;
		if (char2.GetCharacterClassType() == ECharacterClass.Untrained)
			return 1;

		if (char1.CharacterData.Level > char2.CharacterData.Level)
			return 1;
		if (char1.CharacterData.Level < char2.CharacterData.Level)
			return -1;
		
		return 0;
	}

	/// <summary>
	/// MostBeneficialTo picks the winner, and a result matching neither character falls back to
	/// DefaultSort. With an empty item list every row is hidden, so the early returns keep
	/// m_invItems[0] from being read.
	/// </summary>
	private int SortByWhoWouldBenefitTheMost(VillagerSelectItem a, VillagerSelectItem b)
	{
		if (!a.gameObject.activeInHierarchy)
		{
			return 1;
		}
		else if (!b.gameObject.activeInHierarchy)
		{
			return -1;
		}

		Character char1 = a.Character;
		Character char2 = b.Character;

		Character whoWillGetItem = m_invItems[0].m_itemData.MostBeneficialTo(char1, char2);

		if (whoWillGetItem == char1)
		{
			return -1;
		}
		else if (whoWillGetItem == char2)
		{
			return 1;
		}

		return DefaultSort(char1, char2);
	}
	
	/// <summary>
	/// Hidden rows go last; ArmyManager.SortChars orders the visible rows.
	/// </summary>
	private int SortCombatChars(VillagerSelectItem a, VillagerSelectItem b)
	{
		if (!a.gameObject.activeInHierarchy)
		{
			return 1;
		}
		else if (!b.gameObject.activeInHierarchy)
		{
			return -1;
		}
		return ArmyManager.SortChars(a.Character, b.Character);
	}
	#endregion
}
