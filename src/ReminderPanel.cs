/*
 * Base for reminder panels: sets the shown reward amount and hooks the popup buttons.
 */
using UnityEngine;

public abstract class ReminderPanel : MonoBehaviour
{

	public abstract void SetRewardQuantity(int quantity);

	public abstract void SetPopupCallbacks (ConfirmPopup popup);
}
