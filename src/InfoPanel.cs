/*
 * Runs the info box shared by the menus. The box has a portrait area, an optional content
 * GameObject placed under contentParent, and a child InfoContent that holds description text.
 * Callers first call SetContent and a SetPortraitId overload, then call ShowContent or ShowInfo to
 * choose between the content view and the description view. mState records which way the single
 * show clip was last played. m_descriptionToggled records whether the description view is showing,
 * which lets ShowContent keep that choice when there is no content. Static helpers build localised
 * level and building-name strings.
 */
using System;
using UnityEngine;
using JsonFx.Json;

public class InfoPanel : MonoBehaviour
{

    #region Members
    [SerializeField]
    private GameObject      m_fameGO;
    [SerializeField]
    private UILabel         m_fameValue;
    [SerializeField]
    private GameObject      m_fameLevelPortrait;
    
    // Keep record of whether the description is toggled
    private bool                m_descriptionToggled = false;

    public enum State
    {
        Hidden,
        Shown
    }

    public enum ButtonAction
    {
        AcceptMission,        
        Upgrade,
        Craft,
        Sell,
        Equip,
        Unequip,
        Train,
        Repair,
        CollectLastItem,
        Shop,
        Send,
        Forge,
        Trade,
        ExchangeMaterials,
        Temper,
        RepairToMax,
        Destroy,
        Spell,
        Inventory,
        Duplicate
    }

    public UITexture m_portraitGlow;
    public UIButtonMessage cancelBtnMsg;

    public UIButtonMessage infoBtnMsg;
    
    public UISprite portraitSpriteSmall;
    public UITexture portraitWeaponSprite;
    public UITexture portraitSprite;

    public Transform contentParent;

    private GameObject mContent = null;
    private InfoContent m_InfoContent;
    private State mState = State.Hidden;
    private bool m_allowInfoContentButton = true;

    /// <summary>
    /// Found among the children on first use and cached; the description and toggle members all go
    /// through it.
    /// </summary>
    private InfoContent mInfoContent
    {
        get
        {
            if (m_InfoContent == null)
            {
        	    m_InfoContent = GetComponentInChildren<InfoContent>();
            }
            return m_InfoContent;
        }
    }

    #endregion

    #region Properties

    public bool HasContent
    {
        get
        {
            print(mContent);
            return mContent != null;
        }
    }

    /// <summary>
    /// Reads and writes pass straight to the InfoContent child.
    /// </summary>
    public String Description
    {
        get
        {
            return mInfoContent.Content;
        }
        set
        {
            mInfoContent.SetInfo(value);
        }
    }

    public String Description2
    {
        get
        {
            return mInfoContent.Content2;
        }
        set
        {
            mInfoContent.SetInfo2(value);
        }
    }

    public GameObject  Content
    {
        get
        {
            return mContent;
        }
    }

    public GameObject CancelButton
    {
        get
        {
            return cancelBtnMsg.gameObject;
        }
    }

    public int FamePoints
    {
        set
        {
            m_fameValue.text = "+" + value;
        }
    }

    public bool EnableFameBadge
    {
        set
        {
            m_fameGO.SetActive(value);
        }
    }

    public bool DescriptionToggled
    {
        get
        {
            return m_descriptionToggled;
        }
    }

    /// <summary>
    /// Any assignment, true or false, also initialises the fame progress display and hides every
    /// portrait image and the glow.
    /// </summary>
    public bool EnableFameLevelPortrait
    {
        set
        {
            m_fameLevelPortrait.SetActive(value);
            m_fameLevelPortrait.GetComponent<GUIFameProgress>().Initialise();
            m_portraitGlow.enabled = false;
            portraitSprite.enabled = false;
            portraitWeaponSprite.enabled = false;
            portraitSpriteSmall.enabled = false;
        }
    }

    public bool InfoButtonEnabled
    {
        get
        {
            return infoBtnMsg.gameObject.activeSelf;
        }
        set
        {
            infoBtnMsg.gameObject.SetActive(value);
        }
    }

    #endregion


    #region Monobehaviour

    /// <summary>
    /// The fame badge is switched off whenever the panel is disabled, so it does not reappear when
    /// the panel is shown again.
    /// </summary>
    void OnDisable()
    {
        // ensure that the fame effect is disabled
        EnableFameBadge = false;
    }

    /// <summary>
    /// The description starts hidden.
    /// </summary>
    void Start()
    {
        mInfoContent.Hide();
    }

    #endregion


    #region Public Methods
    void PlayShowAnimation()
    {
        // Plays the show clip forward from the start at one and a half times speed.
        animation["InfoPanelShow"].speed = 1.5f;
        animation["InfoPanelShow"].time = 0f;
        animation.Play("InfoPanelShow");

        // The state changes as soon as playback starts, not when the clip finishes.
        mState = State.Shown;
    }

    void PlayHideAnimation()
    {
        // Plays the same clip backwards from its end, so hiding reverses the show animation.
        animation["InfoPanelShow"].speed = -1.5f;
        animation["InfoPanelShow"].time = animation["InfoPanelShow"].length;
        animation.Play("InfoPanelShow");
        EnableFameBadge = false;
        mState = State.Hidden;
    }

    private void CleanContentParent()
    {
        if (contentParent != null)
        {
            // Destroys every child except the InfoContent, which is reused across contents. If
            // there is no InfoContent, nothing is destroyed.
            foreach (Transform child in contentParent)
            {
                if (mInfoContent != null && !child.Equals(mInfoContent.transform))
                {
                    Destroy(child.gameObject);
                }
            }
        }
        // Clears the stored content and the description text.
        mContent = null;

        if (mInfoContent != null)
        {
            mInfoContent.SetInfo(null);
        }

    }

    public void HidePortrait()
    {
        portraitWeaponSprite.enabled = false;
        portraitSpriteSmall.enabled = false;
        portraitSprite.enabled = false;
        m_fameLevelPortrait.SetActive(false);
    }

    public void SetPortraitId(string portraitId)
    {
        SetPortraitId(portraitId, false, PortraitType.Default);
    }

    public void SetWeaponPortraitId(string portraitId)
    {
        SetPortraitId(portraitId, false, PortraitType.Weapon);
    }

    public void SetPortraitId(string portraitId, bool grayout, PortraitType portraitType)
    {
        // Every portrait image is hidden first, so only the requested kind shows; a type not
        // listed below leaves all of them hidden.
        HidePortrait();

        switch (portraitType)
        {
            case PortraitType.Default:
                {
                    Texture newTexture = SceneAssetData.Instance.GetTexture(portraitId);
                    // The old texture is handed to RemoveTexture only when a different texture
                    // replaces it, so a texture that is requested again is not removed while in
                    // use.
                    if(newTexture != portraitSprite.mainTexture)
                    {
                        if(portraitSprite.mainTexture != null)
                        {
                            SceneAssetData.Instance.RemoveTexture(portraitSprite.mainTexture.name);
                        }
                        portraitSprite.mainTexture = newTexture;
                    }
                    portraitSprite.enabled = true;
                    // Grey-out draws the portrait as a black silhouette.
                    portraitSprite.color = grayout ? Color.black : Color.white;
                }
                break;
            case PortraitType.Weapon:
                {
                    Texture newTexture = SceneAssetData.Instance.GetTexture(portraitId);
                    if (newTexture != portraitWeaponSprite.mainTexture)
                    {
                        if (portraitWeaponSprite.mainTexture != null)
                        {
                            SceneAssetData.Instance.RemoveTexture(portraitWeaponSprite.mainTexture.name);
                        }
                        portraitWeaponSprite.mainTexture = newTexture;
                    }
                    portraitWeaponSprite.enabled = true;
                    portraitWeaponSprite.color = grayout ? Color.black : Color.white;
                }
                break;
            case PortraitType.Other:
                {
                    // The small portrait is an atlas sprite, not a loaded texture.
                    portraitSpriteSmall.atlas = GUIMenuDatabase.Instance.guiItemsAtlas;
                    portraitSpriteSmall.spriteName = portraitId;
                    portraitSpriteSmall.enabled = true;
                    portraitSpriteSmall.color = grayout ? Color.black : Color.white;
                }
                break;
        }

        // The glow is always switched off here, so SetPortraitGlow has to be called after this
        // method to show one.
        m_portraitGlow.enabled = false;
    }

    /// <summary>
    /// Sets the portrait glow based upon the equipment class.
    /// </summary>
    /// <param name="category"></param>
    public void SetPortraitGlow(EEquipmentItemCategory category)
    {

        switch (category)
        {
            case EEquipmentItemCategory.Enchanted:
                m_portraitGlow.mainTexture = SceneAssetData.Instance.GetTexture("ui_itemInfoframeMagic");
                break;

            case EEquipmentItemCategory.Master:
                m_portraitGlow.mainTexture = SceneAssetData.Instance.GetTexture("ui_itemInfoframeMaster");
                break;

            case EEquipmentItemCategory.Legendary:
                m_portraitGlow.mainTexture = SceneAssetData.Instance.GetTexture("ui_itemInfoframeLegendary");
                break;
            default:
                m_portraitGlow.mainTexture = null;
                break;
        }

        // The glow shows only when a frame texture was picked; the default case clears it.
        m_portraitGlow.enabled = (m_portraitGlow.mainTexture != null);
    }

    public void SetContent(GameObject contentGO)
    {
        SetContent(contentGO, null, true);
    }

    public void SetContent(string descriptionStringID)
    {
        // With no content GameObject, the info button stays off because SetContent requires
        // content.
        SetContent(null, null, descriptionStringID, true);
    }

	public void SetContent(string header, string descriptionStringID)
	{
		SetContent(null, header, descriptionStringID, true);
	}

    public void SetContent(GameObject contentGO, string descriptionStringID, bool infoButtonEnabled)
    {
		SetContent(contentGO, null, descriptionStringID, infoButtonEnabled);
    }  

	public void SetContent(GameObject contentGO, string header, string descriptionStringID, bool infoButtonEnabled)
    {
		// The old content is destroyed only when different content arrives, so passing the current
		// object again keeps it alive.
		if (contentGO != mContent)
		{
	        CleanContentParent();
		}

        mContent = contentGO;

        if (mContent != null)
        {
            // Places the content under contentParent at its local origin with unit scale.
            mContent.transform.parent = contentParent;
            mContent.transform.localPosition = Vector3.zero;
            mContent.transform.localScale = Vector3.one;
        }

        m_allowInfoContentButton = infoButtonEnabled;


		mInfoContent.SetInfo(header, descriptionStringID, string.Empty, string.Empty);
		// The info button needs description text, content to switch back to, and the caller's
		// permission; e.g. text without content leaves it off.
		InfoButtonEnabled = mInfoContent.IsSet() && (mContent != null) && m_allowInfoContentButton;
    }

    public void SetCancel(bool enabled)
    {
        // The cancel button's active state is set through NGUITools.SetActive.
        NGUITools.SetActive(cancelBtnMsg.gameObject, enabled);        
    }

    public void SetCancelHandler(GameObject target, string functionName)
    {
        cancelBtnMsg.target = target;
        cancelBtnMsg.functionName = functionName;
    }

    public State GetLastState()
    {
        return mState;
    }

    public void  ShowContent()
    {
        // The panel is activated before any animation, so ShowContent also works after the panel
        // was disabled.
        if(!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }

        if (mState == State.Hidden)
        {
            PlayShowAnimation();
        }

		InfoButtonEnabled = mInfoContent.IsSet() && (mContent != null) && m_allowInfoContentButton;

		if(mContent == null)
		{
            // If content is null, and the description was toggled previously, then this is a default display of 
            // ShowContent so we don't want to revert to default state. This is meant to keep with the state
            // of the content panel while moving around build menus
            if( !m_descriptionToggled )
            { 
			    ShowInfo();
            }
		}
		else
		{
			// With content present, the description is hidden and the content shown.
			mInfoContent.Hide();
			mContent.SetActive(true);

            // Mark that this is the default state, the description is not toggled
            m_descriptionToggled = false;
		}
    }

    public void ShowInfo()
    {
        ShowInfo(true);
    }

    public void ShowInfo(bool enableInfoButton)
    {
        // The show animation plays only from the hidden state, so repeated calls do not restart
        // it.
        if (mState == State.Hidden)
        {
            PlayShowAnimation();
        }
        
        mInfoContent.Show();

        if (mContent != null)
        {
            mContent.SetActive(false);
            // The info button follows the argument only when there is content to toggle back to.
            InfoButtonEnabled = enableInfoButton;
        }

        // Mark that we are now showing the description
        m_descriptionToggled = true;
    }

    private void ToggleInfo()
    {
        if(mContent != null)
        {
            // The content is set to the opposite of Toggle's result, so content and description
            // swap places. With no content there is nothing to swap, and the description is marked
            // as showing.
            bool showContent = !mInfoContent.Toggle();
            mContent.SetActive(showContent);
            m_descriptionToggled = !showContent;
        }
        else
        {
            mInfoContent.Toggle();
            m_descriptionToggled = true;
        }
    }

    public void Hide()
    {
        PlayHideAnimation();
    }
    #endregion

	#region Static Helper Methods
	public static string GetLevelString(BuildingDescription desc)
	{
		// A building that can still be upgraded gets a plain level, e.g. UpgradeLevel 2 gives
		// "Level 3". A building at its last level gets the max suffix, e.g. UpgradeLevel 2 gives
		// "Level 3 (Max)" in localised words.
		if (desc.UpgradesTo != null)
		{
			return GetLevelString(desc.UpgradeLevel);
		}
        int buildingLevel = desc.UpgradeLevel + 1;
		return StringLocalisation.Localise("STRING_LEVEL") + " " + buildingLevel + " (" + StringLocalisation.Localise("STRING_GUI_MAX") + ")";
	}
	
    public static string GetLevelString(int level)
	{
		// Levels are stored from zero and shown from one.
		level++;
		return StringLocalisation.Localise("STRING_LEVEL") + " " + level;
	}
	
    public static string GetBuildingNameString(Building building)
	{
		// HeroHouse is checked before House, so a hero house gets its plain name even if it is
		// also a House.
		if (building is HeroHouse)
		{
			return StringLocalisation.Localise(building.Desc.NameStringLookup);
		}
		if (building is House)
		{
			House house = building as House;
            if (house.IsOccupied == true)
            {
                string occupiedString = StringLocalisation.Localise("STRING_OCCUPIED_HOUSE");
                // For an occupied house, the localised pattern is filled with the occupant's
                // display name and the word for house.
                occupiedString = string.Format(occupiedString, house.GetOccupant().DisplayName, StringLocalisation.Localise("STRING_HOUSE"));
                return occupiedString;
            }
            else
            {
                return StringLocalisation.Localise("STRING_EMPTY_HOUSE");
            }
		}
		return StringLocalisation.Localise(building.Desc.NameStringLookup);
	}
	#endregion

}
