/*
 * Controls a single building entry in the yard grid. Setup stores the building description, the
 * blueprint and whether the blueprint is available, then ProcessData shows either the blueprint
 * view with a warning or the cost, resource and time view. BuyItem raises a static event that the
 * open builders' yard panel handles.
 */
using UnityEngine;

public class BuildingItemController : MonoBehaviour
{
	//Declaring a delegate type
	public delegate void BuildingItemDelegate(BuildingItemController item);
 
	// Declaring the event.
	public static event BuildingItemDelegate OnPurchaseBuildingEvent;
	
	//Blueprint
	public GameObject TimePrefabObj;
	public GameObject CostPrefabObj;
	public GameObject WoodPrefabObj;
	public GameObject blueprintGO;
	public UISlicedSprite blueprintIcon;
	public UILabel waringLabel;
	
	//Building
	public GameObject buildingGO;
	public UISlicedSprite buildingIcon;
	public UISprite newIcon;
	public GameObject textGO;
	
	public CostAmount costComponent;
	public CostAmount resourceComponent;
	public TimeAmount timeComponent;
	
	public UILabel stackLabel;
	public UILabel buildingName;
	
	private BuildingDescription mData;

	private InventoryBlueprint mBlueprint;
	
	public BuildingDescription Data
	{
		get
		{
			return mData;
		}
	}
	
	public InventoryBlueprint Blueprint
	{
		get
		{
			return mBlueprint;
		}
	}
	
	public bool BlueprintAvailable				{ get; private set; }

	public bool IsNew
	{
		get
		{
			return mBlueprint != null && mBlueprint.m_isNew;
		}
	}
	
	public void Setup(BuildingDescription data, bool grayOutIcon, bool showBlueprint, InventoryBlueprint blueprint)
	{
		mData = data;
		mBlueprint = blueprint;
		// Inverted from showBlueprint, so any item set up in blueprint view, including one locked
		// for another reason, reports that no blueprint is available.
		BlueprintAvailable = !showBlueprint;
		
		ProcessData(mData, grayOutIcon, showBlueprint);
	}
	
	public void BuyItem()
	{
		// Invoking an event with no subscribers would throw, so BuyItem does nothing while no
		// panel is listening.
		if (OnPurchaseBuildingEvent != null)
		{	
			OnPurchaseBuildingEvent( this );
		}
	}
	
	public void ShowWarning(string text)
	{
		// An empty string hides the warning label.
		waringLabel.gameObject.SetActive(text != string.Empty);
		
		waringLabel.text = text;
	}
	
	private void ProcessData(BuildingDescription desc, bool grayOutIcon, bool showBluePrint)
	{
		buildingIcon.spriteName		= desc.MenuPreview;
		blueprintGO.SetActive(showBluePrint);
		
		TimePrefabObj.SetActive(!showBluePrint);
		CostPrefabObj.SetActive(!showBluePrint);
		WoodPrefabObj.SetActive(!showBluePrint);
		

		// When the player's fame is below the building's minimum, the fame requirement is shown;
		// otherwise the warning asks for a blueprint.
		string warningText =  (App.Instance.LRPlayer.FameLevel < desc.minFameLevel) ? 
							  string.Format(StringLocalisation.Localise("STRING_FAME_REACH"), desc.minFameLevel) : 
							  StringLocalisation.Localise("STRING_BLUEPRINT_NEEDED");
		
		ShowWarning(showBluePrint ? warningText : string.Empty);

		// Without a blueprint, the new icon keeps whatever state it already had.
		if(mBlueprint != null)
		{
			newIcon.gameObject.SetActive(mBlueprint.m_isNew);
		}
		
		if(grayOutIcon)
		{
			buildingIcon.color	= App.Instance.ArtDB.Colours.LockedItemSiluette;
			stackLabel.gameObject.SetActive(false);
		}
		else
		{	
		 	buildingIcon.color 	= Color.white;
		   	buildingName.text  	= StringLocalisation.Localise(desc.NameStringLookup);
			// The stack count is written but the label stays hidden.
			stackLabel.text		= "x" + TreeManager.Instance.BuildingGraph.GetBuildingsFromName(desc.NameStringLookup).Count;
			stackLabel.gameObject.SetActive(false);
		
			costComponent.Setup(Currencies.Type.Silver, desc.BuildCost);
			timeComponent.Setup(desc.BuildTime);
			
			// Only one resource cost is shown: stone when the building costs any stone, otherwise
			// wood.
			if(desc.StoneCost > 0)
			{
				resourceComponent.Setup(Currencies.Type.Stone, desc.StoneCost);
			}
			else
			{
				resourceComponent.Setup(Currencies.Type.Wood, desc.WoodCost);
			}
		}
	}
	
	/// <summary>
	/// Called through SendMessage from GridPage; it clears the new flag but leaves the icon visible
	/// until OnHide.
	/// </summary>
	public void OnDisplay()
	{
		if (mBlueprint == null) return;
		
		mBlueprint.m_isNew		= false;
	}
	
	public void OnHide()
	{
		if (mBlueprint == null) return;
		
		mBlueprint.m_isNew		= false;
		newIcon.gameObject.SetActive(mBlueprint.m_isNew);
	}
}
