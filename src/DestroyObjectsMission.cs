/*
 * Runs a mission that completes when every registered object has died. Objects are added to
 * m_objectsToDestroy only through CreateDestroyableUnit (or CreateChest, which uses it), each with
 * a marker. OnEntityDestroyed counts deaths of listed entities and checks for completion. On
 * completion, a Refugee reward spawns that character as an NPC on the last destroyed object's
 * path, after a short delay. Any other named reward drops loot at that object, but in quest
 * missions only on the final page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class DestroyObjectsMission : ScriptableMission
{
    #region member variables
    /// <summary>
    /// Every object that must die for the mission to complete. The completion check compares the
    /// kill count against this list's count.
    /// </summary>
    protected List<CombatEntity> m_objectsToDestroy = new List<CombatEntity>();
    /// <summary>
    /// Number of listed entities that have died. It is reset to 0 in OnMissionSetup.
    /// </summary>
    private int m_numDestroyed;
    #endregion

	private string m_objStr = null;

    #region Missions
    protected override MissionType GetMissionType()
    {
        return MissionType.DestroyObjects;
    }

    protected override void OnDestroy()
    {
        m_objectsToDestroy.Clear();
        base.OnDestroy();
    }

    /// <summary>
    /// Returns the reward ID only for Refugee rewards. Otherwise it returns an empty string, which
    /// stops any NPC from spawning.
    /// </summary>
    protected virtual string GetReleaseCharacter()
    {
        MissionReward reward = GetMission().Reward;
        if (reward != null && reward.type == RewardType.Refugee)
            return GetMission().Reward.rewardID;
        return string.Empty;
    }

    protected abstract string GetObjectName();

    //string description
    protected override string GetMissionObjectivesDescription()
    {
		if (m_objStr == null) m_objStr = string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), GetObjectName());
		return m_objStr;
    }

    private string m_destroyMissionName;
    protected override string GetAreaProgress()
    {
        string progress = string.Empty;
        // With several objects the text shows a count, for example "Destroy Tower 1/3". A single
        // object shows only the name.
        if (m_objectsToDestroy.Count > 1)
        {
            progress = m_destroyMissionName + " " + m_numDestroyed.ToString() + "/" + m_objectsToDestroy.Count.ToString();
        }
        else
        {
            progress = m_destroyMissionName;
        }
        return progress;
    }

    protected override void OnMissionSetup()
    {
        // Built once at setup so that GetAreaProgress does not localise the text on every call.
        m_destroyMissionName = StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY") + " " + GetObjectName();

        m_numDestroyed = 0; 
    }

    //callbacks
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        if (entity.IsDead && m_objectsToDestroy.Contains(entity))
        {
            m_numDestroyed++;
            UpdateHUDAndCheckComplete(entity);
        }
    }

    /// <summary>
    /// Arguments for SpawnGuy are stored in fields because Invoke can only call a method by name,
    /// without parameters.
    /// </summary>
    string guyToSpawn;
    CombatPath pathToSpawnOn;
    private void SpawnGuy()
    {
        CombatEntity guy = SpawnNonInteractibleNPC(guyToSpawn, pathToSpawnOn, GetMission().GetEnemyLevel());
        guy.PushOnDefaultOrSwapState(CombatState.Idle);
        // The spawned NPC's character is registered as the pending mission reward.
        MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(guy.TreeCharacter);
    }

    private void UpdateHUDAndCheckComplete(CombatEntity destroyedEntity)
    {
        // The mission completes once the kill count reaches the number of registered objects.
        if (m_numDestroyed >= m_objectsToDestroy.Count)
        {
            TriggerMissionComplete();
            MissionReward reward = GetMission().Reward;
            if (reward != null)
            {
                if (reward.type == RewardType.Refugee)
                {
                    var rc = GetReleaseCharacter();
                    if (rc != string.Empty)
                    {
                        var character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(rc);
                        // The refugee is spawned only if the character is unknown or is not
                        // already a hero.
                        if (character == null || !character.IsHero())
                        {
                            guyToSpawn = rc;
                            pathToSpawnOn = destroyedEntity.Path;
                            // Invoke calls the method by its string name 0.1 s later, so renaming
                            // SpawnGuy requires changing this string too.
                            Invoke("SpawnGuy", 0.1f);
                        }
                    }
                }
                else if (reward.rewardID != string.Empty && reward.rewardID != "None")
                {
                    // Other rewards with an ID other than "" or "None" drop loot at the last
                    // destroyed object. In quest missions this happens only when the current page
                    // index equals the length of the mission script.
                    if (!base.m_mission.IsQuestMission
                        || m_currentPage.PageIndex == m_mission.GetMissionScript().Length)
                    {
                        CombatController.GetInstance().LootManager.DropLoot(destroyedEntity, reward, false, false);
                    }
                }
            }
        }
    }

    //convenience
    protected CombatEntity CreateDestroyableUnit(string characterType,
                                                 ECombatPathType pathType,
                                                 int enemyLevel,
                                                 string markerText,
                                                 ObjectiveType type)
    {
        // Picks a random path of the given type, then deploys the object on it through the
        // overload that takes a path name.
        CombatPath path = Page.GetRandomPathOfType(pathType);
        CombatEntity destroyableObject = CreateDestroyableUnit(characterType, path.name, enemyLevel, markerText, type);
        return destroyableObject;
    }

    protected CombatEntity CreateDestroyableUnit(string characterType,
                                                string pathName,
                                                int enemyLevel,
                                                string markerText,
                                                ObjectiveType type = ObjectiveType.None)
    {
        CombatEntity destroyableObject = DeployEnemy(characterType, pathName, false, enemyLevel);

        destroyableObject.Controller.alwaysShowHealthUnder = 1.1f;
        AddMarker(destroyableObject, markerText, Vector3.zero, type);

        // Registering the object here is what makes its death count toward completion.
        m_objectsToDestroy.Add(destroyableObject);

        return destroyableObject;
    }

    protected CombatEntity CreateChest(string baseType, string pathName)
    {
        string charType = baseType;

        int difficulty = GetMissionDifficulty();

        // Difficulties 1 to 3 add a numeric suffix to the name, for example "Chest" at difficulty
        // 2 becomes "Chest2". A difficulty of 0, or 4 and above, uses the base name.
        if (difficulty > 0 && difficulty < 4)
            charType += difficulty.ToString();

        CombatEntity chest = CreateDestroyableUnit(charType, pathName, GetMission().GetEnemyLevel(), (StringLocalisation.Localise("STRING_DESTROY_CHEST")), ObjectiveType.Crate);
        return chest;
    }
    #endregion
}
