/*
 * Reminder that offers an amber reward for rating the game. ShouldShowPrompt combines several
 * checks: mission progress, the stored response and its cooldown, any pending mission reward, the
 * app version and a server connectivity call. ShowPrompt hooks the panel's static callbacks and
 * hides the map panel. OnPromptClosed unhooks them and shows the map panel again.
 */
using System;
using UnityEngine;

public class RateMe : ReminderPopup
{

    /// <summary>
    /// Days a RemindMeLater answer waits before the prompt may return.
    /// </summary>
    float m_delay = 5.0f;

    public override bool ShouldShowPrompt()
    {
        RateMeData rateme = App.Instance.GameDB.QueryRateMeData("RateMe_Data");
        // The current mission id must exceed the configured spawn mission. With a spawn mission of
        // 4, the prompt can show from mission 5.
        bool enoughMissionsToShow    = (App.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID >= rateme.MissionToSpawn + 1);
        // Passes on a Yes response, or on RemindMeLater once more than m_delay days have passed
        // since PromptTime.
        bool rateMeEnabledOrCooldown = m_response == ReminderPopupResponse.Yes || (m_response == ReminderPopupResponse.RemindMeLater && App.Instance.GameTimer.GetDaysSince(PromptTime) > m_delay);
        bool hasUnclaimedReward      = App.Instance.MissionRewardsManager.HasPendingMissionReward();
		bool wrongVersion 	         = m_appVersion == 0 || m_appVersion != Version.Instance.AppVersion;
		bool offline                 = RaidersServer.instance.CheckInternetConnected();
        return enoughMissionsToShow && rateMeEnabledOrCooldown && hasUnclaimedReward && wrongVersion && offline;
    }

    public override void ShowPrompt(Action completeCallback)
    {
        ConfirmPopup.ShowReminderPopup<RateMePanel>("RateMe_Data", GUIMenuDatabase.Instance.PopupPanelRateMe);
        RateMePanel.OnClosed = OnPromptClosed;
        RateMePanel.OnResponse = OnPromptResponse;
        MenuManager.Instance.ShowMapPanel(false);
        base.ShowPrompt(completeCallback);
    }

    protected override void OnPromptClosed()
    {
        RateMePanel.OnClosed = null;
        RateMePanel.OnResponse = null;
        MenuManager.Instance.ShowMapPanel(true);
        base.OnPromptClosed();
    }

    protected override void OnPromptResponse(ReminderPopupResponse response)
    {
        // Only a Yes grants the configured amount of amber.
        if (response == ReminderPopupResponse.Yes)
        {
            // Get the amber and give them to the player
            RateMeData rateme = App.Instance.GameDB.QueryRateMeData("RateMe_Data");
			App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Amber, rateme.RewardQuantity, Currencies.IncomeContext.RateMe, Currencies.Type.Amber.ToString());
		}

        base.OnPromptResponse(response);
    }
}
