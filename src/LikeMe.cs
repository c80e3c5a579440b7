/*
 * Decides when to show the Facebook "like" reminder and wires its panel while open. It shows only
 * when the player has not answered, objective 133 is not complete, a mission reward is pending,
 * the current quest mission is past the configured spawn mission, and no app version is stored or
 * a different one is.
 */
using System;
using UnityEngine;

public class LikeMe : ReminderPopup 
{
    public override bool ShouldShowPrompt()
    {
        RateMeData data = MonoSingleton<App>.Instance.GameDB.QueryRateMeData("LikeMe_Data");

        // With MissionToSpawn 4, mission 5 or later qualifies.
        bool isCorrectMapPoint = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID >= (data.MissionToSpawn + 1);
        bool hasCompletedMission = MonoSingleton<App>.Instance.MissionRewardsManager.HasPendingMissionReward();
        bool ignoreSeenThisVerison = m_appVersion == 0 || m_appVersion != Version.Instance.AppVersion;
        bool hasNotRespondedToPopup = m_response == ReminderPopupResponse.None;
        bool likeSysHasNoSeenObjectiveCompeleted = MonoSingleton<App>.Instance.ObjectiveManager.IsObjectiveComplete(133);

        return hasNotRespondedToPopup && !likeSysHasNoSeenObjectiveCompeleted && isCorrectMapPoint && hasCompletedMission && ignoreSeenThisVerison;
    }

    public override void ShowPrompt(System.Action completeCallback)
    {       
        ConfirmPopup.ShowReminderPopup< LikeMePanel > ("LikeMe_Data", GUIMenuDatabase.Instance.PopupPanelLikeMe);
        // The panel's callbacks are static. They are cleared in OnPromptClosed so a later panel
        // does not call back into this popup.
        LikeMePanel.OnClosed = OnPromptClosed;
        LikeMePanel.OnResponse = OnPromptResponse;
        MenuManager.Instance.ShowMapPanel(false);
        base.ShowPrompt(completeCallback);
    }

    protected override void OnPromptClosed()
    {
        LikeMePanel.OnClosed = null;
        LikeMePanel.OnResponse = null;
        MenuManager.Instance.ShowMapPanel(true);
        base.OnPromptClosed();        
    }

    protected override void OnPromptResponse(ReminderPopupResponse response)
    {

        if (response == ReminderPopupResponse.Yes)
        {
            SocialManager.Instance.LikeFacebook();
        }

        base.OnPromptResponse(response);        
    }
}
