using UnityEngine;

/// <summary>
/// The pause button: opens the options menu (the in-game one during a fight), or closes it when it
/// is open.
/// </summary>
public class PauseOptionsMenuLauncher : MonoBehaviour
{
	public static void TogglePauseMenu()
	{
		MenuManager menuManager = MenuManager.Instance;

		if (menuManager.IsCurrentActiveMenu(MenuManager.eMenus.ePauseMenu))
		{
			menuManager.Exit();
			return;
		}

		MenuData data = new MenuData();
		data.MenuDesc = MonoSingleton<App>.Instance.IsInState("InGame") ? GUIMenuDatabase.Instance.GUIPauseOptionsMenuIngame : GUIMenuDatabase.Instance.GUIPauseOptionsMenu;

		menuManager.ShowMenu(MenuManager.eMenus.ePauseMenu, data, false);
	}

	/// <summary>
	/// Sent by the pause button's UIButtonMessage, so disabling the message disables the button.
	/// </summary>
	void OnPauseClicked()
	{
		TogglePauseMenu();
	}
}
