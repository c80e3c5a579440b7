/*
 * Debug panel that pages through the objective list 38 at a time on buttons Obj1..Obj38. Pressing
 * a button writes the chosen objective's dump and its steps into two labels. Each button's own
 * label holds the objective index it shows, so a press reads the index back from that label rather
 * than keeping a page offset. Awake wires each button to the method of the same name, then fills
 * page 1 and selects the first button.
 */
using UnityEngine;

public class OptionsCheatObjectives : MonoBehaviour
{
	private void Awake()
	{
		for (int i = 1; i <= 38; i++)
		{
			UIButtonMessage component = base.transform.Find("Obj" + i).GetComponent<UIButtonMessage>();
			component.target = base.gameObject;
			component.functionName = "Obj" + i;
		}
		// Page1 must run before SetObjective(1), because SetObjective parses the number that
		// DisplayObjectives writes into the button's label.
		this.Page1();
		this.SetObjective(1);
	}

	private void SetObjective(int i)
	{
		Transform transform = base.transform.Find("Obj" + i);
		// int.Parse throws if the label does not hold a plain integer.
		int key = int.Parse(transform.GetComponentInChildren<UILabel>().text);
		string text;
		this.m_lbl.text = MonoSingleton<App>.Instance.ObjectiveManager.DumpObjective(key, out text);
		this.m_stepsLabel.text = text;
	}

	private void DisplayObjectives(int a, int b)
	{
		// Clamps the upper bound to the objective count. Positions are 1-based, so objective i - 1
		// goes on button i - a + 1.
		b = Mathf.Min(b, MonoSingleton<App>.Instance.ObjectiveManager.NumObjectives);
		if (b - a > this.m_numButtons)
		{
			b = a + this.m_numButtons;
		}
		for (int i = a; i <= b; i++)
		{
			Objective objectiveByIndex = MonoSingleton<App>.Instance.ObjectiveManager.GetObjectiveByIndex(i - 1);
			Transform transform = base.transform.Find("Obj" + (i - a + 1));
			transform.gameObject.SetActive(true);
			UIButtonMessage component = transform.GetComponent<UIButtonMessage>();
			UISlicedSprite componentInChildren = component.GetComponentInChildren<UISlicedSprite>();
			// The sprite shows the objective's state: ui_itemButtBuy when complete,
			// ui_itemButtSell when only viewable, and ui_itemButtDiscard for the rest.
			componentInChildren.spriteName = ((!objectiveByIndex.IsComplete) ? ((!objectiveByIndex.IsViewable) ? "ui_itemButtDiscard" : "ui_itemButtSell") : "ui_itemButtBuy");
			// Tint is grey for removed, yellow for complete with the reward not yet collected, and
			// white otherwise. Removed takes priority over the other two.
			if (objectiveByIndex.IsRemoved)
			{
				componentInChildren.color = new Color(0.47058824f, 0.47058824f, 0.47058824f, 1f);
			}
			else if (!objectiveByIndex.IsRewardCollected && objectiveByIndex.IsComplete)
			{
				componentInChildren.color = new Color(1f, 1f, 0f, 1f);
			}
			else
			{
				componentInChildren.color = Color.white;
			}
			transform.GetComponentInChildren<UILabel>().text = (i - 1).ToString();
		}
		// Hides the unused buttons. With 50 objectives, Page2 gets b = 50, shows buttons 1..12 and
		// hides 13..38. If a page starts past the end, b - a is negative, Max(1, ...) starts j at
		// 1, and every button is hidden.
		if (b - a < this.m_numButtons)
		{
			for (int j = Mathf.Max(1, b - a + 2); j <= this.m_numButtons; j++)
			{
				base.transform.Find("Obj" + j).gameObject.SetActive(false);
			}
		}
	}

	public void TestDynamicObjective()
	{
		MonoSingleton<App>.Instance.ObjectiveManager.CreateDynamicObjective(1000);
	}

	public void Page1()
	{
		this.DisplayObjectives(1, 38);
	}

	public void Page2()
	{
		this.DisplayObjectives(39, 76);
	}

	public void Page3()
	{
		this.DisplayObjectives(77, 114);
	}

	public void Page4()
	{
		this.DisplayObjectives(115, 152);
	}

	public void Obj1()
	{
		this.SetObjective(1);
	}

	public void Obj2()
	{
		this.SetObjective(2);
	}

	public void Obj3()
	{
		this.SetObjective(3);
	}

	public void Obj4()
	{
		this.SetObjective(4);
	}

	public void Obj5()
	{
		this.SetObjective(5);
	}

	public void Obj6()
	{
		this.SetObjective(6);
	}

	public void Obj7()
	{
		this.SetObjective(7);
	}

	public void Obj8()
	{
		this.SetObjective(8);
	}

	public void Obj9()
	{
		this.SetObjective(9);
	}

	public void Obj10()
	{
		this.SetObjective(10);
	}

	public void Obj11()
	{
		this.SetObjective(11);
	}

	public void Obj12()
	{
		this.SetObjective(12);
	}

	public void Obj13()
	{
		this.SetObjective(13);
	}

	public void Obj14()
	{
		this.SetObjective(14);
	}

	public void Obj15()
	{
		this.SetObjective(15);
	}

	public void Obj16()
	{
		this.SetObjective(16);
	}

	public void Obj17()
	{
		this.SetObjective(17);
	}

	public void Obj18()
	{
		this.SetObjective(18);
	}

	public void Obj19()
	{
		this.SetObjective(19);
	}

	public void Obj20()
	{
		this.SetObjective(20);
	}

	public void Obj21()
	{
		this.SetObjective(21);
	}

	public void Obj22()
	{
		this.SetObjective(22);
	}

	public void Obj23()
	{
		this.SetObjective(23);
	}

	public void Obj24()
	{
		this.SetObjective(24);
	}

	public void Obj25()
	{
		this.SetObjective(25);
	}

	public void Obj26()
	{
		this.SetObjective(26);
	}

	public void Obj27()
	{
		this.SetObjective(27);
	}

	public void Obj28()
	{
		this.SetObjective(28);
	}

	public void Obj29()
	{
		this.SetObjective(29);
	}

	public void Obj30()
	{
		this.SetObjective(30);
	}

	public void Obj31()
	{
		this.SetObjective(31);
	}

	public void Obj32()
	{
		this.SetObjective(32);
	}

	public void Obj33()
	{
		this.SetObjective(33);
	}

	public void Obj34()
	{
		this.SetObjective(34);
	}

	public void Obj35()
	{
		this.SetObjective(35);
	}

	public void Obj36()
	{
		this.SetObjective(36);
	}

	public void Obj37()
	{
		this.SetObjective(37);
	}

	public void Obj38()
	{
		this.SetObjective(38);
	}

	[SerializeField]
	private UILabel m_lbl;

	[SerializeField]
	private UILabel m_stepsLabel;

	/// <summary>
	/// Number of Obj buttons in the panel, and the page size DisplayObjectives uses.
	/// </summary>
	private int m_numButtons = 38;
}
