/*
 * Makes the player select one villager, found by name if one was given and otherwise by id. Start
 * resolves the character, pushes a no-snap-back limit mode and zooms to it. Once the camera is
 * zoomed in, one update places the highlight, and while the camera is free each update points it
 * back at the villager. A select command for that villager pops the mode, removes the highlight,
 * selects the villager and completes.
 */
using UnityEngine;
namespace Tutorial{
public class TutorialActionSelectVillager : TutorialAction {
    private string m_villagerName;
    private uint m_villagerId;
    private Character m_character;
    private Vector3 m_arrowOffset;
    private bool m_completeAfterSelect;
    /// <summary>
    /// Reset to true at each start, so the highlight is placed once per run.
    /// </summary>
    private bool m_showHighlight = true;

    public TutorialActionSelectVillager(uint villagerId, Vector3 arrowOffset, bool completeAfterSelect) {
        m_villagerId = villagerId;
        m_arrowOffset = arrowOffset;
        m_completeAfterSelect = completeAfterSelect;
    }

    public TutorialActionSelectVillager(string villagerName, Vector3 arrowOffset, bool completeAfterSelect = false) {
        m_villagerName = villagerName;
        m_arrowOffset = arrowOffset;
        m_completeAfterSelect = completeAfterSelect;
    }

    public override void OnStart() {
        m_showHighlight = true;
        if (m_villagerName != null) {
            m_character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(m_villagerName);
        } else {
            m_character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(m_villagerId);
        }
        Camera.main.GetComponent<TreeCamera>().PushLimitMode(TreeCamera.LimitMode.NoSnapBack);
        Camera.main.GetComponent<TreeCamera>().ZoomIn(m_character.GetController().transform.position);
    }

    public override void Cancel() {
        Camera.main.GetComponent<TreeCamera>().PopLimitMode();
        MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
    }

    public override void OnUpdate() {
        Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(false);
        if (m_showHighlight && Camera.main.GetComponent<TreeCamera>().IsZoomedIn) {
            m_showHighlight = false;
            // The highlight sits 10000 units toward -z when the controller's z scale is negative,
            // otherwise 100. A character with a popup overlay is shifted a further (-50, 60). For
            // example, a z scale of -1 with an overlay gives (-50, 60, -10000).
            bool bHasAHotCharacter = m_character.PopupOverlay != null;
            MonoSingleton<App>.Instance.TutorialManager.HighlightElement(m_character.GetController().gameObject, 
                Vector3.back * (m_character.GetController().transform.localScale.z < 0f ? 10000 : 100) + (bHasAHotCharacter ? 
                    new Vector3(-50f, 60f, 0f) : Vector3.zero), 
                    m_arrowOffset, 
                Vector3.zero);
        }
        if (Camera.main.GetComponent<TreeCamera>().State == TreeCamera.CameraStates.Free) {
            Camera.main.GetComponent<TreeCamera>().PointTo(m_character.GetController().transform.position, false, false);
        }
    }

    public override void ProcessCommand(Command command) {
        if (command.GetCommandType() == CmdSelectVillager.COMMAND_TYPE) {
            CmdSelectVillager msg = command as CmdSelectVillager;
            // Matches by name or by id; whichever field the constructor did not set keeps its
            // default, null or 0.
            if (msg.Character.CharacterData.CharId == m_villagerName || msg.Character.CharacterData.ID == m_villagerId) {
                Camera.main.GetComponent<TreeCamera>().PopLimitMode();
                MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();

                // False completes before SelectVillager runs, true completes after it; the name
                // constructor defaults to false.
                if (!m_completeAfterSelect) {
                    CompleteAction();
                }
                MonoSingleton<App>.Instance.CharacterManager.SelectVillager(msg);
                if (m_completeAfterSelect) {
                    CompleteAction();
                }
                m_character = null;
            }
        }
    }
}
}
