/*
 * Lists the hero's special powers in a single hidden tab, marking each as locked, buyable or
 * equipped and letting the player equip one or buy it with Amber. On open, while the app is on the
 * map, it records the special-power reward of the selected level's mission so that power's action
 * is disabled. It then rebuilds the grid, selects the equipped power and remembers its ID. Equip
 * and buy events are subscribed between open and close, and each change rebuilds the whole grid.
 * On exit an analytics call fires if the equipped power differs from the one remembered on open.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SpecialPowersPanelContent : GridPanelContent 
{
    private string m_currentMissionSpecialReward = string.Empty;
    private Character m_hero = null;
    private string m_defaultPowerId = null;
    [SerializeField]
    private GameObject m_infoPanelPowerContentPrefab = null;

    public SpecialPowersPanelContent()
    {

    }

    protected override bool OnMenuLoaded()
    {
        base.OnMenuLoaded();
        SetTitleVisible(false);
        // Always returns false, ignoring the base result.
        return false;
    }

    protected override void OnMenuOpened()
    { 
        // Reset on every open so a reward from an earlier map selection cannot disable a power
        // now.
        m_currentMissionSpecialReward = string.Empty;
        //Getting the current special reward
        if(App.Instance.IsInState("Map"))
        {
            LevelMarker selectedLevel = MapController.GetInstance().SelectedLevel;
            Mission levelMission = App.Instance.MissionManager.GetMissionAtMapLocation(selectedLevel.GetMapLocation().id);
            if (levelMission.Reward.type == RewardType.SpecialPower)
            {
                m_currentMissionSpecialReward = levelMission.Reward.rewardID;
            }
        }

        Character character = DataObject as Character;
        if (character != m_hero)
        {
            m_hero = character;
        }

        // m_hero is set before RefreshView because UpdateItem reads it for each entry.
        base.OnMenuOpened();
        SpecialPowerItemController.OnEquipPowerEvent += OnEquipPowerEventHandler;
        SpecialPowerItemController.OnBuyPowerEvent += OnBuyPowerEvent;
        RefreshView();

        List<GridItem> items = m_tabPanel.GetItemsList<GridItem>("uniqueId");
        // Matches by powerName. If no entry matches, nothing is selected and m_defaultPowerId
        // keeps its previous value.
        GridItem item = items.Find(x => x.m_itemName == m_hero.CharacterData.CurrentSpecialPower.powerName);
        if(item != null)
        {
            item.SelectItem();
            m_defaultPowerId = item.GetComponent<SpecialPowerItemController>().Data.SwrveID;
        }

        InfoPanel.HidePortrait();
    }

    protected override bool OnMenuClosed()
    {
        SpecialPowerItemController.OnEquipPowerEvent -= OnEquipPowerEventHandler;
        SpecialPowerItemController.OnBuyPowerEvent -= OnBuyPowerEvent;
        return base.OnMenuClosed();
    }

    protected override void OnMenuExit()
    {
        // Compares against the ID captured on open, so equipping another power and switching back
        // within one visit sends no event.
        if(m_hero.CharacterData.CurrentSpecialPower.SwrveID != m_defaultPowerId)
        {
            LittleRaidersAnalytics.Instance.LR_SpecialMoveChanged(m_hero.CharacterData.Data.charId, 
                                                                 m_hero.CharacterData.CurrentSpecialPower.SwrveID);
        }

        base.OnMenuExit();
        if (App.Instance.IsInState("Map"))
        {
            InfoPanel.Hide();
        }
    }

    protected override void ShowSelectedItemInfo(GameObject item)
    {
        base.ShowSelectedItemInfo(item);
        GameObject infoVisual = Instantiate(m_infoPanelPowerContentPrefab) as GameObject;
        InfoPanel.SetContent(infoVisual);        
        SpecialPowerItemController gridItem = item.GetComponent<SpecialPowerItemController>();
        SpecialPowerInfoContent controller = infoVisual.GetComponent<SpecialPowerInfoContent>();
        controller.Feed(gridItem.Data, m_hero);
    }

    protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab)
    {
        // Only the hidden tab is created here; RefreshView builds the entries on each open.
        GameObject buttonGO = Instantiate(tabButtonPrefab) as GameObject;
        UITabButton button = buttonGO.GetComponent<UITabButton>();
        button.TabId = "uniqueId";
        button.IconName = string.Empty;
        button.gameObject.SetActive(false);
        m_tabPanel.AddTab(button);
    }

    /// <summary>
    /// Rebuilds the page from scratch. Ids with no power description are dropped, the tab is
    /// cleared, and one entry per remaining power is added in the order of the hero's list.
    /// </summary>
    protected void RefreshView()
    {
        //Get list of unlocked powers
        List<PowerDescription> unlockPowers = new List<PowerDescription>();
        foreach(string powerId in m_hero.CharacterData.Data.SpecialPowers)
        {
            PowerDescription power = App.Instance.GameDB.QueryPowerDescription(powerId);
            if(power != null)
            {
                unlockPowers.Add(power);
            }
        }
        m_tabPanel.ClearTab("uniqueId");
        foreach(PowerDescription unlockPower in unlockPowers)
        {
            m_tabPanel.AddItem("uniqueId", CreateItem(m_tabPanelItemPrefab, unlockPower));
        }
    }

    private GameObject CreateItem(GameObject itemPrefab, PowerDescription itemData)
    {
        
        GameObject item = Instantiate(itemPrefab) as GameObject;        
        item.SetActive(false);
        GridItem gridItem = item.GetComponent<GridItem>();
        gridItem.m_itemName = itemData.powerName;
        UpdateItem(item);
        return item;
    }

    /// <summary>
    /// Entry state comes from three checks. Locked means the inventory has no such power, buyable
    /// means its Amber price is above zero, and equipped means it is the hero's current power.
    /// Example: a locked power priced 50 always shows the unlock button with its disabled variant,
    /// while a locked power priced 0 shows as locked with the equip button.
    /// </summary>
    protected override void UpdateItem(GameObject item)
    {
        PowerDescription powerData = App.Instance.GameDB.QueryPowerDescription(item.GetComponent<GridItem>().m_itemName);
        bool isLocked = App.Instance.PlayerInventory.GetSpecialPower(powerData.powerName) == null;
        bool isEquiped = m_hero.CharacterData.CurrentSpecialPower.powerName == powerData.powerName;
        bool canBuyPower = powerData.buyAmber > 0;

        SpecialPowerItemController gridItem = item.GetComponent<SpecialPowerItemController>();
        gridItem.Setup(powerData, isLocked);
        gridItem.SetPowerActive(isEquiped);
        GridItem baseGridItem = item.GetComponent<GridItem>();
        baseGridItem.ActionButton = (isLocked && canBuyPower)  ? gridItem.UnlockButton : gridItem.EquipButton;
        baseGridItem.AlwaysShowActionButton = isLocked && canBuyPower;
        baseGridItem.DisabledActionButton = isLocked && canBuyPower ? gridItem.UnlockDisableButton : null;
        // The action is off for the equipped power and for the current mission's special reward,
        // even when owned.
        baseGridItem.ActionEnabled = !isEquiped && powerData.powerName != m_currentMissionSpecialReward;
        baseGridItem.IsSelectable = true;
        baseGridItem.ShowAsLocked = isLocked && !canBuyPower;
    }

    protected void OnEquipPowerEventHandler(SpecialPowerItemController equippedPower)
    {
        m_hero.CharacterData.CurrentSpecialPower = equippedPower.Data;
        RefreshView();
    }

    protected void OnBuyPowerEvent(SpecialPowerItemController specialPower)
    {
        // If the player cannot afford the price, the purchase menu opens instead of the confirm
        // popup.
        if (App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, specialPower.Data.buyAmber))
        {
            BuyPower(specialPower);
        }
        else
        {
            MenuManager.Instance.OpenIAPMenu(gameObject, Currencies.ExpenditureContext.SpecialPowerUnlock);
        }
    }

    /// <summary>
    /// Nothing is spent until the popup's confirm delegate runs. It spends the Amber, adds the
    /// power to the inventory, closes the popup and rebuilds the grid so the entry shows as
    /// unlocked.
    /// </summary>
    private void BuyPower(SpecialPowerItemController specialPower)
    {
        ConfirmPopup popup = ConfirmPopup.ShowDefaultOneButtonPopup(
            StringLocalisation.Localise("STRING_CONFIRM"),
            StringLocalisation.Localise("STRING_UNLOCK_SPECIALMOVE_TITLE"),
            string.Format(StringLocalisation.Localise("STRING_UNLOCK_SPECIALMOVE_DESC"), StringLocalisation.Localise(specialPower.Data.powerNameString)),
            delegate(ConfirmPopup confirmPopup)
            {
                App.Instance.LRPlayer.Currencies.SpendCurrency(Currencies.Type.Amber, specialPower.Data.buyAmber, Currencies.ExpenditureContext.SpecialPowerUnlock, specialPower.Data.powerName);
                App.Instance.PlayerInventory.AddSpecialPower(specialPower.Data.powerName);
                confirmPopup.Close();
                RefreshView();
            },
            null);

        popup.LoadingAnimActive = false;
    }
}
