/*
 * Runs a scripted mission stage on top of KillEnemiesMission. The stage is completed when a player
 * hero enters the "_Quest_Top" trigger, not by reaching the kill count. OnMissionSetup places the
 * props, guards, spawners and an invisible allied chicken, and OnPlayerDeployed caches the heroes
 * and plays the intro. After that, Update and the trigger callbacks move the stage forward through
 * one-shot bool latches: the cage being hit or a hero leaving "_Quest_Upper" starts the second
 * cutscene, and destroying the cage releases four chickens and adds hiding-spot markers.
 * OnEntityDestroyed nulls every cached hero and guard reference when that entity dies, so code
 * elsewhere null-checks those fields before using them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionCinderHavenChurch03 : KillEnemiesMission
{
	/// <summary>
	/// Set to true at the end of OnPlayerDeployed. Update clears it the first time any present hero
	/// is seen attacking or engaging.
	/// </summary>
	bool my_check = false;
	/// <summary>
	/// Latch for the second phase. It ensures Intro2Cutscene starts only once, whether cage damage
	/// in Update or the exit from "_Quest_Upper" is seen first. It also switches the objective and
	/// progress text.
	/// </summary>
	bool my_check2 = false;
	/// <summary>
	/// Makes the gate-opening and outro branch in OnEntityEntered fire only once.
	/// </summary>
	bool my_check3 = false;
	/// <summary>
	/// Makes the "_Quest_Upper2" ally branch in OnEntityEntered fire only once.
	/// </summary>
	bool my_check4 = false;
	/// <summary>
	/// True only from the moment the chickens are released until a hero first enters either hay
	/// trigger. This keeps the hay markers from being removed twice.
	/// </summary>
	bool my_check5 = false;
	/// <summary>
	/// Cached heroes. A field is null when that hero was not found at deploy time or has since been
	/// destroyed.
	/// </summary>
	CombatEntity playerRobin;
	CombatEntity playerLucius;
	CombatEntity playerTurk;
	CombatEntity playerEmelia;
	CombatEntity playerSara;
	/// <summary>
	/// Records whether each hero was present at deploy. OnEntityDestroyed nulls the matching entity
	/// field but never resets these flags.
	/// </summary>
	bool my_robin;
	bool my_lucius;
	bool my_turk;
	bool my_emelia;
	bool my_sara;
	/// <summary>
	/// Gate entity on the enemy side, with tapping disabled. OnEntityEntered plays its "Open"
	/// animation at the top trigger and turns off its obstruction at "_Quest_Upper2".
	/// </summary>
	CombatEntity gate1;
	/// <summary>
	/// Guard references are nulled in OnEntityDestroyed, which is why every later use of them is
	/// null-checked.
	/// </summary>
	CombatEntity GuardID01;
	CombatEntity GuardID02;
	CombatEntity GuardID03;
	CombatEntity GuardID04;
	/// <summary>
	/// The cage. Damage to it starts phase two, and destroying its group spawns the chickens.
	/// </summary>
	CombatEntity my_CageID01;

	GameObject CageMarker01;
	GameObject HayMarker01;
	GameObject HayMarker02;

	/// <summary>
	/// These four chickens stay unassigned until OnGroupDestroyed sees the cage group fall.
	/// </summary>
	CombatEntity my_ChickenID;
	CombatEntity my_ChickenID2;
	CombatEntity my_ChickenID3;
	CombatEntity my_ChickenID4;
	CombatEntity my_ChickenID5;
	/// <summary>
	/// Stays at -1 until OnMissionSetup reads the invisible chicken's base health into it.
	/// </summary>
	float ChickenHP = -1f;
	/// <summary>
	/// A scratch value reused by every guard. Each guard overwrites it with its own base health
	/// before the bonus is applied.
	/// </summary>
	float GuardIDHP = -1f;

	/// <summary>
	/// Chooses whether GetDistanceLeft reports the closest hero (true) or the farthest hero
	/// (false).
	/// </summary>
	protected bool CompleteWhenOneEnters = true;
	/// <summary>
	/// The single name handed to the HeroSurvive secondary objective.
	/// </summary>
	List<string> m_Emelia = new List<string>
	{
		"Emelia",
	};
	TreeCamera m_camera;
	/// <summary>
	/// Trigger volume fetched in OnMissionSetup. GetDistanceLeft measures against its bounds.
	/// </summary>
	private Collider m_collider;

	/// <summary>
	/// The objective text changes once my_check2 has been set by either phase-two trigger.
	/// </summary>
	protected override string GetMissionObjectivesDescription()
	{
		if (!my_check2)
		{
			return StringLocalisation.Localise("STRING_QUEST26_PAGE1_OBJECTIVE_02");
		}
		else
		{
			return StringLocalisation.Localise("STRING_QUEST30_PAGE3_OBJECTIVE_02");
		}
	}
	protected override bool ShouldMakeAllPlayerGroupsVisible()
	{
		return true;
	}
	/// <summary>
	/// Before phase two, the distance from GetDistanceLeft is added to the text. After phase two,
	/// only the new objective is shown.
	/// </summary>
	protected override string GetAreaProgress()
	{
		if (!my_check2)
		{
			return StringLocalisation.Localise("STRING_QUEST26_PAGE1_OBJECTIVE_02") + " " + GetDistanceLeft() + "m";
		}
		else
		{
			return StringLocalisation.Localise("STRING_QUEST30_PAGE3_OBJECTIVE_02");
		}
	}
	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.HeroSurvive;
	}
	protected override List<string> GetSecondaryObjectiveCharList()
	{
		return m_Emelia;
	}
	/// <summary>
	/// A medium-difficulty kill target of 1000 enemies.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 1000;
	}
	/// <summary>
	/// Squared distances are compared, and the square root is taken only once at the end. In the
	/// default mode, num starts at float.MaxValue and keeps the smallest squared distance from any
	/// controllable member outside the collider to the nearest point on its bounds. In the other
	/// mode, num keeps the largest such distance across all controllable members. Members already
	/// inside the bounds give a distance of 0 there.
	/// </summary>
	private int GetDistanceLeft()
	{
		float num = 0f;
		List<CombatGroup> playerGroups = m_combatController.GetPlayerGroups();
		if (CompleteWhenOneEnters)
		{
			num = float.MaxValue;
			foreach (CombatGroup group in playerGroups)
			{
				foreach (CombatEntity member in group.GetMembers())
				{
					if (member.IsControllable && !m_collider.bounds.Contains(member.transform.position))
					{
						Vector3 closest = m_collider.ClosestPointOnBounds(member.transform.position);
						float sqrDistance = CombatEntity.GetSqrDistanceBetween(member.transform.position, closest);
						if (sqrDistance < num)
						{
							num = sqrDistance;
						}
					}
				}
			}
		}
		else
		{
			num = 0f;
			foreach (CombatGroup group in playerGroups)
			{
				foreach (CombatEntity member in group.GetMembers())
				{
					if (member.IsControllable)
					{
						Vector3 closest = m_collider.ClosestPointOnBounds(member.transform.position);
						float sqrDistance = CombatEntity.GetSqrDistanceBetween(member.transform.position, closest);
						if (sqrDistance > num)
						{
							num = sqrDistance;
						}
					}
				}
			}
		}
		// If no controllable member is outside the volume (or there are none at all), num never
		// drops below MaxValue, and 0 is returned.
		if (num == float.MaxValue)
		{
			return 0;
		}
		// The distance is divided by ten and truncated. For example, a squared distance of 2500
		// gives sqrt 50, then 50 / 10 = 5.
		return (int)(Mathf.Sqrt(num) / 10f);
	}
	protected override float DelayMissionCompleteTime()
	{
		return 0f;
	}

	/// <summary>
	/// base.OnMissionSetup runs first. m_collider has to be assigned here, because GetDistanceLeft
	/// reads it whenever the progress text is built.
	/// </summary>
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_camera = m_combatController.CombatCamera;
		m_collider = Page.GetTriggerVolume("Top");
		base.AddCollider(m_collider);
		EnemyConfig enemyConfig;
		enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "AnimalChicken";
		enemyConfig.PathName = "_Quest_ObjectSmall4";
		enemyConfig.Alliance = CombatAlliance.Ally;
		// This allied chicken is hidden. It gets a defense bonus of 0.95 and a health bonus of ten
		// times its base health, so a base of 50 gives a bonus of 500.
		my_ChickenID5 = DeployEnemy(enemyConfig);
		my_ChickenID5.IsInvisible = true;
		ChickenHP = my_ChickenID5.CurrentData.GetStat(global::StatType.Health);
		my_ChickenID5.CurrentData.AddStatBonus(global::StatType.Defense, 0.95f);
		my_ChickenID5.CurrentData.AddStatBonus(global::StatType.Health, ChickenHP * 10);

		enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "CemetaryGate";
		enemyConfig.PathName = "_Quest_Gate1";
		enemyConfig.Alliance = CombatAlliance.Enemy;
		// The gate is deployed in the enemy alliance, and tapping is disabled so players cannot
		// target it.
		gate1 = DeployEnemy(enemyConfig);
		gate1.TapDisabled = true;

		// Two spawners: three swordsmen on "_Quest_Sentry13", and four swordsmen with archers on
		// "Sentry8".
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic3",
			PathName = "_Quest_Sentry13",
			EnemyNumber = 3
		});
		
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasicWithArchers3",
			PathName = "Sentry8",
			EnemyNumber = 4
		});

		// The cage is deployed at the mission's enemy level. Its health is checked every frame in
		// Update.
		my_CageID01 = DeployEnemy("ObstacleCell", "_Quest_ObjectSmall3", false, GetMission().GetEnemyLevel());

		enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "DarkKnightBronze";
		enemyConfig.PathName = "_Quest_Sentry1";
		enemyConfig.Behaviour = CombatBehaviour.Aggressive;
		// Each of the four guards is aggressive, gets an objective indicator, a defense bonus of
		// 0.45 and a health bonus of twice its base. A base of 100 gives a bonus of 200.
		GuardID01 = DeployEnemy(enemyConfig);
		m_combatController.AddIndicator(GuardID01.CombatGroup, ObjectiveType.DarkKnightBronze);
		GuardID01.CurrentData.AddStatBonus(global::StatType.Defense, 0.45f);
		GuardIDHP = GuardID01.CurrentData.GetStat(global::StatType.Health);
		GuardID01.CurrentData.AddStatBonus(global::StatType.Health, GuardIDHP * 2);
		GuardID01.IsRunning = true;

		enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "DarkKnightBronze";
		enemyConfig.PathName = "_Quest_Sentry2";
		enemyConfig.Behaviour = CombatBehaviour.Aggressive;
		GuardID02 = DeployEnemy(enemyConfig);
		m_combatController.AddIndicator(GuardID02.CombatGroup, ObjectiveType.DarkKnightBronze);
		GuardID02.CurrentData.AddStatBonus(global::StatType.Defense, 0.45f);
		GuardIDHP = GuardID02.CurrentData.GetStat(global::StatType.Health);
		GuardID02.CurrentData.AddStatBonus(global::StatType.Health, GuardIDHP * 2);
		// Only this guard has its movement priority set to 0.
		GuardID02.MovementController.Priority = 0;
		GuardID02.IsRunning = true;

		enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "DarkKnightBronze";
		enemyConfig.PathName = "_Quest_Patrol4";
		enemyConfig.Behaviour = CombatBehaviour.Aggressive;
		GuardID03 = DeployEnemy(enemyConfig);
		m_combatController.AddIndicator(GuardID03.CombatGroup, ObjectiveType.DarkKnightBronze);
		GuardID03.CurrentData.AddStatBonus(global::StatType.Defense, 0.45f);
		GuardIDHP = GuardID03.CurrentData.GetStat(global::StatType.Health);
		GuardID03.CurrentData.AddStatBonus(global::StatType.Health, GuardIDHP * 2);
		GuardID03.IsRunning = true;

		enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "DarkKnightBronze";
		enemyConfig.PathName = "_Quest_Patrol5";
		enemyConfig.Behaviour = CombatBehaviour.Aggressive;
		GuardID04 = DeployEnemy(enemyConfig);
		m_combatController.AddIndicator(GuardID04.CombatGroup, ObjectiveType.DarkKnightBronze);
		GuardID04.CurrentData.AddStatBonus(global::StatType.Defense, 0.45f);
		GuardIDHP = GuardID04.CurrentData.GetStat(global::StatType.Health);
		GuardID04.CurrentData.AddStatBonus(global::StatType.Health, GuardIDHP * 2);
		GuardID04.IsRunning = true;

		// Four hideouts are placed. The chickens' hay markers point at the first two of them.
		DeployEnemy("Hideout", "HidingSpot1", false, GetMission().GetEnemyLevel());
		DeployEnemy("Hideout", "HidingSpot2", false, GetMission().GetEnemyLevel());
		DeployEnemy("Hideout", "_Quest_HidingSpot2", false, GetMission().GetEnemyLevel());
		DeployEnemy("Hideout", "_Quest_HidingSpot3", false, GetMission().GetEnemyLevel());
		// The health box is deployed only when Turk is not part of this mission.
		if (!TurkInMission())
		{
			enemyConfig = new EnemyConfig();
			enemyConfig.CharID = "HealthBox";
			enemyConfig.PathName = "_Quest_ObjectSmall6";
			base.DeployEnemy(enemyConfig);
		}
	}

	/// <summary>
	/// Looks up each hero by name. A null result leaves that hero's my_ flag false. The intro
	/// coroutine is started before my_check is armed.
	/// </summary>
	protected override void OnPlayerDeployed()
	{
		playerRobin = m_combatController.GetEntity("Robin", CombatEntityType.Human);
		playerLucius = m_combatController.GetEntity("Lucius", CombatEntityType.Human);
		playerTurk = m_combatController.GetEntity("Turk", CombatEntityType.Human);
		playerEmelia = m_combatController.GetEntity("Emelia", CombatEntityType.Human);
		playerSara = m_combatController.GetEntity("Sara", CombatEntityType.Human);
		if (playerRobin != null)
		{
			my_robin = true;
		}
		if (playerLucius != null)
		{
			my_lucius = true;
		}
		if (playerTurk != null)
		{
			my_turk = true;
		}
		if (playerEmelia != null)
		{
			my_emelia = true;
		}
		if (playerSara != null)
		{
			my_sara = true;
		}
		StartCoroutine(IntroCutscene());
		my_check = true;
	}

	/// <summary>
	/// Pushes the cutscene stage, pauses the game timer and hides the HUD. After a one-second wait
	/// it shows one line of dialogue, then resumes the timer. The next stage is set to
	/// SHOWOBJECTIVES before the cutscene stage is popped.
	/// </summary>
	IEnumerator IntroCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		App.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST30_PAGE3_INTRO_01"), GetAliveHeroName()));
		App.Instance.GameTimer.Pause(false);
		m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
		PlayerHUD.Instance.EnableHUD();
		m_combatController.PopStage();
	}

	/// <summary>
	/// The surviving far-side guards are made passive, sped up by 1.5 and sent down "_Quest_Road2".
	/// The camera then turns toward "Sentry5" for one second before the paused dialogue of two
	/// lines. The cage's destroy marker is added only after the HUD comes back.
	/// </summary>
	IEnumerator Intro2Cutscene()
	{
		if(GuardID03 != null)
		{
			GuardID03.BecomePassive();
			GuardID03.CurrentData.AddStatBonus(global::StatType.Movement, 1.5f);
			GuardID03.GoAndFollowPath(Page.GetPathByName("_Quest_Road2"), false, false);
			GuardID03.EnterPlayArea(true);
		}

		if(GuardID04 != null)
		{
			GuardID04.BecomePassive();
			GuardID04.CurrentData.AddStatBonus(global::StatType.Movement, 1.5f);
			GuardID04.GoAndFollowPath(Page.GetPathByName("_Quest_Road2"), false, false);
			GuardID04.EnterPlayArea(true);
		}

		m_camera.PointTo(Page.GetPathByName("Sentry5").transform.position, false, true, 1f);
		yield return new WaitForSeconds(1f);
		m_combatController.PushStage(BattleStage.CUTSCENE);
		App.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST30_PAGE3_INTRO_02"), GetAliveHeroName()));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST30_PAGE3_INTRO_03"), GetAliveHeroName()));
		App.Instance.GameTimer.Pause(false);
		m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
		PlayerHUD.Instance.EnableHUD();
		m_combatController.PopStage();
		CageMarker01 = AddMarker(null, StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY"), m_currentPage.GetPathByName("ObjectSmall3").GetNode(0).pos, ObjectiveType.Cell);
	}

	/// <summary>
	/// The cutscene stage is pushed and popped straight away with no dialogue. The mission
	/// completes after a 0.5-second wait.
	/// </summary>
	IEnumerator OutroCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		App.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		App.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.EnableHUD();
		m_combatController.PopStage();
		yield return new WaitForSeconds(0.5f);
		TriggerMissionComplete();
	}

	/// <summary>
	/// The second check runs every frame. Any damage that takes the cage below full health starts
	/// phase two, unless the exit trigger already did.
	/// </summary>
	protected virtual void Update()
	{
		if (my_check)
		{
			// The && binds tighter than ||, so each hero is tested only while its my_ flag is set.
			// Only Robin is checked for Attacking; the others are checked for Engaging. Once a
			// hero is destroyed its flag stays true while its field is nulled, so each field is
			// null-checked before its state is read.
			if (my_robin && playerRobin != null && playerRobin.CurrentState == CombatState.Attacking || my_lucius && playerLucius != null && playerLucius.CurrentState == CombatState.Engaging || my_turk && playerTurk != null && playerTurk.CurrentState == CombatState.Engaging || my_emelia && playerEmelia != null && playerEmelia.CurrentState == CombatState.Engaging || my_sara && playerSara != null && playerSara.CurrentState == CombatState.Engaging)
			{
				my_check = false;
			}
		}
		if (my_CageID01.GetHealthNormalised() < 1f && !my_check2)
		{
			my_check2 = true;
			StartCoroutine(Intro2Cutscene());
		}
	}

	/// <summary>
	/// A controllable hero leaving "_Quest_Upper" is the other way into phase two. The my_check2
	/// latch is shared with Update.
	/// </summary>
	public override void OnEntityExited(CombatEntity entity, string collider)
	{
		base.OnEntityExited(entity, collider);
		if (entity.IsPlayerControllable && collider == "_Quest_Upper" && !my_check2)
		{
			my_check2 = true;
			StartCoroutine(Intro2Cutscene());
		}
	}
	/// <summary>
	/// Player triggers come first. The top trigger opens the gate and runs the outro once. Either
	/// hay trigger removes both hiding markers, because my_check5 is cleared on the first one
	/// entered.
	/// </summary>
	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		if (entity.IsPlayerControllable)
		{
			if (collider == "_Quest_Top" && !my_check3)
			{
				my_check3 = true;
				gate1.Controller.PlayAnimation("Open");
				StartCoroutine(OutroCutscene());
			}

			if (collider == "_Quest_Hay1" && my_check5)
			{
				my_check5 = false;
				if (HayMarker01 != null)
				{
					RemoveMarker(HayMarker01);
				}
				if (HayMarker02 != null)
				{
					RemoveMarker(HayMarker02);
				}
			}

			if (collider == "_Quest_Hay2" && my_check5)
			{
				my_check5 = false;
				if (HayMarker02 != null)
				{
					RemoveMarker(HayMarker02);
				}
				if (HayMarker01 != null)
				{
					RemoveMarker(HayMarker01);
				}
			}
		}

		// Here the entity must be an allied unit that is not player-controlled. The first such
		// entry sends all four chickens and the surviving first two guards down "_Quest_Road1" and
		// turns off the gate's obstruction.
		if (!entity.IsPlayerControllable && entity.IsPlayerAlly && collider == "_Quest_Upper2" && !my_check4)
		{
			my_check4 = true;
			my_ChickenID.GoAndFollowPath(Page.GetPathByName("_Quest_Road1"), false, true);
			my_ChickenID2.GoAndFollowPath(Page.GetPathByName("_Quest_Road1"), false, true);
			my_ChickenID3.GoAndFollowPath(Page.GetPathByName("_Quest_Road1"), false, true);
			my_ChickenID4.GoAndFollowPath(Page.GetPathByName("_Quest_Road1"), false, true);
			if(GuardID01 != null)
			{
				GuardID01.GoAndFollowPath(Page.GetPathByName("_Quest_Road1"), false, false);
				GuardID01.CurrentData.AddStatBonus(global::StatType.Movement, 0.5f);
			}
			if(GuardID02 != null)
			{
				GuardID02.GoAndFollowPath(Page.GetPathByName("_Quest_Road1"), false, false);
				GuardID02.CurrentData.AddStatBonus(global::StatType.Movement, 0.5f);
			}
			gate1.EnableObstruction(false);
		}
	}
	/// <summary>
	/// Runs only for the cage's group, and only while the chickens have not been spawned, so a
	/// repeat call does nothing. The cage marker is removed first.
	/// </summary>
	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		if (lastDeadEntity == my_CageID01 && my_ChickenID == null)
		{
			if (CageMarker01 != null)
			{
				RemoveMarker(CageMarker01);
			}

			my_ChickenID = DeployEnemy(new EnemyConfig
			{
				CharID = "AnimalChicken",
				PathName = "_Quest_ObjectSmall1",
				Alliance = CombatAlliance.Ally
			});
			// The first two chickens are parented to the current page and shifted 60 units apart
			// on z: -60 for this one and +60 for the second.
			my_ChickenID.transform.parent = m_currentPage.transform;
			my_ChickenID.transform.position = my_ChickenID.transform.position + new Vector3(0, 0, -60);
			my_ChickenID.IsRunning = true;
			my_ChickenID.CurrentData.AddStatBonus(global::StatType.Movement, 0.5f);
			my_ChickenID.AllowMovement(true);
			my_ChickenID.GoAndFollowPath(Page.GetPathByName("Sentry5"), false, true);

			my_ChickenID2 = DeployEnemy(new EnemyConfig
			{
				CharID = "AnimalChicken",
				PathName = "_Quest_ObjectSmall2",
				Alliance = CombatAlliance.Ally
			});
			my_ChickenID2.transform.parent = m_currentPage.transform;
			my_ChickenID2.transform.position = my_ChickenID2.transform.position + new Vector3(0, 0, 60);
			my_ChickenID2.IsRunning = true;
			my_ChickenID2.CurrentData.AddStatBonus(global::StatType.Movement, 0.5f);
			my_ChickenID2.AllowMovement(true);
			my_ChickenID2.GoAndFollowPath(Page.GetPathByName("Sentry5"), false, true);

			my_ChickenID3 = DeployEnemy(new EnemyConfig
			{
				CharID = "AnimalChicken",
				PathName = "_Quest_ObjectSmall3",
				Alliance = CombatAlliance.Ally
			});
			my_ChickenID3.IsRunning = true;
			my_ChickenID3.CurrentData.AddStatBonus(global::StatType.Movement, 0.5f);
			my_ChickenID3.AllowMovement(true);
			// This chicken follows "Road1". The other three follow "Sentry5".
			my_ChickenID3.GoAndFollowPath(Page.GetPathByName("Road1"), false, true);

			my_ChickenID4 = DeployEnemy(new EnemyConfig
			{
				CharID = "AnimalChicken",
				PathName = "_Quest_ObjectSmall5",
				Alliance = CombatAlliance.Ally
			});
			my_ChickenID4.IsRunning = true;
			my_ChickenID4.CurrentData.AddStatBonus(global::StatType.Movement, 0.5f);
			my_ChickenID4.AllowMovement(true);
			my_ChickenID4.GoAndFollowPath(Page.GetPathByName("Sentry5"), false, true);

			// Both hiding-spot markers are added, and then my_check5 arms the hay triggers in
			// OnEntityEntered.
			HayMarker02 = AddMarker(null, StringLocalisation.Localise("STRING_QUEST25_P1_OBJECTIVE1"), m_currentPage.GetPathByName("HidingSpot1").GetNode(0).pos, ObjectiveType.HidingSpot);
			HayMarker01 = AddMarker(null, StringLocalisation.Localise("STRING_QUEST25_P1_OBJECTIVE1"), m_currentPage.GetPathByName("HidingSpot2").GetNode(0).pos, ObjectiveType.HidingSpot);
			my_check5 = true;
		}
	}
	/// <summary>
	/// The base handler runs first. Then every cached hero or guard field that matches the
	/// destroyed entity is cleared, which is what the null checks in Update, Intro2Cutscene and
	/// OnEntityEntered depend on.
	/// </summary>
	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		if (playerRobin == entity)
		{
			playerRobin = null;
		}
		if (playerLucius == entity)
		{
			playerLucius = null;
		}
		if (playerTurk == entity)
		{
			playerTurk = null;
		}
		if (playerEmelia == entity)
		{
			playerEmelia = null;
		}
		if (playerSara == entity)
		{
			playerSara = null;
		}
		if (GuardID01 == entity)
		{
			GuardID01 = null;
		}
		if (GuardID02 == entity)
		{
			GuardID02 = null;
		}
		if (GuardID03 == entity)
		{
			GuardID03 = null;
		}
		if (GuardID04 == entity)
		{
			GuardID04 = null;
		}
	}

}
