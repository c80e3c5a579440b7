/*
 * Runs a three-phase castle mission in which the player kills a set of soldiers, reaches a
 * waypoint, and then protects two allied units while they turn cranks that slide a gate open.
 * Progress is driven by engine callbacks: OnEntityDestroyed counts soldier kills, and when all are
 * dead TriggerWaypoint arms the waypoint collider. OnEntityEntered and OnEntityExited call
 * CheckComplete, which calls crankPart to deploy the crank users and set CrankStarted. Update then
 * advances percentageComplete while both cranks have a user, starts enemy spawners just after
 * cranking begins, moves the gate graphic, and at 100% starts the outro. The flags wayPointThere
 * and CrankStarted select which objective text, progress line and secondary objective the HUD
 * shows.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class QuestMissionCastleChampionsPass03 : EmptyMission
{
    [SerializeField] private AudioClip m_victoryVO;
    [SerializeField] private AudioClip m_victoryMusic;
    /// <summary>
    /// Waypoint trigger volume, set by TriggerWaypoint; CheckComplete and GetDistanceLeft read it
    /// and rely on that call having run first.
    /// </summary>
    private Collider m_myCollider;
    private MeshRenderer m_myRenderer;
    private CombatWaypointDesc m_myWaypointDesc;
    /// <summary>
    /// When true, CheckComplete needs every group that has a controllable member to have one inside
    /// the waypoint; when false, every controllable member must be inside. GetDistanceLeft picks
    /// nearest or farthest member by the same flag.
    /// </summary>
    protected bool CompleteWhenOneEnters = true;
    /// <summary>
    /// Set by TriggerWaypoint; marks the end of the kill phase and gates CheckComplete in the enter
    /// and exit callbacks.
    /// </summary>
    private bool wayPointThere;

    /// <summary>
    /// Five of the soldiers are also kept in fields so setup can pair each with a tribe unit and
    /// OnEntityEntered can reset their bonuses.
    /// </summary>
    private CombatEntity m_swordsmen1;
    private CombatEntity m_swordsmen2;
    private CombatEntity m_swordsmen3;
    private CombatEntity m_swordsmen4;
    private CombatEntity m_swordsmen5;

    /// <summary>
    /// Kill target, taken from m_Soldiers.Count once all soldiers are added in setup; kills are
    /// counted against it in OnEntityDestroyed.
    /// </summary>
    private int m_swordsmenTotal;
    private int m_swordsmenKillCount;

    /// <summary>
    /// Tribe units are set to null when destroyed, so every later use checks them for null first.
    /// </summary>
    private CombatEntity m_tribe1;
    private CombatEntity m_tribe2;
    private CombatEntity m_tribe3;
    private CombatEntity m_tribe4;
    private CombatEntity m_tribe5;
    private CombatEntity m_tribe6;
    private CombatEntity m_tribe7;
    /// <summary>
    /// Allied units deployed by crankPart to operate the cranks; set to null on death, which makes
    /// their crank tappable by the player.
    /// </summary>
    private CombatEntity m_crankMan1;
    private CombatEntity m_crankMan2;

    /// <summary>
    /// One-shot flags so each trigger zone resets its stat bonuses only the first time a
    /// controllable unit enters it.
    /// </summary>
    private bool statReset1 = false;
    private bool statReset2 = false;
    private bool statReset3 = false;
    /// <summary>
    /// Set by crankPart; switches the mission into the crank phase and stops CheckComplete doing
    /// further work.
    /// </summary>
    private bool CrankStarted = false;
    /// <summary>
    /// Ensure each crank user is sent to its crank only once, on its first entry into its zone.
    /// </summary>
    private bool usedObject1 = false;
    private bool usedObject2 = false;

    private GameObject m_crankMarker1;
    private GameObject m_crankMarker2;

    /// <summary>
    /// Makes crankDefenders run only once, on the first frame progress reaches 1%.
    /// </summary>
    private bool crankSpawnStart = false;

    /// <summary>
    /// Spawner ids returned by CreateSpawner in crankDefenders; OnGroupDestroyed overwrites a
    /// matching id with -10 so it cannot match again.
    /// </summary>
    private int m_cranckDefender1 = -1;
    private int m_cranckDefender2 = -1;
    private int m_cranckDefender3 = -1;
    private int m_cranckDefender4 = -1;
    private int m_cranckDefender5 = -1;
    private int m_cranckDefender6 = -1;
    private int m_cranckDefender7 = -1;
    private int m_cranckDefender8 = -1;
    private int m_cranckDefender9 = -1;
    private int m_cranckDefender10 = -1;

    private CombatEntity m_crank1;
    private CombatEntity m_crank2;

    /// <summary>
    /// Soldiers that still count toward the kill objective; entries are removed as they die and the
    /// list is cleared in the outro.
    /// </summary>
    private List<CombatEntity> m_Soldiers = new List<CombatEntity>();
    /// <summary>
    /// Crank progress from 0 to 100, advanced in Update only while both cranks have a user.
    /// </summary>
    private float percentageComplete = 0;
    /// <summary>
    /// Percent gained per second of cranking, 100 / GetTotalUseTime(); with 60 seconds this is
    /// about 1.667.
    /// </summary>
    private float crankSpeed = 0f;

    #region gate params
    private CombatEntity m_gate;
    /// <summary>
    /// Gate entity position captured at setup; Update positions the gate graphic from this point
    /// every crank frame.
    /// </summary>
    private Vector3 gate_start;
    /// <summary>
    /// Distance along z per percent of progress: (end z - start z) / 100, so at 50% the graphic
    /// sits halfway between start and end.
    /// </summary>
    private float gate_inc = 0f;
    private Transform m_gateGraphic;
    #endregion

    /// <summary>
    /// Objectives are not shown by the base flow here; IntroCutscene shows them itself.
    /// </summary>
    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    /// <summary>
    /// Objective text for the current phase: kill the soldiers, then reach the waypoint, then the
    /// crank objective.
    /// </summary>
    protected override string GetMissionObjectivesDescription()
    {
        if (wayPointThere == false)
        {
            return string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE3"), m_swordsmenTotal);
        }
        else if (CrankStarted == false)
        {
            return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");
        }
        else
        {
            return StringLocalisation.Localise("STRING_QUEST33_P3_OBJECTIVE3");
        }
    }

    /// <summary>
    /// Progress line for the current phase: kills out of the total, then distance to the waypoint,
    /// then crank percent rounded down (42.7 shows as 42%).
    /// </summary>
    protected override string GetAreaProgress()
    {
        if (wayPointThere == false)
        {
            return String.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE4"), m_swordsmenKillCount, m_swordsmenTotal);
        }
        else if (CrankStarted == false)
        {
            return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT") + " : " + GetDistanceLeft() + "m";
        }
        else
        {
            return StringLocalisation.Localise("STRING_MISSIONTYPE_PERCENTAGE_DESC") + " " + Math.Floor(percentageComplete) + "%";
        }
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    /// <summary>
    /// Only the crank phase supplies a specific secondary objective key.
    /// </summary>
    public override string GetSecondaryObjectiveString()
    {
        if (wayPointThere == false)
        {
            return StringLocalisation.Localise("");
        }
        else if (CrankStarted == false)
        {
            return StringLocalisation.Localise("");
        }
        else
        {
            return StringLocalisation.Localise("STRING_QUEST33_P3_OBJECTIVE4");
        }
    }

    /// <summary>
    /// Seconds both cranks must be in use together to reach 100%; crankSpeed in setup is derived
    /// from it.
    /// </summary>
    private float GetTotalUseTime()
    {
        return 60f; //1 minutes
    }

    protected override void OnMissionSetup()
    {
        // The base setup runs first, then the soldiers that count toward the kill objective are
        // deployed; all eight go into m_Soldiers.
        base.OnMissionSetup();
        //H19023   Soldiers must be deployed by the player in front of the blue tents.        
        //time to set up the enemys
        m_Soldiers.Add(m_swordsmen1 = DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanMedium", PathName = "_quest_Soldier1" }));
        m_Soldiers.Add(m_swordsmen2 = DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanMedium", PathName = "_quest_Soldier2" }));
        m_Soldiers.Add(m_swordsmen5 = DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanMedium", PathName = "_quest_Soldier5" }));
        m_Soldiers.Add(m_swordsmen3 = DeployEnemy(new EnemyConfig() { CharID = "HeavySwordsmanMedium", PathName = "_quest_Soldier3",Behaviour = CombatBehaviour.FocusedAggressive }));
        m_Soldiers.Add(m_swordsmen4 = DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanMedium", PathName = "_quest_Soldier4" }));
        m_Soldiers.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanMedium", PathName = "_quest_Soldier6" }));
        m_Soldiers.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemyDarkSoldierHard", PathName = "_quest_Soldier7" }));
        m_Soldiers.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanMedium", PathName = "_quest_Soldier8" }));
        
        //H19100   Tribal needs to be placed on the map by the player
        m_tribe1 = DeployEnemy(new EnemyConfig() { CharID = "TribeGuardianMedium", PathName = "_quest_Tribe1" });
        // Five tribe units are paired one-to-one with swordsmen 1 to 5 further down.
        m_tribe2 = DeployEnemy(new EnemyConfig() { CharID = "TribeArcherMedium", PathName = "_quest_Tribe2" });
        m_tribe3 = DeployEnemy(new EnemyConfig() { CharID = "TribeSwordsmanMedium", PathName = "_quest_Tribe3" });
        m_tribe4 = DeployEnemy(new EnemyConfig() { CharID = "TribeSwordsmanMedium", PathName = "_quest_Tribe4" });
        m_tribe5 = DeployEnemy(new EnemyConfig() { CharID = "TribeSwordsmanMedium", PathName = "_quest_Tribe5" });
        
        //H19023   when the tribal is activated the traps are set off.
        //special soldiers that tribes cannot kill
        m_tribe6 = DeployEnemy(new EnemyConfig() { CharID = "TribeAlchemistMedium", PathName = "_quest_Tribe6" });
        // Two more tribe units are used to fire at fixed points instead of joining the paired
        // fights.
        m_tribe7 = DeployEnemy(new EnemyConfig() { CharID = "TribeAlchemistMedium", PathName = "_quest_Tribe7" });

        //i need both cranks
        m_crank1 = DeployEnemy(new EnemyConfig() { CharID = "ObjectCrank", PathName = "_quest_Crank1" });
        // The cranks cannot be tapped by the player at first; OnEntityDestroyed enables tapping on
        // a crank when its crank user dies.
        m_crank1.TapDisabled = true;
        m_crank2 = DeployEnemy(new EnemyConfig() { CharID = "ObjectCrank", PathName = "_quest_Crank2" });
        m_crank2.TapDisabled = true;

        //tribal says they will follow their path untilbthey find the enemy.
        m_swordsmen1.Push(CombatState.Engaging, new CombatStateEngagingParams(m_tribe1, true, true));
        // Each swordsman and its tribe partner are told to engage one another, and each gets a
        // Defense bonus of 1; these bonuses are reset later in OnEntityEntered when the player
        // reaches the matching zone.
        m_swordsmen1.CurrentData.AddStatBonus(StatType.Defense, 1);
        m_swordsmen2.Push(CombatState.Engaging, new CombatStateEngagingParams(m_tribe2, true, true));
        m_swordsmen2.CurrentData.AddStatBonus(StatType.Defense, 1);
        m_swordsmen3.Push(CombatState.Engaging, new CombatStateEngagingParams(m_tribe3, true, true));
        m_swordsmen3.CurrentData.AddStatBonus(StatType.Defense, 1);
        m_swordsmen4.Push(CombatState.Engaging, new CombatStateEngagingParams(m_tribe4, true, true));
        m_swordsmen4.CurrentData.AddStatBonus(StatType.Defense, 1);
        m_swordsmen5.Push(CombatState.Engaging, new CombatStateEngagingParams(m_tribe5, true, true));
        m_swordsmen5.CurrentData.AddStatBonus(StatType.Defense, 1);
        m_tribe1.Push(CombatState.Engaging, new CombatStateEngagingParams(m_swordsmen1, true, true));
        m_tribe1.CurrentData.AddStatBonus(StatType.Defense, 1);
        m_tribe2.Push(CombatState.Engaging, new CombatStateEngagingParams(m_swordsmen2, true, true));
        m_tribe2.CurrentData.AddStatBonus(StatType.Defense, 1);
        m_tribe3.Push(CombatState.Engaging, new CombatStateEngagingParams(m_swordsmen3, true, true));
        m_tribe3.CurrentData.AddStatBonus(StatType.Defense, 1);
        m_tribe4.Push(CombatState.Engaging, new CombatStateEngagingParams(m_swordsmen4, true, true));
        m_tribe4.CurrentData.AddStatBonus(StatType.Defense, 1);
        m_tribe5.Push(CombatState.Engaging, new CombatStateEngagingParams(m_swordsmen5, true, true));
        m_tribe5.CurrentData.AddStatBonus(StatType.Defense, 1);

        //set fire to the dangerous path.
        m_tribe6.ShowBombRange = false;
        // The bomb range display is turned off and the unit is pushed into firing at a named path
        // point.
        m_tribe6.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(m_currentPage.GetPathByName("_quest_Fire1")));

        //again
        m_tribe7.ShowBombRange = false;
        m_tribe7.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(m_currentPage.GetPathByName("_quest_BombPoint")));

        //H19081   "There is fire on the way where the traps are"
        SpawnParticle("sfx_part_FireSmall", "_quest_BombPoint", 0);
        SpawnParticle("sfx_part_FireSmall", "_quest_Fire1", 0);
        SpawnParticle("sfx_part_FireSmall", "_quest_Fire2", 0);
       
        //holder vars
        m_swordsmenTotal = m_Soldiers.Count;

        // The kill target is taken only after all eight soldiers are added, so m_swordsmenTotal is
        // 8 here. The second crank's child named Graphics is then mirrored on x so the two cranks
        // face opposite ways.
        foreach (Transform child in m_crank2.gameObject.transform)
        {
            if (child.name == "Graphics")
            {
                child.transform.localScale = new Vector3(-1, 1, 1);
            }
        }

        // With 60 seconds of use time, crankSpeed = 100 / 60, about 1.667 percent per second.
        crankSpeed = 100f / GetTotalUseTime();

        //H19229    Gates should start to open to progressively as the bridge builders are completing their bridge
        m_gate = DeployEnemy(new EnemyConfig() { CharID = "MetalGate", EnemyLevel = 20, PathName = "_quest_Gate", Alliance = CombatAlliance.Neutral, Behaviour = CombatBehaviour.None });
        m_gate.TapDisabled = true;        
        // The start position is copied before any movement so later frames always measure from the
        // original spot.
        gate_start = new Vector3(m_gate.transform.position.x, m_gate.transform.position.y, m_gate.transform.position.z);
        // The end point shares the gate's x and y and takes only its z from the _quest_GateEnd
        // path.
        Vector3 gate_end = new Vector3(m_gate.transform.position.x, m_gate.transform.position.y, m_currentPage.GetPathByName("_quest_GateEnd").transform.position.z);
        gate_inc = (gate_end.z - m_gate.transform.position.z) / 100f;
        //gate opens by - taking 250 from the y axis in update
        foreach (Transform child in m_gate.gameObject.transform)
        {
            // The Graphics child is kept for Update to move, and is lowered 250 units on y from
            // its own position here.
            if (child.name == "Graphics")
            {
                m_gateGraphic = child.transform;
                m_gateGraphic.position = new Vector3(child.transform.position.x, child.transform.position.y - 250, child.transform.position.z);
            }
        }
    }
    //end mission setup

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        // The intro runs as a coroutine so play can continue once its wait ends.
        StartCoroutine(IntroCutscene());
    }

    IEnumerator IntroCutscene()
    {
        // start a custom battle stage for this cutscene.    
        m_combatController.PushStage(BattleStage.CUTSCENE);

        // ensure game execution is active.
        MonoSingleton<App>.Instance.GameTimer.Pause(false);         
        //hide the play hud.
        PlayerHUD.Instance.DisableHUD();         

        // The objectives shown here are the kill-phase text, since wayPointThere is still false at
        // this point.
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), 2, 3);

        // The cutscene stage stays pushed for 2 seconds of wait before being popped.
        yield return new WaitForSeconds(2);

        m_combatController.PopStage();
    } //end mission intro

    /// <summary>
    /// Starts the waypoint phase once every soldier is dead: registers the trigger volume as a
    /// waypoint objective, caches the marker's renderer and texture data for CheckComplete, and
    /// sends each surviving tribe unit to its defend spot.
    /// </summary>
    void TriggerWaypoint()
    {
        // Add our target walk-in points
        m_myCollider = Page.GetTriggerVolume("_quest_Target");
        AddCollider(m_myCollider, ObjectiveType.Waypoint);

        GameObject waypointMarker = m_myCollider.transform.FindChild("WaypointGroundMarker").gameObject;
        m_myRenderer = waypointMarker.GetComponent<MeshRenderer>();
        m_myWaypointDesc = waypointMarker.GetComponent<CombatWaypointDesc>();
        // Set before the message below so GetMissionObjectivesDescription returns the waypoint
        // text.
        wayPointThere = true;

        PlayerHUD.Instance.ShowMidScreenMessage("STRING_MISSIONOBJECTIVE_TITLE", GetMissionObjectivesDescription(), 3f);

        //all tribal follow paths.
        if (m_tribe1 != null)
        {
            // Each surviving tribe unit is reset to idle before being given its path, so it drops
            // its current fight; destroyed ones are null and skipped.
            m_tribe1.PushOnDefaultOrSwapState(CombatState.Idle);
            m_tribe1.GoAndFollowPath(Page.GetPathByName("_quest_Tribe_DefendSpot1"), false, true);
        }

        if (m_tribe2 != null)
        {
            m_tribe2.PushOnDefaultOrSwapState(CombatState.Idle);
            m_tribe2.GoAndFollowPath(Page.GetPathByName("_quest_Tribe_DefendSpot2"), false, true);
        }

        if (m_tribe3 != null)
        {
            m_tribe3.PushOnDefaultOrSwapState(CombatState.Idle);
            m_tribe3.GoAndFollowPath(Page.GetPathByName("_quest_Tribe_DefendSpot3"), false, true);
        }

        if (m_tribe4 != null)
        {

            m_tribe4.PushOnDefaultOrSwapState(CombatState.Idle);
            m_tribe4.GoAndFollowPath(Page.GetPathByName("_quest_Tribe_DefendSpot4"), false, true);
        }

        if (m_tribe5 != null)
        {
            m_tribe5.PushOnDefaultOrSwapState(CombatState.Idle);
            m_tribe5.GoAndFollowPath(Page.GetPathByName("_quest_Tribe_DefendSpot5"), false, true);
        }

        if (m_tribe6 != null)
        {
            m_tribe6.PushOnDefaultOrSwapState(CombatState.Idle);
            m_tribe6.GoAndFollowPath(Page.GetPathByName("_quest_Tribe_DefendSpot6"), false, true);
        }

        if (m_tribe7 != null)
        {
            m_tribe7.PushOnDefaultOrSwapState(CombatState.Idle);
            m_tribe7.GoAndFollowPath(Page.GetPathByName("_quest_Tribe_DefendSpot7"), false, true);
        }
    }

    /// <summary>
    /// Counts soldier kills, clears fields for dead tribe units, and frees a crank for player use
    /// when its crank user dies.
    /// </summary>
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);

        // Contains then Remove means each soldier is counted once even if this callback fires
        // again for it. With 8 soldiers, the eighth kill makes the count reach 8 and triggers the
        // waypoint.
        if (m_Soldiers.Contains(entity))
        {
            m_Soldiers.Remove(entity);
            m_swordsmenKillCount++;

            if (m_swordsmenKillCount >= m_swordsmenTotal)
            {
                TriggerWaypoint();
            }
        }

        //if this entity was any of the tribal for this mission, indicate theyv been destroyed.
        if (entity == m_tribe1)
        {
            // Nulling the field is what the null checks in TriggerWaypoint and OutroScene rely on.
            m_tribe1 = null;
        }
        if (entity == m_tribe2)
        {
            m_tribe2 = null;
        }
        if (entity == m_tribe3)
        {
            m_tribe3 = null;
        }
        if (entity == m_tribe4)
        {
            m_tribe4 = null;
        }
        if (entity == m_tribe5)
        {
            m_tribe5 = null;
        }
        if (entity == m_tribe6)
        {
            m_tribe6 = null;
        }
        if (entity == m_tribe7)
        {
            m_tribe7 = null;
        }

        // With its crank user dead, the crank becomes tappable, and Update will offer a tap marker
        // since m_crankMan1 is now null.
        if (entity == m_crankMan1)
        {
            m_crankMan1 = null;
            m_crank1.TapDisabled = false;
        }
        if (entity == m_crankMan2)
        {
            m_crankMan2 = null;
            m_crank2.TapDisabled = false;
        }
    }
    //end entiey destrouyed

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        // Retires the id of any crank-defender spawner whose group was destroyed, then re-applies
        // enemy visibility during the crank phase.
        base.OnGroupDestroyed(spawnerID, fledMembers);

        if (spawnerID == m_cranckDefender1)
        {
            // -10 is outside the -1 default and is never matched by the comparisons above, so a
            // retired id stays retired.
            m_cranckDefender1 = -10;
        }
        if (spawnerID == m_cranckDefender2)
        {
            m_cranckDefender2 = -10;
        }
        if (spawnerID == m_cranckDefender3)
        {
            m_cranckDefender3 = -10;
        }
        if (spawnerID == m_cranckDefender4)
        {
            m_cranckDefender4 = -10;
        }
        if (spawnerID == m_cranckDefender5)
        {
            m_cranckDefender5 = -10;
        }
        if (spawnerID == m_cranckDefender6)
        {
            m_cranckDefender6 = -10;
        }
        if (spawnerID == m_cranckDefender7)
        {
            m_cranckDefender7 = -10;
        }
        if (spawnerID == m_cranckDefender8)
        {
            m_cranckDefender8 = -10;
        }
        if (spawnerID == m_cranckDefender9)
        {
            m_cranckDefender9 = -10;
        }
        if (spawnerID == m_cranckDefender10)
        {
            m_cranckDefender10 = -10;
        }
        if (CrankStarted == true) //H19135   Check that all bridge builders are visible for defending the gate if the gate bridge has already been found
        {
                // This re-applies AlwaysVisible to every enemy active now, which covers units
                // spawned after crankPart last set visibility.
                SetAllEnemysVisible(true);
        }
    }

    /// <summary>
    /// Checks whether the player's groups have reached the waypoint and, if so, moves on to the
    /// crank phase; it also swaps the marker texture to show whether anyone is inside.
    /// </summary>
    void CheckComplete()
    {
        // After crankPart sets CrankStarted, further calls do nothing, so the crank phase starts
        // once.
        if (CrankStarted == false)
        {
            // No check is made outside active play, nor while any unit is still walking in along
            // its entry path.
            if (m_combatController.IsGameInProgress() == false)
            {
                return;
            }

            // Groups with no controllable member count as inside, so they never block completion.
            List<CombatGroup> playerGroups = m_combatController.GetPlayerGroups();

            bool outsideTheMarker = false;
            bool allGroupsInside = true;
            bool anyoneIsInside = false;

            foreach (CombatGroup newGroup in playerGroups)
            {
                bool newGroupIsInside = false;
                bool isPlayerControllableGroup = false;

                foreach (CombatEntity newMember in newGroup.GetMembers())
                {
                    if (newMember.EnteredPlayArea == false && newMember.CurrentState == CombatState.FollowPath)
                    {
                        //found a unit still walking into the map
                        return;
                    }

                    if (newMember.IsControllable == true)
                    {
                        isPlayerControllableGroup = true;

                        // Presence is tested by overlap between the waypoint bounds and the unit's
                        // BoxCollider bounds, not by the unit's position alone.
                        if (m_myCollider.bounds.Intersects(newMember.GetComponent<BoxCollider>().bounds) == false)
                        {
                            //Unit wandered off the marker.
                            outsideTheMarker = true;
                        }
                        else
                        {
                            // One controllable member inside is enough to mark its group, and the
                            // mission, as having someone inside.
                            anyoneIsInside = newGroupIsInside = true;
                        }
                    }
                }
                // A group stays true here only if it had a controllable member inside, or had no
                // controllable members at all.
                allGroupsInside = allGroupsInside && (newGroupIsInside || !isPlayerControllableGroup);
            }
            // The ground marker shows one texture while anyone is inside and another otherwise.
            m_myRenderer.material.mainTexture = anyoneIsInside ? m_myWaypointDesc.somebodyInsideTexture : m_myWaypointDesc.normalTexture;

            if (CompleteWhenOneEnters)
            {
                // With the flag set, every group that has controllable units needs at least one of
                // them inside.
                if (allGroupsInside)
                {
                    //Complete it!
                    crankPart();
                }
            }
            else
            {
                // With the flag cleared, no controllable member may be outside the marker.
                if (!outsideTheMarker)
                {
                    //Complete it!
                    crankPart();
                }
            }
        }
    }

    /// <summary>
    /// Distance shown in the waypoint progress line, from squared distances to the waypoint bounds;
    /// returns 0 when no controllable member is outside in the nearest-member mode.
    /// </summary>
    private int GetDistanceLeft()
    {
        float dist = 0;

        List<CombatGroup> playerGroups = m_combatController.GetPlayerGroups();

        if (CompleteWhenOneEnters)
        {
            // Starts at the maximum so the first member outside becomes the nearest; members
            // already inside are skipped.
            dist = float.MaxValue;

            foreach (CombatGroup newGroup in playerGroups)
            {
                foreach (CombatEntity newMember in newGroup.GetMembers())
                {
                    if (newMember.IsControllable == true)
                    {
                        if (!m_myCollider.bounds.Contains(newMember.transform.position))
                        {
                            //Get closest point
                            Vector3 closestPoint = m_myCollider.ClosestPointOnBounds(newMember.transform.position);
                            // Squared distances are compared, and only the chosen one has its
                            // square root taken at the end.
                            float tempDist = CombatEntity.GetSqrDistanceBetween(newMember.transform.position, closestPoint);
                            if (tempDist < dist)
                            {
                                dist = tempDist;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Finds the farthest controllable member; a member inside gets its own position as
            // closest point, giving 0.
            dist = 0;

            foreach (CombatGroup newGroup in playerGroups)
            {
                foreach (CombatEntity newMember in newGroup.GetMembers())
                {
                    if (newMember.IsControllable == true)
                    {
                        //Get closest point
                        Vector3 closestPoint = m_myCollider.ClosestPointOnBounds(newMember.transform.position);
                        float tempDist = CombatEntity.GetSqrDistanceBetween(newMember.transform.position, closestPoint);
                        if (tempDist > dist)
                        {
                            dist = tempDist;
                        }
                    }
                }
            }
        }

        // The maximum survives only when no controllable member was outside in the nearest-member
        // mode; it is shown as 0.
        if (dist == float.MaxValue)
        {
            return 0;
        }
        else
        {
            // Square root of the squared distance, divided by 10 and truncated: a squared distance
            // of 40000 gives 200, then 20.
            return (int)(Mathf.Sqrt(dist) / 10);
        }
    }

    /// <summary>
    /// Handles all trigger zones: waypoint completion checks, one-time bonus resets when the player
    /// reaches zones 1 to 3, and sending each crank user to its crank on reaching its zone.
    /// </summary>
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Only player allies affect the waypoint, and only after it has been armed.
        if (wayPointThere == true && entity.IsPlayerAlly == true)
        {
            CheckComplete();
        }

        //H19114 if the player retreats the unit then any stat bonus added when past the bridged is removed
        if (statReset1 == false && entity.IsPlayerControllable == true && collider == "_quest_1")
        {
            // The flag is set first so this zone's resets happen once.
            statReset1 = true;
            m_swordsmen1.CurrentData.ResetBonus();
            m_swordsmen2.CurrentData.ResetBonus();
            m_tribe1.CurrentData.ResetBonus();
        }
        if (statReset2 == false && entity.IsPlayerControllable == true && collider == "_quest_2")
        {
            statReset2 = true;
            m_swordsmen3.CurrentData.ResetBonus();
            m_tribe2.CurrentData.ResetBonus();
            m_tribe3.CurrentData.ResetBonus();
        }
        if (statReset3 == false && entity.IsPlayerControllable == true && collider == "_quest_3")
        {
            statReset3 = true;
            m_swordsmen4.CurrentData.ResetBonus();
            m_swordsmen5.CurrentData.ResetBonus();
            m_tribe4.CurrentData.ResetBonus();
            m_tribe5.CurrentData.ResetBonus();
        }
        // On reaching its zone the crank user is stopped in place and set to use its crank, which
        // makes it the crank's User for Update.
        if (entity == m_crankMan1 && collider == "_quest_4" && usedObject1 == false)
        {
            // Movement is turned off so the user stays at the crank while using it.
            m_crankMan1.AllowMovement(false);
            m_crankMan1.PushOnDefaultOrSwapState(CombatState.UseObject, new CombatEvent(CombatEventType.Params, m_crank1));
            usedObject1 = true;
        }
        if (entity == m_crankMan2 && collider == "_quest_5" && usedObject2 == false)
        {
            m_crankMan2.AllowMovement(false);        
            m_crankMan2.PushOnDefaultOrSwapState(CombatState.UseObject, new CombatEvent(CombatEventType.Params, m_crank2));        
            usedObject2 = true;
        }
    }

    public override void OnEntityExited(CombatEntity entity, string collider)
    {
        // Leaving the waypoint is checked too, since the inside texture and completion depend on
        // who is still inside.
        if (wayPointThere == true && entity.IsPlayerAlly == true)
        {
            CheckComplete();
        }
    }

    /// <summary>
    /// Drives the crank phase each frame: advances progress while both cranks are in use, starts
    /// the defender spawners, moves the gate graphic, ends the mission at 100%, and manages the tap
    /// markers on unused cranks.
    /// </summary>
    void Update()
    {
        // Progress only moves while both cranks have a user; if either user leaves or dies it
        // pauses. The < 100 test makes the finishing steps below run once.
        if (m_crank1.User && m_crank2.User && percentageComplete < 100)
        {
            // Game-timer delta times crankSpeed: a 0.5 second frame at about 1.667 per second adds
            // about 0.83%.
            percentageComplete += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime() * (crankSpeed);

            if (percentageComplete >= 100)
            {              
                // At completion, spawners stop, player enemies are made to retreat, and the gate
                // stops blocking navigation before the outro starts.
                StopAllSpawners();
                m_combatController.ForceAllPlayerEnemiesToRetreat();
                //H19228    in percentage completion make sure enemies are defeated and player units retreat from the area.
                m_gate.GetComponent<NavMeshObstacle>().enabled = false;
                StartCoroutine(OutroScene());
            }

            // The gate graphic moves along z by progress times gate_inc, held 250 below the gate's
            // start y.
            m_gateGraphic.transform.position = new Vector3(gate_start.x, gate_start.y - 250, gate_start.z + (percentageComplete * gate_inc));
        }

        // At 1%, about 0.6 seconds of cranking at 1.667 per second, the defender spawners are
        // created once.
        if (percentageComplete >= 1 && crankSpawnStart == false)
        {
            crankSpawnStart = true;
            crankDefenders();
        }

        if (CrankStarted == true && percentageComplete < 100)
        {
            // A tap marker is added only when the crank has no user, no marker exists, and its
            // crank user is dead.
            if (m_crank1.User == null && m_crankMarker1 == null && m_crankMan1 == null) //H19162   If the tribal can't reach the crank the button doesn't appear
            {
                m_crankMarker1 = AddMarker(m_crank1, StringLocalisation.Localise("STRING_CRANK_TAP_TO_USE"), Vector3.zero, ObjectiveType.UseObject, true);
            }
            else if(m_crank1.User != null && m_crankMarker1 != null)
            {
                // Once anyone is using the crank, its tap marker is taken off.
                RemoveMarker(m_crankMarker1);
            }
            if (m_crank2.User == null && m_crankMarker2 == null && m_crankMan2 == null)
            {
                m_crankMarker2 = AddMarker(m_crank2, StringLocalisation.Localise("STRING_CRANK_TAP_TO_USE"), Vector3.zero, ObjectiveType.UseObject
                    , true);
            }
            else if (m_crank2.User != null && m_crankMarker2 != null)
            {
                RemoveMarker(m_crankMarker2);
            }
        }        
    }

    /// <summary>
    /// Ends gameplay: switches music, hides the HUD, removes the current state from every remaining
    /// soldier, tribe unit and crank user, then after 1 second sets up the outro cameras and shows
    /// the outro screen.
    /// </summary>
    IEnumerator OutroScene()
    {
        //turn on cinema mode and end all quest gameplay.
        MonoSingleton<BackgroundMusicManager>.Instance.TransitionToMenuMusic();
        PlayerHUD.Instance.DisableHUD();
        // Entries may already be destroyed, so each is null-checked before its state is removed.
        foreach (CombatEntity enemy in m_Soldiers)
        {
            if (enemy != null)
            {
                enemy.RemoveCurrentState();
            }
        }
        // Clearing the list means later deaths are no longer counted as soldier kills.
        m_Soldiers.Clear();

        if (m_tribe1 != null)
        {
            m_tribe1.RemoveCurrentState();
        }
        if (m_tribe2 != null)
        {
            m_tribe2.RemoveCurrentState();
        }
        if (m_tribe3 != null)
        {
            m_tribe3.RemoveCurrentState();
        }
        if (m_tribe4 != null)
        {
            m_tribe4.RemoveCurrentState();
        }
        if (m_tribe5 != null)
        {
            m_tribe5.RemoveCurrentState();
        }
        if (m_tribe6 != null)
        {
            m_tribe6.RemoveCurrentState();
        }
        if (m_tribe7 != null)
        {
            m_tribe7.RemoveCurrentState();
        }
        if (m_crankMan1 != null)
        {
            m_crankMan1.RemoveCurrentState();
        }
        if (m_crankMan2 != null)
        {
            m_crankMan2.RemoveCurrentState();
        }
        //end cinema mode.
        yield return new WaitForSeconds(1);
        //character details
        OutroCharacterCamera char1 = new OutroCharacterCamera(m_victoryVO, m_victoryMusic);
        OutroOrthographicCamera orthoCamera = new OutroOrthographicCamera();
        orthoCamera.Add(new OutroAction("STRING_QUEST33_OUTRO1", m_victoryVO, false, Vector3.zero, 3.0f, false));

        // The outro controller must be set before the outro screen is activated.
        m_combatController.SetOutro(new OutroCameraController(true, orthoCamera, char1));
        UIManager.Instance.ActivateScreenType(ScreenType.Outro);
    }

    /// <summary>
    /// Starts the crank phase: disables the waypoint, deploys two crank users with extra defence
    /// and health and defend markers, and makes all active enemies always visible.
    /// </summary>
    void crankPart()
    {
        //H19099    once waypoint approached tribal enters.
       m_myCollider.gameObject.SetActive(false);
       // The collider is turned off and CrankStarted set before the message so the crank objective
       // text is shown and the waypoint cannot fire again.
       CrankStarted = true;

        PlayerHUD.Instance.ShowMidScreenMessage("STRING_MISSIONOBJECTIVE_TITLE", GetMissionObjectivesDescription(), 3f);

        // Each crank user walks in along its own entry path; Update and OnEntityEntered use these
        // fields to put it on its crank.
        m_crankMan1 = DeployEnemy(new EnemyConfig() { CharID = "TribeAlchemistMedium", PathName = "_crankUser_entry1" });
        m_crankMan1.MovementController.Priority = 0;
        m_crankMan1.CurrentData.AddStatBonus(StatType.Defense, 0.5f);
        // The Health bonus is twice the unit's current health at deploy time: 100 health gives a
        // bonus of 200.
        m_crankMan1.CurrentData.AddStatBonus(StatType.Health, m_crankMan1.CurrentData.CurrentHealth * 2);
        // A defend marker is added above each crank user.
        AddMarker(m_crankMan1, StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT"), Vector3.zero, ObjectiveType.None, true);

        m_crankMan2 = DeployEnemy(new EnemyConfig() { CharID = "TribeAlchemistMedium", PathName = "_crankUser_entry2" });
        m_crankMan2.MovementController.Priority = 0;
        m_crankMan2.CurrentData.AddStatBonus(StatType.Defense, 0.5f);
        m_crankMan2.CurrentData.AddStatBonus(StatType.Health, m_crankMan2.CurrentData.CurrentHealth * 2);
        AddMarker(m_crankMan2, StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT"), Vector3.zero, ObjectiveType.None, true);

        // Sets visibility only for enemies active now; OnGroupDestroyed re-applies it during the
        // crank phase.
        SetAllEnemysVisible(true);
    }
    //H19156 Increase defences after crank trap
    void crankDefenders()
    {
        // Ten spawners all use the Bush1 path, some reversed, with first spawns staggered from 3
        // to 48 seconds, then every 60 seconds with at most 10 active units each; their ids are
        // kept for OnGroupDestroyed.
        m_cranckDefender1 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "SwordsmenBasic2", EnemyNumber = 2, PathName = "Bush1", InitialDelay = 3, SpawnDelay = 60, TotalGroupsToSpawn = 0, MaxNumberOfActiveUnits = 10 });
        m_cranckDefender2 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "ArchersBasic2", EnemyNumber = 1, PathName = "Bush1", InitialDelay = 5, SpawnDelay = 60, TotalGroupsToSpawn = 0, MaxNumberOfActiveUnits = 10 });

        m_cranckDefender3 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "SwordsmenBasic2", EnemyNumber = 2, PathName = "Bush1", PathReversed = true, InitialDelay = 3, SpawnDelay = 60, TotalGroupsToSpawn = 0, MaxNumberOfActiveUnits = 10 });
        m_cranckDefender4 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "ArchersBasic2", EnemyNumber = 1, PathName = "Bush1", InitialDelay = 5, PathReversed = true, SpawnDelay = 60, TotalGroupsToSpawn = 0, MaxNumberOfActiveUnits = 10 });

        m_cranckDefender5 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "BannermanDefenceWithSwordsmen2", EnemyNumber = 3, PathName = "Bush1", PathReversed = true, InitialDelay = 18, SpawnDelay = 60, TotalGroupsToSpawn = 0, MaxNumberOfActiveUnits = 10 });

        m_cranckDefender6 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "SwordsmenBasic2", EnemyNumber = 3, PathName = "Bush1", InitialDelay = 33, SpawnDelay = 60, TotalGroupsToSpawn = 0, MaxNumberOfActiveUnits = 10 });
        m_cranckDefender7 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "AlchemistBasic2", EnemyNumber = 1, PathName = "Bush1", InitialDelay = 35, SpawnDelay = 60, TotalGroupsToSpawn = 0, MaxNumberOfActiveUnits = 10 });

        m_cranckDefender8 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "HeavySwordsmenWithLeader2", EnemyNumber = 2, PathName = "Bush1", InitialDelay = 43, SpawnDelay = 60, TotalGroupsToSpawn = 0, MaxNumberOfActiveUnits = 10 });

        m_cranckDefender9 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "BannermanDefence4", EnemyNumber = 1, PathName = "Bush1", InitialDelay = 48, PathReversed = true, SpawnDelay = 60, TotalGroupsToSpawn = 0, MaxNumberOfActiveUnits = 10 });
        m_cranckDefender10 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "SwordsmenBasic2", EnemyNumber = 2, PathName = "Bush1", InitialDelay = 48, PathReversed = true, SpawnDelay = 60, TotalGroupsToSpawn = 0, MaxNumberOfActiveUnits = 10 });
    }

    /// <summary>
    /// Sets AlwaysVisible on each enemy-alliance entity that is active when called; later spawns
    /// are not affected.
    /// </summary>
    private void SetAllEnemysVisible(bool visible)
    {
        List<CombatEntity> enemies = m_combatController.GetActiveEntities(CombatAlliance.Enemy);
        foreach (CombatEntity enemy in enemies)
        {
            enemy.AlwaysVisible = visible;
        }
    }
}
