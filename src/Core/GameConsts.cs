/// <summary>
/// Values shared by the menus and the scenes.
/// </summary>
public static class GameConsts
{
	/// <summary>
	/// What the menu manager has open; None when no menu is.
	/// </summary>
	public enum MenuStates
	{
		None,
		Active,
	}
}
