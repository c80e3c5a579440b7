/*
 * Waits at the TrainingBuilding passed as the first argument. It places the character at its
 * class's academy training position unless the character is already at the building, then queues a
 * salute facing the camera and starts it.
 */
using UnityEngine;

public class CharacterStateTrainingWaiting : CharacterState
{
    public override void OnEnter(OBROFENState previousState, params object[] args)
    {
        base.OnEnter(previousState, args);

        TrainingBuilding building = (TrainingBuilding)args[0];

        // Skipping placement when already there means re-entry neither moves the character nor
        // adjusts visitors again.
        if (!Char.IsAtPathable(building))
        {
            ECharacterClass characterClass = building.CurrentTraining.characterClass;
            CharacterClassData classData = MonoSingleton<App>.Instance.GameDB.QueryCharacterClass(characterClass);

            PathLocation targetPath = classData.academyTrainingPosition;

            if (Char.AppearAtPathable(building, targetPath))
            {
                building.AdjustVisitors(Char, true);
            }
        }

        Char.QueueAction(ActionType.Salute);

        Char.FaceCamera();

        Char.AdvanceActionQueue();
    }

    public override void OnExit(OBROFENState nextState)
    {
        base.OnExit(nextState);
    }
}
