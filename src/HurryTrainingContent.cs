/*
 * Hurry panel for a training building. OnMenuLoaded fills the info panel with the trainee's
 * upgrade content, description and portrait. OnMenuOpened retitles the menu with the trainee's
 * name and target level, and OnMenuClosed restores the MenuData title. Update prices the remaining
 * training time in amber each frame, and PerformHurryTraining either exits and runs the hurry
 * command or opens the purchase menu.
 */
using UnityEngine;

/// <summary>
/// Handles the hurry of tarining tasks
/// </summary>
public class HurryTrainingContent : PanelContent
{
	public UILabel labelTitle;
	public UILabel labelSkipCost;
	public ActionButton hurryButton;

    TrainingBuilding mBuilding = null;
    bool mCanAffordHurry;
	

	void Update()
    {
        float remainingProductionTime = mBuilding.GetCurrentlyCraftingItemRemainingProductionTime();

        int skipCost = App.Instance.GameDB.ConvertMinutesToAmber(remainingProductionTime);

        mCanAffordHurry = App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, skipCost);

		labelSkipCost.color = mCanAffordHurry ? Color.white : Color.red;
        labelSkipCost.text = skipCost.ToString();
    }

	protected override bool OnMenuLoaded()
    {
        mBuilding = DataObject as TrainingBuilding;

        Character t = mBuilding.Trainee;

        // The class data comes from the current training's class, while the content is built for
        // the trainee.
        CharacterClassData data = App.Instance.GameDB.QueryCharacterClass(mBuilding.CurrentTraining.characterClass);

        GameObject panelContent = MonoSingleton<TreeManager>.Instance.InfoBoxContentFactory.CreateCharacterUpgradeContent(t, data);
        InfoPanel.SetContent(panelContent, t.CharacterData.Data.description, Menu.MenuData.MenuDesc.allowInfoPanelInfoButton);
        InfoPanel.SetPortraitId(t.CharacterData.Data.frontEndPortrait);
		
		// Returns false even though the panel content has been set.
		return false;
	}
	
	protected override void OnMenuOpened()
    {
		base.OnMenuOpened();
		
		InfoPanel.ShowContent();

        // Builds the subtitle as the localised level word followed by the training amount. For
        // example, an amount of 3 gives "<level> 3".
        string levelString = string.Format("{0} {1}", StringLocalisation.Localise("STRING_LEVEL"), mBuilding.CurrentTraining.amount.ToString());
        Menu.SetTitle(mBuilding.Trainee.DisplayName, levelString);
    }

    protected override bool OnMenuClosed()
    {
        // Restores the title and subtitle from MenuData so other panels on the same menu show the
        // original heading.
        Menu.SetTitle(Menu.MenuData.Title, Menu.MenuData.Subtitle);
        return base.OnMenuClosed();
    }

    void PerformHurryTraining()
    {
        if (mCanAffordHurry)
        {
            MenuManager.Instance.Exit();
            new CmdHurryTraining
            {
                Building = mBuilding
            }.Execute();
        }
        else
        {
            MenuManager.Instance.OpenIAPMenu(mBuilding.UnityObject, Currencies.ExpenditureContext.TimeSkipTraining, true);
        }
    }
}
