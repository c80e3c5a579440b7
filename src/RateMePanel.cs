/*
 * Panel for the rate prompt. It reports Yes, No or RemindMeLater through its static OnResponse,
 * then closes. Confirm maps to RateLater and cancel to CancelRate. Closing plays the show
 * animation backwards, then closes the popup and raises OnClosed after the clip length.
 */
using System;
using UnityEngine;

public class RateMePanel : ReminderPanel
{

    public static Action<ReminderPopupResponse> OnResponse;
    public static Action OnClosed;

    [SerializeField]
    private UILabel m_ratemeRewardLabel;

    private ConfirmPopup m_popup;

    private ReminderPopupResponse m_response;

    /// <summary>
    /// Set while the store page is open and cleared when the panel closes.
    /// </summary>
    public bool IsRating { get; set; }

    public override void SetRewardQuantity(int quantity)
    {
        // The label's current text is the localisation key, and the quantity is formatted into the
        // result.
        m_ratemeRewardLabel.text = string.Format(StringLocalisation.Localise(m_ratemeRewardLabel.text), quantity);
    }

    public override void SetPopupCallbacks(ConfirmPopup popup)
    {
        m_popup = popup;
        popup.OnConfirm = new Action<ConfirmPopup>((ConfirmPopup ConfirmPopup) =>
            {
                popup.EnableBackground(false);
                RateLater();
            });

		popup.OnCancel = new Action<ConfirmPopup>((ConfirmPopup ConfirmPopup) =>
            {
                popup.EnableBackground(false);
                CancelRate();
			});
    }

    /// <summary>
    /// Reports Yes, then opens the store page. The panel stays open until the app resumes.
    /// </summary>
    private void Rate()
    {
        IsRating = true;
        m_response = ReminderPopupResponse.Yes;
        if (OnResponse != null)
        {
            OnResponse(m_response);
        }

        Application.OpenURL(@"https://play.google.com/store/apps/details?id=com.obrofen.LittleRaiders");
    }

    /// <summary>
    /// Unity calls this on pause and resume. A resume after a Yes response closes the panel.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if(pause == false && m_response == ReminderPopupResponse.Yes)
        {
            ClosePanel();
        }
    }

    private void CancelRate()
    {
        m_response = ReminderPopupResponse.No;
        if (OnResponse != null)
        {
            OnResponse(m_response);
        }
        ClosePanel();
    }

    private void RateLater()
    {
        m_response = ReminderPopupResponse.RemindMeLater;
        if (OnResponse != null)
        {
            OnResponse(m_response);
        }
        ClosePanel();
    }

    private void ClosePanel()
    {
        IsRating = false;
        // Plays the show clip in reverse from its end. OnPanelClosed runs once the clip length has
        // elapsed.
        float length = animation["ConfirmPopupShow"].length;
        animation["ConfirmPopupShow"].time = length;
        animation["ConfirmPopupShow"].speed = -1f;
        animation.Play("ConfirmPopupShow");
        Invoke("OnPanelClosed", length);
    }

    private void OnPanelClosed()
    {
        m_popup.Close();

        if (OnClosed != null)
        {
            OnClosed();
        }
    }
}
