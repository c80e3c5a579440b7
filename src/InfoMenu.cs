/*
 * Info menu for a selected entity with no tasks. It hides the menu background, builds the info
 * panel content and shows immediately. OnStop and OnResume toggle the cancel button, background
 * clicks and the behaviour's enabled flag, and the title animation is used as the show and hide
 * animation.
 */
using UnityEngine;

/// <summary>
/// Used when user selects a kingdom toon, a random encounter, etc.
/// </summary>
public class InfoMenu : EntityMenu
{
	public override void LoadMenu()
	{
        m_menu.InfoPanel.CancelButton.SetActive(true);

        EnableBackgroundClick(true);

        // The background is hidden here and reactivated in OnExit, so the shared Menu is left with
        // it active.
        m_menu.GOMenuBG.SetActive(false);
        CreateMainInfoPanelContent();
        Show();
	}

	public override void OnResume()
	{
		base.OnResume();

		enabled = true;

		EnableBackgroundClick(true);

		CreateMainInfoPanelContent();

		m_menu.InfoPanel.CancelButton.SetActive(true);

		Show();
	}

	public override float OnStop()
	{
		EnableBackgroundClick(false);
        m_menu.InfoPanel.CancelButton.SetActive(false);
		m_menu.InfoPanel.Hide();

		// While disabled, Back is ignored and Update stops. OnResume turns both back on.
		enabled = false;

		return base.OnStop();
	}

	public override void OnExit()
	{
		m_menu.GOMenuBG.SetActive(true);

		m_menu.InfoPanel.CancelButton.SetActive(false);
		m_menu.InfoPanel.Hide();

		base.OnExit();
	}
	
	protected override float ShowAnimation()
	{
		float animDelay = PlayDefaultOnInfoBoxShownAnim();
		return animDelay;
	}
	
	protected override float HideAnimation()
	{
		float animDelay = PlayDefaultOnInfoBoxHideAnim();
		return animDelay;
	}
}
