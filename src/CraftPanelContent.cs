/*
 * Drives a crafting menu for a production building. It takes the building from the menu's data
 * object, either directly or from trading post data that wraps it. Every frame it keeps four queue
 * slots in step with the building's production queue, and it handles the hurry, collect and unlock
 * buttons raised by the slot control. Handlers are subscribed to the slot control in OnMenuOpened
 * and removed in OnMenuClosed. m_forceExit is shared between the button handlers and OnMenuClosed,
 * so leaving for the purchase menu skips the automatic return to building selection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class CraftPanelContent : GridPanelContent {
    /// <summary>
    /// Raised after a slot has been paid for, unlocked and the slot visuals refreshed.
    /// </summary>
    public System.Action OnSlotUnlocked;
    /// <summary>
    /// Raised first in OnMenuClosed, before the handlers are removed or the remembered item is
    /// cleared.
    /// </summary>
    public System.Action OnMenuClosing;
    [SerializeField]
    protected GameObject m_Queue;
    [SerializeField]
    private GameObject m_queueItemPrefab;
    [SerializeField]
    protected UILabel m_remainingProductionTimeLabel;

    protected CraftBuilding m_craftBuilding;
    /// <summary>
    /// The sole queue entry last seen in Update, kept so it can be offered for collection once the
    /// queue empties; cleared on close.
    /// </summary>
    protected GameItem m_lastItemInProduction;
    protected List<GameItem> m_CraftableItems = new List<GameItem>();

    /// <summary>
    /// Four queue slot objects, created once; locked slots are always the last
    /// lockedProductionSlots entries.
    /// </summary>
    private GameObject[] m_slots = new GameObject[4];
    protected TradingPostCraftData m_tradingPostCraftData;
    private UISlotControl m_slotControl;

    /// <summary>
    /// Set when leaving for the purchase menu or after the return to building selection has been
    /// triggered, so OnMenuClosed stops early; reset on each open.
    /// </summary>
    protected bool m_forceExit;

    protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab) {
        // Slots are built only on the first call; later calls, such as the one in OnMenuOpened
        // after the tabs are cleared, keep the existing slots.
        if (m_slotControl == null) {
            m_slotControl = (m_Queue.GetComponent( "UISlotControl" )) as UISlotControl;
            m_slotControl.Init();

            for (int i = 0; i < m_slots.Length; i++) {
                m_slots[i] = (GameObject)GameObject.Instantiate(m_queueItemPrefab);
                m_slotControl.AddSlot(m_slots[i]);
            }
        }
    }

    protected override void OnMenuOpened() {
        // The previous building tells the trading post path whether the tab content must be
        // rebuilt.
        CraftBuilding lastCraftBuilding = m_craftBuilding;
        if (this.DataObject is CraftBuilding) {
            m_craftBuilding = this.DataObject as CraftBuilding;
        } else {
            // Any data object that is not a CraftBuilding is read as trading post data holding the
            // building and the item to craft.
            m_tradingPostCraftData = this.DataObject as TradingPostCraftData;
            m_craftBuilding = m_tradingPostCraftData.craftBuilding as CraftBuilding;
        }
        m_forceExit = false;
        base.OnMenuOpened();

        // Removed again in OnMenuClosed; without that, each reopen would add another call per
        // click.
        m_slotControl.OnHurryItem += OnHurryItem;
        m_slotControl.OnUnlockSlot += OnUnlockSlot;
        SetTitleVisible(false);

        if (m_tradingPostCraftData != null) {
            // if it's the same building as last time just select the appropriate item, other wise reset the tabs to default and repopulate the tabs
            if (lastCraftBuilding != m_craftBuilding) {
                m_tabPanel.ResetToDefault();
                m_tabPanel.ResetGridPageContainerPositionToDefault();
                m_tabPanel.ClearAllTabs();
                m_CraftableItems.Clear();
                // Flattens the building's per-type craftable lists into one list, so it matches
                // the new building before the tabs are recreated.
                foreach (List<GameItem> items in m_craftBuilding.CraftableItems.Values) {
                    m_CraftableItems.AddRange(items.ToArray());
                }
                CreateTabPanelContent(m_tabPanelItemPrefab, m_tabButtonPrefab);
                UpdateUISlots();
                m_tabPanel.ResetToDefault();
            }
            // Runs whether or not the building changed, so the requested item is selected in both
            // cases.
            m_tabPanel.SelectItem(m_tradingPostCraftData.itemToCraft.id);
        }
    }

    /// <summary>
    /// Exact negation of the condition OnMenuClosed uses to return to building selection. Back
    /// exits when a top bar menu is pending, nothing is ready to collect, resources overflow, or
    /// neither building menu is active.
    /// </summary>
    public override bool ExitOnBack {
        get {
            return (MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.PendingTopBarMenu ||
                    !m_craftBuilding.IsAnythingReadyToCollect() ||
                     m_craftBuilding.HasResourceOverflow ||
                    (!MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eBuildingPrimaryMenu) &&
                     !MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eBuildingSecondaryMenu)));
        }
    }

    protected override bool OnMenuClosed() {
        if (OnMenuClosing != null) {
            OnMenuClosing();
        }
        m_slotControl.OnHurryItem -= OnHurryItem;
        m_slotControl.OnUnlockSlot -= OnUnlockSlot;

        m_lastItemInProduction = null;

        base.OnMenuClosed();

        // m_forceExit is set before MenuManager.Exit below, so any close caused by that call
        // returns here.
        if (m_forceExit) {
            return false;
        }

        // When something is ready to collect and a building menu is active, the menus are exited
        // and the building is selected again through CmdSelectBuilding.
        if (!MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.PendingTopBarMenu &&
            m_craftBuilding.IsAnythingReadyToCollect() &&
            !m_craftBuilding.HasResourceOverflow &&
            (MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eBuildingPrimaryMenu) ||
             MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eBuildingSecondaryMenu))) {
            m_lastItemInProduction = null;
            m_forceExit = true;

            MenuManager.Instance.Exit();

            CmdSelectBuilding cmd = new CmdSelectBuilding();
            cmd.Building = m_craftBuilding;
            cmd.Execute();
        }
        return base.OnMenuClosed();
    }

    protected override void OnMenuExit() {
        base.OnMenuExit();
        // Makes the next GridPanelContent.OnMenuLoaded call CreateTabPanelContent again, matching
        // the tabs cleared here.
        m_createTabPanelContent = true;
        m_tabPanel.ClearAllTabs();
    }

    protected override bool OnMenuLoaded() {
        if (this.DataObject is CraftBuilding) {
            m_craftBuilding = this.DataObject as CraftBuilding;
        } else {
            m_tradingPostCraftData = this.DataObject as TradingPostCraftData;
            m_craftBuilding = m_tradingPostCraftData.craftBuilding as CraftBuilding;
        }

        // Must be filled before base.OnMenuLoaded, which may call CreateTabPanelContent.
        // UpdateUISlots comes after it, because the slot objects are created there on first load.
        m_CraftableItems.Clear();
        foreach (List<GameItem> items in m_craftBuilding.CraftableItems.Values) {
            m_CraftableItems.AddRange(items.ToArray());
        }

        base.OnMenuLoaded();

        UpdateUISlots();
        return false;
    }

    protected abstract void EnableSelectedItemCraftButton(bool enable);

    /// <summary>
    /// Returning false stops Update from remembering the sole queued item, so no collect button is
    /// offered for it.
    /// </summary>
    protected virtual bool EnableLastProducedItemCollection() {
        return true;
    }

    protected virtual void Update() {
        bool canCraft = m_craftBuilding.CanCraftNewItem();
        EnableSelectedItemCraftButton(canCraft);

        List<CraftQueueItem> itemsInProduction = m_craftBuilding.GetItemsInProduction();
        // Only a single remaining entry is remembered, so the item kept is the last one in the
        // queue before it empties.
        if(itemsInProduction.Count == 1 && EnableLastProducedItemCollection()) {       
            m_lastItemInProduction = itemsInProduction[0].item;
        }

        // Every filled slot shows the remaining time of the item currently crafting, not its own.
        for (int i = 0; i < itemsInProduction.Count; ++i) {
            m_slotControl.GetSlotItem(i).SetUp(itemsInProduction[i].item);
            m_slotControl.GetSlotItem(i).SetRemainingProductionTime(m_craftBuilding.GetCurrentlyCraftingItemRemainingProductionTime());
        }

        // Example: with 2 items and 4 slots, slots 2 and 3 are cleared; with 0 items, slots 1 to 3
        // are cleared and slot 0 is handled below.
        for (int i = itemsInProduction.Count; i < m_slotControl.GetNumberOfSlots(); ++i) {
            if (i != 0) { //index 0 is the buzzing queue item, every other slot is the default empty queue item.
                m_slotControl.GetSlotItem(i).SetUp(null);
            }
        }

        if (itemsInProduction.Count == 0) {
            GameItem lastItem = null;
            // The remembered item is used only if the building still lists an item with the same
            // id under its type; otherwise null is passed on.
            if (m_lastItemInProduction != null  && m_craftBuilding.CraftableItems.ContainsKey(m_lastItemInProduction.type) &&
                m_craftBuilding.CraftableItems[m_lastItemInProduction.type].Find(x => x.id == m_lastItemInProduction.id) != null) {
                lastItem = m_lastItemInProduction;
            } 

            // Slot 0 becomes a collect button when the building holds a completed item for
            // lastItem, which may be null; otherwise it is emptied.
            if (m_craftBuilding.ContainCompletedItem(lastItem)) {
                (m_slotControl.GetSlotItem(0) as UISlotCurrentItem).SetupCollectButton(lastItem);
            } else {
                (m_slotControl.GetSlotItem(0) as UISlotCurrentItem).SetUp((GameItem)null);
            }
        }

        if (m_remainingProductionTimeLabel != null) {
            float remainingFoldingTime = m_craftBuilding.GetRemainingProductionTime();
            m_remainingProductionTimeLabel.text = TimeString.GetFormatedTimeString(remainingFoldingTime, "STRING_CRAFTINGQUEUE_EMPTY");
        }
    }

    /// <summary>
    /// Puts the spend-gold effect under the slot, one unit back on local z at unit scale, and
    /// destroys it after one second; a null slot plays nothing.
    /// </summary>
    protected void PlayMoneyFX(GameObject slotItem) {
        GameObject fxPrefab = FxManager.Instance.m_spendGoldFx;

        if (slotItem != null) {
            GameObject fx = (GameObject)GameObject.Instantiate(fxPrefab);
            fx.transform.parent = slotItem.transform;
            Vector3 position = Vector3.zero;
            position.z--;
            fx.transform.localPosition = position;
            fx.transform.localScale = Vector3.one;

            GameObject.Destroy(fx, 1f);
        }
    }

    /// <summary>
    /// Covers three cases. When the remembered item finished and the queue is empty outside the
    /// trading post flow, it returns to the building. When the building allows a hurry, it pays to
    /// hurry. Otherwise it opens the purchase menu. The craft button is refreshed afterwards in
    /// every case.
    /// </summary>
    private void OnHurryItem() {
        if (m_lastItemInProduction != null && m_craftBuilding.CraftQueue.Count == 0 &&  m_tradingPostCraftData == null) { //m_tradingPostCraftData is != null, when this menu is open as part of the trading post sequence, so we don't want it to close
            MenuManager.Instance.Exit();

            CmdSelectBuilding cmd = new CmdSelectBuilding();
            cmd.Building = m_craftBuilding;
            cmd.Execute();
        } else if(m_craftBuilding.CanHurryCurrentProductionItem()) {
            CmdHurryCrafting hurryCmd = new CmdHurryCrafting();
            hurryCmd.Building = m_craftBuilding;
            
            // Resource buildings always collect the hurried item at once; weapon buildings do so
            // only in the trading post flow; other categories keep the command's default.
            switch(m_craftBuilding.Desc.Category) {
            case BuildingCategory.WoodProduction:
            case BuildingCategory.StoneProduction:
            case BuildingCategory.FoodProduction:
                hurryCmd.CollectImmediate = true;
                break;
            case BuildingCategory.WeaponProduction:
                hurryCmd.CollectImmediate = m_tradingPostCraftData == null ? false : true;
                break;
            }
            
            hurryCmd.Execute();

            PlayMoneyFX(m_slotControl.m_currentItemOBJ);
        } else { // go to the IAPMenu to try and take advantage of our skip crafting offers
            // Stops OnMenuClosed from sending the player back to the building while the purchase
            // menu opens.
            m_forceExit = true;
            
            Currencies.ExpenditureContext context = Currencies.ExpenditureContext.Invalid;
            // Categories not listed keep the Invalid context.
            switch (m_craftBuilding.Desc.Category) {
            case BuildingCategory.FoodProduction:
                context = Currencies.ExpenditureContext.TimeSkipCraftingFood;
                break;
            case BuildingCategory.WoodProduction:
                context = Currencies.ExpenditureContext.TimeSkipCraftingWood;
                break;
            case BuildingCategory.StoneProduction:
                context = Currencies.ExpenditureContext.TimeSkipCraftingStone;
                break;
            case BuildingCategory.WeaponProduction:
                context = Currencies.ExpenditureContext.TimeSkipCraftingEquipment;
                break;
            }
            MenuManager.Instance.OpenIAPMenu(m_craftBuilding.UnityObject, context, true);
        }

        EnableSelectedItemCraftButton(m_craftBuilding.CanCraftNewItem());
    }

    private void OnUnlockSlot() {
        // Needs enough amber and at least one locked slot; otherwise the purchase menu opens for
        // the crafting slot context. The purchase index counts the slot being bought: with 4 total
        // and 2 locked it is 3.
        if (MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, m_craftBuilding.slotUnlockCost) && m_craftBuilding.lockedProductionSlots > 0) {
            // spend amber
            MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency(
                Currencies.Type.Amber, 
                m_craftBuilding.slotUnlockCost, 
                Currencies.ExpenditureContext.CraftingSlot, 
                m_craftBuilding.Desc.SwrveID,
                (m_craftBuilding.GetTotalProductionSlots() - m_craftBuilding.lockedProductionSlots + 1), // purchaseIndex
                -1, // startWaveIndex
                MonoSingleton<TreeManager>.Instance.SpendingTipsManager.HasTipBeenDisplayed(m_craftBuilding.Desc.Category == BuildingCategory.WeaponProduction ? "WeaponCraftTip" : "ResourceProductionTip"),
                0f // remainingCurrency
            );

            m_craftBuilding.UnlockProductionSlot();

            // Computed after unlocking, so it points at the slot just opened: 4 total with 2
            // locked before leaves 1 locked, giving 4 - 1 - 1 = 2, the third slot.
            int slotId = m_craftBuilding.GetTotalProductionSlots() - m_craftBuilding.lockedProductionSlots - 1;
            UISlotItem slot = m_slotControl.GetSlotItem(slotId);
            slot.SetLocked(false, 0);

            PlayMoneyFX(slot.gameObject);
            UpdateUISlots();
            if (OnSlotUnlocked != null) {
                OnSlotUnlocked();
            }
        } else {
            m_forceExit = true;
            MenuManager.Instance.OpenIAPMenu(m_craftBuilding.UnityObject, Currencies.ExpenditureContext.CraftingSlot, true);
        }
    }

    /// <summary>
    /// Only the first locked slot stays enabled to offer the unlock. Example: 4 slots with 2 locked
    /// leaves 0 and 1 open, 2 locked showing its cost, and 3 locked and disabled; with 0 locked
    /// every slot is open.
    /// </summary>
    private GameObject[] UpdateUISlots() {
        UISlotItem slot = null;
        bool firstLockedSlot = true;
        for (int i = 0; i < m_slots.Length; i++) {
            slot = m_slots[i].GetComponent(typeof(UISlotQueueItem)) as UISlotQueueItem;
            bool isLocked = (i >= m_slots.Length - m_craftBuilding.lockedProductionSlots);
            slot.SetLocked(isLocked, m_craftBuilding.slotUnlockCost);

            if (isLocked) {
                if (firstLockedSlot) {
                    firstLockedSlot = false;
                } else {
                    slot.Disable();
                }
            }
        }
        return m_slots;
    }

    /// <summary>
    /// Same slot that UpdateUISlots leaves enabled as the first locked one, or null when nothing is
    /// locked.
    /// </summary>
    public GameObject NextUnlockableSlot() {
        if (m_craftBuilding.lockedProductionSlots > 0) {
            int nextSlot = m_slots.Length - m_craftBuilding.lockedProductionSlots;
            return m_slots[nextSlot];
        }
        return null;
    }
}
