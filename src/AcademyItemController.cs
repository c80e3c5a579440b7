/*
 * Shows one hero class in the Academy grid, with its icon, name, hero count, silver cost, training
 * time and a lock or limit message. Setup reads the player's characters, currencies and quest
 * missions through MonoSingleton<App> to decide between three displays: unlocked, unlocked at the
 * limit of four heroes, and locked. TrainClass raises a static event, so the panel that subscribes
 * to it handles the click, not the item.
 */
using UnityEngine;
using System;

/// <summary>
/// Serves as the item entry for the internals of the Academy panel
/// </summary>
public class AcademyItemController : MonoBehaviour 
{
    /// <summary>
    /// Static, so one event is shared by every item; TrainingPanelContent subscribes while its menu
    /// is open and gets the clicked item as the argument.
    /// </summary>
    public static Action<AcademyItemController> OnTrainClassEvent;

    #region Member fields
    [SerializeField]
    private UILabel         className;
    [SerializeField]
    public UISlicedSprite   classIcon;
    [SerializeField]
    private CostAmount      costComponent;
    [SerializeField]
    private TimeAmount      timeComponent;
    [SerializeField]
    private UILabel         lockedMessageLbl;
    [SerializeField]
    private UILabel         stackLbl;

    [SerializeField]
    private GameObject      undiscoveredOverlay;

    [SerializeField]
    private GameObject      newOverlay;

    private TrainingItem    mData;
    private string          mClassIconName;

    #endregion

    #region Properties
    public TrainingItem Data
    {
        get
        {
            return mData;
        }
    }

    #endregion
    #region Member functions
    /// <summary>
    /// Sets up the item and displays the information
    /// </summary>
    /// <param name="data">Data.</param>
    public void Setup(TrainingItem data)
    {
        // Treats the class as unlocked.
        Setup(data, false);
    }

    public void Setup(TrainingItem data, bool locked)
    {
        // Stored before the null check, so a null argument clears Data but leaves the labels and
        // icon showing whatever the previous setup put there.
        mData = data;

        if (data == null)
            return;

        undiscoveredOverlay.SetActive(false);
        classIcon.spriteName = data.hiResPicture;
        // Locked classes are drawn as a silhouette in the art database's locked colour; unlocked
        // ones keep their own colours.
        classIcon.color = locked ? MonoSingleton<App>.Instance.ArtDB.Colours.LockedItemSiluette : Color.white;
        // Counts existing characters of this class; the count drives both the limit check and the
        // stack label.
        int numItems = MonoSingleton<App>.Instance.CharacterManager.ListCharactersOfClass(mData.characterClass, false).Count;

        // True while training is still allowed, meaning fewer than 4 heroes of the class exist.
        bool isBelowLimit = numItems < 4 ? true : false;
        // The message label shows when locked or at the limit, e.g. with 4 heroes of the class it
        // is visible even though the class is unlocked.
        lockedMessageLbl.gameObject.SetActive(locked || !isBelowLimit);

        stackLbl.gameObject.SetActive(!locked);

        if (!locked)
        {
            className.text = StringLocalisation.Localise(data.name);

            stackLbl.text = numItems.ToString();

            // At the limit, cost and time are passed as zero, e.g. 4 heroes gives a silver cost of
            // 0 instead of the item's crafting cost.
            costComponent.Setup(Currencies.Type.Silver, isBelowLimit ? data.craftingCost : 0);
            timeComponent.Setup(isBelowLimit ? data.craftingTime : 0f, "-");


            newOverlay.SetActive(MonoSingleton<App>.Instance.LRPlayer.IsNewClass(mData.characterClass));
            // The limit text is set whenever the class is unlocked, but it only shows when the
            // label was activated above.
            lockedMessageLbl.text = StringLocalisation.Localise("STRING_ACADEMY_LIMIT_REACHED_SMALL");
        }
        else
        {
            string heroName = MonoSingleton<App>.Instance.GameDB.QueryCharacterClass(data.characterClass).heroName;
            lockedMessageLbl.text = StringLocalisation.Localise("STRING_ACADEMY_REQUIRES_HERO");
            // Looks for the first quest mission whose reward matches the hero name, ignoring case.
            // If the player's fame is below that mission's minimum, the message becomes the fame
            // requirement. The loop stops at the first match either way.
            foreach (var mission in MonoSingleton<App>.Instance.GameDB.GetAllQuestMissions())
            {
                if (mission.RewardID.ToLower() == heroName.ToLower())
                {
                    if (MonoSingleton<App>.Instance.LRPlayer.FameLevel < mission.minFameLevel)
                    {
                        lockedMessageLbl.text = string.Format(StringLocalisation.Localise("STRING_FAME_REACH"), mission.minFameLevel);
                    }
                    break;
                }
            }
        }
    }

    public string GetClassIconName()
    {
        return mClassIconName;
    }

    /// <summary>
    /// Trains the class.
    /// </summary>
    public void TrainClass()
    {
        // With no subscriber, the click does nothing.
        if (OnTrainClassEvent != null)
        {
            OnTrainClassEvent(this);
        }
    }
    #endregion
}
