/// <summary>
/// The screens of the combat scene that UIManager switches between; None before any is shown.
/// </summary>
public enum ScreenType
{
	None,
	Outro
}
