/*
 * Makes the player select one building. At start it resolves the building, locks the camera with a
 * no-snap-back limit mode, zooms in, and highlights the building, or its overlay icon's Scaler
 * when it is operational and has an icon. Each update blocks manual camera control. Selecting the
 * building, or any villager that is training, pops the limit mode, removes the highlight, selects
 * the building and completes.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Tutorial{
public class TutorialActionSelectBuilding : TutorialAction {
    private Building.eBuildingType m_buildingToSelect;
    private string m_textToDisplay;
    private bool m_completeAfterSelect;
    private Building m_building;
    private bool m_lookUpBuilding;

    /// <summary>
    /// Chains to the type-only constructor, so the display text stays null.
    /// </summary>
    public TutorialActionSelectBuilding(Building.eBuildingType buildingToSelect, Vector3 vignetteOffset, bool completeAfterSelect) 
      : this(buildingToSelect, vignetteOffset) {
      m_completeAfterSelect = completeAfterSelect;
    }

    /// <summary>
    /// A building given directly keeps m_lookUpBuilding false and is used as it is at every start.
    /// </summary>
    public TutorialActionSelectBuilding(Building building, Vector3 vignetteOffset) {
      m_building = building;
    }

    public TutorialActionSelectBuilding(Building.eBuildingType buildingToSelect, Vector3 vignetteOffset) {
        m_buildingToSelect = buildingToSelect;
        m_textToDisplay = null;
    }

    public TutorialActionSelectBuilding(Building.eBuildingType buildingToSelect, string textToDisplay, Vector3 vignetteOffset, bool completeAfterSelect = true) {
        m_buildingToSelect = buildingToSelect;
        m_textToDisplay = textToDisplay;
        m_completeAfterSelect = completeAfterSelect;
    }

    public override void Cancel() {
        base.Cancel();
        Camera.main.GetComponent<TreeCamera>().PopLimitMode();
        MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
    }

    public override void OnStart() {
      // A building found by type is found again at each start: the town's buildings are made anew
      // each time the player comes back to it.
      if(m_building == null || m_lookUpBuilding) {
        List<Building> buildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(m_buildingToSelect);
        // The first building of the type is used, so the list must not be empty.
        m_building = buildings[0];
        m_lookUpBuilding = true;
      }
      
      // This push is popped in ProcessCommand on a matching selection, or in Cancel.
      Camera.main.GetComponent<TreeCamera>().PushLimitMode(TreeCamera.LimitMode.NoSnapBack);
      Camera.main.GetComponent<TreeCamera>().ZoomIn(m_building.UnityObject.transform.position);
      Vector3 highlightPos = m_building.UnityObject.transform.position;
      if (m_building.OverlayIcon != null && m_building.IsOperational()) {
          highlightPos = m_building.OverlayIcon.transform.Find("Scaler").transform.position;
      }
      // The arrow is turned 180 degrees about z while the building is having work done.
      Vector3 arrowRotation = m_building.IsHavingWorkDone() ? new Vector3(0f, 0f, 180f) : Vector3.zero;
      MonoSingleton<App>.Instance.TutorialManager.HighlightElement(null, highlightPos + new Vector3(0f, 0f, -50f), Vector3.zero, m_textToDisplay, arrowRotation);
    }

    public override void OnUpdate() {
        base.OnUpdate();
        Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(false);
    }

    public override void ProcessCommand(Command command) {
        if (command.GetCommandType() == CmdSelectBuilding.COMMAND_TYPE) {
            CmdSelectBuilding msg = command as CmdSelectBuilding;
            if (msg.Building == m_building) {
              Camera.main.GetComponent<TreeCamera>().PopLimitMode();
              // completeAfterSelect sets the order: false completes before SelectBuilding runs,
              // true completes after it. The type-and-offset constructor leaves it false; the text
              // constructor defaults it to true.
              if (!m_completeAfterSelect) {
                CompleteAction();
              }
              MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
              MonoSingleton<TreeManager>.Instance.BuildingGraph.SelectBuilding(msg.Building);
              if (m_completeAfterSelect) {
                CompleteAction();
              }
            }
        }
        else if (command.GetCommandType() == CmdSelectVillager.COMMAND_TYPE) {
            // Any training villager ends the step, and its training building is selected instead
            // of the villager; it is not compared with m_building.
            Character character = (command as CmdSelectVillager).Character;
            if (character.IsTraining()) {
                Camera.main.GetComponent<TreeCamera>().PopLimitMode();
                CompleteAction();
                MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
                MonoSingleton<TreeManager>.Instance.BuildingGraph.SelectBuilding(character.TrainingBuilding);
            }
        }
    }


}
}
