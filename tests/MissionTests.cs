using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests
{
	// Game seconds a scene change or a mission's start may take.
	private const float kLoadTimeout = 60f;
	// Game seconds each mission is played once it has started.
	private const float kPlaySeconds = 3f;
	// Game seconds from a mission's setup to the fight (camera pan and objectives).
	private const float kStartTimeout = 10f;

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
		Retreat();
	}

	// Job 16: every page of each quest mission is played by its own script, and the first quest
	// sets up and runs its objectives in combat. (The stand-in level and database hold only what
	// the first quest needs: the other pages' scripts deploy units and use paths they lack.)
	[Fact]
	public void TheQuestMissionsHaveTheirPagesAndTheFirstRuns()
	{
		App app = GameFixture.StartNewGame();

		List<string> scripts = new List<string>();
		foreach (MissionData row in app.GameDB.GetAllQuestMissions())
		{
			string locationId = app.GameDB.GetMapLocationCount() >= row.MissionID ? row.MissionID.ToString() : null;
			Assert.NotNull(locationId);
			string[] pages = row.ScriptName.Split(':');
			Mission quest = new Mission(true, locationId, app.GameTimer.GetTime(), row.MissionID, null);
			Assert.Equal(pages, quest.GetMissionScript());
			scripts.AddRange(pages);
		}
		Assert.Equal(112, scripts.Distinct().Count());

		// The player's current quest, started from the map with the squads the troop selection fills.
		Mission first = app.MissionManager.CurrentQuestMission;
		app.ArmyManager.AutoFillArmy(first.MissionData);
		string script = first.GetMissionScript()[0];
		string failure = TryPlay(app, script, () => app.MissionManager.StartMission(first, false, false));
		Assert.True(failure == null, script + ": " + failure);
	}

	// Job 17: each dynamic mission, spawned in a slot and brought by a villager, becomes active at
	// its map location with its script.
	[Fact]
	public void EachDynamicMissionIsBroughtToItsLocation()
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
			Assert.Equal(DifficultyLevel.Easy, mission.DifficultyLevel);
		}
		Assert.Equal(129, rows.Select(r => r.ScriptName).Distinct().Count());
	}

	// Job 18: the colosseum plays its waves in order, each with the script of its row.
	[Fact]
	public void TheColosseumRunsItsWavesInOrder()
	{
		App app = GameFixture.StartNewGame();
		// The player picks the troops for the arena, then starts it.
		Mission colosseum = app.MissionManager.GetMissionAtMapLocation("Colosseum");
		app.ArmyManager.AutoFillArmy(colosseum.MissionData);
		app.MissionManager.StartMission(colosseum);
		Assert.Same(colosseum, app.MissionManager.LastStartedMission);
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
					foreach (CombatEntity enemy in combat.GetActiveEntities(CombatAlliance.Enemy).ToList())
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
		Retreat();
	}

	// The squad leaves the field as the HUD's retreat button has it, which ends the mission and
	// lets go of its script; then the result panel comes.
	private static void Retreat()
	{
		CombatController combat = CombatController.GetInstance();
		if (combat == null)
		{
			return;
		}
		if (!combat.IsGameOver())
		{
			combat.SetNextStage(BattleStage.RETREAT);
		}
		Engine.RunUntil(() => CombatController.GetInstance() == null || CombatController.GetInstance().GetBattleStage() == BattleStage.RESULTPANEL, 10f);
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

	// Starts a mission and plays it a few seconds into the fight, then retreats; null when it ran
	// with no exception logged, else what went wrong. A mission whose setup throws stays at
	// INITSTAGE and is left at once.
	private static string TryPlay(App app, string script, System.Action start)
	{
		System.IO.TextWriter console = System.Console.Out;
		ExceptionCounter counter = new ExceptionCounter(console);
		System.Console.SetOut(counter);
		string result = null;
		try
		{
			start();
			bool loaded = Engine.RunUntil(() => app.IsInState("InGame") && CurrentScript() != null && CurrentScript().GetType().Name == script
				&& CombatController.GetInstance().GetBattleStage() != BattleStage.NONE, kLoadTimeout);
			if (!loaded)
			{
				result = "not loaded";
				return result;
			}
			bool running = counter.Count == 0 && Engine.RunUntil(() => counter.Count > 0 || (CurrentScript().enabled && CombatController.GetInstance().IsGameInProgress()), kStartTimeout);
			if (counter.Count > 0 || !running)
			{
				result = "stage " + CombatController.GetInstance().GetBattleStage() + (counter.Count > 0 ? ", " + counter.First : "");
				return result;
			}
			Engine.RunFor(kPlaySeconds);
			if (counter.Count > 0)
			{
				result = "while playing: " + counter.First;
			}
			return result;
		}
		finally
		{
			System.Console.SetOut(console);
			Retreat();
		}
	}

	// Counts the exceptions that the engine stand-in logs (an "Exception: ..." line, then its
	// stack).
	private class ExceptionCounter : System.IO.TextWriter
	{
		private readonly System.IO.TextWriter m_inner;
		private readonly List<string> m_entries = new List<string>();

		public ExceptionCounter(System.IO.TextWriter inner)
		{
			m_inner = inner;
		}

		public int Count { get { return m_entries.Count; } }
		public string First { get { string first = m_entries.FirstOrDefault(); return first != null && first.Length > 600 ? first.Substring(0, 600) : first; } }

		public override System.Text.Encoding Encoding { get { return m_inner.Encoding; } }

		public override void Write(char value)
		{
			m_inner.Write(value);
		}

		public override void WriteLine(string value)
		{
			if (value != null && value.StartsWith("Exception: "))
			{
				m_entries.Add(value);
			}
			else if (value != null && m_entries.Count > 0 && value.TrimStart().StartsWith("at "))
			{
				m_entries[m_entries.Count - 1] += " | " + value.Trim();
			}
			m_inner.WriteLine(value);
		}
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
