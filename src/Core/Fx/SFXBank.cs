using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One sound of a bank: the clip an event plays, its volume and channel.
/// </summary>
[Serializable]
public class SFXBankEntry
{
	public ESFXEvent Event;
	public AudioClip Clip;
	public float Volume = 1f;
	public ESFXCategory Category = ESFXCategory.General;
}

/// <summary>
/// A named set of sounds, one per event (e.g. a weapon's or a building's sounds).
/// </summary>
[Serializable]
public class SFXBank
{
	public string Name;
	public List<SFXBankEntry> Entries = new List<SFXBankEntry>();

	public SFXBank(string name)
	{
		Name = name;
	}

	/// <summary>
	/// The bank's sound for an event, or null when it has none.
	/// </summary>
	public SFXBankEntry GetSFX(ESFXEvent evt)
	{
		for (int i = 0; i < Entries.Count; i++)
		{
			if (Entries[i].Event == evt)
			{
				return Entries[i];
			}
		}
		return null;
	}
}
