/// <summary>
/// The three dynamic mission slots; their numbers match the Easy, Medium and Hard difficulty
/// levels. None is the quest mission, which has no slot.
/// </summary>
public enum MissionSlot
{
	One,
	Two,
	Three,
	None
}
