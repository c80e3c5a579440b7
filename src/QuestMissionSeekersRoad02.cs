/*
 * Sets up a reach-the-exit mission with sentries, a dog patrol and a stationary alchemist whose
 * grenade throws are scripted. alchemistState moves from 1 to 2 to 3 as player allies enter
 * QuestBombTrigger1 and then QuestBombTrigger2. Each step pushes a fire-at-point state aimed at
 * the matching QuestGrenadeTarget path.
 */
using UnityEngine;

public class QuestMissionSeekersRoad02 : ReachWaypointMission
{
    private CombatEntity alchemist2;
    private CombatPath firePoints1;
    private CombatPath firePoints2;
    private int enemyLevel = -1;
    /// <summary>
    /// Starts at 1. QuestBombTrigger2 only acts once the first trigger has moved this to 2, and at
    /// 3 neither trigger does anything.
    /// </summary>
    private int alchemistState = 1;

    protected override bool CompleteWhenOneEnters()
    {
        return false;
    }

    protected override string NameOfCollider()
    {
        return "QuestExit";
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        enemyLevel = GetMission().GetEnemyLevel();

        // The target paths are looked up once at setup and reused when the triggers fire.
        firePoints1 = m_currentPage.GetPathByName("QuestGrenadeTarget1");
        firePoints2 = m_currentPage.GetPathByName("QuestGrenadeTarget2");

        SpawnUnit("SwordsmenBasic3", 2, "QuestSentry1");
        SpawnUnit("SwordsmenBasic4", 2, "QuestSentry3");
        SpawnUnit("ArchersBasic3", 2, "QuestSentry5");
        SpawnUnit("AttackDogsWithHandler2", 3, "QuestPatrol1");

        alchemist2 = DeployEnemy("EnemyAlchemistEasy", "QuestSentry4", false, enemyLevel);
        // With movement disabled the alchemist stays on QuestSentry4, so its throws always come
        // from there.
        alchemist2.AllowMovement(false);
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        if (entity.IsPlayerAlly)
        {
            if (alchemistState == 1 && collider == "QuestBombTrigger1")
            {
                // Setting the state after the push means this trigger cannot fire again, and it
                // arms QuestBombTrigger2.
                alchemist2.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints1));
                alchemistState = 2;
            }
            else if (alchemistState == 2 && collider == "QuestBombTrigger2")
            {
                alchemist2.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints2));
                alchemistState = 3;
            }
        }
    }
}
