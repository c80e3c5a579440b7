using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A debug drop-down list drawn with the immediate GUI: while open, one button per item under its
/// rect; picking one closes the list and reports the item.
/// </summary>
public class GUIDropDownMenu : MonoBehaviour
{
	private List<string> m_items = new List<string>();
	private Rect m_rect;
	private Action<string> m_onItemSelected;
	private bool m_open;

	public bool IsOpen
	{
		get { return m_open; }
	}

	public void Setup(List<string> items, Rect rect, Action<string> onItemSelected)
	{
		m_items = items;
		m_rect = rect;
		m_onItemSelected = onItemSelected;
	}

	public void ToggleState()
	{
		m_open = !m_open;
	}

	void OnGUI()
	{
		if (!m_open)
		{
			return;
		}

		for (int i = 0; i < m_items.Count; i++)
		{
			Rect itemRect = new Rect(m_rect.x, m_rect.y + (i + 1) * m_rect.height, m_rect.width, m_rect.height);

			if (GUI.Button(itemRect, m_items[i]))
			{
				m_open = false;

				if (m_onItemSelected != null)
				{
					m_onItemSelected(m_items[i]);
				}
				break;
			}
		}
	}
}
