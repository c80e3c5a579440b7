/*
 * Shows a title and, when OnButtonClick runs, passes the stored mission id to the callback handed
 * to Setup.
 */
using UnityEngine;
using System;

public class OptionsCheatsDMItem : MonoBehaviour
{

	[SerializeField]
	private UILabel m_label;
	private int m_missionId;
	private Action<int> m_onMissionClick;
	
	public void Setup (string title, int missionId, Action<int> onClick)
	{
		m_label.text = title;
		m_missionId = missionId;
		m_onMissionClick = onClick;
	}
	
	private void OnButtonClick ()
	{
		m_onMissionClick(m_missionId);		
	}
}
