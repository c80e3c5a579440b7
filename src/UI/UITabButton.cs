using System;
using UnityEngine;

/// <summary>
/// One tab of a UITabs strip: its id, icon, counter badge and selected look. A click selects it
/// unless the button is disabled.
/// </summary>
public class UITabButton : MonoBehaviour
{
	[SerializeField]
	private UISprite m_icon;

	[SerializeField]
	private UILabel m_counterLabel;

	[SerializeField]
	private GameObject m_selectedState;

	[SerializeField]
	private GameObject m_unselectedState;

	public Action<string> OnTabButtonSelected;

	private bool m_isSelected;

	public string TabId { get; set; }

	public string IconName
	{
		get { return m_icon.spriteName; }
		set { m_icon.spriteName = value; }
	}

	public UILabel CounterLbl
	{
		get { return m_counterLabel; }
	}

	public string Counter
	{
		get { return m_counterLabel.text; }
		set
		{
			m_counterLabel.text = value;
			m_counterLabel.gameObject.SetActive(!string.IsNullOrEmpty(value));
		}
	}

	public bool IsSelected
	{
		get { return m_isSelected; }
		set
		{
			m_isSelected = value;
			m_selectedState.SetActive(value);
			m_unselectedState.SetActive(!value);
		}
	}

	void OnClick()
	{
		if (enabled && !m_isSelected && OnTabButtonSelected != null)
		{
			OnTabButtonSelected(TabId);
		}
	}
}
