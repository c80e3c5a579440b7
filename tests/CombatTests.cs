using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 15 (fight a mission) from the program's start, and the combat rules it rests on: damage and
/// death, a group fleeing once too many of its members are dead, a mission lost when the squad
/// falls.
/// </summary>
public class CombatTests
{
	// The dynamic mission fought: a drill practice, won by killing its leader.
	private const int kMissionId = 57;

	// Missions with boxes on the field, within the squad's reach before the enemies come: the cages'
	// defence (a food box; its enemies come after 20 seconds), the tower's defence (a health box by
	// the squad's way in; its first enemies come down the roads after 8 and 10 seconds).
	private const int kCagesMissionId = 41;
	private const int kTowerDefenceMissionId = 46;

	// Game seconds allowed to reach the fight, and for the fight itself.
	private const float kLoadTimeout = 30f;
	private const float kFightTimeout = 900f;

	[Fact]
	public void AMissionIsFoughtToItsEndWithResultPanelAndRewards()
	{
		App app = GameFixture.StartNewGame();

		Mission mission = StartFight(app);
		CombatController combat = CombatController.GetInstance();

		// Both sides are on the field: the squad from the army, the enemies from the mission's setup.
		Assert.True(Engine.RunUntil(() => combat.GetActiveEnemies(CombatAlliance.Ally).Count > 0, 60f), "no enemy came");
		Assert.NotEmpty(combat.GetActiveEntities(CombatAlliance.Ally));

		// Once the battle is on, the player taps the hero's button, then the ground ahead: the squad
		// walks there.
		Assert.True(Engine.RunUntil(() => combat.IsGameInProgress() && combat.InputEnabled, 60f), "the battle did not begin");
		CombatEntity hero = combat.GetHero(0);
		HeroButton(hero).SendMessage("OnClick");
		Assert.True(combat.IsSelected(hero), "the hero's button did not select the squad");
		Vector3 spot = hero.transform.position + new Vector3(100f, 0f, 150f);
		TapInFight(spot);
		Assert.True(Engine.RunUntil(() => Vector3.Distance(hero.transform.position, spot) < 30f, 20f), "the squad did not go where it was sent, it is at " + hero.transform.position);

		// A tap on an enemy sends the squad at it.
		CombatEntity enemy = combat.GetActiveEnemies(CombatAlliance.Ally).Find(e => e.IsAlive && e.IsTappable);
		TapInFight(enemy.transform.position);
		Assert.True(Engine.RunUntil(() => hero.CurrentTarget == enemy || !enemy.IsAlive, 10f), "the squad did not attack the enemy tapped");

		// The hero's special power charges; the player taps the power button.
		SpecialPower power = hero.GetPower(0);
		Assert.True(Engine.RunUntil(() => power.IsActivable, 30f), "the power did not charge");
		Tap(GameObject.Find("SpecialPower"));
		Assert.True(Engine.RunUntil(() => power.IsActive, 5f), "the power was not used");
		Assert.Same(power, hero.ActivePower);

		// Both sides fight frame by frame until the mission is won or lost.
		Assert.True(Engine.RunUntil(() => combat.IsGameOver(), kFightTimeout), "the fight did not end, stage " + combat.GetBattleStage());
		bool won = combat.GetBattleStage() == BattleStage.VICTORY;
		Assert.True(combat.CombatStats.GetStat(CombatStatType.KILLS) > 0 || combat.CombatStats.GetStat(CombatStatType.NUMKNOCKOUTS) > 0, "nobody fell");

		// The result panel comes after the banner; closing it goes back to the town.
		CombatResultPanel panel = null;
		Assert.True(Engine.RunUntil(() => (panel = FindResultPanel()) != null, 30f), "no result panel");
		Assert.Equal(BattleStage.RESULTPANEL, combat.GetBattleStage());
		Engine.RunFrames(1);
		Assert.Matches("^(Quest|Mission) (complete|failed)$", panel.transform.Find("Title").GetComponent<UILabel>().text);
		int silver = app.LRPlayer.Currencies.Silver;
		panel.SendMessage("Dismiss");
		Assert.True(Engine.RunUntil(() => Scenes.InTree(), kLoadTimeout), "not back in the town");

		if (won)
		{
			// A won mission's silver is handed over on returning to the town.
			Assert.False(app.MissionRewardsManager.PendingRewardPresent);
			Assert.True(app.LRPlayer.Currencies.Silver > silver, "no reward");
		}
	}

	[Fact]
	public void DamageKillsAnEnemyWhichCountsAndLeavesTheField()
	{
		App app = GameFixture.StartNewGame();
		StartFight(app);
		CombatController combat = CombatController.GetInstance();
		Assert.True(Engine.RunUntil(() => combat.GetActiveEnemies(CombatAlliance.Ally).Exists(e => e.IsAlive && e.IsEnable), 60f), "no enemy came");

		try
		{
		CombatEntity enemy = combat.GetActiveEnemies(CombatAlliance.Ally).Find(e => e.IsAlive && e.IsEnable);
		CombatEntity hero = combat.GetHero(0);
		int kills = combat.CombatStats.GetStat(CombatStatType.KILLS);

		// A hit below its health hurts it and it lives; one above kills it.
		int health = enemy.CurrentData.CurrentHealth;
		enemy.InflictDamage(1, hero, false);
		Assert.Equal(health - 1, enemy.CurrentData.CurrentHealth);
		Assert.True(enemy.IsAlive);

		enemy.InflictDamage(health * 10, hero, false);
		Engine.RunFrames(2);
		Assert.False(enemy.IsAlive);
		Assert.Equal(CombatState.Dying, enemy.CurrentState);
		Assert.Equal(kills + 1, combat.CombatStats.GetStat(CombatStatType.KILLS));
		Assert.DoesNotContain(enemy, combat.GetActiveEnemies(CombatAlliance.Ally));
		}
		finally
		{
			Retreat(combat);
		}
	}

	// A sighting or an acquisition passed on half a second late (CombatDelayedEvent) may name a unit
	// that has left the field by then (fled off it, or walked to its path's end): it is dropped.
	[Fact]
	public void ASightingOfAUnitGoneFromTheFieldIsDropped()
	{
		App app = GameFixture.StartNewGame();
		StartFight(app);
		CombatController combat = CombatController.GetInstance();
		Assert.True(Engine.RunUntil(() => combat.GetActiveEnemies(CombatAlliance.Ally).Exists(e => e.IsAlive && e.IsEnable), 60f), "no enemy came");

		try
		{
		// A unit leaves the field; then an enemy on its way hears of it.
		List<CombatEntity> enemies = combat.GetActiveEnemies(CombatAlliance.Ally).FindAll(e => e.IsAlive && e.IsEnable);
		CombatEntity enemy = enemies[0];
		CombatEntity gone = enemies[enemies.Count - 1];
		combat.RegisterForDelete(gone);
		Assert.True(Engine.RunUntil(() => gone == null, 5f), "the unit did not leave");
		CombatState state = enemy.CurrentState;

		enemy.ProcessEvent(new CombatEventEnemySpotted(gone, false));
		enemy.ProcessEvent(new CombatEvent(CombatEventType.EnemyAcquired, gone, 0));
		Engine.RunFrames(2);
		Assert.Equal(state, enemy.CurrentState);
		}
		finally
		{
			Retreat(combat);
		}
	}

	[Fact]
	public void AGroupFleesOnceTooManyOfItAreDead()
	{
		App app = GameFixture.StartNewGame();
		StartFight(app);
		CombatController combat = CombatController.GetInstance();

		try
		{
		// A group of two that flees once fewer than 70 percent of it stand.
		CombatGroup group = null;
		Action<int, CombatGroup> deployed = (id, g) => { if (g.Size == 2) group = g; };
		CombatController.OnEnemyGroupDeployed += deployed;
		try
		{
			combat.CurrentMission.CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic1", PathName = "Road1", EnemyNumber = 2, EnemyLevel = 1 });
			Assert.True(Engine.RunUntil(() => group != null, 30f), "the group did not come");
		}
		finally
		{
			CombatController.OnEnemyGroupDeployed -= deployed;
		}

		// Its members join the fight once they have walked into the play area.
		Assert.True(Engine.RunUntil(() => group.GetMembers().TrueForAll(m => m.IsEnable), 60f), "the group did not come into play");
		List<CombatEntity> members = new List<CombatEntity>(group.GetMembers());
		members[0].InflictDamage(members[0].CurrentData.CurrentHealth * 10, combat.GetHero(0), false);
		Engine.RunFrames(2);

		Assert.False(members[0].IsAlive);
		Assert.True(members[1].IsAlive);
		Assert.True(members[1].IsFleeing, "the survivor is " + members[1].CurrentState);
		}
		finally
		{
			Retreat(combat);
		}
	}

	[Fact]
	public void TheMissionIsLostWhenTheSquadFalls()
	{
		App app = GameFixture.StartNewGame();
		StartFight(app);
		CombatController combat = CombatController.GetInstance();
		Assert.True(Engine.RunUntil(() => combat.GetBattleStage() == BattleStage.BATTLESTART || combat.GetBattleStage() == BattleStage.ATTACKING, 60f));

		foreach (CombatGroup group in combat.GetPlayerGroups())
		{
			foreach (CombatEntity member in new List<CombatEntity>(group.GetMembers()))
			{
				member.CanBeKilled = true;
				member.InflictDamage(member.CurrentData.CurrentHealth * 10, null, false);
			}
		}

		Assert.True(Engine.RunUntil(() => combat.IsGameOver(), 30f), "the fight went on, stage " + combat.GetBattleStage());
		Assert.False(combat.AnyPlayerControllableLeft());
		CombatResultPanel panel = null;
		Assert.True(Engine.RunUntil(() => (panel = FindResultPanel()) != null, 30f), "no result panel");
		Assert.Equal(BattleStage.RESULTPANEL, combat.GetBattleStage());
	}

	// Once the quest has passed its ninth mission, a raider knocked out in a fight waits to be
	// revived: the player taps the revive button, then the heal button over it, which revives him
	// for amber; short of amber, the tap opens the store instead.
	[Fact]
	public void AKnockedOutRaiderIsRevivedForAmberFromTheReviveButton()
	{
		App app = GameFixture.StartNewGame();
		app.MissionManager.Debug_SetQuestMission("10");
		StartFight(app);
		CombatController combat = CombatController.GetInstance();
		try
		{
		Assert.True(Engine.RunUntil(() => combat.IsGameInProgress() && PlayerHUD.Instance.ReviveButton != null, 60f), "no revive button");
		CombatEntity raider = combat.GetHero(0);
		raider.InflictDamage(raider.CurrentData.CurrentHealth * 10, null, false);
		Engine.RunFrames(2);
		Assert.True(raider.WaitingForRevival, "the raider was not knocked out");

		GameObject button = PlayerHUD.Instance.ReviveButton.gameObject;
		GameObject heal = PlayerHUD.Instance.ReviveButton.HealButton;
		// Short of amber: the store opens, the game waits; closed, the raider still waits.
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Amber, 0);
		Tap(button);
		Assert.True(heal.activeInHierarchy, "the heal button did not open");
		Tap(heal);
		Engine.RunFrames(2);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eIAPMenu), "the store did not open");
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);
		Assert.True(raider.WaitingForRevival);
		Assert.False(app.GameTimer.IsPaused);

		// With the amber for one raider, the heal button revives him.
		int cost = combat.GetCostToReviveRaiders(1);
		Assert.True(cost > 0);
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Amber, cost);
		Assert.True(heal.activeInHierarchy);
		Tap(heal);
		Assert.True(raider.IsAlive, "the raider was not revived");
		Assert.False(raider.WaitingForRevival);
		Assert.Equal(0, app.LRPlayer.Currencies.Amber);
		}
		finally
		{
			Retreat(combat);
		}
	}

	// Job 18: in the colosseum, past the ninth quest (when a raider knocked out waits to be revived,
	// his followers with him), Robin is knocked out in the first wave by a blow of its first bandit
	// (the game's own damage call: left to fight, the wave's enemies fell Lucius first), and falls
	// for good once the revive time has run out; the wave is struck down. His followers, left
	// without a hero, lead no squad: the next wave begins with Lucius selected, nothing thrown.
	[Fact]
	public void AHeroFallenInAColosseumWaveLeavesTheNextWaveWithAHeroStandingSelected()
	{
		App app = GameFixture.StartNewGameAtQuest("10");
		MissionTests.JoinTheStorysTroops(app);
		List<string> exceptions = TownTests.WatchExceptions();
		CombatController combat = RaidTheColosseum(app, false);
		CombatEntity robin = combat.GetHero(0);
		CombatEntity lucius = combat.GetHero(1);
		robin.InflictDamage(robin.CurrentData.CurrentHealth, combat.GetActiveEnemies(CombatAlliance.Ally).Find(e => e.IsAlive && e.IsTappable), false);
		Assert.True(Engine.RunUntil(() => robin.WaitingForRevival, 2f), "Robin was not knocked out");

		Mission colosseum = app.MissionManager.LastStartedMission;
		Assert.True(Engine.RunUntil(() =>
		{
			combat.GetActiveEnemies(CombatAlliance.Ally).FindAll(e => e.IsAlive).ForEach(e => e.InflictDamage(1000000, lucius, false));
			return colosseum.WaveId == 2 && combat.IsGameInProgress();
		}, 120f), "the next wave did not begin");
		Engine.RunFor(1f);
		Assert.False(robin.IsAlive || robin.WaitingForRevival, "Robin did not fall");
		Assert.True(lucius.IsAlive && combat.IsSelected(lucius), "Lucius is not selected");
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
		Retreat(combat);
	}

	// Job 30: Sara's StunMine, bought in her powers panel and equipped. In the colosseum, Robin
	// dropped from the troop selection, she runs at the first bandit, drops the mine on his way from
	// the HUD's power button and falls back: the bandit chasing her sets it off (within its trigger's
	// 40) and its blast (60) dazes him.
	[Fact]
	public void AStunMineThatAnEnemyStepsOnDazesHim()
	{
		App app = GameFixture.StartNewGameAtQuest("6");
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, 10000);
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Wood, 10000);
		Character sara = TownTests.HousedVillager(app, "Sara");
		MenuManager.Instance.Exit();
		BuyAndEquipPower(app, sara, "StunMine");
		CombatController combat = RaidTheColosseum(app, true);
		CombatEntity hero = combat.GetHero("Sara");
		SpecialPower power = hero.GetPower(0);
		HeroButton(hero).SendMessage("OnClick");
		TapInFight(combat.GetActiveEnemies(CombatAlliance.Ally).Find(e => e.IsAlive && e.IsTappable).transform.position);
		Assert.True(Engine.RunUntil(() => power.IsActivable && hero.CurrentTarget != null && Vector3.Distance(hero.transform.position, hero.CurrentTarget.transform.position) < 150f, 30f), "she did not come near the bandit");
		CombatEntity bandit = hero.CurrentTarget;
		Tap(GameObject.Find("SpecialPower"));
		Assert.True(power.IsActive, "the power was not used");
		Vector3 mine = hero.transform.position;
		TapInFight(mine + (mine - bandit.transform.position).normalized * 200f);

		CombatEntity trigger = null;
		Assert.True(Engine.RunUntil(() => (trigger = combat.GetActiveEnemies(CombatAlliance.Ally).Find(e => Vector3.Distance(e.transform.position, mine) <= 40f)) != null, 10f), "no enemy stepped on the mine");
		Assert.True(Engine.RunUntil(() => trigger.CurrentState == CombatState.Dazed, 15f), "the enemy who set the mine off was not dazed");
		Retreat(combat);
	}

	// Jobs 18 and 30: before the ninth quest (no revive), Emelia raises her BubbleShield from the
	// HUD's power button in the colosseum and falls under it to a blow of a bandit (the game's own
	// damage call). Her power leaves the fight with her: once she is gone, the wave's archer shoots
	// and nothing is thrown.
	[Fact]
	public void AHeroFallenUnderHerShieldLeavesNoPowerActiveAndTheArrowsAfterThrowNothing()
	{
		App app = GameFixture.StartNewGameAtQuest("6");
		MissionTests.JoinTheStorysTroops(app);
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, 10000);
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Wood, 10000);
		TownTests.HousedVillager(app, "Emelia");
		MenuManager.Instance.Exit();
		CombatController combat = RaidTheColosseum(app, false);
		CombatEntity hero = combat.GetHero("Emelia");
		SpecialPower power = hero.GetPower(0);
		Assert.Equal("BubbleShield", power.Data.powerName);
		HeroButton(hero).SendMessage("OnClick");
		Assert.True(Engine.RunUntil(() => power.IsActivable, 10f), "the power did not charge");
		Tap(GameObject.Find("SpecialPower"));
		Assert.True(power.IsActive, "the power was not used");

		List<string> exceptions = TownTests.WatchExceptions();
		hero.InflictDamage(hero.CurrentData.CurrentHealth, combat.GetActiveEnemies(CombatAlliance.Ally).Find(e => e.IsAlive && e.IsTappable), false);
		Assert.True(Engine.RunUntil(() => hero == null, 10f), "Emelia did not fall");
		Assert.DoesNotContain(power, combat.ActiveSpecialPowers);
		Assert.True(Engine.RunUntil(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<MissileLogic>(), m => m.Active && m.ShooterAlliance != CombatAlliance.Ally), 30f), "no enemy shot");
		Engine.RunFor(1f);
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
		Retreat(combat);
	}

	// Job 30: Turk's ClusterBomb, bought in his powers panel and equipped. In the colosseum he
	// throws it at a bandit from the HUD's power button and falls to a blow of a bandit (the game's
	// own damage call) before it lands: it bursts into its sub-bombs, and nothing is thrown.
	[Fact]
	public void AClusterBombWhoseThrowerFellLandsWithNoError()
	{
		App app = GameFixture.StartNewGameAtQuest("6");
		MissionTests.JoinTheStorysTroops(app);
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, 10000);
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Wood, 10000);
		Character turk = TownTests.HousedVillager(app, "Turk");
		MenuManager.Instance.Exit();
		BuyAndEquipPower(app, turk, "ClusterBomb");
		CombatController combat = RaidTheColosseum(app, false);
		CombatEntity hero = combat.GetHero("Turk");
		SpecialPower power = hero.GetPower(0);
		HeroButton(hero).SendMessage("OnClick");
		CombatEntity bandit = combat.GetActiveEnemies(CombatAlliance.Ally).Find(e => e.IsAlive && e.IsTappable);
		TapInFight(bandit.transform.position);
		Assert.True(Engine.RunUntil(() => power.IsActivable, 30f), "the power did not charge");
		Tap(GameObject.Find("SpecialPower"));
		Assert.True(power.IsActive, "the power was not used");

		List<string> exceptions = TownTests.WatchExceptions();
		hero.InflictDamage(hero.CurrentData.CurrentHealth, bandit, false);
		Assert.True(Engine.RunUntil(() => hero == null, 10f), "Turk did not fall");
		Engine.RunFor(3f);
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
		Retreat(combat);
	}

	// The player taps the colosseum's marker on the map, its raid button, then the raid button of
	// the troop selection (shown from the fifth location on; the first row's hero dropped first
	// with his X, if asked); then frames run until the first wave's enemies are in.
	private static CombatController RaidTheColosseum(App app, bool dropTheFirstHero)
	{
		MissionTests.GoToTheMap(app);
		MissionTests.TapOnMap(GameObject.Find("Colosseum").transform.position);
		UiTests.Click(UnityEngine.Object.FindObjectOfType<MapMissionInfoPanel>().RaidButtonTransform.gameObject);
		Engine.RunFrames(3);
		TroopsSelectionPanel troops = UnityEngine.Object.FindObjectOfType<TroopsSelectionPanel>();
		if (dropTheFirstHero)
		{
			SquadSlot heroSlot = troops.GetHeroSquadSlot(0);
			UiTests.Click(heroSlot.gameObject);
			UiTests.Click(heroSlot.XButton);
			Engine.RunFrames(2);
		}
		UiTests.Click(troops.transform.Find("RaidButton").gameObject);
		CombatController combat = null;
		Assert.True(Engine.RunUntil(() => (combat = CombatController.GetInstance()) != null && combat.CurrentMission != null && combat.IsGameInProgress() && combat.InputEnabled
			&& combat.GetActiveEnemies(CombatAlliance.Ally).Exists(e => e.IsAlive && e.IsTappable), 60f), "the first wave did not come");
		return combat;
	}

	// The player's side of the map: the mission chosen, the squads filled as the troop selection
	// does, and the mission started; then frames run until the battle has begun.
	private static Mission StartFight(App app, int missionId = kMissionId)
	{
		Mission mission = new Mission(false, "1", DateTime.Now, missionId, new MissionReward(1, RewardType.Silver, DifficultyLevel.Easy, false, 100));
		app.ArmyManager.AutoFillArmy(mission.MissionData);
		app.MissionManager.StartMission(mission);

		Assert.True(Engine.RunUntil(() => CombatController.GetInstance() != null && CombatController.GetInstance().CurrentMission != null
			&& CombatController.GetInstance().GetPlayerGroups().Count > 0, kLoadTimeout), "the fight did not start");
		return mission;
	}

	// The squad leaves the field, which ends the mission (as the HUD's retreat button does).
	private static void Retreat(CombatController combat)
	{
		if (!combat.IsGameOver())
		{
			combat.SetNextStage(BattleStage.RETREAT);
		}
		Engine.RunUntil(() => combat.GetBattleStage() == BattleStage.RESULTPANEL, 30f);
	}

	// A tap in the fight at a world position: the touch lands where the camera shows it, and goes
	// to the combat controller (UICamera's fall-through).
	internal static void TapInFight(Vector3 worldPosition)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(worldPosition);
		UICamera.lastTouchPosition = new Vector2(screen.x, screen.y);
		UICamera.Notify(null, "OnClick", null);
		Engine.Step();
	}

	// A tap on a button of the HUD (the HUD hears of every tap too).
	private static void Tap(GameObject button)
	{
		UICamera.Notify(button, "OnClick", null);
		Engine.Step();
	}

	internal static GameObject HeroButton(CombatEntity hero)
	{
		for (int i = 0; i < PlayerHUD.Instance.HeroButtonsCount; i++)
		{
			if (PlayerHUD.Instance.GetHeroButtonLogic(i).Hero == hero)
			{
				return PlayerHUD.Instance.GetHeroButton(i);
			}
		}
		return null;
	}

	private static CombatResultPanel FindResultPanel()
	{
		CombatResultPanel panel = UnityEngine.Object.FindObjectOfType(typeof(CombatResultPanel)) as CombatResultPanel;
		return (panel != null && panel.gameObject.activeInHierarchy) ? panel : null;
	}

	// Job 30: Robin's second power is locked in his powers panel (his radial's first button); with
	// too little amber its unlock button opens the store, with enough it is bought, then equipped
	// from its equip button. In a fight the hero's power button rains arrows on his target.
	[Fact]
	public void AHerosSecondPowerIsBoughtInThePowersPanelEquippedAndUsedInAFight()
	{
		App app = GameFixture.StartNewGame();
		app.CommandManager.HookCommands(null);
		Character robin = app.CharacterManager.GetCharacter("Robin");
		Assert.Equal(new[] { "BattleCry", "ArrowRain" }, robin.CharacterData.Data.SpecialPowers);
		SpecialPowerItemController arrowRain = OpenPowersPanel(robin, "ArrowRain");
		Assert.Null(app.PlayerInventory.GetSpecialPower("ArrowRain"));
		Assert.True(arrowRain.UnlockButton.activeInHierarchy, "the second power is not for sale");

		int price = arrowRain.Data.buyAmber;
		Assert.True(app.LRPlayer.Currencies.Amber < price);
		arrowRain.UnlockButton.SendMessage("OnClick");
		Engine.RunFrames(3);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eIAPMenu), "the store did not open");
		Assert.Null(app.PlayerInventory.GetSpecialPower("ArrowRain"));
		MenuManager.Instance.Exit();

		BuyAndEquipPower(app, robin, "ArrowRain");

		StartFight(app);
		CombatController combat = CombatController.GetInstance();
		Assert.True(Engine.RunUntil(() => combat.IsGameInProgress() && combat.InputEnabled && combat.GetActiveEnemies(CombatAlliance.Ally).Exists(e => e.IsAlive && e.IsTappable), 60f), "no enemy came");
		CombatEntity hero = combat.GetHero(0);
		SpecialPower power = hero.GetPower(0);
		Assert.Equal("ArrowRain", power.Data.powerName);
		HeroButton(hero).SendMessage("OnClick");
		TapInFight(combat.GetActiveEnemies(CombatAlliance.Ally).Find(e => e.IsAlive && e.IsTappable).transform.position);
		Assert.True(Engine.RunUntil(() => power.IsActivable, 30f), "the power did not charge");
		CombatEntity target = hero.CurrentTarget;
		int health = target.CurrentData.CurrentHealth;
		Tap(GameObject.Find("SpecialPower"));
		Assert.True(power.IsActive, "the power was not used");
		AreaOfEffect rain = UnityEngine.Object.FindObjectOfType<AreaOfEffect>();
		Assert.True(rain != null, "no arrows rained");
		Assert.True(Vector3.Distance(rain.transform.position, target.transform.position) < 10f, "the arrows fell " + Vector3.Distance(rain.transform.position, target.transform.position) + " away");
		Assert.True(target.CurrentData.CurrentHealth < health, "the arrows did not hurt the target");
		Retreat(combat);
	}

	// Job 30: quest 13 pays Lucius's second power; its pages won, the power is unlocked once the
	// player is back in the town.
	[Fact]
	public void APowerPaidAsAMissionsRewardIsUnlocked()
	{
		App app = GameFixture.StartNewGame();
		app.MissionManager.Debug_SetQuestMission("13");
		Mission quest = app.MissionManager.CurrentQuestMission;
		Assert.Equal(RewardType.SpecialPower, quest.Reward.type);
		string power = quest.Reward.rewardID;
		Assert.Contains(power, app.GameDB.QuerySpecialPowersForClass(ECharacterClass.Swordsman));
		Assert.Null(app.PlayerInventory.GetSpecialPower(power));

		app.ArmyManager.AutoFillArmy(quest.MissionData);
		app.MissionManager.StartMission(quest, false, false);
		foreach (string page in quest.GetMissionScript())
		{
			Assert.True(Engine.RunUntil(() => MissionTests.TapDialog() || (CombatController.GetInstance() != null && CombatController.GetInstance().CurrentMission != null
				&& CombatController.GetInstance().CurrentMission.GetType().Name == page && CombatController.GetInstance().CurrentMission.enabled
				&& CombatController.GetInstance().IsGameInProgress()), kLoadTimeout), page + " did not start");
			MissionTests.WinPage();
		}
		MissionTests.BackToTheTown(app);
		Assert.NotNull(app.PlayerInventory.GetSpecialPower(power));
	}

	// With the amber for it, the power's unlock button in the hero's powers panel buys it (the
	// purchase confirmed); then the power is selected and equipped from its equip button.
	private static void BuyAndEquipPower(App app, Character hero, string power)
	{
		SpecialPowerItemController item = OpenPowersPanel(hero, power);
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Amber, item.Data.buyAmber);
		item.UnlockButton.SendMessage("OnClick");
		ConfirmPopup.ActivePopup.transform.Find("ConfirmButton").gameObject.SendMessage("OnClick");
		Engine.RunFrames(3);
		Assert.NotNull(app.PlayerInventory.GetSpecialPower(power));
		Assert.Equal(0, app.LRPlayer.Currencies.Amber);

		item = OpenPowersPanel(hero, power);
		item.gameObject.SendMessage("OnClick");
		item.EquipButton.SendMessage("OnClick");
		Engine.RunFrames(2);
		Assert.Equal(power, hero.CharacterData.CurrentSpecialPower.powerName);
		MenuManager.Instance.Exit();
	}

	// The player taps the hero in the town, then his radial's powers button: the item of the power
	// named in the panel that opens.
	private static SpecialPowerItemController OpenPowersPanel(Character hero, string power)
	{
		new CmdSelectVillager { Character = hero }.Execute();
		Engine.RunFrames(3);
		((RadialMenu)MenuManager.Instance.ActiveMenu).GetRadialButton(0).SendMessage("OnClick");
		Engine.RunFrames(3);
		SpecialPowersPanelContent panel = (SpecialPowersPanelContent)((PanelMenu)MenuManager.Instance.ActiveMenu).Content;
		return Array.Find(panel.GetComponentsInChildren<SpecialPowerItemController>(true), i => i.Data.powerName == power);
	}

	// A broken box drops what its row holds, and the squad sent over it picks it up. In the cages'
	// defence, before the enemies come, the player sends the squad at the food box, then over its
	// food: the food is in the stores once the mission is over. In the tower's defence he sends the
	// squad, hurt (Robin is short of full health since the tutorial's start), at the health box,
	// then over its pack, which heals it.
	[Fact]
	public void ABrokenFoodBoxsFoodIsPaidAndAHealthBoxsPackHealsTheSquad()
	{
		App app = GameFixture.StartNewGame();
		int food = app.LRPlayer.Currencies.Food;
		StartFight(app, kCagesMissionId);
		CombatController combat = CombatController.GetInstance();
		LootObject meat = BreakBox(combat, "FoodBox", RewardType.Food);
		TapInFight(meat.transform.position);
		Assert.True(Engine.RunUntil(() => !combat.LootManager.LootObjects.Contains(meat), 30f), "the squad did not pick the food up");
		Retreat(combat);
		MissionTests.BackToTheTown(app);
		Assert.Equal(food + meat.reward.amount, app.LRPlayer.Currencies.Food);

		StartFight(app, kTowerDefenceMissionId);
		combat = CombatController.GetInstance();
		List<CombatEntity> squad = combat.GetPlayerGroup(0).GetMembers();
		Func<int> health = () => { int sum = 0; squad.ForEach(m => sum += m.IsAlive ? m.CurrentData.CurrentHealth : 0); return sum; };
		LootObject pack = BreakBox(combat, "HealthBox", RewardType.Health);
		Assert.True(squad.Exists(m => m.CurrentData.CurrentHealth < m.CurrentData.MaxHealth), "the squad is not hurt");
		TapInFight(pack.transform.position);
		int before = 0;
		Assert.True(Engine.RunUntil(() => { if (combat.LootManager.LootObjects.Contains(pack)) { before = health(); return false; } return true; }, 30f), "the squad did not pick the pack up");
		Assert.True(health() > before, "the pack did not heal the squad");
		Retreat(combat);
		MissionTests.BackToTheTown(app);
	}

	// Once the battle is on, the player taps the hero's button, then the ground a step short of the
	// box of that name (a bow's aim falls off with the distance: from its full range one arrow in
	// five hits) and, the squad there, the box; the loot of that type that the broken box drops is
	// handed back.
	private static LootObject BreakBox(CombatController combat, string charId, RewardType type)
	{
		Assert.True(Engine.RunUntil(() => combat.IsGameInProgress() && combat.InputEnabled, 60f), "the battle did not begin");
		CombatEntity box = new List<CombatEntity>(combat.GetEntites(CombatEntityType.DestroyableObject)).Find(e => e.CurrentData.CharId == charId);
		CombatEntity hero = combat.GetHero(0);
		HeroButton(hero).SendMessage("OnClick");
		Vector3 spot = box.transform.position + (hero.transform.position - box.transform.position).normalized * 60f;
		TapInFight(spot);
		Assert.True(Engine.RunUntil(() => Vector3.Distance(hero.transform.position, spot) < 30f, 20f), "the squad did not go up to the " + charId);
		TapInFight(box.transform.position);
		Assert.True(Engine.RunUntil(() => !box.IsAlive, 60f), "the squad did not break the " + charId);
		LootObject loot = combat.LootManager.LootObjects.Find(l => l.rewardType == type);
		Assert.True(loot != null, "the " + charId + " dropped no " + type);
		return loot;
	}
}
