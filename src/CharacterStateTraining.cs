/*
 * Places a trainee at its class's academy training position in the TrainingBuilding passed as the
 * first argument, then keeps it hammering while facing north.
 */
using UnityEngine;

public class CharacterStateTraining : CharacterState
{
    public override void OnEnter(OBROFENState previousState, params object[] args)
    {
        base.OnEnter(previousState, args);

        // handle char position
        TrainingBuilding building = args[0] as TrainingBuilding;

        ECharacterClass characterClass = building.CurrentTraining.characterClass;
        CharacterClassData classData = MonoSingleton<App>.Instance.GameDB.QueryCharacterClass(characterClass);

        PathLocation targetPath = classData.academyTrainingPosition;

        // The visitor count is adjusted only when the character could actually be placed at that
        // position.
        if (Char.AppearAtPathable(building, targetPath))
        {
            building.AdjustVisitors(Char, true);
        }

        // The weapon comes from the first item in production, and it is applied to the building's
        // Trainee rather than necessarily to this character.
        TrainingItem item = building.GetItemsInProduction()[0].item as TrainingItem;
        EquipmentItem primaryWeapon = MonoSingleton<App>.Instance.GameDB.QueryCharacterClass(item.characterClass).defaultPrimaryWeapon;

        building.Trainee.Avatar.Controller.SetPrimaryCustomisation(primaryWeapon);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Each finished animation queues and starts another Hammer facing north, so hammering
        // repeats for as long as this state runs.
        if (Char.GetController().HasAnimationFinished())
        {
            Char.Avatar.Controller.OverrideDirection(OscarDirection.N);

            Char.QueueAction(ActionType.Hammer);

            Char.AdvanceActionQueue();
        }
    }
}
