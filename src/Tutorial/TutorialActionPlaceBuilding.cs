/*
 * Walks the player through placing a building held by the scene's Draggable. At start it attaches
 * a 3D arrow to the draggable. With dragging allowed, it labels the arrow "drag to place",
 * disables the buttons and shows a moving-building effect; otherwise it points the arrow at the
 * tick button for confirmation. Drop events move the arrow to the tick once a valid move has
 * happened, and a move-end command completes the step.
 */
using UnityEngine;
namespace Tutorial{
public class TutorialActionPlaceBuilding : TutorialAction {
    GameObject m_arrow;
    private bool m_disableDrag;
    private GameObject m_moveBuildingFx;
    private bool m_hasMoved;

    public TutorialActionPlaceBuilding(bool disableDrag) {
        m_disableDrag = disableDrag;
    }

    public override void OnStart() {
        base.OnStart();
        Draggable draggable = (Draggable)GameObject.FindObjectOfType(typeof(Draggable));
        draggable.enabled = !m_disableDrag;
        m_arrow = GameObject.Instantiate(MonoSingleton<App>.Instance.TutorialManager.m_arrow3DWorldPrefab) as GameObject;
        m_arrow.transform.parent = draggable.transform;

        if(m_disableDrag == false) {
          m_arrow.transform.localPosition = Vector3.up * 200f;
          m_arrow.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_TUTORIAL_DRAG_TO_PLACE");
          Draggable.Instance.EnableButtons(false, false);
          draggable.OnBuildingDropped += OnBuildingDropped;
          draggable.OnBuildingDrag += OnBuildingDrag;
          m_moveBuildingFx = GameObject.Instantiate(Resources.Load("Prefabs/BuildingAnimPrefabs/Tutorial_movingBuilding")) as GameObject;
          // The effect sits 10 units toward -z from the building's position.
          m_moveBuildingFx.transform.position = draggable.transform.position - Vector3.forward*10f;
        } else {
          draggable.GetComponentInChildren<TweenScale>().enabled = true;
          m_arrow.transform.localPosition = Draggable.Instance.m_OptionsButtonsTick.transform.localPosition + new Vector3(0f, 75f, 0f);
          m_arrow.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_TUTORIAL_CONFIRM_PLACEMENT");
          Draggable.Instance.EnableButtons(true, false);
        }
    }

    public override void ProcessCommand(Command command) {
        if (command.GetCommandType() == CmdMoveBuildingEnd.COMMAND_TYPE) {
            MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
            MonoSingleton<TreeManager>.Instance.BuildingGraph.EndMoveOrPlaceBuildingAction(command);
            m_arrow = null;
            CompleteAction();
        }
    }

    /// <summary>
    /// Dragging again puts the arrow back above the building with the drag label, undoing the
    /// confirmation hint until the next drop.
    /// </summary>
    void OnBuildingDrag() {
      m_arrow.transform.localPosition = Vector3.up * 200f;
      m_arrow.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_TUTORIAL_DRAG_TO_PLACE");
    }

    /// <summary>
    /// Only a valid drop counts, and m_hasMoved latches after the first valid move. For example, a
    /// valid drop with hasMoved true sets the latch and enables the tick; a later valid drop with
    /// hasMoved false still enables it; any invalid drop disables the buttons.
    /// </summary>
    void OnBuildingDropped(bool isValid, bool hasMoved) {
      if(isValid) {
        if(hasMoved || m_hasMoved) {
          m_hasMoved = true;
          if(m_moveBuildingFx != null)
            GameObject.Destroy(m_moveBuildingFx);
          
          m_arrow.transform.localPosition = Draggable.Instance.m_OptionsButtonsTick.transform.localPosition +  new Vector3(0f, 75f, 0f);
          Draggable.Instance.GetComponentInChildren<TweenScale>().enabled = true;
          m_arrow.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_TUTORIAL_CONFIRM_PLACEMENT");
        }
      }
      Draggable.Instance.EnableButtons(isValid && (hasMoved || m_hasMoved), false);
    }
}
}
