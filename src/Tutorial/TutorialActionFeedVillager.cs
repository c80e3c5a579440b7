/*
 * A radial selection step fixed to button index 3. It completes only when a feed-villager command
 * is processed, not when the button is pressed.
 */
using UnityEngine;
namespace Tutorial{
public class TutorialActionFeedVillager : TutorialActionSelectRadial {
    public TutorialActionFeedVillager() : base(3) {
    }

    protected override void OnMenuRadialButtonPressed(string functionName) {
        // Replaces the base handler, which would clear and complete on press.
        m_radialMenu.SetButtonEventCallback(null);
    }

    public override void ProcessCommand(Command cmd) {
      if (cmd.GetCommandType() == CmdFeedVillager.COMMAND_TYPE) {
        MonoSingleton<App>.Instance.CharacterManager.FeedVillager(cmd);
        Clear();
        CompleteAction();
      }
    }
}
}
