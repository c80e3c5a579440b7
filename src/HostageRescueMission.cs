using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a survival-timed rescue in which a hostage must stay alive. OnMissionSetup spawns the
/// hostage at the mission enemy level and scales its health by the spec's difficulty factor. It
/// also adds movement and can point the camera at it. OnPlayerDeployed starts the survival timer
/// and, when panning is on, turns the camera back to the first hero found after 2 s. The hostage's
/// death fails the mission. On success, its bonuses are reset, it is fully healed and it becomes
/// the pending reward.
/// </summary>
public abstract class HostageRescueMission : SurvivalMission
{
	/// <summary>
	/// Filled with the mission's enemy level during setup. The hostage is spawned at this level.
	/// </summary>
	protected int m_hostageLevel;
	private CombatEntity m_hostage;

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// Only the death of the stored hostage fails the mission; other deaths are ignored here.
		if (m_hostage == entity
			&& entity.IsDead)
		{
			TriggerMissionFailed();
		}
	}

	protected override bool ShouldMakeAllPlayerGroupsVisible()
	{
		return false;
	}

	protected virtual bool ShouldPanToHostage()
	{
		return true;
	}

	public override bool ShouldPanCameraOnTransition()
	{
		return false;
	}

	protected override string GetMissionObjectivesDescription()
	{
		return StringLocalisation.Localise("STRING_MISSIONTYPE_RESCUE_DESC");
	}

	protected override string GetAreaProgress()
	{
		// We show the time left always as it is the win condition to the mission
		return StringLocalisation.Localise("STRING_MISSIONTYPE_RESCUE") + " " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
	}

	protected override void OnPlayerDeployed()
	{
		StartSurvivalTimer();

		if (ShouldPanToHostage())
		{
			StartCoroutine(PanToPlayer());
		}
	}

	private IEnumerator PanToPlayer()
	{
		// Wait 2 seconds before panning back to the player's hero
		yield return new WaitForSeconds(2.0f);
		// Point the camera to the player
		CharacterArmy army = MonoSingleton<App>.Instance.ArmyManager.Army;
		string hero = string.Empty;
		// The first squad with a non-null hero is used. With no hero found, the camera is not
		// moved.
		for (int squadIndex = 0; squadIndex < army.GetNumSquads(); squadIndex++)
		{
			Character character = army.GetHero(squadIndex);
			if (character != null)
			{
				hero = character.CharacterData.CharId;
				break;
			}
		}
		if (!string.IsNullOrEmpty(hero))
		{
			CombatEntity playerRobin = m_combatController.GetEntity(hero, CombatEntityType.Human);
			m_combatController.CombatCamera.PointTo(playerRobin.transform.position, false, true, 2.0f);
		}
	}
	
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_hostageLevel = GetMission().GetEnemyLevel();
		MissionsSpec missionSpecFor = MonoSingleton<App>.Instance.GameDB.GetMissionSpecFor(MissionType.Rescue);
		CombatEntity hostage = SpawnRefugee(m_hostageLevel);
		float difficultyFactor = 1f;
		// Easy and Hard read their factor from the Rescue spec; any other level keeps 1.
		switch (GetMission().DifficultyLevel)
		{
			case DifficultyLevel.Easy:
				difficultyFactor = missionSpecFor.EasyDifficultyFactor;
				break;
			case DifficultyLevel.Hard:
				difficultyFactor = missionSpecFor.HardDifficultyFactor;
				break;
		}
		// The bonus is health times (1 + factor), so 100 health with the default factor 1 adds
		// 200.
		hostage.CurrentData.AddStatBonus(StatType.Health, hostage.CurrentData.GetStat(StatType.Health) * (1.0f + difficultyFactor));
		hostage.CurrentData.AddStatBonus(StatType.Movement, 0.25f);
		if (ShouldPanToHostage())
		{
			// Start pointing the camera to the hostage
			m_combatController.CombatCamera.PointTo(hostage.transform.position);
		}
		m_hostage = hostage;
	}

	public override void OnMissionSuccess()
	{
		// Reset bonuses, the hostage is your responsability now
		m_hostage.CurrentData.ResetStatBonus(StatType.Movement);
		m_hostage.CurrentData.ResetStatBonus(StatType.Health);
		// This runs after the bonuses are reset, so the hostage returns at its own full health.
		m_hostage.TreeCharacter.CharacterData.CurrentHealth = m_hostage.TreeCharacter.CharacterData.MaxHealth;

		// Add the reward for this mission
		MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(m_hostage.TreeCharacter);

		base.OnMissionSuccess();
	}
	
	/// <summary>
	/// This changes which entity's death fails the mission and which one is reset and rewarded on
	/// success.
	/// </summary>
	protected void SetHostage(CombatEntity hostage)
	{
		m_hostage = hostage;
	}
}
