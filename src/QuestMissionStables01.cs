/*
 * Runs a scripted stealth objective in three steps: the party hides in a marked spot, an enemy
 * patrol passes, then the party reaches a waypoint to finish. OnMissionSetup places the
 * hiding-spot props and the marker. The trigger callbacks set the inside flag through CheckHide,
 * and Update starts HidenScenePt1 once the party is inside and heroes 0 to 2 are invisible; that
 * scene spawns the patrols. When an enemy reaches the _questBottom volume, HidenScenePt2 gives
 * control back and sets up the Top waypoint, and from then on every ally enter or exit runs
 * CheckComplete. GetDistanceLeft reads m_myCollider, so it can only be called after HidenScenePt2
 * has assigned it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionStables01 : EmptyMission
{
    private TreeCamera m_camera;
    /// <summary>
    /// One-shot flag that makes the hiding cutscene start only once, even though Update keeps
    /// polling every frame.
    /// </summary>
    private bool everyonehide;
    /// <summary>
    /// Set by the first enemy that reaches _questBottom; it stops HidenScenePt2 from being started
    /// again.
    /// </summary>
    private bool patrolPassed;
    /// <summary>
    /// Becomes true in HidenScenePt2 after m_myCollider and the waypoint marker parts are assigned;
    /// the event handlers and text getters check it before using those fields.
    /// </summary>
    private bool wayPointThere;
    /// <summary>
    /// Result of CheckHide: true once the party counts as inside the hiding spot, and cleared on
    /// every ally exit from that spot.
    /// </summary>
    private bool inside;
    private CombatEntity m_hide1;
    /// <summary>
    /// Marker object returned by AddMarker for the sixth hiding spot; it is removed and destroyed
    /// when everyone hides.
    /// </summary>
    private GameObject my_MarkerID;
    /// <summary>
    /// The waypoint trigger volume and its ground marker's renderer and texture description, all
    /// assigned in HidenScenePt2; CheckComplete swaps the marker texture through them.
    /// </summary>
    private Collider m_myCollider;
    private MeshRenderer m_myRenderer;
    private CombatWaypointDesc m_myWaypointDesc;
    /// <summary>
    /// Hiding-spot volume that CheckHide tests by bounds overlap.
    /// </summary>
    private Collider m_myHideCollider;
    /// <summary>
    /// Chooses the rule shared by CheckComplete, CheckHide and GetDistanceLeft: true means each
    /// player group needs at least one controllable unit inside, and false means every controllable
    /// unit must be inside.
    /// </summary>
    protected bool CompleteWhenOneEnters = true;
    /// <summary>
    /// Banner and objective texts built in HidenScenePt2 when the waypoint appears.
    /// </summary>
    private string m_areaProgress = string.Empty;
    private string m_areaDescription = string.Empty;

    /// <summary>
    /// Intro shows the objectives itself, after the opening dialog.
    /// </summary>
    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    protected override string GetMissionObjectivesDescription()
    {
        // The text switches from the hiding objective to the waypoint objective once HidenScenePt2
        // sets wayPointThere.
        if (!wayPointThere)
        {
            return StringLocalisation.Localise("STRING_QUEST25_P1_OBJECTIVE1");
        }
        return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");
    }
    protected override string GetAreaProgress()
    {
        if (!wayPointThere)
        {
            return StringLocalisation.Localise("STRING_QUEST25_P1_OBJECTIVE1");
        }
        // The distance comes from GetDistanceLeft, recomputed on every call; for example, a unit
        // 50 units from the volume shows as 5.
        return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT") + " : " + GetDistanceLeft() + "m";
    }

    protected override void OnMissionSetup()
    {
        this.m_camera = this.m_combatController.CombatCamera;
        
        // Only this hiding spot gets the marker and is kept in a field; the other props below are
        // deployed without being stored.
        m_hide1 = this.DeployEnemy("Hideout", "HidingSpot6", false, GetMission().GetEnemyLevel());

        my_MarkerID = this.AddMarker(this.m_hide1, StringLocalisation.Localise("STRING_QUEST25_P1_HAYMARKER"), Vector3.zero, ObjectiveType.HidingSpot, true);
        m_myHideCollider = this.Page.GetTriggerVolume("_questHideSpot");
       
        this.DeployEnemy("Hideout", "HidingSpot1", false, GetMission().GetEnemyLevel());
        this.DeployEnemy("Hideout", "HidingSpot2", false, GetMission().GetEnemyLevel());
        this.DeployEnemy("Hideout", "HidingSpot3", false, GetMission().GetEnemyLevel());
        this.DeployEnemy("Hideout", "HidingSpot4", false, GetMission().GetEnemyLevel());
        this.DeployEnemy("Hideout", "HidingSpot5", false, GetMission().GetEnemyLevel());
        this.DeployEnemy("Hideout", "ObjectLarge2", false, GetMission().GetEnemyLevel());
        this.DeployEnemy("Hideout", "ObjectLarge5", false, GetMission().GetEnemyLevel());
       
    }

    protected void Update()
    {
        // Needs the party inside the spot (set by CheckHide) and heroes 0, 1 and 2 all invisible;
        // the one-shot flag ends polling after the first success.
        if (!everyonehide && inside && CombatController.GetInstance().GetHero(0).IsInvisible && CombatController.GetInstance().GetHero(1).IsInvisible && CombatController.GetInstance().GetHero(2).IsInvisible)
        {
            everyonehide = true;

            // The marker is removed from the mission before its GameObject is destroyed.
            this.RemoveMarker(my_MarkerID);

            Destroy(my_MarkerID);

            StartCoroutine(HidenScenePt1());

        }

    }
   


    private IEnumerator Intro()
    {
        // Pause(false) is called both before and after the dialog, so the game timer is left
        // unpaused during this scene.
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST25_P1_HERO_INTRO1"), GetAliveHeroName()));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST25_P1_HERO_INTRO2"), GetAliveHeroName()));

        // Objectives appear only after the two intro lines, which is why
        // ShouldShowObjectivesAtStart returns false.
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), base.m_combatController.CurrentMissionPageIndex, base.m_combatController.MissionPages);

        yield return new WaitForSeconds(2f);

        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.EnableHUD();

    }

    private IEnumerator HidenScenePt1()
    {
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();
        // Input stays disabled until HidenScenePt2, which runs only after an enemy reaches
        // _questBottom.
        m_combatController.InputEnabled = false;

        // The camera pans to the _questCamra path, and the coroutine waits the same 2 seconds
        // before spawning patrols.
        this.m_camera.PointTo(this.Page.GetPathByName("_questCamra").transform.position, false, true, 2.0f);
        yield return new WaitForSeconds(2f);
        
        // Patrols spawn at the mission enemy level plus 2. InitialDelay staggers groups that share
        // a path: on _questPatrol2, the heavies start after 2 s and the alchemists after 7 s.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavyWithArchers4",
            EnemyNumber = 4,
            PathName = "_questPatrol4",
            EnemyLevel = this.GetMission().GetEnemyLevel()+2
            
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic4",
            EnemyNumber = 2,
            PathName = "_questPatrol4",
            InitialDelay = 2f,
            EnemyLevel = this.GetMission().GetEnemyLevel() + 2

        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic4",
            EnemyNumber = 3,
            PathName = "_questPatrol2",
            InitialDelay = 2f,
            EnemyLevel = this.GetMission().GetEnemyLevel() + 2

        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic4",
            EnemyNumber = 2,
            PathName = "_questPatrol2",
            InitialDelay = 7f,
            EnemyLevel = this.GetMission().GetEnemyLevel() + 2


        });


        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavyWithArchers4",
            EnemyNumber = 3,
            PathName = "_questBush1",
            EnemyLevel = this.GetMission().GetEnemyLevel() + 2

        });

        // HUD and input stay off after this line; HidenScenePt2 restores them.
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST25_P1_HERO_INTRO3"), GetAliveHeroName()));
    }

    private IEnumerator HidenScenePt2()
    {

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST25_P1_HERO_INTRO4"), GetAliveHeroName()));

        PlayerHUD.Instance.EnableHUD();

        m_combatController.InputEnabled = true;

        // The Top volume becomes the waypoint. It must be cached before wayPointThere is set,
        // because CheckComplete and GetDistanceLeft read it.
        m_myCollider = Page.GetTriggerVolume("Top");

        AddCollider(m_myCollider, ObjectiveType.Waypoint);

        // The ground marker child supplies the renderer and the texture pair that CheckComplete
        // toggles.
        GameObject myWayPt = m_myCollider.transform.FindChild("WaypointGroundMarker").gameObject;
        m_myRenderer = myWayPt.GetComponent<MeshRenderer>();
        m_myWaypointDesc = myWayPt.GetComponent<CombatWaypointDesc>();

        wayPointThere = true;

        m_areaProgress = StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");
        // The distance is computed once here for the banner; GetAreaProgress recomputes it later.
        m_areaDescription = StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT") + " : " + GetDistanceLeft() + "m";
       
        PlayerHUD.Instance.ShowMidScreenMessage(m_areaDescription, 3f);
        PlayerHUD.Instance.ShowMissionObjectives(m_areaProgress, 1, 1);

    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Once the waypoint exists, any ally entering any trigger reruns the completion test,
        // because the test reads collider bounds rather than the trigger name.
        if (wayPointThere && entity.IsPlayerAlly)
            CheckComplete();
       

        // Entering the hiding spot is only re-evaluated while the party is not already counted as
        // inside.
        if (collider == "_questHideSpot" && !inside && entity.IsPlayerAlly)
        {
            CheckHide();


        }

        // Only the first enemy to reach _questBottom starts the second scene.
        if (collider == "_questBottom" && !patrolPassed && entity.IsPlayerEnemyUnit)
        {
            patrolPassed = true;
            StartCoroutine(HidenScenePt2());
        }

    }

    public override void OnEntityExited(CombatEntity entity, string collider)
    {
        if (wayPointThere && entity.IsPlayerAlly)
            CheckComplete();

        // CheckHide runs and then inside is cleared, so any ally leaving the spot resets the flag
        // to false whatever CheckHide found; a later entry has to set it again.
        if (collider == "_questHideSpot" && inside && entity.IsPlayerAlly)
        {
            CheckHide();
            inside = false;

        }
    }

    /// <summary>
    /// Tests every controllable member of each player group against the waypoint volume by
    /// BoxCollider bounds overlap, updates the marker texture, and completes the mission under the
    /// rule chosen by CompleteWhenOneEnters.
    /// </summary>
    private void CheckComplete()
    {
        if (!m_combatController.IsGameInProgress())
            return;

        List<CombatGroup> groups = m_combatController.GetPlayerGroups();

        bool shouldComplete = false;

        bool allInside = true;
        bool someInside = false;

        foreach (CombatGroup group in groups)
        {
            bool groupIsInside = false;
            bool groupHasUnits = false;

            foreach (CombatEntity member in group.GetMembers())
            {
                // Any member still walking its entry path outside the play area aborts the whole
                // check, leaving the texture and completion untouched.
                if (!member.EnteredPlayArea && member.CurrentState == CombatState.FollowPath)
                {
                    return;
                }

                if (member.IsControllable)
                {
                    groupHasUnits = true;

                    var memberCollider = member.GetComponent<BoxCollider>();
                    if (!m_myCollider.bounds.Intersects(memberCollider.bounds))
                    {
                        // shouldComplete ends up true if any controllable unit is outside, so the
                        // every-unit rule completes only while it stays false.
                        shouldComplete = true;

                    }
                    else
                    {
                        someInside = groupIsInside = true;
                    }
                }
            }

            // A group with no controllable units never blocks completion. For example, group A
            // with one unit inside and group B with none inside gives allInside false.
            allInside &= groupIsInside || !groupHasUnits;
        }


        // The texture shows whether anyone at all is inside, whichever completion rule is active.
        m_myRenderer.material.mainTexture = someInside ? m_myWaypointDesc.somebodyInsideTexture : m_myWaypointDesc.normalTexture;

        if (CompleteWhenOneEnters)
        {
            if (allInside)
                this.TriggerMissionComplete();
        }
        else
        {
            if (!shouldComplete)
                this.TriggerMissionComplete();
        }
    }
    /// <summary>
    /// Runs the same group scan as CheckComplete against the hiding-spot volume, but its only
    /// effect is setting inside to true; it never clears the flag itself.
    /// </summary>
    private void CheckHide()
    {
        if (!m_combatController.IsGameInProgress())
            return;

        List<CombatGroup> groups = m_combatController.GetPlayerGroups();

        bool shouldComplete = false;

        bool allInside = true;

        foreach (CombatGroup group in groups)
        {
            bool groupIsInside = false;
            bool groupHasUnits = false;

            foreach (CombatEntity member in group.GetMembers())
            {
                if (!member.EnteredPlayArea && member.CurrentState == CombatState.FollowPath)
                {
                    return;
                }

                if (member.IsControllable)
                {
                    groupHasUnits = true;

                    var memberCollider = member.GetComponent<BoxCollider>();
                    if (!m_myHideCollider.bounds.Intersects(memberCollider.bounds))
                    {
                        shouldComplete = true;

                    }
                    else
                    {
                        groupIsInside |= true;
                    }
                }
            }

            allInside &= groupIsInside || !groupHasUnits;
        }


        if (CompleteWhenOneEnters)
        {
            if (allInside)
                inside = true;
        }
        else
        {

            if (!shouldComplete)
                inside = true;
        }
    }
    /// <summary>
    /// Returns the displayed distance to the waypoint volume, built from squared distances to the
    /// volume's closest point: the nearest outside unit under the one-per-group rule, or the
    /// farthest unit otherwise.
    /// </summary>
    private int GetDistanceLeft()
    {
        float maxDistanceSqr = 0;
        List<CombatGroup> groups = this.m_combatController.GetPlayerGroups();

        if (CompleteWhenOneEnters)
        {
            // One-per-group rule: shows the nearest unit that is still outside; units inside are
            // skipped.
            maxDistanceSqr = float.MaxValue;

            foreach (CombatGroup group in groups)
            {
                foreach (CombatEntity entity in group.GetMembers())
                {
                    if (entity.IsControllable)
                    {
                        if (!m_myCollider.bounds.Contains(entity.transform.position))
                        {
                            var closestPointOnBounds = m_myCollider.ClosestPointOnBounds(entity.transform.position);
                            var sqrDistance = CombatEntity.GetSqrDistanceBetween(entity.transform.position, closestPointOnBounds);
                            if (sqrDistance < maxDistanceSqr)
                            {
                                maxDistanceSqr = sqrDistance;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Every-unit rule: shows the farthest unit, and units inside add 0.
            maxDistanceSqr = 0;

            foreach (CombatGroup group in groups)
            {
                foreach (CombatEntity entity in group.GetMembers())
                {
                    if (entity.IsControllable)
                    {
                        var closestPointOnBounds = m_myCollider.ClosestPointOnBounds(entity.transform.position);
                        var sqrDistance = CombatEntity.GetSqrDistanceBetween(entity.transform.position, closestPointOnBounds);
                        if (sqrDistance > maxDistanceSqr)
                        {
                            maxDistanceSqr = sqrDistance;
                        }
                    }
                }
            }
        }

        // Under the one-per-group rule with no unit outside, the sentinel value is never replaced,
        // so it is mapped to 0.
        if (maxDistanceSqr == float.MaxValue)
            maxDistanceSqr = 0;

        // Square root, divided by 10 and truncated: a squared distance of 2500 gives 50, returned
        // as 5.
        return (int)(Mathf.Sqrt(maxDistanceSqr) / 10f);
    }


    /// <summary>
    /// The opening dialog starts when the player is deployed, not during setup.
    /// </summary>
    protected override void OnPlayerDeployed()
    {
        StartCoroutine(Intro());
    }

}
