/// <summary>
/// Pictures a tutorial dialog can show beside its text.
/// </summary>
public enum TutorialImage
{
	StoreHouse,
}
