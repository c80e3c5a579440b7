/// <summary>
/// What a ServerProcess does; App queues processes and can drop them by type.
/// </summary>
public enum ServerProcessType
{
	Reconnection,
	FacebookLogout,
	UploadSave,
	IAP,
	SendMail,
	VisitFriend,
}

public enum LoginCompleteStatus
{
	LoginSuccess,
	FB_API_LoginCancelled,
	FB_API_LoginFailed,
	FB_API_LoginDetailsFailed,
	FB_API_PermissionDenied,
}

/// <summary>
/// Gift mails carry None; the tavern collects TreeVisit mails.
/// </summary>
public enum MailType
{
	None,
	TreeVisit,
}
