/// <summary>
/// The player's answer to a reminder prompt; None until the prompt has been answered.
/// </summary>
public enum ReminderPopupResponse
{
	None,
	Yes,
	No,
	RemindMeLater,
}
