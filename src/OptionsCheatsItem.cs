/*
 * Shows an entry whose Save and Load go through static delegates shared by every instance: Save
 * passes the entry's index and relabels with any non-empty returned title, and Load passes the
 * current label text.
 */
using UnityEngine;
using System;

public class OptionsCheatsItem : MonoBehaviour
{

	[SerializeField]
	private UILabel m_label;
	[SerializeField]
	private UIButtonMessage m_saveButton;
	[SerializeField]
	private UIButtonMessage m_loadButton;
	private int m_index;

	public static Func<int, string> OnSave;
	public static Action<string> OnLoad;
	
	public void Setup (string title, int index, bool showSave)
	{
		m_label.text = title;
		m_index = index;
		m_saveButton.gameObject.SetActive(showSave);
	}

	public void Save ()
	{
		if (OnSave != null)
		{
			string title = OnSave(m_index);
			if (!string.IsNullOrEmpty(title))
			{
				m_label.text = title;
			}
		}
	}

	public void Load ()
	{
		if (OnLoad != null)
		{
			OnLoad(m_label.text);
		}
	}
}
