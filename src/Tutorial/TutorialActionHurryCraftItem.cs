/*
 * Guides the player to hurry a crafting item. When a slot's hurry button becomes active, the
 * action records that object and the first fletcher building, hides two button animations, and
 * highlights the hurry button with its world arrow hidden. Each update shows the arrow again once
 * the fletcher has something ready to collect. A hurry command or a building selection completes
 * the step, and OnExit restores the arrow and clears the state.
 */
using UnityEngine;
namespace Tutorial{
public class TutorialActionHurryCraftItem : TutorialAction {
    CraftBuilding m_craftBuilding;
    GameObject m_highlight;
    GameObject m_itemToHighlight;

    public TutorialActionHurryCraftItem() {
    }

    public override void OnStart()
    {
      UISlotCurrentItem.OnHurryButtonActivated += OnHurryButtonActivated;
    }

    public override void OnExit()
    {
      UISlotCurrentItem.OnHurryButtonActivated -= OnHurryButtonActivated;
      if (m_highlight != null) {
        m_highlight.transform.Find("TutorialArrowWorld").gameObject.SetActive(true);
      }
      m_itemToHighlight = null;
      m_highlight = null;
      m_craftBuilding = null;
      base.OnExit();
    }

    private void OnHurryButtonActivated(GameObject go) {
      m_itemToHighlight = go;
      // Takes the first fletcher, so at least one must exist; if it is not a CraftBuilding the
      // cast gives null and OnUpdate never reveals the arrow.
      m_craftBuilding = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eFletcher)[0] as CraftBuilding;
      GameObject.Find("Button_Unlock").GetComponentInChildren<UISpriteAnimation>().GetComponent<UISprite>().enabled = false;
      // Unlike Button_Unlock, Button_craft is optional here: if no object has that name, its
      // animation is left alone.
      GameObject craftButton = GameObject.Find("Button_craft");
      if (craftButton != null) {
        craftButton.GetComponentInChildren<UISpriteAnimation>().GetComponent<UISprite>().enabled = false;
      }

      // The handler unsubscribes itself, so only the first activation gets highlighted.
      UISlotCurrentItem.OnHurryButtonActivated -= OnHurryButtonActivated;
      m_highlight  = MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(m_itemToHighlight, Vector3.zero, new Vector3(40f, 100f, 0f), new Vector3(0f, 0f, 315f));
      m_highlight.transform.Find("TutorialArrowWorld").gameObject.SetActive(false);
    }

    public override void OnUpdate() {
        base.OnUpdate();
        if (m_highlight != null) {
          if (m_craftBuilding != null && m_craftBuilding.IsAnythingReadyToCollect()) {
            m_highlight.transform.Find("TutorialArrowWorld").gameObject.SetActive(true);
          }
        }
    }

    public override void ProcessCommand(Command command) {
        if (command.GetCommandType() == CmdHurryCrafting.COMMAND_TYPE) {
            MonoSingleton<TreeManager>.Instance.BuildingGraph.HurryCrafting(command);
            CompleteAction();
            MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
            MenuManager.Instance.Exit();
        }else if (command.GetCommandType() == CmdSelectBuilding.COMMAND_TYPE) {
            CompleteAction();
        }
    }
}
}
