/*
 * Debug panel that shows achievements twelve at a time, on rows Label1..Label12 with
 * ActionButton1..ActionButton12, and lets each button bump the stat behind its row.
 * UIButtonMessage calls methods by name, so Awake wires the twelve buttons to
 * IncrStat0..IncrStat11 and the three tabs to ShowAchievement0..ShowAchievement2. A tab picks a
 * page of twelve indices and records its first index in m_offset. IncrementStat adds that offset
 * to the row number to find the achievement.
 */
using UnityEngine;

public class OptionsCheatAchievement : MonoBehaviour
{
	private void Awake()
	{
		int num = 0;
		for (int i = 0; i < 12; i++)
		{
			UIButtonMessage component = base.transform.Find("ActionButton" + (i + 1)).GetComponent<UIButtonMessage>();
			component.target = base.gameObject;
			component.functionName = "IncrStat" + i;
		}
		num = 0;
		while (num < 3)
		{
			UIButtonMessage component2 = base.transform.Find("Tab" + (num + 1)).GetComponent<UIButtonMessage>();
			component2.target = base.gameObject;
			component2.functionName = "ShowAchievement" + num;
			num++;
		}
	}

	private void OnEnable()
	{
		// Opening the panel shows the middle page, achievement indices 12 to 23.
		this.ShowAchievement1();
	}

	private void DisplayAchievements(int s, int e)
	{
		this.m_offset = s;
		// Clamp the last index to the final achievement. For example, with 30 achievements
		// ShowAchievement2 asks for 24..35, shows 24..29 on rows 1..6 and hides rows 7..12.
		int num = Mathf.Min(e, MonoSingleton<App>.Instance.LRAchievementManager.GetNumAchievements - 1);
		for (int i = s; i <= num; i++)
		{
			this.DisplayAchievement(i, i - s);
		}
		if (num < e)
		{
			for (int j = num + 1; j <= e; j++)
			{
				base.transform.Find("Label" + (j - s + 1)).gameObject.SetActive(false);
				base.transform.Find("ActionButton" + (j - s + 1)).gameObject.SetActive(false);
			}
		}
	}

	private void DisplayAchievement(int i, int lblIndex)
	{
		LRAchievement achievement = MonoSingleton<App>.Instance.LRAchievementManager.GetAchievement(i);
		int currentAmount = achievement.CurrentAmount;
		int num = 0;
		int completionLevel = achievement.GetCompletionLevel(out num);
		// Row text is the localised name, then the completion level out of 3, then the current
		// amount against the amount returned through GetCompletionLevel's out value.
		string text = string.Concat(new object[]
		{
			StringLocalisation.Localise(achievement.Data.name),
			"(",
			completionLevel,
			"/3)   ",
			currentAmount,
			"/",
			num
		});
		Transform transform = base.transform.Find("Label" + (lblIndex + 1));
		transform.GetComponent<UILabel>().text = text;
		transform.gameObject.SetActive(true);
		base.transform.Find("ActionButton" + (lblIndex + 1)).gameObject.SetActive(true);
	}

	private void IncrementStat(int i)
	{
		int num = i + this.m_offset;
		LRAchievement achievement = MonoSingleton<App>.Instance.LRAchievementManager.GetAchievement(num);
		int num2 = 0;
		// num2 stays 0, so Max(1, 0 / 10) makes each press add exactly 1 to the stat.
		MonoSingleton<App>.Instance.Gamestats.IncrementStat(achievement.Data.statType, Mathf.Max(1, num2 / 10));
		// Redraws only this row, so its amount and level show the increment.
		this.DisplayAchievement(num, i);
	}

	public void ShowAchievement0()
	{
		this.DisplayAchievements(0, 11);
	}

	public void ShowAchievement1()
	{
		this.DisplayAchievements(12, 23);
	}

	public void ShowAchievement2()
	{
		this.DisplayAchievements(24, 35);
	}

	public void IncrStat0()
	{
		this.IncrementStat(0);
	}

	public void IncrStat1()
	{
		this.IncrementStat(1);
	}

	public void IncrStat2()
	{
		this.IncrementStat(2);
	}

	public void IncrStat3()
	{
		this.IncrementStat(3);
	}

	public void IncrStat4()
	{
		this.IncrementStat(4);
	}

	public void IncrStat5()
	{
		this.IncrementStat(5);
	}

	public void IncrStat6()
	{
		this.IncrementStat(6);
	}

	public void IncrStat7()
	{
		this.IncrementStat(7);
	}

	public void IncrStat8()
	{
		this.IncrementStat(8);
	}

	public void IncrStat9()
	{
		this.IncrementStat(9);
	}

	public void IncrStat10()
	{
		this.IncrementStat(10);
	}

	public void IncrStat11()
	{
		this.IncrementStat(11);
	}

	public void IncrStat12()
	{
		this.IncrementStat(12);
	}

	public void IncrStat13()
	{
		this.IncrementStat(13);
	}

	public void IncrStat14()
	{
		this.IncrementStat(14);
	}

	public void IncrStat15()
	{
		this.IncrementStat(15);
	}

	public void IncrStat16()
	{
		this.IncrementStat(16);
	}

	public void IncrStat17()
	{
		this.IncrementStat(17);
	}

	public void IncrStat18()
	{
		this.IncrementStat(18);
	}

	public void IncrStat19()
	{
		this.IncrementStat(19);
	}

	public void IncrStat20()
	{
		this.IncrementStat(20);
	}

	public void IncrStat21()
	{
		this.IncrementStat(21);
	}

	public void IncrStat22()
	{
		this.IncrementStat(22);
	}

	public void IncrStat23()
	{
		this.IncrementStat(23);
	}

	public void IncrStat24()
	{
		this.IncrementStat(24);
	}

	public void IncrStat25()
	{
		this.IncrementStat(25);
	}

	public void IncrStat26()
	{
		this.IncrementStat(26);
	}

	public void IncrStat27()
	{
		this.IncrementStat(27);
	}

	/// <summary>
	/// First achievement index of the page on screen; DisplayAchievements sets it.
	/// </summary>
	private int m_offset;
}
