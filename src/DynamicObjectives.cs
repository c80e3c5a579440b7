/// <summary>
/// Exposes three public static integer fields holding the values 1000, 1001 and 1002.
/// </summary>
public class DynamicObjectives
{
    public DynamicObjectives()
    {
        
    }
	
	public static int CRAFT_BOW = 1000;
	public static int PICK_SHROOMS = 1001;
	public static int HEAL_RAIDERS = 1002;
}
