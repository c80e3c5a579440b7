/*
 * Points the tutorial highlight at one UI element and keeps it until a chosen menu opens. The
 * element is either given directly or found by name at start. OnStart shows the status bar,
 * resolves the element and draws the highlight with the stored offset and arrow rotation.
 * OnMenuOpen compares each opened menu's id with the one given at construction; on a match it
 * shifts the element by the offset, removes the highlight and completes the action.
 */
using UnityEngine;




namespace Tutorial
{
	public class TutorialActionHighlightUIElement : TutorialAction
	{
		private GameObject	m_elementGO = null;
		private string		m_elementName = string.Empty;
		private MenuManager.eMenus m_menu;
		private Vector3 m_elementOffset = Vector3.zero;
		private Vector3 m_arrowRotation = Vector3.zero;

		public TutorialActionHighlightUIElement(string ele, MenuManager.eMenus menu, Vector3 arrowRotation)
		{ 
			m_elementName = ele;
			m_menu = menu;
			m_arrowRotation = arrowRotation;
		}

		public TutorialActionHighlightUIElement(GameObject ele, MenuManager.eMenus menu, Vector3 arrowRotation)
		{ 
			m_elementGO = ele;
			m_menu = menu;
			m_arrowRotation = arrowRotation;
		}


		public TutorialActionHighlightUIElement(GameObject ele, MenuManager.eMenus menu, Vector3 eleOffset, Vector3 arrowRotation)
		{ 
			m_elementGO = ele;
			m_menu = menu;
			m_arrowRotation = arrowRotation;

			m_elementOffset = eleOffset;// to adjust when UIElement is well placed within UI hierarchy but need to have its relative position moved
		}

		public override void OnStart()
		{
			base.OnStart();

			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(true);

			if(m_elementGO == null)
			{
				// Only the string constructor leaves m_elementGO null, so the name lookup runs
				// only for that form.
				m_elementGO = GameObject.Find(m_elementName);
			}
			MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(m_elementGO, m_elementOffset, Vector3.zero, new Vector3(0, 70, 0), m_arrowRotation);
			
			// if no menu is selected to unhilightUIelement complete action immediately
			if(m_menu == MenuManager.eMenus.eNone)
				CompleteAction();
		}

		public override void OnMenuOpen(EntityMenu menu)
		{
			// check for proper menu opening and unhighlight element
			if(menu.m_menuId == m_menu)
			{
				m_elementGO.transform.localPosition += m_elementOffset;
				MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
				m_elementGO = null;
				CompleteAction();
			}
		}

		public override void Cancel()
		{
			base.Cancel();

			// Detaches OnMenuOpen so that a menu opening after cancellation cannot complete the
			// action.
			MenuManager.Instance.OnMenuOpenCallback -= OnMenuOpen;
			MonoSingleton<App>.Instance.TutorialManager.DisableHighlight(m_elementOffset);
			m_elementGO.transform.localPosition -= m_elementOffset;
		}
	}
}
