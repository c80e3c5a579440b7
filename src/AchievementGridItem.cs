/*
 * Shows one achievement as a grid row: its name with the number of collected steps out of 3, its
 * description, its progress capped at the current step's target, one rosette per collected step,
 * and its reward through the base class SetupReward. The ID stored in PopulateContent is the row's
 * only link back to its data, so RefreshContent and CollectReward fetch the achievement from the
 * manager by that ID and need PopulateContent to have run first.
 */
using System;
using UnityEngine;

public class AchievementGridItem : GoalGridItem<LRAchievement>
{
	[SerializeField]
	private UILabel m_nameLabel;
	[SerializeField]
	private UILabel m_descriptionLabel;
	[SerializeField]
	private UILabel m_progressLabel;
	[SerializeField]
	private UISlider m_progressBar;

	[SerializeField]
	private GameObject[] m_rosettes;

	/// <summary>
	/// Raised after a reward has been granted; listeners receive the row that was collected.
	/// </summary>
	public static Action<AchievementGridItem> OnCollectReward;

	private int m_achievementID;

	public int AchievementID
	{
		get
		{
			return m_achievementID;
		}
	}

	public override void PopulateContent(LRAchievement contentObject)
	{
		m_itemName = contentObject.Data.name;

		int step = contentObject.StepCollected;
		int progress = contentObject.CurrentAmount;
		int target = contentObject.StepTarget(step);
		progress = Mathf.Min(progress, target);

		m_nameLabel.text = string.Format(StringLocalisation.Localise(contentObject.Data.name) + " {0}/{1}", step, 3);
		m_descriptionLabel.text = StringLocalisation.Localise(contentObject.Data.description);
		m_achievementID = contentObject.Data.id;
		m_progressLabel.text = Mathf.Min(progress, target) + "/" + target;
		m_progressBar.sliderValue = (float)Mathf.Min(progress, target) / (float)target;

		for (int i = 0; i < m_rosettes.Length; i++)
		{
			// Rosette i is lit when more than i steps are collected, e.g. step 2 lights rosettes 0
			// and 1.
			m_rosettes[i].SetActive(step > i);
		}

		bool alreadyMaxed = App.Instance.LRPlayer.Currencies.AtMaxCurrency(contentObject.RewardType);
		// The live collect button shows only for a newly completed achievement whose reward
		// currency is not at its cap; a completed but capped one shows the greyed-out button
		// instead.
		SetupReward(contentObject.RewardType, contentObject.RewardID, contentObject.RewardAmount, contentObject.HasNewAchievementCompleted && !alreadyMaxed, contentObject.HasNewAchievementCompleted);
	}

	public override void RefreshContent()
	{
		PopulateContent(App.Instance.LRAchievementManager.GetAchievement(m_achievementID));
	}

	private void CollectReward()
	{
		LRAchievement achievement = App.Instance.LRAchievementManager.GetAchievement(m_achievementID);

		RewardType type = achievement.RewardType;
		string rewardID = achievement.RewardID;
		int amount = achievement.RewardAmount;

		// Reward type, ID and amount are read before ConsumeStep, so the grant uses the values
		// read for the step being collected, whatever ConsumeStep changes.
		achievement.ConsumeStep();

		GrantReward(type, rewardID, amount, Currencies.IncomeContext.AchievementReward, achievement.Data.SwrveID);

		if (OnCollectReward != null)
		{
			OnCollectReward(this);
		}
	}
}
