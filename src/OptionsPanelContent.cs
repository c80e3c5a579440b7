using UnityEngine;

/// <summary>
/// Options panel content using the grid layout
/// </summary>
public class OptionsPanelContent : GridPanelContent
{
	[SerializeField]
	private OptionsPageData[] m_pages;
	
	/// <summary>
	/// With no App instance this returns false without calling the base close.
	/// </summary>
	protected override bool OnMenuClosed()
	{
		if(App.Instance == null)
			return false;
		
		if(App.Instance.IsInState("InGame"))
		{
			// Resumes the game timer that OnMenuOpened paused while in game.
			App.Instance.GameTimer.Pause(false);
		}
		
		return base.OnMenuClosed();
    }
	
	protected override void OnMenuOpened()
	{
		base.OnMenuOpened();
		
		if(App.Instance.IsInState("InGame"))
		{
			// Cancels any pending retreat before the game is paused under the menu.
			PlayerHUD.Instance.OnRetreatCancel();
			
			if(!App.Instance.GameTimer.IsPaused)
					App.Instance.GameTimer.Pause(true);
		}
    }
	
	/// <summary>
	/// Create the tabs and the panels
	/// </summary>
	/// <param name="tabPanelItemPrefab">Tab panel item prefab.</param>
	/// <param name="tabButtonPrefab">Tab button prefab.</param>
	protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab)
	{
		// Drag is turned off, so pages change only through the tab buttons.
		m_tabPanel.EnableDrag = false;

		foreach(OptionsPageData page in m_pages)
		{
			// create tab button
			UITabButton button = (Instantiate(tabButtonPrefab) as GameObject).GetComponent<UITabButton>();
			button.TabId = page.tabID;
			button.IconName = page.tabIcon;
			// With a single page the tab button is hidden, but it is still added so the page keeps
			// its tab id.
			button.gameObject.SetActive(m_pages.Length > 1);
			m_tabPanel.AddTab(button);
			
			// create tab page (we don't use page content, we instantiate a full page prefab)
			m_tabPanel.AddPage(page.tabID, page.pagePrefab, 0, Vector3.up);
		}
	}
}

[System.Serializable]
internal class OptionsPageData
{
	public GameObject pagePrefab;
	public string tabID = string.Empty;
	public string tabIcon = string.Empty;
}
