using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches the combat scene's screens: activating a screen type shows its screens and hides the
/// others.
/// </summary>
public class UIManager : MonoBehaviour
{
	[Serializable]
	public class ScreenEntry
	{
		public ScreenType type;
		public GameObject screen;
	}

	private static UIManager s_instance;

	[SerializeField]
	private List<ScreenEntry> m_screens = new List<ScreenEntry>();

	public static UIManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(UIManager)) as UIManager;
			}
			return s_instance;
		}
	}

	public ScreenType ActiveScreenType { get; private set; }

	void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	public void ActivateScreenType(ScreenType type)
	{
		ActiveScreenType = type;

		foreach (ScreenEntry entry in m_screens)
		{
			entry.screen.SetActive(entry.type == type);
		}
	}
}
