/// <summary>
/// Where a radial button's bubble sits; set per button in the menu descriptions.
/// </summary>
public enum BubblePos
{
}
