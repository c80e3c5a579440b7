/*
 * Abstract kill mission whose subclasses give the round number and the kill target. It counts
 * enemy deaths, shows the round and the count in the HUD, and completes the mission once the count
 * reaches the target.
 */
using UnityEngine;

public abstract class ColosseumMission : KillEnemiesMission
{
    /// <summary>
    /// Counts only entities whose Alliance is Enemy, starting from zero for each mission instance.
    /// </summary>
    private int KillCount = 0;

    protected abstract int Round();
    protected abstract int RequiredKills();

    override protected MissionType GetMissionType()
    {
        return MissionType.None;
    }

    override protected string GetAreaProgress()
    {
        return StringLocalisation.Localise("Round") + ": " + Round();
    }

    override protected string GetMissionObjectivesDescription()
    {
        return StringLocalisation.Localise("Round") + ": " + Round();
    }

    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    override protected ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    /// <summary>
    /// Text to show in the HUD
    /// </summary>
    public override string GetSecondaryObjectiveString()
    {
        // With 3 kills out of 10 required, the text ends in 3/10.
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", KillCount, RequiredKills());
    }

    protected override void OnMissionSetup()
    {
       // Is called when the mission has been setup, called after setting up the variables in ScriptableMission.
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        if (entity.Alliance == CombatAlliance.Enemy)
        {
            ++KillCount;

            // With RequiredKills at 10, the tenth enemy death triggers completion.
            if (KillCount >= RequiredKills())
            {
                TriggerMissionComplete();
            }
        }
    }
}
