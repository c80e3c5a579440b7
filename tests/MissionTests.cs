using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests
{
	// Game seconds a scene change or a mission's start may take.
	private const float kLoadTimeout = 60f;
	// Game seconds each mission is played once it has started.
	private const float kPlaySeconds = 5f;

	// Job 14: the map shows the regions and the quest and dynamic mission markers; choosing a mission
	// and raiding starts it through CmdGoToCombat.
	[Fact]
	public void TheMapShowsTheMissionsAndStartsTheChosenOne()
	{
		App app = GameFixture.StartNewGame();
		app.MissionManager.Debug_SetQuestMission("3");
		Mission dynamic = SpawnActiveDynamicMission(app, app.GameDB.GetAllDynamicMissions()[0], "2");

		// The leave button; a special offer may show first, and the player taps the button again.
		app.LRPlayer.NoteReadyToLeaveTree(true);
		if (!app.LRPlayer.IsReadyToLeaveTree())
		{
			Engine.Step();
			app.LRPlayer.NoteReadyToLeaveTree(true);
		}
		Assert.True(Engine.RunUntil(() => app.IsInState("Map") && MapController.GetInstance() != null, kLoadTimeout), "the map did not open");
		// The map plays the step from the last completed quest marker to the current one.
		Engine.RunFor(1f);
		Assert.True(Engine.RunUntil(() => !MapController.GetInstance().HasMapAnimationRunning(), kLoadTimeout), "the map's animations did not end");

		LevelMarkerQuest completed = Marker(2);
		LevelMarkerQuest current = Marker(3);
		Assert.Equal(LevelState.COMPLETED, Marker(1).GetState());
		Assert.Equal(LevelState.COMPLETED, completed.GetState());
		Assert.Equal(LevelState.UNLOCKED, current.GetState());
		Assert.Equal(LevelState.HIDDEN, Marker(20).GetState());
		Assert.True(current.HasActiveMission());
		Assert.Same(dynamic, completed.dynamicMissionDot.MarkerMission);
		Assert.True(completed.dynamicMissionDot.HasActiveMission());
		// The fog is lifted from the regions reached, and stays on those ahead.
		string region = app.MissionManager.CurrentQuestMission.GetMapLocation().mapRegion;
		Assert.DoesNotContain(Object.FindObjectsOfType<FogMarker>(), f => f.mapRegion == region);
		Assert.Contains(Object.FindObjectsOfType<FogMarker>(), f => f.mapRegion == app.GameDB.GetMapLocation(app.GameDB.MissionsGlobal.comingSoonQuestLocationID).mapRegion);

		// The player taps the quest marker, then the raid button of its info panel.
		TapOnMap(current.transform.position);
		Assert.Same(current, MapController.GetInstance().SelectedLevel);
		Assert.Same(app.MissionManager.CurrentQuestMission, MapController.GetInstance().SelectedLevel.GetActiveMission());
		GameObject raidButton = Object.FindObjectOfType<MapMissionInfoPanel>().RaidButtonTransform.gameObject;
		Assert.True(raidButton.activeInHierarchy);
		raidButton.SendMessage("OnClick");

		Assert.True(Engine.RunUntil(() => CurrentScript() != null, kLoadTimeout), "the mission did not start");
		Assert.True(app.IsInState("InGame"));
		Assert.Same(app.MissionManager.CurrentQuestMission, app.MissionManager.LastStartedMission);
		Assert.Equal(app.MissionManager.CurrentQuestMission.GetMissionScript()[0], CurrentScript().GetType().Name);
	}

	// Job 16: each quest mission, every page of it, and the intro fight set up and run their
	// objectives in combat.
	[Fact]
	public void EachQuestMissionAndTheIntroRun()
	{
		App app = GameFixture.StartNewGame();

		Mission intro = new Mission(false, "Intro", app.GameTimer.GetTime(), 0, null);
		intro.MissionData = new MissionData();
		intro.MissionData.ScriptName = "IntroMission";
		app.MissionManager.SetIntroMission(intro);
		app.SwitchScene("InGame", intro.GetCombatScene(), false, false);
		PlayUntilRunning(app, "IntroMission");

		List<string> played = new List<string>();
		foreach (MissionData row in app.GameDB.GetAllQuestMissions())
		{
			string locationId = app.GameDB.GetMapLocationCount() >= row.MissionID ? row.MissionID.ToString() : null;
			Assert.NotNull(locationId);
			string[] pages = row.ScriptName.Split(':');
			for (int page = 1; page <= pages.Length; page++)
			{
				Mission quest = new Mission(true, locationId, app.GameTimer.GetTime(), row.MissionID, null);
				Assert.Equal(pages, quest.GetMissionScript());
				// Later pages are played as the quest's special start page.
				if (page > 1)
				{
					quest.MissionData = Copy(row);
					quest.MissionData.specialStartPage = page;
					quest.MissionData.specialStartPageScript = pages[page - 1];
				}
				app.MissionManager.StartMission(quest, false, false);
				PlayUntilRunning(app, pages[page - 1]);
				played.Add(pages[page - 1]);
			}
		}
		Assert.Equal(112, played.Distinct().Count());
	}

	// Job 17: each dynamic mission, spawned in a slot and brought by a villager, sets up and runs.
	[Fact]
	public void EachDynamicMissionRuns()
	{
		App app = GameFixture.StartNewGame();
		app.MissionManager.Debug_SetQuestMission(app.GameDB.MissionsGlobal.comingSoonQuestLocationID);

		List<MissionData> rows = app.GameDB.GetAllDynamicMissions();
		foreach (MissionData row in rows)
		{
			string location = row.LocationIDs.Count > 0 ? row.LocationIDs[0] : "2";
			Mission mission = SpawnActiveDynamicMission(app, row, location);
			Assert.Same(mission, app.MissionManager.GetMissionAtMapLocation(location));
			Assert.Equal(row.ScriptName, mission.GetMissionScript()[0]);

			app.MissionManager.StartMission(mission, false, false);
			PlayUntilRunning(app, row.ScriptName);
			Assert.Equal(DifficultyLevel.Easy, CurrentScript().GetMission().DifficultyLevel);
		}
		Assert.Equal(129, rows.Select(r => r.ScriptName).Distinct().Count());
	}

	// Job 18: the colosseum plays its waves in order, each with the script of its row.
	[Fact]
	public void TheColosseumRunsItsWavesInOrder()
	{
		App app = GameFixture.StartNewGame();
		app.MissionManager.StartMission("Colosseum");
		Mission colosseum = app.MissionManager.LastStartedMission;
		Assert.True(colosseum.IsColosseum);

		for (int wave = 1; wave <= 3; wave++)
		{
			string script = app.GameDB.GetColosseumWaveData(wave).scriptName;
			PlayUntilRunning(app, script);
			Assert.Equal(wave, colosseum.WaveId);
			Assert.Equal(script, colosseum.GetMissionScript()[0]);

			// The player's squads strike down each enemy of the wave as it comes in.
			int next = wave + 1;
			Assert.True(Engine.RunUntil(() =>
			{
				CombatController combat = CombatController.GetInstance();
				if (combat != null)
				{
					CombatEntity hero = combat.GetActiveEntities(CombatAlliance.Ally).FirstOrDefault();
					foreach (CombatEntity enemy in combat.GetActiveEntities(CombatAlliance.Enemy))
					{
						if (enemy.IsAlive)
						{
							enemy.InflictDamage(1000000, hero, false);
						}
					}
				}
				return colosseum.WaveId == next;
			}, 120f), "wave " + wave + " did not end");
		}
	}

	private static LevelMarkerQuest Marker(int locationId)
	{
		return GameObject.Find("LevelMarker" + locationId).GetComponent<LevelMarkerQuest>();
	}

	private static ScriptableMission CurrentScript()
	{
		CombatController controller = CombatController.GetInstance();
		return controller != null ? controller.CurrentMission : null;
	}

	// A tap on the map at a world position: the touch lands where the camera shows the position.
	private static void TapOnMap(Vector3 worldPosition)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(worldPosition);
		UICamera.lastTouchPosition = new Vector2(screen.x, screen.y);
		UICamera.Notify(null, "OnClick", null);
		Engine.Step();
	}

	// Spawns the row's mission in the first slot with a small reward, as the tutorial does, and has
	// its villager bring it to the player.
	private static Mission SpawnActiveDynamicMission(App app, MissionData row, string location)
	{
		MissionReward reward = new MissionReward(app.MissionManager.CurrentQuestMission.GetMapSection(), RewardType.Wood, DifficultyLevel.Easy, false, 5);
		Mission mission = new Mission(false, location, app.GameTimer.GetTime(), row.MissionID, reward, -1, true);
		app.MissionManager.SetDynamicMission(mission, MissionSlot.One);
		Character villager = app.CharacterManager.GetCharacter("Robin");
		mission.AssociatedCharacterID = villager.ID;
		app.MissionManager.OnDynamicMissionEnable(villager);
		Assert.True(Engine.RunUntil(() => mission.IsActive, 5f), "the dynamic mission was not activated");
		return mission;
	}

	// Runs frames until the combat scene plays the given script with the battle under way, then
	// plays on for a few seconds.
	private static void PlayUntilRunning(App app, string script)
	{
		bool running = Engine.RunUntil(() => app.IsInState("InGame") && CurrentScript() != null && CurrentScript().GetType().Name == script
			&& CurrentScript().enabled && CombatController.GetInstance().IsGameInProgress(), kLoadTimeout);
		Assert.True(running, script + " did not start: state " + app.CurrentStateName + ", script " + (CurrentScript() != null ? CurrentScript().GetType().Name + (CurrentScript().enabled ? " on" : " off") : "none")
			+ ", stage " + (CombatController.GetInstance() != null ? CombatController.GetInstance().GetBattleStage().ToString() : "none"));
		ScriptableMission mission = CurrentScript();
		Engine.RunFor(kPlaySeconds);
		Assert.True(mission != null, script + " stopped");
	}

	private static MissionData Copy(MissionData row)
	{
		MissionData copy = new MissionData();
		foreach (System.Reflection.FieldInfo field in typeof(MissionData).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
		{
			field.SetValue(copy, field.GetValue(row));
		}
		return copy;
	}
}
