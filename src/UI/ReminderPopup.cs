using System;

/// <summary>
/// A prompt the town shows now and then (rate me, like me). It remembers, in the save, the
/// player's last answer, when it was last shown and in which app version.
/// </summary>
public abstract class ReminderPopup : ISavable
{
	protected ReminderPopupResponse m_response = ReminderPopupResponse.None;
	protected int m_appVersion;

	private Action m_completeCallback;

	/// <summary>
	/// When the prompt was last shown.
	/// </summary>
	public DateTime PromptTime { get; protected set; }

	public ReminderPopupResponse Response
	{
		get { return m_response; }
	}

	public string Key
	{
		get { return GetType().Name; }
	}

	public abstract bool ShouldShowPrompt();

	/// <summary>
	/// completeCallback is called once the prompt is closed.
	/// </summary>
	public virtual void ShowPrompt(Action completeCallback)
	{
		m_completeCallback = completeCallback;
		PromptTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
		m_appVersion = Version.Instance.AppVersion;
	}

	protected virtual void OnPromptResponse(ReminderPopupResponse response)
	{
		m_response = response;
	}

	protected virtual void OnPromptClosed()
	{
		Action callback = m_completeCallback;
		m_completeCallback = null;

		if (callback != null)
		{
			callback();
		}
	}

	public void WriteSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);

		OBROFENSaveData.Dico.SetValue("Response", (int)m_response);
		OBROFENSaveData.Dico.SetValue("AppVersion", m_appVersion);
		OBROFENSaveData.Dico.SetValue("PromptTime", PromptTime.Ticks);

		OBROFENSaveData.Dico.Pop();
	}

	public void ReadSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);

		m_response = (ReminderPopupResponse)OBROFENSaveData.Dico.GetValue<int>("Response", (int)ReminderPopupResponse.None);
		m_appVersion = OBROFENSaveData.Dico.GetValue<int>("AppVersion", 0);
		PromptTime = new DateTime(OBROFENSaveData.Dico.GetValue<long>("PromptTime", 0));

		OBROFENSaveData.Dico.Pop();
	}
}
