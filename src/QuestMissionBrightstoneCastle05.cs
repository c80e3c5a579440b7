/*
 * Runs a staged boss fight against a sheriff who alternates between fighting and retreating to a
 * throne. Setup deploys him hidden on the throne path and places sentries. Killing eight enemies
 * moves the stage from Start to Fight, and Cutscene01 then sends him to attack. In Update, his
 * health is checked against a falling threshold. Each crossing despawns him, saves his health in
 * m_sheriffHP and respawns him on the throne in the next form with reinforcements, and a countdown
 * later teleports him back into the fight. Once no threshold above healthPointSwitch remains, the
 * next crossing plays the outro and completes the mission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionBrightstoneCastle05 : EmptyMission
{
	/// <summary>
	/// Start covers the sentry phase, Fight enables the health-threshold loop in Update, and End
	/// stops that loop and keeps a teleported sheriff from attacking.
	/// </summary>
	private enum Stage
	{
		Start,
		Fight,
		End
	}

	/// <summary>
	/// Seconds left on the throne timer at which the teleport destination is picked and marked.
	/// </summary>
	private float teleportDazeWarning = 3.0f;
	/// <summary>
	/// Radius used both for the marker and for the repulse and daze on landing, so the marker shows
	/// the area that will be hit.
	/// </summary>
	private int teleportDazeRange = 250;

	/// <summary>
	/// Step between health thresholds as a fraction of maximum health; a threshold not above this
	/// value ends the fight instead of scheduling another throne visit.
	/// </summary>
	private float healthPointSwitch = 0.2f;

	int healPercentage = 20;

	private TreeCamera m_camera;

	private CombatEntity m_sheriff;
	/// <summary>
	/// Health carried across despawns: SheriffDisappear saves it, and ResetSheriffsStats writes it
	/// onto the next deployed entity.
	/// </summary>
	private int m_sheriffHP;

	/// <summary>
	/// Cycles 0, 1, 2, 0; SpawnSheriff maps 1 to archer, 2 to alchemist and anything else to
	/// swordsman.
	/// </summary>
	private int sheriffClass;

	/// <summary>
	/// Counts throne visits; it selects the reinforcement wave, and once it reaches 3, kills no
	/// longer shorten the throne timer.
	/// </summary>
	private int sheriffClassChanges;

	/// <summary>
	/// Normalised health at or below which the sheriff next leaves the fight; it starts at 0.6 and
	/// drops by healthPointSwitch per visit.
	/// </summary>
	private float nextHealthPoint;

	/// <summary>
	/// Counted down in Update only while a sheriff exists and the value is positive.
	/// </summary>
	private float timeOnThroneTimer;

	/// <summary>
	/// Random.Range excludes its integer upper bound, so this is 1 to 7, naming paths
	/// _QSheriffSpawn01 to _QSheriffSpawn07.
	/// </summary>
	private int teleportPathPoint;

	private GameObject m_rangeFinder;

	/// <summary>
	/// Re-armed on each throne visit so the destination is chosen once per countdown, not every
	/// frame below the warning time.
	/// </summary>
	private bool updateRangeFinder;

	private int enemiesKilled;

	private Stage currentStage;

	/// <summary>
	/// Deployed at setup but kept inactive until the third reinforcement wave.
	/// </summary>
	private CombatEntity m_darkKnight;

	public override bool ShouldPanCameraOnTransition()
	{
		return false;
	}

	public override bool ForceEnemiesToRetreatOnVictory()
	{
		return false;
	}

	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	protected override string GetMissionObjectivesDescription()
	{
		return StringLocalisation.Localise("STRING_QUEST30_PAGE5_OBJECTIVE_01");
	}

	protected override string GetAreaProgress()
	{
		return StringLocalisation.Localise("STRING_QUEST30_PAGE5_OBJECTIVE_01");
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		List<CombatGroup> playerGroups = CombatController.GetInstance().GetPlayerGroups();
		if (playerGroups.Count > 0)
		{
			// Re-enables the first three heroes whenever at least one player group exists.
			for (int i = 0; i < 3; i++)
			{
				PlayerHUD.Instance.EnableHero(i);
				playerGroups[i].RemovedFromAction = false;
			}
		}
		m_sheriff = DeployEnemy(new EnemyConfig
		{
			CharID = "SheriffBlackthorneSwordsman",
			PathName = "_QSheriffSpawn00",
			Alliance = CombatAlliance.Enemy
		});
		// currentStage still holds its default Start here, so nothing is restored; the maximum
		// health is captured on the next line instead.
		ResetSheriffsStats();
		m_sheriffHP = m_sheriff.CurrentData.MaxHealth;
		// Hidden, untappable and blind until Cutscene01 ends with SheriffAttack.
		m_sheriff.IsInvisible = true;
		m_sheriff.TapDisabled = true;
		m_sheriff.ActivateSight(false);
		m_combatController.CreateEffect("SpecialBannermenAtk", m_sheriff.transform.position, m_sheriff.gameObject, false, 1f);

		// The EnemyNumber values of these three spawners sum to 8, the kill count
		// OnEntityDestroyed waits for in Start.
		CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "DarkSoldiers1",
			PathName = "_QSentry1",
			EnemyNumber = 1,
		});

		CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "DarkSoldiers1",
			PathName = "_QSentry2",
			EnemyNumber = 1,
		});

		CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic3",
			PathName = "_QSentry3",
			EnemyNumber = 6,
		});

		DeployEnemy(new EnemyConfig
		{
			CharID = "HealthBox",
			PathName = "ObjectSmall1"
		});

		DeployEnemy(new EnemyConfig
		{
			CharID = "HealthBox",
			PathName = "ObjectSmall2"
		});

		m_darkKnight = DeployEnemy(new EnemyConfig
		{
			CharID = "DarkKnightBronze",
			PathName = "Road2",
			PathReversed = true
		});
		m_darkKnight.gameObject.SetActive(false);

		m_camera = m_combatController.CombatCamera;
		currentStage = Stage.Start;
		// 1 - 0.2 * 2 = 0.6, so the first retreat happens once the sheriff falls to 60% health.
		nextHealthPoint = 1f - (healthPointSwitch * 2);
		StartCoroutine(IntroCamera());
	}

	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
		StartCoroutine(IntroCutscene());
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		if (entity.Alliance == CombatAlliance.Enemy)
		{
			enemiesKilled++;
		}
		// The stage check makes this fire once; later kills still raise enemiesKilled without
		// effect here.
		if (enemiesKilled >= 8 && currentStage == Stage.Start)
		{
			StartCoroutine(Cutscene01());
			currentStage = Stage.Fight;
		}
		// On the first two throne visits, once three or fewer enemies remain, the wait is cut to
		// 3, equal to teleportDazeWarning, so the next Update marks the landing spot straight
		// away.
		if (timeOnThroneTimer > 3f && ActiveAllianceEnemy <= 3 && currentStage == Stage.Fight && sheriffClassChanges < 3)
		{
			timeOnThroneTimer = 3f;
		}
	}

	private IEnumerator IntroCamera()
	{
		// Pans to the far end of the page, LimitZEnd plus half the view height, over 2.5 seconds.
		m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 2.5f);
		yield return new WaitForSeconds(2.5f);
	}

	private IEnumerator IntroCutscene()
	{
		// Paired with PopStage once the three dialogue lines have finished.
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();
		PlayerHUD.Instance.OnGamePause(false);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST35_PAGE5_INTRO_01"), "SheriffBlackthorne"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST35_PAGE5_INTRO_02"), "Emelia"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST35_PAGE5_INTRO_03"), "SheriffBlackthorne"));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		m_combatController.PopStage();
		SetAllPlayerGroupsVisible(true);
		// Mirrors IntroCamera by returning to the near end of the page before the objectives are
		// shown.
		m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 2.5f);
		yield return new WaitForSeconds(2.5f);
		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
		yield return new WaitForSeconds(2f);
	}

	private IEnumerator Cutscene01()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();
		PlayerHUD.Instance.OnGamePause(false);
		m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 1f);
		yield return new WaitForSeconds(1.2f);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST35_PAGE5_CUTSCENE01_01"), "SheriffBlackthorne"));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		m_combatController.PopStage();
		// Called after PopStage, so the sheriff only becomes visible and targetable once the
		// cutscene stage has ended.
		SheriffAttack();
	}

	private IEnumerator Cutscene02()
	{
		// Started only on the first throne visit; the pan happens before the cutscene stage is
		// pushed.
		m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 1f);
		yield return new WaitForSeconds(1f);
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.DisableHUD();
		PlayerHUD.Instance.OnGamePause(false);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST35_PAGE5_CUTSCENE02_01"), "SheriffBlackthorne"));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		m_combatController.PopStage();
	}

	private IEnumerator OutroCutscene01()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();
		PlayerHUD.Instance.OnGamePause(false);
		// The empty exceptions list leaves no entity out of the forced idle.
		StopAllSpawners();
		List<CombatEntity> exceptions = new List<CombatEntity>();
		m_combatController.ForceAllToIdle(exceptions);
		m_combatController.ForceAllPlayerEnemiesToRetreat();
		// SheriffDisappear removed the previous entity just before this coroutine began, so a new
		// sheriff in his current form is deployed on the throne path for the closing lines.
		m_sheriff = SpawnSheriff("_QSheriffSpawn00");
		m_sheriff.ActivateSight(false);
		m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 1f);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST35_PAGE5_OUTRO_01"), "SheriffBlackthorne"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST35_PAGE5_OUTRO_02"), "SheriffBlackthorne"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST35_PAGE5_OUTRO_03"), "SheriffBlackthorne"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST35_PAGE5_OUTRO_04"), GetAliveHeroName()));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		TriggerMissionComplete();
	}

	private void Update()
	{
		// m_sheriff is null between SheriffDisappear and the delayed respawn, which keeps this
		// check from firing again in that 0.2-second gap.
		if (m_sheriff && m_sheriff.CurrentData.NormalisedHealth <= nextHealthPoint && currentStage == Stage.Fight)
		{
			// Example: at 60% health the threshold drops from 0.6 to 0.4 and he goes to the
			// throne; when the threshold is no longer above 0.2, the next crossing ends the fight.
			if (nextHealthPoint > healthPointSwitch)
			{
				nextHealthPoint -= healthPointSwitch;
				SheriffDisappear();
				Invoke("SheriffGoToThrone", 0.2f);
			}
			else
			{
				currentStage = Stage.End;
				SheriffDisappear();
				StartCoroutine(OutroCutscene01());
			}
		}
		if (m_sheriff && timeOnThroneTimer > 0f)
		{
			timeOnThroneTimer -= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			// When the countdown first reaches the warning time, picks a landing path and shows a
			// marker of radius teleportDazeRange at its first node.
			if (timeOnThroneTimer <= teleportDazeWarning && updateRangeFinder)
			{
				updateRangeFinder = false;
				teleportPathPoint = UnityEngine.Random.Range(1, 8);
				string pathName = "_QSheriffSpawn0" + teleportPathPoint;
				Vector3 pos = Page.GetPathByName(pathName).GetNode(0).pos;
				ShowRangeFinder(pos, teleportDazeRange);
			}
			// SheriffDisappear nulls m_sheriff, so the countdown stops until SheriffTeleport
			// deploys him at the marked path.
			if (timeOnThroneTimer <= 0f)
			{
				SheriffDisappear();
				Invoke("SheriffTeleport", 0.2f);
			}	
		}
	}
	
	private void ResetSheriffsStats()
	{
		// Skipped in Start, when m_sheriffHP has not yet been read.
		if (currentStage != Stage.Start)
		{
			m_sheriff.CurrentData.CurrentHealth = m_sheriffHP;
		}
	}

	private void SheriffDisappear()
	{
		// Saving health before the entity is deleted is what makes damage persist across forms.
		m_sheriffHP = m_sheriff.CurrentData.CurrentHealth;
		m_sheriff.IsInvisible = true;
		m_combatController.DisableForCombat(m_sheriff);
		m_combatController.RegisterForDelete(m_sheriff);
		m_combatController.CreateEffect("SpecialBlink", m_sheriff.transform.position, null, false, 1f);
		// Update relies on this null to pause its checks until a delayed respawn.
		m_sheriff = null;
	}

	private void SheriffGoToThrone()
	{
		// Advances the form before SpawnSheriff reads it.
		sheriffClass++;
		if (sheriffClass > 2)
		{
			sheriffClass = 0;
		}
		sheriffClassChanges++;
		m_sheriff = SpawnSheriff("_QSheriffSpawn00");
		m_sheriff.IsInvisible = true;
		m_sheriff.TapDisabled = true;
		m_sheriff.ActivateSight(false);
		m_combatController.CreateEffect("SpecialBlink", m_sheriff.transform.position, null, false, 1f);
		m_combatController.CreateEffect("SpecialBubbleShield", m_sheriff.transform.position, null, false, 1f);
		// Dazes nearby entities for 3 seconds on arrival, with a fixed 300 in the argument
		// position where SheriffTeleport passes teleportDazeRange.
		m_combatController.RepulseAndDazeEntities(m_sheriff.Alliance, m_sheriff, 300f, m_sheriff.transform.position, 100f, true, CombatState.Dazed, new CombatStateDazedParams(3f, "Gust"));
		// The saved health is written first, and HealPercentage then applies on top of it.
		ResetSheriffsStats();
		// Overwritten with 30 by whichever SpawnEnemies method the switch calls, so it only stands
		// for a visit count outside 1 to 3.
		timeOnThroneTimer = 15f;
		updateRangeFinder = true;
		m_sheriff.HealPercentage(healPercentage);
		m_sheriff.Push(CombatState.Animation, new CombatEvent(CombatEventType.Params, "SheriffChange"));
		// The visit count picks the reinforcement wave; the first visit also plays Cutscene02.
		switch (sheriffClassChanges)
		{
			case 1:
				StartCoroutine(Cutscene02());
				SpawnEnemies01();
				break;
			case 2:
				SpawnEnemies02();
				break;
			case 3:
				SpawnEnemies03();
				break;
		}
	}

	private void SheriffTeleport()
	{
		// Removes the warning marker, then lands at the path it marked, rebuilt from the same
		// teleportPathPoint.
		RemoveRangeFinder();
		string pathName = "_QSheriffSpawn0" + teleportPathPoint;
		m_sheriff = SpawnSheriff(pathName);
		m_combatController.CreateEffect("SpecialBlink", m_sheriff.transform.position, null, false, 1f);
		m_combatController.RepulseAndDazeEntities(m_sheriff.Alliance, m_sheriff, teleportDazeRange, m_sheriff.transform.position, 100f, true, CombatState.Dazed, new CombatStateDazedParams(3f, "Gust"));
		ResetSheriffsStats();
		// Once the outro has set End, a landing leaves the sheriff passive.
		if (currentStage != Stage.End)
		{
			SheriffAttack();
		}
	}

	private void SheriffAttack()
	{
		m_sheriff.IsInvisible = false;
		m_sheriff.TapDisabled = false;
		m_sheriff.ActivateSight(true);
		// The same hero becomes both the current target and the attacking-state parameter.
		CombatEntity aliveHero = GetAliveHero();
		m_sheriff.ChangeTarget(aliveHero, true);
		m_sheriff.Push(CombatState.Attacking, new CombatEvent(CombatEventType.Params, aliveHero));
	}

	private CombatEntity SpawnSheriff(string path)
	{
		string text = "SheriffBlackthorneSwordsman";
		string cEffect = "SpecialBannermenAtk";
		switch (sheriffClass)
		{
			case 1:
				text = "SheriffBlackthorneArcher";
				cEffect = "SpecialBannermenGreen";
				break;
			case 2:
				text = "SheriffBlackthorneAlchemist";
				cEffect = "SpecialBannermenDef";
				break;
			default:
				text = "SheriffBlackthorneSwordsman";
				cEffect = "SpecialBannermenAtk";
				break;
		}
		// Also writes m_sheriff directly before returning it.
		m_sheriff = DeployEnemy(new EnemyConfig
		{
			CharID = text,
			PathName = path,
			Alliance = CombatAlliance.Enemy
		});
		m_combatController.CreateEffect(cEffect, m_sheriff.transform.position, m_sheriff.gameObject, false, 1f);
		return m_sheriff;
	}

	private void ShowRangeFinder(Vector3 pos, int range)
	{
		// Only one marker exists at a time; a call while one is present leaves its position and
		// radius unchanged.
		if (!m_rangeFinder)
		{
			m_rangeFinder = (Instantiate(CombatController.GetInstance().rangeFinderPrefab) as GameObject);
			m_rangeFinder.transform.position = pos;
			m_rangeFinder.gameObject.GetComponent<CombatRangeFinder>().Colour = MonoSingleton<App>.Instance.GameDB.Combat.EnemyGrenadeRangeColour;
			m_rangeFinder.gameObject.GetComponent<CombatRangeFinder>().Radius = range;
			m_rangeFinder.gameObject.GetComponent<CombatRangeFinder>().Show = true;
		}
	}

	private void RemoveRangeFinder()
	{
		// Unity's bool test treats a destroyed object as false, so the next countdown builds a new
		// marker.
		if (m_rangeFinder)
		{
			Destroy(m_rangeFinder);
		}
	}

	private void SpawnEnemies01()
	{
		// Each wave keeps the sheriff on the throne for 30 seconds, replacing the 15 set in
		// SheriffGoToThrone.
		timeOnThroneTimer = 30f;
		CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Bush1",
			PathReversed = false,
			EnemyNumber = 4,
		});
		// Same group and path as the previous spawner, but walking the path reversed.
		CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Bush1",
			PathReversed = true,
			EnemyNumber = 4,
		});
		CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "HeavySwordsmenBasic2",
			PathName = "Road2",
			PathReversed = true,
			EnemyNumber = 2,
			InitialDelay = 1f
		});
	}

	private void SpawnEnemies02()
	{
		timeOnThroneTimer = 30f;
		CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Bush5",
			PathReversed = true,
			EnemyNumber = 3
		});
		// Delays of 0, 3 and 6 seconds bring the three groups in one after another.
		CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "ArchersBasic2",
			PathName = "Bush4",
			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = 3f
		});
		CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "BannermanDefence2",
			PathName = "Bush2",
			PathReversed = false,
			EnemyNumber = 3,
			InitialDelay = 6f
		});
	}

	private void SpawnEnemies03()
	{
		timeOnThroneTimer = 30f;
		CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "AlchemistBasic1",
			PathName = "Bush1",
			PathReversed = false,
			EnemyNumber = 1
		});
		CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "AlchemistBasic1",
			PathName = "Bush1",
			PathReversed = true,
			EnemyNumber = 1
		});
		// The dark knight deactivated at setup joins here, on the third throne visit only.
		m_darkKnight.gameObject.SetActive(true);
	}
}
