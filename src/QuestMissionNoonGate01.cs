/*
 * Runs a scripted cart-escort page. Setup deploys an allied horse with an invisible hay cart
 * attached, the sentries, a dog spawner and the props. Once the player deploys, the intro cutscene
 * hides every non-rogue group inside the cart and sends the cart down its first path. From then
 * on, progress is the single m_cartStage value, advanced by OnFinalWaypointReached,
 * OnEntityDestroyed and a three-second countdown in Update, and each advance starts the cart on
 * its next path. The page completes when the cart enters the completion trigger, after its health
 * is saved to a global var; it fails if the cart or Sara is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Noon gate 1
/// </summary>
public class QuestMissionNoonGate01 : EmptyMission
{
	/// <summary>
	/// Handlers compare against one specific stage before acting, so an event only has an effect at
	/// its point in the escort.
	/// </summary>
	private enum CartStage
	{
		Start = 0,
		ToPos1,
		InPos1,
		CheckPos1,
		ToPos2,
		ToPos3,
		Complete,
		PageComplete
	}

	private TreeCamera m_camera;

	private CombatEntity m_cellCart;
	private CombatEntity m_cellHorse;

	/// <summary>
	/// Zero means no countdown is running; Update only counts down while Ticks is non-zero, and
	/// OnFinalWaypointReached sets it to three seconds.
	/// </summary>
	protected TimeSpan m_timeLeft = TimeSpan.FromSeconds(0);

	private CartStage m_cartStage = CartStage.Start;

	private CombatEntity m_sentryCheck01_1;
	private CombatEntity m_sentryCheck01_2;

	private CombatEntity m_sentryCheck02_1;
	private CombatEntity m_sentryCheck02_2;
	private CombatEntity m_sentryCheck02_3;
	private CombatEntity m_sentryCheck02_4;

	private CombatEntity m_sentryCheck03_1;
	private CombatEntity m_sentryCheck04;

	/// <summary>
	/// Spawner id returned by CreateSpawner, kept so the dogs can be ordered to flee once the
	/// second sentry group is dead.
	/// </summary>
	private int m_dogs = -1;
	private GameObject m_dogMarker = null;

	private CombatEntity sara;

	/// <summary>
	/// Ensures Cutscene2 starts only once, even though OnEntityDestroyed keeps seeing both first
	/// sentries as null on later deaths.
	/// </summary>
	private bool m_cutscene2;

	public override bool ShouldPanCameraOnTransition()
	{
		return false;
	}

	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	protected override string GetAreaProgress()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
	}

	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		m_timeLeft = TimeSpan.FromSeconds(0);

		m_camera = m_combatController.CombatCamera;

		m_cellHorse = DeployEnemy(new EnemyConfig() { CharID = "AnimalHorse", PathName = "_QCart0", Behaviour = CombatBehaviour.Basic, Alliance = CombatAlliance.Ally });
		m_cellCart = DeployEnemy(new EnemyConfig() { CharID = "HayCart", PathName = "_QCart0", Behaviour = CombatBehaviour.Basic, Alliance = CombatAlliance.Ally });
		// The cart starts hidden; it becomes visible when m_sentryCheck01_2 dies or when the
		// checkpoint countdown runs out.
		m_cellCart.IsInvisible = true;
		AttachEntity(m_cellCart, m_cellHorse, true);

		m_cellCart.CurrentData.AddStatBonus(StatType.Movement, 0.5f);

		m_sentryCheck01_1 = DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanEasy", PathName = "_QSentry1" });
		m_sentryCheck01_2 = DeployEnemy(new EnemyConfig() { CharID = "EnemyArcherMedium", PathName = "_QSentryCheck1_0" });

		// Six dogs on the Sentry6 path; Cutscene2 places a marker on that path's first node.
		m_dogs = CreateSpawner(new SpawnConfig() { EnemyGroupName = "Dogs", PathName = "Sentry6", EnemyNumber = 6 });

		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

		m_sentryCheck02_1 = DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanEasy", PathName = "Sentry1" });
		m_sentryCheck02_2 = DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanEasy", PathName = "Sentry2" });
		m_sentryCheck02_3 = DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanEasy", PathName = "Sentry3" });
		m_sentryCheck02_4 = DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanEasy", PathName = "Sentry4" });

		DeployEnemy(new EnemyConfig() { CharID = "HealthBox", PathName = "ObjectLarge6" });
		DeployEnemy(new EnemyConfig() { CharID = "HealthBox", PathName = "ObjectSmall3" });
		DeployEnemy(new EnemyConfig() { CharID = "Hideout", PathName = "HidingSpot3" });
		DeployEnemy(new EnemyConfig() { CharID = "Hideout", PathName = "HidingSpot2" });

		SpawnParticle("sfx_part_DeadSoldier", "ObjectSmall1", 0);
		SpawnParticle("sfx_part_DeadSoldier", "ObjectLarge3", 0);
	}

	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();

		// Looked up here because OnEntityDestroyed fails the mission when this entity is
		// destroyed.
		sara = m_combatController.GetEntity("Sara", CombatEntityType.Human);

		StartCoroutine(IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);

		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();

		// Aims at a point half a screen height before the page's start limit; the 2.5 s pan
		// matches the wait that follows.
		m_camera.PointTo(new Vector3(0, 0, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 2.5f);
		yield return new WaitForSeconds(2.5f);

		yield return new WaitForSeconds(1.0f);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST27_PAGE1_INTRO_01"), "Sara"));

		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST27_PAGE1_INTRO_01B"), "Sara"));

		// Re-rolls until it gets a living hero other than Sara, who speaks the second line.
		string RandomHero;
		do
		{
			RandomHero = GetAliveHeroName();
		} while (RandomHero == "Sara");

		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST27_PAGE1_INTRO_02"), RandomHero));

		List<CombatGroup> pgroups = CombatController.GetInstance().GetPlayerGroups();

		CombatGroup rogue = null;
		List<CombatGroup> waitForGroups = new List<CombatGroup>();
		// Loop index i doubles as the HUD hero slot. Every group led by a non-Rogue is disabled,
		// taken out of action and hidden in the cart, and only the rogue group stays playable.
		for (int i = 0; i < pgroups.Count; ++i)
		{
			CombatGroup pgroup = pgroups[i];
			if (pgroup.GetLeader().CurrentData.GetClass() != ECharacterClass.Rogue)
			{

				PlayerHUD.Instance.DisableHero(i);
				pgroup.RemovedFromAction = true;
				List<CombatEntity> entities = pgroup.GetMembers();
				waitForGroups.Add(pgroup);
				for (int j = 0; j < entities.Count; ++j)
				{
					CombatEntity entity = entities[j];
					entity.Push(CombatState.Hiding, new CombatStateHideParams(m_cellCart, true));
				}
			}
			else
			{
				rogue = pgroup;
			}
		}

		// Makes the rogue leader the only selected character for the sneaking part.
		CombatController.GetInstance().SelectCharacterExclusive(rogue.GetLeader());

		// Hiding is not instant; this blocks until every member of the hidden groups reports
		// IsInvisible.
		yield return StartCoroutine(WaitAllGroupsHidden(waitForGroups));

		yield return new WaitForSeconds(1.0f);

		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);

		yield return new WaitForSeconds(2.0f);

		m_combatController.PopStage();

		// The cart only starts moving after the cutscene stage is popped. ToPos1 lets
		// OnFinalWaypointReached react when it arrives.
		m_cellCart.GoAndFollowPath(Page.GetPathByName("_QCart1"), false, true);

		m_cartStage = CartStage.ToPos1;
	}

	private IEnumerator WaitAllGroupsHidden(List<CombatGroup> groups)
	{
		while (!AllGroupsHidden(groups))
		{
			yield return null;
		}
	}

	/// <summary>
	/// Returns false at the first visible member; an empty list counts as all hidden.
	/// </summary>
	private bool AllGroupsHidden(List<CombatGroup> groups)
	{
		for (int i = 0; i < groups.Count; ++i)
		{
			var g = groups[i];
			for (int j = 0; j < g.GetMembers().Count; ++j)
			{
				var e = g.GetMembers()[j];
				if (!e.IsInvisible)
				{
					return false;
				}
			}
		}

		return true;
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// Fields of dead first-checkpoint sentries are set to null, and null is what later checks
		// treat as dead.
		if (entity == m_sentryCheck01_1)
		{
			m_sentryCheck01_1 = null;
		}
		if (entity == m_sentryCheck01_2)
		{
			m_sentryCheck01_2 = null;
			// Killing the archer reveals the cart; a surviving swordsman is then sent to the
			// checkpoint.
			m_cellCart.IsInvisible = false;
			if (m_sentryCheck01_1 != null)
			{
				m_sentryCheck01_1.GoAndFollowPath(Page.GetPathByName("_QSentryCheck01"));
			}
		}
		// Once both first sentries are gone, the stage jumps to CheckPos1 whatever it was, which
		// unlocks the second-group check below.
		if (m_sentryCheck01_1 == null && m_sentryCheck01_2 == null && !m_cutscene2)
		{
			// can go now
			m_cutscene2 = true;
			m_cartStage = CartStage.CheckPos1;
			StartCoroutine(Cutscene2());
		}

		// Evaluated on every death but acts only in CheckPos1, once all four fields report not
		// alive.
		if (!m_sentryCheck02_1.IsAlive && !m_sentryCheck02_2.IsAlive && !m_sentryCheck02_3.IsAlive && !m_sentryCheck02_4.IsAlive && m_cartStage == CartStage.CheckPos1)
		{
			// can go now
			m_cellCart.GoAndFollowPath(Page.GetPathByName("_QCart2"), false, true);

			// Dogs still alive when the second group falls are made to flee rather than killed.
			var sDogs = GetAllEntitiesFromSpawner(m_dogs);
			foreach (var dog in sDogs)
			{
				if (dog.IsAlive)
				{
					dog.PushOnDefaultOrSwapState(CombatState.Fleeing);
				}
			}

			m_sentryCheck03_1 = DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanEasy", PathName = "_QPatrol1" });

			m_cartStage = CartStage.ToPos2;
		}

		// Runs only after ToPos2, when the patrol deployed above is dead; it advances to ToPos3
		// and deploys the final sentry.
		if (m_cartStage == CartStage.ToPos2 && !m_sentryCheck03_1.IsAlive)
		{
			// can go now
			m_cellCart.GoAndFollowPath(Page.GetPathByName("_QCart3"), false, true);
			m_cartStage = CartStage.ToPos3;

			m_sentryCheck04 = DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanEasy", PathName = "_QSentryCheck04" });
		}

		// Final sentry killed
		if (entity == m_sentryCheck04)
		{
			// Complete is the stage OnEntityEntered requires before the completion trigger counts.
			m_cellCart.GoAndFollowPath(Page.GetPathByName("_QCart4"), false, true);

			m_cartStage = CartStage.Complete;
		}

		// Entity killed, fail level
		if (entity == m_cellCart || entity == sara)
		{
			TriggerMissionFailed();
		}
	}

	protected virtual void Update()
	{
		// The countdown uses the game timer's delta, e.g. 3 s at 0.02 s per frame needs about 150
		// frames.
		if (m_timeLeft.Ticks != 0)
		{
			m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));

			if (m_timeLeft.TotalSeconds <= 0.0f)
			{
				// Clamping to exactly zero makes Ticks zero again, which stops further countdown.
				m_timeLeft = TimeSpan.Zero;

				// The cart is revealed on expiry only if the escort is still at the checkpoint and
				// the cart is still hidden.
				if (m_cartStage == CartStage.CheckPos1 && m_cellCart.IsInvisible)
				{
					m_cellCart.IsInvisible = false;
				}
			}
		}
	}

	public override void OnFinalWaypointReached(CombatEntity entity)
	{
		// The cart reaching its first stop sends the archer, if alive, to walk to the checkpoint.
		if (entity == m_cellCart && m_cartStage == CartStage.ToPos1)
		{
			if (m_sentryCheck01_2 != null)
			{
				m_sentryCheck01_2.GoAndFollowPath(Page.GetPathByName("_QSentryCheck01"));
			}
			m_cartStage = CartStage.InPos1;
		}
		// The archer arriving while the cart waits shows an alert mark and starts the three-second
		// reveal countdown.
		if (entity == m_sentryCheck01_2 && m_cartStage == CartStage.InPos1)
		{
			m_sentryCheck01_2.CreateParticleOnCharacterAttach("CombatAlertedMark_0", BodyPart.Face);

			m_timeLeft = TimeSpan.FromSeconds(3);

			m_cartStage = CartStage.CheckPos1;
		}
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);

		if (entity == m_cellCart && collider == "_QTriggerComplete" && m_cartStage == CartStage.Complete)
		{
			// Switching to PageComplete first means later entries into the trigger do nothing.
			m_cartStage = CartStage.PageComplete;

			// Saved so the next gate page can restore the cart's health with
			// GetGlobalVar("CartHealth").
			m_combatController.SetGlobalVar("CartHealth", m_cellCart.CurrentData.CurrentHealth);

			TriggerMissionComplete();
		}
	}

	private IEnumerator Cutscene2()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);

		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();
		// Makes power 0 of hero 0 ready before the dogs are shown.
		CombatController.GetInstance().GetHero(0).ForcePowerReady(0);

		m_camera.PointTo(new Vector3(0, 0, 1944.0f), false, true, 1.5f);
		yield return new WaitForSeconds(1.5f);

		// The game timer is paused while each line of text shows and resumed before each camera
		// pan.
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST27_PAGE1_CUTSCENE1_01"), "Sara"));

		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		// The dog marker is removed once the camera returns to a living hero.
		m_dogMarker = AddMarker(null, StringLocalisation.Localise("Dogs"), m_currentPage.GetPathByName("Sentry6").GetNode(0).pos, ObjectiveType.None, true);
		m_camera.PointTo(new Vector3(0, 0, 2615.0f), false, true, 1.5f);
		yield return new WaitForSeconds(1.5f);

		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST27_PAGE1_CUTSCENE1_02"), "Sara"));

		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		m_camera.PointTo(GetAliveHero().transform.position, false, true, 2.0f);
		yield return new WaitForSeconds(2.0f);

		RemoveMarker(m_dogMarker);

		m_combatController.PopStage();
	}
}
