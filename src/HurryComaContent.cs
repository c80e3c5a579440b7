/*
 * Hurry panel for healing a character in a coma. Update re-reads the remaining recovery time each
 * frame, prices the heal in amber (zero when FreeCost is set) and shows the cost, or the localised
 * free text when it is zero. When recovery reaches zero or the hurry command runs, the panel goes
 * back one menu in the "Map" state and exits elsewhere, then drops the character so Update stops.
 */
using UnityEngine;

/// <summary>
/// Handles the hurry of coma heal tasks
/// </summary>
public class HurryComaContent : PanelContent
{
	public UILabel labelTitle;
	public UILabel labelSkipCost;
	public ActionButton hurryButton;

	/// <summary>
	/// Reset to false on every load. When true, the cost is 0, which is always affordable and
	/// displays as the free string.
	/// </summary>
	public bool   FreeCost { get; set; }
	

    Character mCharacter = null;
    bool      canHurry;
    int 	  costToHurryInGold = int.MaxValue;

	protected override bool OnMenuClosed()
	{
		// The base close runs only in the "Map" state, and false is returned in every case.
		if (App.Instance.IsInState("Map"))
		{
			base.OnMenuClosed();
		}
		
		return false;
	}

    protected override bool OnMenuLoaded()
    {
		FreeCost 	= false;
        mCharacter 	= DataObject as Character;
		
		labelTitle.text = StringLocalisation.Localise("STRING_HURRY_HEAL");
		
		// The load result is true only in the "Map" state.
		return App.Instance.IsInState("Map");
	}

    protected override void OnMenuOpened()
    {
		base.OnMenuOpened();
		InfoPanel.ShowContent();
    }

	protected override void OnResume()
	{
		// Re-reads the character on resume because Update and PerformHurryComa set it to null
		// after leaving.
		mCharacter = DataObject as Character;
		base.OnResume();
	}

    void Update()
    {
        if (mCharacter == null)
        {
            return;
        }

        float recoveryRemaining = mCharacter.ComaRecoveryTime;

		// Recovery has finished: go back or exit according to state, then clear the character so
		// later frames return early.
		if (recoveryRemaining == 0)
		{
			if (App.Instance.IsInState("Map"))
			{
				MenuManager.Instance.GoBack();
			}
			else
			{
				MenuManager.Instance.Exit();
			}
			
			mCharacter = null;
			return;
		}
		
        costToHurryInGold   = FreeCost ? 0 : App.Instance.GameDB.ConvertHealCharacterMinutesToAmber(mCharacter);
        canHurry 			= App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, costToHurryInGold);

        labelSkipCost.color = canHurry ? Color.white : Color.red;
        labelSkipCost.text 	= costToHurryInGold != 0 ? costToHurryInGold.ToString() : StringLocalisation.Localise("STRING_FREE");
    }

    void PerformHurryComa()
    {
        if (canHurry)
        {
			new CmdHurryComa
            {
                character = mCharacter
            }.Execute();
				
			if (App.Instance.IsInState("Map"))
			{
				MenuManager.Instance.GoBack();
			}
			else
			{
				MenuManager.Instance.Exit();
			}
				
			mCharacter = null;
		}
        else
        {
			// The purchase context depends on the state: the troop-panel heal context in "Map",
			// the tree heal context otherwise.
			MenuManager.Instance.OpenIAPMenu( mCharacter.GetController().gameObject, 
				 							  App.Instance.IsInState("Map") ? 
											  Currencies.ExpenditureContext.TimeSkipHealTroopPanel :  
											  Currencies.ExpenditureContext.TimeSkipHealTree,
											  true);
        }
    }
}
