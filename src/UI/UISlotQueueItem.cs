/// <summary>
/// A queue slot after the item being made.
/// </summary>
public class UISlotQueueItem : UISlotItem
{
}
