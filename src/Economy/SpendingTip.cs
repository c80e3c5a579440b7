using System;

/// <summary>
/// An offer shown once to help the player spend (a builder, a sale...). Trigger shows it when its
/// conditions hold; after the player confirms, Update runs until the tip marks itself completed.
/// </summary>
public abstract class SpendingTip : ISavable
{
	private string m_key;
	private bool m_hasBeenTriggered;
	private bool m_isCompleted;

	protected SpendingTip(string key)
	{
		m_key = key;
	}

	public string Key
	{
		get { return m_key; }
	}

	public bool HasBeenTriggered
	{
		get { return m_hasBeenTriggered; }
	}

	public bool IsCompleted
	{
		get { return m_isCompleted; }
	}

	/// <summary>
	/// Shows the tip's offer if it was never shown and its conditions hold; cancelTipCB runs when
	/// the player declines.
	/// </summary>
	public bool Trigger(object dataObject, Action cancelTipCB)
	{
		if (m_hasBeenTriggered || !CanTrigger(dataObject))
		{
			return false;
		}

		m_hasBeenTriggered = true;

		SpendingTipsData data = new SpendingTipsData();
		SpendingTipsData dbData = MonoSingleton<App>.Instance.GameDB.GetSpendingTipsData(m_key);
		if (dbData != null)
		{
			data.Key = dbData.Key;
			data.Title = dbData.Title;
			data.Description = dbData.Description;
			data.Message = dbData.Message;
			data.CharacterName = dbData.CharacterName;
			data.Icon = dbData.Icon;
		}
		else
		{
			data.Key = m_key;
		}
		OnPendingTipsOfferAboutToShow(ref data);

		ConfirmPopup.ShowSpendingTipsOffer(data, (popup) => OnTipConfirmed(), (popup) =>
		{
			if (cancelTipCB != null)
			{
				cancelTipCB();
			}
		});
		return true;
	}

	protected abstract bool CanTrigger(object dataObject);

	protected virtual void OnPendingTipsOfferAboutToShow(ref SpendingTipsData data)
	{
	}

	protected virtual void OnTipConfirmed()
	{
	}

	public virtual void Update()
	{
	}

	protected void MarkAsCompleted()
	{
		m_isCompleted = true;
	}

	public void WriteSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);
		OBROFENSaveData.Dico.SetValue("Triggered", m_hasBeenTriggered);
		OBROFENSaveData.Dico.SetValue("Completed", m_isCompleted);
		OBROFENSaveData.Dico.Pop();
	}

	public void ReadSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);
		m_hasBeenTriggered = OBROFENSaveData.Dico.GetValue<bool>("Triggered", false);
		m_isCompleted = OBROFENSaveData.Dico.GetValue<bool>("Completed", false);
		OBROFENSaveData.Dico.Pop();
	}
}
