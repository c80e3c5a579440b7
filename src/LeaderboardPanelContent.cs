/*
 * Builds a single friends leaderboard tab ranked by highest streak. When logged in to Facebook
 * with user data present, it copies the friends list, adds the player with their best streak and
 * current quest mission, sorts the list descending by streak and creates one row per entry. The
 * no-friends label shows only when not logged in, so being logged in without user data leaves the
 * tab empty with the label hidden.
 */
using System;
using System.Collections.Generic;
using ExRocket;
using UnityEngine;

public class LeaderboardPanelContent : GridPanelContent
{
	[SerializeField]
	private UILabel m_noFriendsLabel;

	protected override void OnMenuOpened()
	{
		base.OnMenuOpened();
	}

	protected override bool OnMenuClosed()
	{
		return base.OnMenuClosed();
	}

	protected override bool OnMenuLoaded()
	{
		return base.OnMenuLoaded();
	}

	protected override void OnMenuExit()
	{
		base.OnMenuExit();
	}

	protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab)
	{
		string tabPageId = "fbfriends";

		GameObject tabFriendsButtonGameObject = Instantiate(tabButtonPrefab) as GameObject;
		UITabButton tabFriendsButton = tabFriendsButtonGameObject.GetComponent<UITabButton>();
		tabFriendsButton.TabId = tabPageId;
		tabFriendsButton.IconName = tabPageId;
		m_tabPanel.AddTab(tabFriendsButton);

		m_tabPanel.AddPage(tabPageId).FirstPage.cellHeight = m_tabPanel.DragPanel.GetComponent<UIGrid>().cellHeight; // configure cellsize once per tab
		
		// The tab buttons are hidden because only this one page is added.
		m_tabPanel.DisplayTabs(false);
		
		FacebookFriend playerdata = SocialManager.Instance.UserFacebookData;
		
		if(SocialManager.Instance.LoggedInWithFacebookAccount && playerdata != null)
		{
			//get clone of friends list
			List<FacebookFriend> friendsList = new List<FacebookFriend>(SocialManager.Instance.FacebookFriends);
			
			//insert staged streak
			int highestStreak = App.Instance.LRPlayer.StreakHighestRecord;
			playerdata.SetGameInfo(App.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID, highestStreak, string.Empty);
			friendsList.Add(playerdata);
			
			//sort
			friendsList.Sort(SortFriends);
			
			// Tied streaks share the rank of the first entry in the tie, and the next distinct
			// streak takes its position plus one, e.g. streaks 9, 7, 7, 4 get ranks 1, 2, 2, 4.
			int currScore = 1;
			int lastScore = -1;
			for(int i = 0; i < friendsList.Count; i++)
			{
				GameObject tabFriendsPanelItemGameObject = CreateItem(tabPanelItemPrefab);
				m_tabPanel.AddItem(tabPageId, tabFriendsPanelItemGameObject);
				UpdateItem(tabFriendsPanelItemGameObject);
				
				if(lastScore != friendsList[i].Streak)
				{
					currScore = i+1;
				}
				
				LeaderboardGridItem leaderboardView = tabFriendsPanelItemGameObject.GetComponent<LeaderboardGridItem>();
				
				leaderboardView.Setup(currScore, friendsList[i]);
				
				lastScore = friendsList[i].Streak;
			}
		}
		
		m_noFriendsLabel.gameObject.SetActive(!SocialManager.Instance.LoggedInWithFacebookAccount);
	}
	
	private GameObject CreateItem(GameObject tabPanelItemPrefab)
	{
		GameObject friendsPanelItemGameObject = Instantiate(tabPanelItemPrefab) as GameObject;
		friendsPanelItemGameObject.SetActive(false);
		
		UpdateItem(friendsPanelItemGameObject);
		
		return friendsPanelItemGameObject;
	}
	
	protected override void UpdateItem(GameObject itemGO)
	{
	}
	
	/// <summary>
	/// Compares b against a, so the sort is descending by streak; List.Sort is not stable, so the
	/// order among equal streaks is not fixed.
	/// </summary>
	private int SortFriends(FacebookFriend a, FacebookFriend b)
	{
		return b.Streak.CompareTo(a.Streak);
	}
}
