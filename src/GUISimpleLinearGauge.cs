/*
 * Drives a filled sprite and a text label from a minimum, maximum and current value. The setters
 * only store values; Update redraws both children every frame, so a change shows on the next frame
 * after Start has found the children named FrontSprite and ValueLabel.
 */
using UnityEngine;

public class GUISimpleLinearGauge : MonoBehaviour
{
	private UIFilledSprite m_frontSprite;
	private UILabel m_valueLabel;
	
	private float m_minValue;
	private float m_maxValue;
	private float m_currentValue;

	bool mOnlyDisplayMaxCap;
	
	// Use this for initialization
	private void Start ()
	{
		m_frontSprite = gameObject.transform.FindChild("FrontSprite").GetComponent<UIFilledSprite>();
		m_valueLabel = gameObject.transform.FindChild("ValueLabel").GetComponent<UILabel>();
	}

	public float MinValue
	{
		set {m_minValue = value;}
	}
	
	public float MaxValue
	{
		set {m_maxValue = value;}
	}
	
	public float CurrentValue
	{
		set {m_currentValue = value;}
	}

	public bool DisplayMaxCapacityOnly
	{
		set
		{
			mOnlyDisplayMaxCap = value;
		}
	}
	
	private void UpdateValue ()
	{
		// Example: min 0, max 200, current 50 gives fill 0.25 and the text "50/200", or only "200"
		// when just the max cap is displayed.
		m_frontSprite.fillAmount = (m_currentValue - m_minValue)/(m_maxValue-m_minValue);
		m_valueLabel.text = m_currentValue.ToString() + "/" + m_maxValue.ToString();

		if(mOnlyDisplayMaxCap)
		{
			m_valueLabel.text = m_maxValue.ToString();
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		UpdateValue();
	}
}
