using System;

/// <summary>
/// The dialog lines told after a quest mission (questTrigger). With hasVillagerRescued, lines
/// spoken by "Villager" go to the villager last rescued.
/// </summary>
[Serializable]
public class MapDialog
{
	public int questTrigger;
	public bool hasVillagerRescued;
	public Tutorial.TutorialDialog[] dialogs;
}
