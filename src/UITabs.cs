/*
 * A UIGrid subclass holding tab buttons keyed by TabId, laid out by Reposition and centered on an
 * anchor. The first button added becomes active and is remembered as the first tab. Button clicks
 * and SelectTab both go through SetTabSelected. It deselects the old button, raises
 * OnTabUnselected, selects the new one and raises OnTabSelected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UITabs : UIGrid 
{
		public string FirstTabId {get{return m_firstTabId;}}
	
	public string SelectedTabId 
		{
			// Empty string when no button is active.
			get{return (m_activeButton != null)? m_activeButton.TabId: string.Empty;}
		}
	
		[SerializeField]
		private Transform m_buttonsAnchor;
		
		public Action<string> OnTabSelected;
		
		public Action<string> OnTabUnselected;
		
		public int Count { get{ return m_tabButtons.Count;}}
		
		private Dictionary<string, UITabButton> m_tabButtons = new Dictionary<string, UITabButton>();
		
		private UITabButton m_activeButton;
		
		private string m_firstTabId;
		
		public void AddTab(UITabButton button)
		{
			// Dictionary.Add throws on a duplicate TabId.
			m_tabButtons.Add(button.TabId, button);
			
			button.gameObject.transform.parent = gameObject.transform;
			button.gameObject.transform.localScale = Vector3.one;
			button.gameObject.transform.localPosition = Vector3.zero;
			
			button.OnTabButtonSelected += OnTabButtonSelected;
			
			Reposition();
			
			// Shifts the strip left by half its width; for example, 4 tabs of width 100 give x =
			// anchor.x - 200.
			transform.localPosition = new Vector3(m_buttonsAnchor.localPosition.x - m_tabButtons.Count * cellWidth / 2 , m_buttonsAnchor.localPosition.y, transform.localPosition.z);
			
			// The first button is selected directly, without raising OnTabSelected.
			if(m_activeButton == null)
			{
				m_firstTabId = button.TabId;
				
				m_activeButton = button;
				
				m_activeButton.IsSelected = true;
			}
		}
		
		/// <summary>
		/// After clearing, the next AddTab becomes both the first tab and the active one.
		/// </summary>
		public void Clear()
		{
			foreach(UITabButton button in m_tabButtons.Values)
			{
				GameObject.DestroyImmediate(button.gameObject);
			}
			
			m_tabButtons.Clear();
			
			m_activeButton = null;
			
			m_firstTabId = null;
			
			Reposition();
		}
		
		/// <summary>
		/// Remove the listeners for OnTabSelected, OnTabUnselected and forget the registered TabButtons.
		/// </summary>
		private void OnDestroy()
		{
			OnTabSelected = null;
			OnTabUnselected = null;
			
			m_tabButtons.Clear();
			m_activeButton = null;
		}
		
		public void SelectTab(string tabId)
		{
			// Does nothing when no button is active or the tab is already active, so no events are
			// raised then.
			if(m_activeButton != null && m_activeButton.TabId != tabId)
			{
				SetTabSelected(tabId);
			}
		}
		
		public UITabButton GetButton(string tabId)
		{
			return m_tabButtons[tabId];
		}
	
		public void ResetToDefault()
		{
			// Moves the selection back to the first tab without raising events. It throws if the
			// first tab id is no longer registered.
			if(m_activeButton != null)
			{
				m_activeButton.IsSelected = false;
				
				m_activeButton = m_tabButtons[m_firstTabId];
				m_activeButton.IsSelected = true;
			}
		}
		
		public void ShowTabs(bool show)
		{
			foreach(UITabButton button in m_tabButtons.Values)
			{
				button.gameObject.SetActive(show);
			}	
		}
			
		#region Event Handlers
		
		private void OnTabButtonSelected(string tabId)
		{
			// No same-tab check here, so clicking the active tab raises both events again.
			SetTabSelected(tabId);
		}
	
		#endregion
		
		#region Private Methods
		/// <summary>
		/// Requires an active button and a registered tabId. OnTabUnselected fires while
		/// m_activeButton still points at the old button.
		/// </summary>
		private void SetTabSelected(string tabId)
		{
			m_activeButton.IsSelected = false;
		
			if(OnTabUnselected != null)
				OnTabUnselected(m_activeButton.TabId);
		
			m_activeButton = m_tabButtons[tabId];
			m_activeButton.IsSelected = true;
		
			if(OnTabSelected != null)
				OnTabSelected(tabId);
		}
		#endregion
}
