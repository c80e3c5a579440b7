/*
 * Drives an upgrade panel for the building passed in as DataObject. On open, it fills the title,
 * currency icon and instant-upgrade price, and decides whether the instant button shows. Each
 * frame, Update re-reads the building's upgrade data to refresh costs, colours, time and the
 * button's action, switching to a hurry dialog when no builder is free. The upgrade path first
 * asks for confirmation if resources or rent would overflow. It then either upgrades, opens the
 * purchase menu, or offers a gold exchange. A finished upgrade clears mEntity, which stops the
 * per-frame refresh.
 */
using UnityEngine;

public class UpgradeMainContent : PanelContent
{
    public UILabel labelTitle;
    public UILabel labelUpgradeCost;
    public UILabel labelUpgradeWoodCost;
    public UILabel labelTimeUntilCompletion;
    public UILabel labelErrorText;
    public ActionButton upgradeButton;
    public UISprite currencySprite;
    public UILabel labelUpgradeStoneCost;
    public UISprite stoneIcon;
    public ActionButton instantButton;
    public UILabel labelInstant;
    /// <summary>
    /// The upgrade button sits at the right anchor when the instant button is beside it, and at the
    /// centre anchor when it is alone.
    /// </summary>
    public Transform actionButtonAnchorRight;
    public Transform actionButtonAnchorCenter;

    /// <summary>
    /// Building being upgraded. It is set on open and cleared by ProcessUpgradeAction, and Update
    /// does nothing while it is null.
    /// </summary>
    private Building mEntity;
    /// <summary>
    /// Filled each frame by RetrieveUpgradeData and shown in the time label.
    /// </summary>
    private float mMinutsToUpgrade;
    /// <summary>
    /// Remembers whether the pending overflow confirmation was for an instant upgrade, because the
    /// confirm callbacks receive only the popup.
    /// </summary>
    private bool m_instantUpgrade = false;

    protected override bool OnMenuLoaded()
    {
        return false;
    }

    protected override bool OnMenuClosed()
    {
        return false;
    }

    protected override void OnMenuOpened()
    {
        // DataObject must be a Building; otherwise the cast yields null and the next line throws.
        mEntity = DataObject as Building;

        labelTitle.text = string.Format(StringLocalisation.Localise("STRING_UPGRADE_TO_LEVEL"), mEntity.GetNextUpgradeLevel());

        // Any cost type other than Silver shows the amber sprite.
        if (mEntity.Desc.UpgradesTo.CostType == Currencies.Type.Silver)
            currencySprite.spriteName = "ui_map_miss_silver";
        else
            currencySprite.spriteName = "ui_map_miss_amber";

        Menu.UpdateInfoPanelContent();
        InfoPanel.ShowContent();

        BuildingDescription upgradedDesc = mEntity.Desc.UpgradesTo;
        // The instant price is computed from the next level's gold, wood, stone and build time.
        // PerformInstantUpgrade and PerformUpgrade compute it the same way, so the label matches
        // the affordability check.
        int cutValue = App.Instance.GameDB.InstantUpgradePrice(upgradedDesc.BuildCost, upgradedDesc.WoodCost, upgradedDesc.StoneCost, upgradedDesc.BuildTime);
        labelInstant.text = string.Format(StringLocalisation.Localise("STRING_GUI_RADIAL_INSTANT"), cutValue);

        // The instant button shows only when the next level has a build time and either no quest
        // mission is active or its MissionID is above 7. For example, quest mission 5 hides it,
        // and a zero build time hides it in every case.
        bool showInstant = !Mathf.Approximately(upgradedDesc.BuildTime, 0) && (App.Instance.MissionManager.CurrentQuestMission == null || App.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID > 7);
        instantButton.gameObject.SetActive(showInstant);
        upgradeButton.transform.localPosition = showInstant ? actionButtonAnchorRight.transform.localPosition : actionButtonAnchorCenter.transform.localPosition;
    }

    /// <summary>
    /// Offers to hurry the building nearest to completion. The tip ID uses the next yard level: a
    /// yard at level 2 gives ExtraBuilderTip3. When no building is found, TriggerTip is never
    /// called. The popup shows here only if TriggerTip returns false; otherwise it is left to
    /// onSpendingTipCancelCallback.
    /// </summary>
    public void OnShowHurryDialog()
    {
        Building b = TreeManager.Instance.BuildingGraph.GetUnderConstructionBuildingNearestToCompletion();
        string spendingTipStringID = "ExtraBuilderTip" + (TreeManager.Instance.BuildingGraph.BuildersYard.Desc.UpgradeLevel + 1);
        if (b != null && !TreeManager.Instance.SpendingTipsManager.TriggerTip(spendingTipStringID, null, onSpendingTipCancelCallback, false))
        {
            ConfirmPopup.ShowBuildersBusyPopup(b, OnHurryBuildingConfirm, StringLocalisation.Localise("STRING_BUILDERS_BUSY_TITLE"));
            // The camera zooms to a point raised above the building by
            // kHurryVerticalOffsetForBuilding, which keeps the popup offset from it.
            Camera.main.GetComponent<TreeCamera>().ZoomIn(b.UnityObject.transform.position + new Vector3(0, ConfirmPopup.kHurryVerticalOffsetForBuilding, 0));
        }
    }

    private void onSpendingTipCancelCallback()
    {
        // The building is looked up again instead of reused, so the popup reflects the state when
        // the tip is dismissed; nothing is shown if none is under construction.
        Building b = TreeManager.Instance.BuildingGraph.GetUnderConstructionBuildingNearestToCompletion();
        if (b != null)
        {
            ConfirmPopup.ShowBuildersBusyPopup(b, OnHurryBuildingConfirm, StringLocalisation.Localise("STRING_BUILDERS_BUSY_TITLE"));
            Camera.main.GetComponent<TreeCamera>().ZoomIn(b.UnityObject.transform.position + new Vector3(0, ConfirmPopup.kHurryVerticalOffsetForBuilding, 0));
        }
    }

    public void OnHurryBuildingConfirm(ConfirmPopup confirmPopup)
    {
        // The remaining work time is converted to amber. The building is hurried only if the
        // player can afford that amount; otherwise the purchase menu opens and this popup is left
        // open.
        float remainingTime =
            confirmPopup.buildersBusyContentInstance.HurryBuilding.GetBuildingWorkRemainingTime();

        var totalTimeToFinish = App.Instance.GameDB.ConvertMinutesToAmber(remainingTime);

        if (App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, totalTimeToFinish))
        {
            new CmdHurryBuilding
            {
                Building = confirmPopup.buildersBusyContentInstance.HurryBuilding
            }.Execute();

            ConfirmPopup.ActivePopup.Close();
            MenuManager.Instance.UnFreeze();
        }
        else
        {
            MenuManager.Instance.OpenIAPMenu(confirmPopup.buildersBusyContentInstance.HurryBuilding.UnityObject, Currencies.ExpenditureContext.TimeSkipUpgrade, true);
        }
    }

    /// <summary>
    /// Turns off the fame badge that UpdateUpgradeData may have switched on, since nothing else
    /// here turns it off.
    /// </summary>
    private void OnDisable()
    {
        InfoPanel.EnableFameBadge = false;
    }

    private void Update()
    {
        if (mEntity == null)
        {
            return;
        }
        UpdateUpgradeData();
    }

    private void UpdateUpgradeData()
    {
        bool blockedUpgrade;
        string blockedReason;
        Currencies.Type costType;
        Building.BuildingFailType failType;
        int cost, woodCost, stoneCost, famePoints;

        // All upgrade figures are fetched again every frame, so the labels follow changes in the
        // player's currencies and builders while the panel is open.
        mEntity.RetrieveUpgradeData(out cost, out woodCost, out stoneCost, out costType, out blockedUpgrade, out failType, out mMinutsToUpgrade, out blockedReason, out famePoints);

        labelErrorText.text = blockedReason;

        bool greyOut = false;

        // A blocked upgrade greys out both buttons and leaves the button's action as it was.
        // Otherwise, a missing builder together with a positive Desc.BuildTime on the current
        // building swaps the action to OnShowHurryDialog, and any other state restores the default
        // action.
        if (blockedUpgrade)
        {
            greyOut = true;
        }
        else if ((failType & Building.BuildingFailType.NoBuilder) != 0 && mEntity.Desc.BuildTime > 0)
        {
            upgradeButton.SetAction("OnShowHurryDialog");
        }
        else
        {
            upgradeButton.RestoreDefaultAction();
        }

        // activeInHierarchy reflects the choice made in OnMenuOpened, so a hidden instant button
        // is left untouched.
        if (instantButton.gameObject.activeInHierarchy)
        {
            instantButton.Greyout(greyOut);
        }

        upgradeButton.Greyout(greyOut);

        // failType is a bit mask and each label checks only its own flag, so several costs can be
        // red at once, for example with CantAfford and NotEnoughWood both set.
        labelUpgradeCost.color = ((failType & Building.BuildingFailType.CantAfford) == 0) ? Color.white : Color.red;
        labelUpgradeCost.text = cost.ToString();

        labelUpgradeWoodCost.color = ((failType & Building.BuildingFailType.NotEnoughWood) == 0) ? Color.white : Color.red;
        labelUpgradeWoodCost.text = woodCost.ToString();

        // For a zero stone cost the label keeps its old text and colour, but it is hidden further
        // below.
        if (stoneCost > 0)
        {
            labelUpgradeStoneCost.color = ((failType & Building.BuildingFailType.NotEnoughStone) == 0) ? Color.white : Color.red;
            labelUpgradeStoneCost.text = stoneCost.ToString();
        }
        labelTimeUntilCompletion.text = TimeString.GetFormatedTimeString(mMinutsToUpgrade, "STRING_INMINENT");
        // The badge is switched on for positive fame points but never switched off here; OnDisable
        // does that.
        if (famePoints > 0)
        {
            InfoPanel.FamePoints = famePoints;
            InfoPanel.EnableFameBadge = true;
        }

        labelUpgradeStoneCost.gameObject.SetActive(stoneCost > 0);
        stoneIcon.gameObject.SetActive(stoneCost > 0);
    }

    private void OnConfirmFoodBuildingUpgrade(ConfirmPopup popup)
    {
        // Runs on confirming the overflow warning. It consumes the overflow, then retries the
        // upgrade using the instant choice saved in m_instantUpgrade.
        popup.Close();
        MenuManager.Instance.UnFreeze();
        ((mEntity as ResourceProductionBuilding)).ConsumeResourceOverflow();
        PerformUpgrade(m_instantUpgrade);
    }

    private void OnConfirmResidentialBuildingUpgrade(ConfirmPopup popup)
    {
        popup.Close();
        MenuManager.Instance.UnFreeze();
        ((mEntity as House)).ConsumeRentOverflow();
        PerformUpgrade(m_instantUpgrade);
    }

    private void OnCancelPopup(ConfirmPopup popup)
    {
        popup.Close();
        MenuManager.Instance.UnFreeze();
    }

    /// <summary>
    /// Freezes the menu and asks for confirmation, showing the building's name and instant price.
    /// Both the confirm and cancel callbacks close the popup and unfreeze the menu.
    /// </summary>
    private void PerformInstantUpgrade()
    {
        BuildingDescription upgradedDesc = mEntity.Desc.UpgradesTo;
        int cutValue = App.Instance.GameDB.InstantUpgradePrice(upgradedDesc.BuildCost, upgradedDesc.WoodCost, upgradedDesc.StoneCost, upgradedDesc.BuildTime);
        string body = StringLocalisation.Localise("STRING_UPGRADE_INSTANT_BODY");
        body = string.Format(body, StringLocalisation.Localise(mEntity.Desc.NameStringLookup), cutValue.ToString());
        MenuManager.Instance.Freeze();
        ConfirmPopup.ShowDefaultPopup(StringLocalisation.Localise("STRING_OK"),
            StringLocalisation.Localise("STRING_UPGRADE_INSTANT_TITLE"),
            body,
            OnConfirmInstantUpgrade,
            OnCancelPopup,
            false,
            false,
            false);
    }

    private void OnConfirmInstantUpgrade(ConfirmPopup popup)
    {
        popup.Close();
        MenuManager.Instance.UnFreeze();
        // PerformUpgrade re-runs the overflow check and the amber affordability check before
        // anything is spent.
        PerformUpgrade(true);
    }

    private void PerformUpgrade()
    {
        PerformUpgrade(false);
    }

    /// <summary>
    /// The steps run in order: overflow warning, then the instant amber check, then the upgrade or
    /// a failure response. Each of the first two can stop the method early.
    /// </summary>
    private void PerformUpgrade(bool instant)
    {
        Building building = mEntity;
        Building.BuildingFailType failType = building.CheckUpgradePossible();
        bool isResourceBuilding = building is ResourceProductionBuilding;
        bool isResidentialBuilding = building is House;

        if (isResourceBuilding || isResidentialBuilding)
        {
            ResourceProductionBuilding resourceBuilding = (building as ResourceProductionBuilding);
            House residentialBuilding = (building as House);
            // && binds tighter than ||, so this is true when a resource building has resource
            // overflow or a house has rent overflow.
            if (resourceBuilding != null && resourceBuilding.HasResourceOverflow || residentialBuilding != null && residentialBuilding.HasRentOverFlow)
            {
                string id = string.Empty;
                // Only these four categories choose a warning text.
                switch (building.Desc.Category)
                {
                    case BuildingCategory.FoodProduction:
                        id = "STRING_STOREHOUSE_WARNING_LOOSING_FOOD";
                        break;
                    case BuildingCategory.WoodProduction:
                        id = "STRING_STOREHOUSE_WARNING_LOOSING_WOOD";
                        break;
                    case BuildingCategory.StoneProduction:
                        id = "STRING_STOREHOUSE_WARNING_LOOSING_STONE";
                        break;
                    case BuildingCategory.Home:
                        id = "STRING_STOREHOUSE_WARNING_LOOSING_SILVER";
                        break;
                }

                // The callback gets only the popup, so the instant flag is stored here. Confirming
                // then consumes the overflow and calls PerformUpgrade again with the stored flag.
                m_instantUpgrade = instant;
                MenuManager.Instance.Freeze();
                // Houses get the rent callback by default, and a resource production building
                // replaces it with the resource callback.
                System.Action<ConfirmPopup> confirmCallBack = OnConfirmResidentialBuildingUpgrade;                
                if (isResourceBuilding)
                {
                    confirmCallBack = OnConfirmFoodBuildingUpgrade;
                }
                ConfirmPopup.ShowDefaultPopup(
                                StringLocalisation.Localise("STRING_OK"),
                                StringLocalisation.Localise("STRING_BUTTON_WARNING"),
                                StringLocalisation.Localise(id),
                                confirmCallBack,
                                OnCancelPopup,
                                false,
                                false,
                                false);

                return;
            }
        }

        // For a normal upgrade, only NoProblem allows it. For an instant upgrade, this result is
        // replaced by the amber affordability check alone, so other fail flags such as NoBuilder
        // do not stop it.
        bool canUpgrade = failType == Building.BuildingFailType.NoProblem;

        if (instant)
        {
            BuildingDescription upgradedDesc = building.Desc.UpgradesTo;
            int cutValue = App.Instance.GameDB.InstantUpgradePrice(upgradedDesc.BuildCost, upgradedDesc.WoodCost, upgradedDesc.StoneCost, upgradedDesc.BuildTime);

            canUpgrade = App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, cutValue);

            if (!canUpgrade)
            {
                MenuManager.Instance.OpenIAPMenu(building.UnityObject, Currencies.ExpenditureContext.BuildingUpgrade, true);
                return;
            }
        }

        if (canUpgrade)
        {
            // After the command, the menu exits and the building is selected again.
            ProcessUpgradeAction(building, instant);

            MenuManager.Instance.Exit();
            new CmdSelectBuilding()
            {
                Building = building
            }.Execute();
        }
        else
        {
            // NoBuilder is tested first, so when it is set together with a resource shortage, only
            // the builders message is shown.
            if ((failType & Building.BuildingFailType.NoBuilder) != 0)
            {
                InfoPanel.SetPortraitId(InfoBoxContentFactory.GetPortraitSpriteName(npcPortraits.GenericBuilder));
                InfoPanel.SetContent("STRING_BUILDERS_YARD_NOBUILDERS");
                InfoPanel.ShowContent();
            }
            else if ((failType & (Building.BuildingFailType.CantAfford | Building.BuildingFailType.NotEnoughWood | Building.BuildingFailType.NotEnoughStone)) != 0)
            {
                // A builders yard goes straight to the purchase menu; other buildings are offered
                // a gold exchange.
                if (building is BuildersYard)
                {
                    MenuManager.Instance.OpenIAPMenu(building.UnityObject, Currencies.ExpenditureContext.BuildingUpgrade, true);
                }
                else
                {
                    var upgradeDescription = building.Desc.UpgradesTo;
                    int goldCost = 0, woodCost = 0, stoneCost = 0;
                    // GetRequiredGoldToBuy fills in the per-resource amounts shown in the popup
                    // and returns the total. The callback checks that total against the amber
                    // balance.
                    int requiredGold = App.Instance.LRPlayer.Currencies.GetRequiredGoldToBuy(upgradeDescription.BuildCost, upgradeDescription.WoodCost, upgradeDescription.StoneCost, out goldCost, out woodCost, out stoneCost);

                    // popup is declared before it is assigned, so the lambda can close the very
                    // popup it belongs to.
                    ConfirmPopup popup = null;
                    popup = ConfirmPopup.ShowGoldExchangePopup(goldCost, woodCost, stoneCost, requiredGold, _ =>
                    {
                        popup.Close();

                        if (App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, requiredGold))
                        {
                            // Mixed payment is allowed only around the upgrade command and
                            // switched off right after, so later spending is not affected.
                            App.Instance.LRPlayer.Currencies.AutorizeMixedPayment = true;

                            ProcessUpgradeAction(building, false);

                            MenuManager.Instance.Exit();

                            App.Instance.LRPlayer.Currencies.AutorizeMixedPayment = false;
                        }

                        else
                        {
                            // When the player cannot afford it, the menu is unfrozen before the
                            // purchase menu opens.
                            MenuManager.Instance.UnFreeze();

                            MenuManager.Instance.OpenIAPMenu(building.UnityObject,
                                Currencies.ExpenditureContext.BuildingUpgrade, true);
                        }
                    }
                    );
                }
            }
        }

    }
    private void ProcessUpgradeAction(Building building, bool instant)
    {
        new CmdUpgradeBuilding
        {
            Building = building, 
            Instant = instant
        }.Execute();

        // Clearing mEntity stops Update from refreshing the panel for the building that was just
        // upgraded.
        mEntity = null;
    }
}
