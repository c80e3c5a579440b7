/*
 * Reminder panel for liking the game. Confirm or cancel on the popup sends Yes or No to the static
 * OnResponse. The panel then plays its show animation backwards and, once that ends, closes the
 * popup and raises OnClosed. Both handlers are static, so they are shared by every instance.
 */
using System;
using UnityEngine;

public class LikeMePanel : ReminderPanel
{

    public static Action<ReminderPopupResponse> OnResponse;
    public static Action OnClosed;

    [SerializeField]
    private UILabel m_messageLabel;

    private ConfirmPopup m_popup;

    private ReminderPopupResponse m_response;

    public override void SetRewardQuantity(int quantity)
    {
        // The label's current text is the localisation key, and the quantity is formatted into the
        // localised string.
        m_messageLabel.text = string.Format(StringLocalisation.Localise(m_messageLabel.text), quantity);
    }

    public override void SetPopupCallbacks(ConfirmPopup popup)
    {
        m_popup = popup;
        // Both buttons turn off the popup background before the panel closes.
        popup.OnConfirm = new Action<ConfirmPopup>((ConfirmPopup ConfirmPopup) =>
            {
                popup.EnableBackground(false);
                Like();
            });

		popup.OnCancel = new Action<ConfirmPopup>((ConfirmPopup ConfirmPopup) =>
            {
                popup.EnableBackground(false);
                CancelLike();
			});
    }

    private void Like()
    {
        m_response = ReminderPopupResponse.Yes;
        if (OnResponse != null)
        {
            OnResponse(m_response);
        }
        ClosePanel();
    }

    private void CancelLike()
    {
        m_response = ReminderPopupResponse.No;
        if (OnResponse != null)
        {
            OnResponse(m_response);
        }
        ClosePanel();
    }

    private void ClosePanel()
    {
        // Starting at the clip's end with speed -1 plays the show animation in reverse.
        // OnPanelClosed is invoked after the clip length, so the popup closes only when the
        // animation has finished.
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
