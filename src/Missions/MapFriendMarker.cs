using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A friend's portrait on the map at the quest location the friend has reached. Friends on the
/// same location share one marker; tapping it again while selected shows the next of them.
/// </summary>
public class MapFriendMarker : MonoBehaviour
{
	[SerializeField] private UILabel m_nameLabel;
	[SerializeField] private GameObject m_selectedGO;

	public Action<MapFriendMarker> OnFriendSelected;

	private List<FacebookFriend> m_friends = new List<FacebookFriend>();
	private int m_selectedIndex = 0;
	private bool m_isMarkerSelected = false;

	public bool IsMarkerSelected
	{
		get { return m_isMarkerSelected; }
		set
		{
			m_isMarkerSelected = value;
			if (m_selectedGO != null)
			{
				m_selectedGO.SetActive(value);
			}
		}
	}

	public FacebookFriend SelectedFriend
	{
		get { return (m_friends.Count > 0) ? m_friends[m_selectedIndex] : null; }
	}

	public void AddFriend(FacebookFriend friend)
	{
		m_friends.Add(friend);
		UpdateLabel();
	}

	private void OnClick()
	{
		if (m_isMarkerSelected && m_friends.Count > 1)
		{
			m_selectedIndex = (m_selectedIndex + 1) % m_friends.Count;
			UpdateLabel();
		}

		if (OnFriendSelected != null)
		{
			OnFriendSelected(this);
		}
	}

	private void UpdateLabel()
	{
		if (m_nameLabel != null && SelectedFriend != null)
		{
			m_nameLabel.text = SelectedFriend.Name;
		}
	}
}
