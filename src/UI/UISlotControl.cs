using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A crafting queue: slot 0 is the item being made (m_currentItemOBJ), the others the queue slots
/// added in order. The hurry button of the current item and the unlock buttons of locked slots
/// report through OnHurryItem and OnUnlockSlot.
/// </summary>
public class UISlotControl : MonoBehaviour
{
	public GameObject m_currentItemOBJ;

	[SerializeField]
	private UIGrid m_queueGrid;

	public Action OnHurryItem;
	public Action OnUnlockSlot;

	private UISlotCurrentItem m_currentItem;
	private List<UISlotItem> m_queueSlots = new List<UISlotItem>();

	public void Init()
	{
		m_currentItem = m_currentItemOBJ.GetComponent<UISlotCurrentItem>();
		m_currentItem.Control = this;
		m_queueSlots.Clear();
	}

	public void AddSlot(GameObject slotObject)
	{
		slotObject.transform.parent = m_queueGrid.transform;
		slotObject.transform.localPosition = Vector3.zero;
		slotObject.transform.localScale = Vector3.one;

		UISlotItem slot = slotObject.GetComponent<UISlotItem>();
		slot.Control = this;
		m_queueSlots.Add(slot);

		m_queueGrid.Reposition();
	}

	public int GetNumberOfSlots()
	{
		return m_queueSlots.Count + 1;
	}

	public UISlotItem GetSlotItem(int index)
	{
		return (index == 0) ? m_currentItem : m_queueSlots[index - 1];
	}

	public void HurryItem()
	{
		if (OnHurryItem != null)
		{
			OnHurryItem();
		}
	}

	public void UnlockSlot()
	{
		if (OnUnlockSlot != null)
		{
			OnUnlockSlot();
		}
	}
}
