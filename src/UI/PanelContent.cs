using System;
using UnityEngine;

/// <summary>
/// Base of every panel shown in a PanelMenu. The menu calls, in order: OnMenuLoaded when it is
/// opened with its data, OnMenuOpened once shown, OnPanelAnimationShowFinish when its show
/// animation ends, OnMenuClosed when it hides (closed or frozen under another menu), OnResume when
/// it comes back from under another menu and OnMenuExit when it is left for good. The content
/// object is kept and reused by the next opening of a menu with the same content.
/// </summary>
public class PanelContent : MonoBehaviour
{
	/// <summary>
	/// Called once the panel is shown and its show animation has finished.
	/// </summary>
	public Action<PanelContent> onPanelContentDisplayed;

	/// <summary>
	/// The title animation the menu plays as this panel shows and hides.
	/// </summary>
	protected string m_titleAnim = "TitleStaticPos";

	private PanelMenu m_menu;

	public PanelMenu Menu
	{
		get { return m_menu; }
	}

	public string TitleAnim
	{
		get { return m_titleAnim; }
	}

	public object DataObject
	{
		get { return m_menu.DataObject; }
	}

	public InfoPanel InfoPanel
	{
		get { return m_menu.InfoPanel; }
	}

	/// <summary>
	/// True when the back button leaves every menu instead of going back to the previous one.
	/// </summary>
	public virtual bool ExitOnBack
	{
		get { return false; }
	}

	public void AttachToMenu(PanelMenu menu)
	{
		m_menu = menu;
	}

	/// <summary>
	/// Returns true when the menu should show its default info panel content itself.
	/// </summary>
	public bool MenuLoaded()
	{
		return OnMenuLoaded();
	}

	public void MenuOpened()
	{
		OnMenuOpened();
	}

	/// <summary>
	/// Returns true when the menu should hide the info panel along with this panel.
	/// </summary>
	public bool MenuClosed()
	{
		return OnMenuClosed();
	}

	public void MenuResumed()
	{
		OnResume();
	}

	public void MenuExit()
	{
		OnMenuExit();
	}

	protected virtual bool OnMenuLoaded()
	{
		return false;
	}

	protected virtual void OnMenuOpened()
	{
	}

	protected virtual bool OnMenuClosed()
	{
		return true;
	}

	protected virtual void OnResume()
	{
	}

	protected virtual void OnMenuExit()
	{
	}

	public virtual void OnPanelAnimationShowFinish()
	{
		if (onPanelContentDisplayed != null)
		{
			onPanelContentDisplayed(this);
		}
	}

	/// <summary>
	/// The info panel's cancel button sends this.
	/// </summary>
	protected virtual void Back()
	{
		m_menu.Back();
	}

	protected void SetTitleVisible(bool visible)
	{
		m_menu.ActivateTitle(visible);
	}

	protected void ShowInfoPanelMessage(string messageStringId)
	{
		InfoPanel.SetContent(messageStringId);
		InfoPanel.ShowInfo(false);
	}
}
