using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ObjectivePanelContentCategories
{
	public string categoryId;
	public string categoryName;
	public string categoryIcon;
}

/// <summary>
/// Goals and achievements menu. The first category is objectives, and the next three are the
/// achievement categories in AchievementCategory order.
/// </summary>
public class ObjectivePanelContent : GridPanelContent
{
	[SerializeField]
	private UILabel m_windowTitle;
	[SerializeField]
	private List<ObjectivePanelContentCategories> m_categories;

	[SerializeField]
	private GameObject m_objectiveItemPrefab;
	
	[SerializeField]
	private Color m_tabValueColour;
	[SerializeField]
	private Color m_tabOutlineColour;
	
	private UITabPage m_objectiveTabPage;
	
	public static Action OnObjectivePanelMenuClosed;

	// track collected objectives/achievements to play the collect animation - store the grid item(s) that we are waiting to remove when we reach
	//  the local animation function
	private List<ObjectiveGridItem> m_collectedObjectives = new List<ObjectiveGridItem>();
	private List<AchievementGridItem> m_collectedAchievements = new List<AchievementGridItem>();

	private bool m_resortObjectives;
	private bool m_resortAchievements;

	private void OnDestroy()
	{
		ObjectiveManager.OnObjectiveCompleted -= OnObjectiveCompleted;
		LRAchievementManager.OnAchievementComplete -= OnAchievementComplete;
	}

	protected override bool OnMenuLoaded()
	{
		base.OnMenuLoaded();
		// Returns false whatever the base returns.
		return false;
	}

	protected override void OnMenuOpened()
	{
		base.OnMenuOpened();
		m_windowTitle.text = StringLocalisation.Localise("STRING_GOALS");
		
		string categoryId = m_categories[0].categoryId;

		List<ObjectiveGridItem> objectives = m_tabPanel.GetItemsList<ObjectiveGridItem>(categoryId);
		// A count mismatch also triggers a rebuild, so objectives that were added or removed are
		// picked up without a completion event.
		if(m_resortObjectives || App.Instance.ObjectiveManager.NumViewableObjectives != objectives.Count)
		{
			// If a new objective has been completed since the last time the page was opened, we need to re-populate the list
			// in the correct order (reward ready, in progress, locked).
			m_resortObjectives = false;
			PopulateObjectivesPage();
		}

		if(m_resortAchievements)
		{
			m_resortAchievements = false;
			ResortAchievements();
		}
		
		for(int i=0; i<m_categories.Count; i++)
		{
			UITabButton tabButton = m_tabPanel.GetTabButton(m_categories[i].categoryId);
			tabButton.CounterLbl.color = m_tabValueColour;
			tabButton.CounterLbl.effectDistance = new Vector2(1.2f, 1.2f);
			tabButton.CounterLbl.effectStyle = UILabel.Effect.Outline;
			tabButton.CounterLbl.effectColor = m_tabOutlineColour;
			tabButton.CounterLbl.transform.localScale = new Vector3(30, 30, 1);
			// Category index i maps to achievement category i-1, because index 0 is objectives. A
			// zero count shows no number.
			int num = (i == 0) ? App.Instance.ObjectiveManager.GetNumberOfRewardsToCollect() : App.Instance.LRAchievementManager.GetNumberOfAchievementsToCollect((AchievementCategory)(i - 1));
			tabButton.Counter = (num != 0) ? num.ToString() : string.Empty;
		}

		// Subscribed on open and removed on close, so collect events only reach this panel while
		// it is open.
		ObjectiveGridItem.OnCollectReward += OnCollectObjectiveReward;
		AchievementGridItem.OnCollectReward += OnCollectAchievementReward;

		UITabPanel.OnTabPageChanged += OnTabPageChanged;
	}

	protected override bool OnMenuClosed()
	{
		ObjectiveGridItem.OnCollectReward -= OnCollectObjectiveReward;
		AchievementGridItem.OnCollectReward -= OnCollectAchievementReward;

		UITabPanel.OnTabPageChanged -= OnTabPageChanged;
		return base.OnMenuClosed();
	}

	protected override void OnMenuExit()
	{
		if(OnObjectivePanelMenuClosed != null)
		{
			OnObjectivePanelMenuClosed();
		}
		// If a reward is currently collected, but the menu is closed before the animation finishes, don't crash
		CancelInvoke("ObjectiveAnimFinished");
		CancelInvoke("AchievementAnimFinished");
		m_collectedObjectives.Clear();
		m_collectedAchievements.Clear();

		base.OnMenuExit();
	}
	
	protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab)
	{
		PopulateObjectivesPage();
		// Completion handlers stay subscribed until OnDestroy, so completions while the menu is
		// closed still flag a resort.
		LRAchievementManager.OnAchievementComplete += OnAchievementComplete;
		ObjectiveManager.OnObjectiveCompleted += OnObjectiveCompleted;
		// Requires at least four entries in m_categories.
		for(int id=0; id<3; id++)
		{
			string categoryId = m_categories[id+1].categoryId;

			m_tabPanel.AddPage(categoryId);
	
			List<LRAchievement> achievements = App.Instance.LRAchievementManager.GetAchievements((AchievementCategory)id);
			foreach (LRAchievement achievement in achievements)
			{
				GameObject tabPanelItemGameObject = CreateItem(tabPanelItemPrefab, achievement);
				m_tabPanel.AddItem(categoryId, tabPanelItemGameObject);
				UpdateItem(tabPanelItemGameObject);
			}
		}
		
		for(int i=0; i<m_categories.Count; i++)
		{
			GameObject uiTabButtonGameObject = Instantiate(tabButtonPrefab) as GameObject;
			UITabButton tabButton = uiTabButtonGameObject.GetComponent<UITabButton>();
			tabButton.TabId = m_categories[i].categoryId;
			tabButton.IconName = m_categories[i].categoryIcon;
			m_tabPanel.AddTab(tabButton);
		}
	}
	
	//method to update the objective and achievements, does not re-create them
	protected override void UpdateItem(GameObject item)
	{
		GridItem contentItem = item.GetComponent<GridItem>();
		
		if(contentItem.Category == m_categories[0].categoryId)
		{
			ObjectiveGridItem objectiveGridItem = contentItem as ObjectiveGridItem;
			objectiveGridItem.RefreshContent();
		}
		else
		{
			AchievementGridItem achievementGridItem = contentItem as AchievementGridItem;
			achievementGridItem.RefreshContent();
		}
	}
	
	/// <summary>
	/// The prefab must carry a GoalGridItem of the matching content type.
	/// </summary>
	private GameObject CreateItem<T>(GameObject tabPanelItemPrefab, T content)
	{
		GameObject objectivePanelItemGameObject = Instantiate(tabPanelItemPrefab) as GameObject;
		objectivePanelItemGameObject.SetActive(false);

		GoalGridItem<T> view = objectivePanelItemGameObject.GetComponent<GoalGridItem<T>>();
		view.PopulateContent(content);
		view.IsSelectable = false;
		
		return objectivePanelItemGameObject;
	}

	private void PopulateObjectivesPage()
	{
		string categoryId = m_categories[0].categoryId;
		// The objectives page is cleared and rebuilt in the manager's order, and it becomes the
		// current tab.
		m_tabPanel.ClearTab(categoryId);
		m_objectiveTabPage = m_tabPanel.AddPage(categoryId);
		m_tabPanel.SwitchTab(categoryId);

		List<Objective> viewableObjectives = App.Instance.ObjectiveManager.ViewableObjectives;

		for (int i = 0; i < viewableObjectives.Count; i++)
		{
			GameObject tabPanelItemGameObject = CreateItem(m_objectiveItemPrefab, viewableObjectives[i]);
			m_tabPanel.AddItem(categoryId, tabPanelItemGameObject);
		}
	}

	private void OnTabPageChanged(string tabID)
	{
		if(tabID == m_categories[0].categoryId)
		{
			m_windowTitle.text = StringLocalisation.Localise("STRING_GOALS");
		}
		else
		{
			m_windowTitle.text = StringLocalisation.Localise("STRING_ACHIEVEMENTS");
		}

		// If an new achievement has completed, we need to re-populate the list in the correct order
		// (reward ready, in progress, locked).
		if(m_resortAchievements)
		{
			m_resortAchievements = false;
			ResortAchievements();
		}
	}

	private void UpdateTabCounters()
	{
		for(int i=0; i<m_categories.Count; i++)
		{
			UITabButton tabButton = m_tabPanel.GetTabButton(m_categories[i].categoryId);
			int num = (i == 0) ? App.Instance.ObjectiveManager.GetNumberOfRewardsToCollect() : App.Instance.LRAchievementManager.GetNumberOfAchievementsToCollect((AchievementCategory)(i - 1));
			tabButton.Counter = (num != 0) ? num.ToString() : string.Empty;
		}
	}

	private void OnCollectObjectiveReward(ObjectiveGridItem gridItem)
	{
		// play item zoom out anim
		TweenScale tweenScale = gridItem.GetComponent<TweenScale>();
		tweenScale.enabled = true;
		tweenScale.Play(true);

		// ObjectiveAnimFinished will handle collection and removal from store
		Invoke("ObjectiveAnimFinished", tweenScale.duration + 0.1f);

		// mark item as collected locally
		m_collectedObjectives.Add(gridItem);

		UpdateTabCounters();
	}

	/// <summary>
	/// Invokes fire in the order they were scheduled with equal delays, so the first queued item is
	/// the one to remove.
	/// </summary>
	private void ObjectiveAnimFinished()
	{
		if(m_collectedObjectives.Count > 0)
		{
			GridItem gridItem = m_collectedObjectives[0];

			m_collectedObjectives.RemoveAt(0);

			// remove item from storage - leave the animation for ScreenManager to zoom out
			m_objectiveTabPage.RemoveItem(gridItem.gameObject);
		}
	}

	private void OnCollectAchievementReward(AchievementGridItem gridItem)
	{
		// play item zoom in anim
		TweenScale tweenScale = gridItem.GetComponent<TweenScale>();
		tweenScale.enabled = true;
		tweenScale.Play(true);

		// AchievementAnimFinished will refresh the item
		Invoke("AchievementAnimFinished", tweenScale.duration + 0.1f);

		// mark item as collected locally
		m_collectedAchievements.Add(gridItem);

		UpdateTabCounters();
	}

	private void AchievementAnimFinished()
	{
		if(m_collectedAchievements.Count > 0)
		{
			AchievementGridItem item = m_collectedAchievements[0];

			m_collectedAchievements.RemoveAt(0);

			// animate out - backwards
			TweenScale ts = item.GetComponent<TweenScale>();
			ts.Play(false);

			// Repopulates with the achievement's next step after the row scales back in.
			item.PopulateContent(App.Instance.LRAchievementManager.GetAchievement(item.AchievementID));
		}
	}

	private void OnAchievementComplete(LRAchievement a, int numRewards)
	{
		// If an achievement is completed, we want to update the page next time it is opened
		// as it should be resorted to bring the achievements up at the top.
		m_resortAchievements = true;

	}

	private void OnObjectiveCompleted(Objective o, int numRewards)
	{
		// Resort the objectives next time the page is opened. 
		m_resortObjectives = true;
	}

	/// <summary>
	/// Refills existing rows in place, so each category must still have at least as many rows as
	/// achievements.
	/// </summary>
	private void ResortAchievements()
	{
		for(int id=0; id<3; id++)
		{
			string categoryId = m_categories[id+1].categoryId;

			List<AchievementGridItem> achievementItems = m_tabPanel.GetItemsList<AchievementGridItem>(categoryId);
			List<LRAchievement> achievements = App.Instance.LRAchievementManager.GetAchievements((AchievementCategory)id);

			for (int i = 0; i < achievements.Count; i++)
			{
				achievementItems[i].PopulateContent(achievements[i]);
			}
		}
	}

	public new enum ListType
	{
		/// <summary>
		/// Children must refer to these numbers.
		/// </summary>
		Objectives = 1, // Children must refer to these numbers!
		Achievements = 2,
		SocialAchievements = 3
	}
}
