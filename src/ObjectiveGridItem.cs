/*
 * Shows one objective as a grid row: its name, one checkbox per viewable step (up to the number of
 * checkbox widgets), and its reward. Unlike the achievement row, it keeps the Objective object
 * itself. RefreshContent re-renders that same object, and CollectReward reports it to the
 * objective manager before granting the reward.
 */
using System;
using UnityEngine;

public class ObjectiveGridItem : GoalGridItem<Objective>
{
	[SerializeField]
	private UILabel m_nameLabel;
	[SerializeField]
	private UICheckbox[] m_steps;
	[SerializeField] 
	private Color m_incompleteColour;
	[SerializeField] 
	private Color m_completeColour;

	public static Action<ObjectiveGridItem> OnCollectReward;

	private Objective m_objective;

	public override void PopulateContent(Objective objective)
	{
		m_itemName = objective.Name;

		m_nameLabel.text = m_itemName;
		m_objective = objective;

		// Add all viewable steps to the list.
		System.Collections.Generic.List<int> viewableSteps = new System.Collections.Generic.List<int>();
		// Indices of viewable steps are gathered first so the boxes fill in order without gaps,
		// e.g. if only steps 0 and 2 are viewable, step 2 goes in the second box.
		for (int index = 0; index < objective.Steps.Count; ++index)
		{
			if (objective.Steps[index].IsViewable)
			{
				viewableSteps.Add(index);
			}
		}

		for (int i = 0; i < m_steps.Length; i++)
		{
			// Lookup steps from the list of viewable steps, missing boxes are hidden.
			if (i < viewableSteps.Count)
			{
				int index = viewableSteps[i];
				m_steps[i].gameObject.SetActive(true);
				// A finished objective ticks every step; otherwise a step counts as done in any
				// state other than Incomplete.
				bool isCompleted = objective.IsComplete || (objective.Steps[index].State != ObjectiveStepState.Incomplete);
				m_steps[i].isChecked = isCompleted;

				Transform labelTransform = m_steps[i].transform.Find("Label");
				UILabel label = labelTransform.GetComponent<UILabel>();

				label.text = objective.Steps[index].Description;
				label.color = isCompleted ? m_completeColour : m_incompleteColour;
			}
			else
			{
				m_steps[i].gameObject.SetActive(false);
			}
		}

		// Without Data, the reward widgets keep whatever they showed before.
		if (objective.Data != null)
		{
			bool isComplete = objective.IsComplete;
			bool grayOutCollectButton = false;
			// A completed silver reward can be collected only while some silver is missing; when
			// none is missing, the greyed button shows instead.
			if (objective.Data.Reward == RewardType.Silver && isComplete)
			{
				isComplete = isComplete && App.Instance.LRPlayer.Currencies.PercentageSilverMissing > float.Epsilon;
				grayOutCollectButton = !isComplete;
			}

			SetupReward(objective.Data.Reward, objective.Data.RewardID, objective.Data.RewardAmount, 
				isComplete, grayOutCollectButton);
		}
	}

	public override void RefreshContent()
	{
		PopulateContent(m_objective);
	}

	private void CollectReward()
	{
		App.Instance.ObjectiveManager.RewardCollected(m_objective);
		GrantReward(m_objective.Data.Reward, m_objective.Data.RewardID, m_objective.Data.RewardAmount,
			Currencies.IncomeContext.ObjectiveReward, m_objective.Data.SwrveID);

		if (OnCollectReward != null)
		{
			OnCollectReward(this);
		}
	}
}
