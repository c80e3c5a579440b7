/*
 * Shows the fame level-up panel. Setup hides the status bar, the active menu and the UI camera,
 * then fills in the new level, a quest unlocked exactly at that level and a grid of unlocked
 * buildings. It then repositions the background, button and gold frame for whichever single
 * section is shown. Dismiss undoes only the hiding Setup actually did, then hands the object to
 * OnDismiss or destroys it. When neither a quest nor buildings unlock, the panel is hidden and
 * Dismiss runs by itself after four seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FameLevelUpPopupContent : MonoBehaviour {
    [SerializeField]
    private UILabel m_fameLevel;
    [SerializeField]
    private GameObject m_panel;

    [SerializeField]
    private Transform m_BG;
    [SerializeField]
    private GameObject m_buildingLabelUnlock;
    [SerializeField]
    private Transform m_buildingUnlockContainer;
    [SerializeField]
    private GameObject m_questContainer;
    [SerializeField]
    private GameObject m_questNameLabelUnlock;
    [SerializeField]
    private Vector2 m_questBG;
    [SerializeField]
    private float m_questButtonY;
    [SerializeField]
    private Vector2 m_questGoldFrame;

    [SerializeField]
    private Vector2 m_buildingsBG;
    [SerializeField]
    private float m_buildingContainerY;
    [SerializeField]
    private float m_buildingButtonY;

    [SerializeField]
    private Transform m_button;
    [SerializeField]
    private Transform m_goldFrame;
    [SerializeField]
    private Vector2 m_buildingsGoldFrame;

    /// <summary>
    /// Set by Setup only when it hid that UI, so Dismiss restores just those parts.
    /// </summary>
    private bool m_enableTopBarOnQuit;
    private bool m_enableMenusOnQuit;

    /// <summary>
    /// When set, this takes over destroying the object; it receives the popup's GameObject.
    /// </summary>
    public Action<GameObject> OnDismiss;

    private void Awake() {
        transform.parent = MenuManager.Instance.theCenterAnchor;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// The UI camera is re-enabled last, after the object has been handed off or queued for
    /// destruction.
    /// </summary>
    private void Dismiss() {
        if (m_enableTopBarOnQuit) {
            MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(true);
        }
        if (m_enableMenusOnQuit) {
            MenuManager.Instance.ActiveMenu.gameObject.SetActive(true);
        }
        if (OnDismiss != null) {
            OnDismiss.Invoke(gameObject);
        } else {
            Destroy(gameObject);
        }
        Camera.main.GetComponent<TreeCamera>().EnableUICam(true);
    }

    
    public void Setup(int fameLevel) {
        if (MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.IsEnabled) {
            m_enableTopBarOnQuit = true;
            MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(false);
        }
        Camera.main.GetComponent<TreeCamera>().EnableUICam(false);

        m_fameLevel.text = fameLevel.ToString();

        MissionData questMission = MonoSingleton<App>.Instance.GameDB.GetQuestMissionAtFameLevel(fameLevel);
        // A quest is shown only if its minimum fame level is exactly the new level.
        if (questMission != null && questMission.minFameLevel == fameLevel) {
            m_questContainer.SetActive(true);
            m_questNameLabelUnlock.GetComponent<UILabel>().text = StringLocalisation.Localise(questMission.missionNames);
        }
        else {
            m_questContainer.SetActive(false);
        }


        List<BuildingDescription> buildingsUnlocked = MonoSingleton<App>.Instance.GameDB.ListBuildingUnlockedByFameLevel(fameLevel);

        if (buildingsUnlocked.Count > 0) {
            
            // Buildings already available below the player's fame level are sorted last; see
            // SortBuildingList.
            buildingsUnlocked.Sort(SortBuildingList);

            int buildingsCount = buildingsUnlocked.Count;
            // Buildings are laid out in rows of four. For example, 6 buildings give 6/4+1 = 2
            // passes of 4 and 2, while 8 give 3 passes, the last placing none.
            int row = buildingsCount / 4 + 1;
            int index = 0;
            m_buildingUnlockContainer.gameObject.SetActive(true);

            for (int i = 0; i < row; i++) {
                int buildingsInRow = Mathf.Min(buildingsCount, 4);
                buildingsCount -= buildingsInRow;
                for (int j = 0; j < buildingsInRow; j++) {
                    // Slots are found by the names Building1, Building2 and so on, numbered by
                    // overall index, so the container needs one named slot per unlocked building.
                    Transform building = m_buildingUnlockContainer.Find("Building" + (index + 1));
                    building.gameObject.SetActive(true);
                    // Buildings whose minimum fame level is below the new level are labelled +1.
                    // Others show the localised level string followed by UpgradeLevel + 1, so
                    // UpgradeLevel 0 shows 1.
                    if (buildingsUnlocked[index].minFameLevel < fameLevel) {
                        building.Find(string.Format("Building{0}Label", index + 1)).GetComponent<UILabel>().text = "+1";
                    }
                    else {
                        building.Find(string.Format("Building{0}Label", index + 1)).GetComponent<UILabel>().text = StringLocalisation.Localise("STRING_LEVEL") + " " + (buildingsUnlocked[index].UpgradeLevel + 1);
                    }
                   
                    string buildingName = StringLocalisation.Localise(buildingsUnlocked[index].NameStringLookup);
                    // Dwellings, hero houses and player houses share one localised name.
                    if (buildingsUnlocked[index].Type == Building.eBuildingType.eDwelling ||
                        buildingsUnlocked[index].Type == Building.eBuildingType.eHeroHouse ||
                        buildingsUnlocked[index].Type == Building.eBuildingType.ePlayerHouse) {
                        buildingName = StringLocalisation.Localise("STRING_HOUSES");
                    }
                    building.Find(string.Format("Building{0}NameLabel", index + 1)).GetComponent<UILabel>().text = buildingName;
                    building.GetComponentInChildren<UISprite>().spriteName = buildingsUnlocked[index].MenuPreview;

                    // Centres each row on x = 0 in 128-unit steps. With 3 in a row, the integer
                    // 128*3/2 = 192 gives x = -128, 0, 128; with 4, it gives -192, -64, 64, 192.
                    float posX = j * 128 - (128 * buildingsInRow / 2) + 64; //magic numbers, from unity editor
                    building.localPosition = new Vector3(posX, building.transform.localPosition.y, building.transform.localPosition.z);
                    index++;
                }
            }
        }
        
        if (MenuManager.Instance.ActiveMenu != null) {
            m_enableMenusOnQuit = true;
            MenuManager.Instance.ActiveMenu.gameObject.SetActive(false);
        }

        // Each Vector2 layout field packs a y position in x and a target tween y scale in y. When
        // both sections are shown, the prefab layout is kept.
        if (m_questContainer.activeSelf && !m_buildingUnlockContainer.gameObject.activeSelf) {
            m_BG.localPosition = new Vector3(m_BG.localPosition.x, m_questBG.x, m_BG.localPosition.z);
            m_BG.GetComponent<TweenScale>().to = new Vector3(m_BG.localScale.x, m_questBG.y, m_BG.localScale.z);
            m_button.localPosition = new Vector3(m_button.localPosition.x, m_questButtonY, m_button.localPosition.z);
            m_goldFrame.localPosition = new Vector3(m_goldFrame.localPosition.x, m_questGoldFrame.x, m_goldFrame.localPosition.z);
            m_goldFrame.GetComponent<TweenScale>().to = new Vector3(m_goldFrame.localScale.x, m_questGoldFrame.y, m_goldFrame.localScale.z);

        }
        else if (!m_questContainer.activeSelf && m_buildingUnlockContainer.gameObject.activeSelf) {
            m_BG.localPosition = new Vector3(m_BG.localPosition.x, m_buildingsBG.x, m_BG.localPosition.z);
            m_BG.GetComponent<TweenScale>().to = new Vector3(m_BG.localScale.x, m_buildingsBG.y, m_BG.localScale.z);

            m_buildingUnlockContainer.localPosition = new Vector3(m_buildingUnlockContainer.localPosition.x, m_buildingContainerY, m_buildingUnlockContainer.localPosition.z);
            m_button.localPosition = new Vector3(m_button.localPosition.x, m_buildingButtonY, m_button.localPosition.z);
            m_goldFrame.localPosition = new Vector3(m_goldFrame.localPosition.x, m_buildingsGoldFrame.x, m_goldFrame.localPosition.z);
            m_goldFrame.GetComponent<TweenScale>().to = new Vector3(m_goldFrame.localScale.x, m_buildingsGoldFrame.y, m_goldFrame.localScale.z);

        }
        else if (!m_questContainer.activeSelf && !m_buildingUnlockContainer.gameObject.activeSelf) {
			// With nothing to show, the panel is hidden and dismissed after four seconds.
			m_panel.SetActive(false);
			Invoke("Dismiss", 4.0f);
		}
    }

    /// <summary>
    /// A building below the player's current fame level sorts after one at or above it; otherwise
    /// buildings are ordered by Type difference, then by UpgradeLevel ascending. This uses the
    /// player's FameLevel, not the level passed to Setup.
    /// </summary>
    private int SortBuildingList(BuildingDescription a, BuildingDescription b) {

        if (a.minFameLevel < MonoSingleton<App>.Instance.LRPlayer.FameLevel && b.minFameLevel >= MonoSingleton<App>.Instance.LRPlayer.FameLevel) {
            return 1;
        }
        if (b.minFameLevel < MonoSingleton<App>.Instance.LRPlayer.FameLevel && a.minFameLevel >= MonoSingleton<App>.Instance.LRPlayer.FameLevel) {
            return -1;
        }
        int id = a.Type - b.Type;
        if (id == 0) {
            return a.UpgradeLevel.CompareTo(b.UpgradeLevel);
        }
        return id;
    }
}
