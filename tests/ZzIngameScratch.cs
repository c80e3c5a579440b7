using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ZzIngameScratch
{
	static CombatController C { get { return CombatController.GetInstance(); } }
	static string Script() { return C != null && C.CurrentMission != null ? C.CurrentMission.GetType().Name : "none"; }

	static void Play(App app, Mission m, string script, List<string> res)
	{
		CombatPage.s_missingTMP.Clear();
		Console.WriteLine("=== START " + script);
		app.MissionManager.StartMission(m, false, false);
		bool ok = Engine.RunUntil(() => app.IsInState("InGame") && Script() == script && C.CurrentMission.enabled && C.IsGameInProgress(), 20f);
		string st = C != null ? C.GetBattleStage().ToString() : "-";
		if (ok) Engine.RunFor(3f);
		res.Add(script + " " + (ok ? "OK" : "FAIL") + " " + st + " | " + string.Join(",", CombatPage.s_missingTMP));
		Console.WriteLine("=== END " + script + " " + ok);
		if (C != null && !C.IsGameOver()) C.SetNextStage(BattleStage.RETREAT);
		Engine.RunUntil(() => C == null || C.GetBattleStage() == BattleStage.RESULTPANEL, 10f);
	}

	[Fact]
	public void ScratchAll()
	{
		TextWriter old = Console.Out;
		StreamWriter w = new StreamWriter("/tmp/ig/all.log");
		Console.SetOut(w);
		List<string> res = new List<string>();
		try
		{
		App app = GameFixture.StartNewGame();
		foreach (MissionData row in app.GameDB.GetAllQuestMissions())
		{
			string[] pages = row.ScriptName.Split(':');
			for (int page = 1; page <= pages.Length; page++)
			{
				Mission quest = new Mission(true, row.MissionID.ToString(), app.GameTimer.GetTime(), row.MissionID, null);
				if (page > 1)
				{
					MissionData copy = new MissionData();
					foreach (var f in typeof(MissionData).GetFields()) f.SetValue(copy, f.GetValue(row));
					quest.MissionData = copy;
					quest.MissionData.specialStartPage = page;
					quest.MissionData.specialStartPageScript = pages[page - 1];
				}
				Play(app, quest, pages[page - 1], res);
			}
		}
		app.MissionManager.Debug_SetQuestMission(app.GameDB.MissionsGlobal.comingSoonQuestLocationID);
		foreach (MissionData row in app.GameDB.GetAllDynamicMissions())
		{
			string location = row.LocationIDs.Count > 0 ? row.LocationIDs[0] : "2";
			MissionReward reward = new MissionReward(app.MissionManager.CurrentQuestMission.GetMapSection(), RewardType.Wood, DifficultyLevel.Easy, false, 5);
			Mission mission = new Mission(false, location, app.GameTimer.GetTime(), row.MissionID, reward, -1, true);
			Play(app, mission, row.ScriptName, res);
		}
		}
		finally { w.Flush(); Console.SetOut(old); w.Close(); File.WriteAllLines("/tmp/ig/res.txt", res); }
	}
}
