using System;
using UnityEngine;

/// <summary>
/// One playable mission: the current quest mission, a dynamic mission in a slot, the colosseum or
/// the intro fight. It ties a row of the mission tables (MissionData) to a map location and a
/// reward, and keeps the player's progress on it.
/// </summary>
public class Mission : ISavable
{
	private bool m_isQuestMission;
	private string m_mapLocationID = string.Empty;
	private DateTime m_startTime;
	private int m_missionID = -1;
	private MissionData m_missionData;
	private MissionReward m_reward;
	private float m_timeToComplete;
	private bool m_noExpire;
	// Index into the row's colon-separated names, descriptions and briefs.
	private int m_textIndex;
	private bool m_isFameLocked;

	public bool IsActive;
	public uint AssociatedCharacterID;
	public bool Completed;
	public int NumAttempts;
	// -1 means a dynamic mission has not picked its page yet.
	public int MissionStartPage = -1;
	// Colosseum waves are numbered from 1.
	public int WaveId = 1;

	public Mission()
	{
	}

	public Mission(bool isQuestMission, string mapLocationID, DateTime startTime, int missionID, MissionReward reward)
		: this(isQuestMission, mapLocationID, startTime, missionID, reward, -1f, false)
	{
	}

	public Mission(bool isQuestMission, string mapLocationID, DateTime startTime, int missionID, MissionReward reward, float timeToComplete)
		: this(isQuestMission, mapLocationID, startTime, missionID, reward, timeToComplete, false)
	{
	}

	/// <summary>
	/// timeToComplete is in seconds. A quest mission is active at once and builds its reward from
	/// its row; a dynamic mission waits for its villager to bring it (IsActive).
	/// </summary>
	public Mission(bool isQuestMission, string mapLocationID, DateTime startTime, int missionID, MissionReward reward, float timeToComplete, bool noExpire)
	{
		m_isQuestMission = isQuestMission;
		m_mapLocationID = mapLocationID;
		m_startTime = startTime;
		m_missionID = missionID;
		m_reward = reward;
		m_timeToComplete = timeToComplete;
		m_noExpire = noExpire;
		IsActive = isQuestMission;

		LoadMissionData();

		if (m_missionData != null)
		{
			if (m_isQuestMission && m_reward == null)
			{
				m_reward = new MissionReward(-1, m_missionData.Reward, DifficultyLevel.Quest, false, m_missionData.RewardAmount);
				m_reward.rewardID = m_missionData.RewardID;
			}

			int numTexts = m_missionData.MissionNames.Count;
			m_textIndex = (numTexts > 1) ? UnityEngine.Random.Range(0, numTexts) : 0;
		}

		UpdateFameLock();
	}

	private void LoadMissionData()
	{
		if (MonoSingleton<App>.Instance == null || MonoSingleton<App>.Instance.GameDB == null)
		{
			return;
		}
		m_missionData = m_isQuestMission ? MonoSingleton<App>.Instance.GameDB.GetQuestMission(m_missionID) : MonoSingleton<App>.Instance.GameDB.GetDynamicMission(m_missionID);
	}

	public MissionData MissionData
	{
		get { return m_missionData; }
		set { m_missionData = value; }
	}

	public MissionReward Reward
	{
		get { return m_reward; }
	}

	public string MapLocationID
	{
		get { return m_mapLocationID; }
	}

	public bool IsQuestMission
	{
		get { return m_isQuestMission; }
	}

	public bool IsColosseum
	{
		get { return m_mapLocationID == "Colosseum"; }
	}

	public bool IsIntroMission
	{
		get { return m_mapLocationID == "Intro"; }
	}

	public bool NoExpire
	{
		get { return m_noExpire; }
	}

	public DateTime StartTime
	{
		get { return m_startTime; }
	}

	public float TimeToComplete
	{
		get { return m_timeToComplete; }
	}

	/// <summary>
	/// Quest missions have their own difficulty; a dynamic mission takes its reward's.
	/// </summary>
	public DifficultyLevel DifficultyLevel
	{
		get
		{
			if (m_isQuestMission)
			{
				return DifficultyLevel.Quest;
			}
			return (m_reward != null) ? m_reward.level : DifficultyLevel.Undefined;
		}
	}

	public string MissionName
	{
		get { return (m_missionData != null) ? PickText(m_missionData.MissionNames) : string.Empty; }
	}

	public string Description
	{
		get { return (m_missionData != null) ? PickText(m_missionData.Descriptions) : string.Empty; }
	}

	public string Brief
	{
		get { return (m_missionData != null) ? PickText(m_missionData.Briefs) : string.Empty; }
	}

	private string PickText(System.Collections.Generic.List<string> texts)
	{
		if (texts.Count == 0)
		{
			return string.Empty;
		}
		return texts[Mathf.Min(m_textIndex, texts.Count - 1)];
	}

	public MissionData.allowedCharacters AllowedCharacter
	{
		get { return m_missionData.GetAllowedCharacter(); }
	}

	/// <summary>
	/// The player's fame level is below the row's minimum; refreshed by UpdateFameLock.
	/// </summary>
	public bool IsFameLocked
	{
		get { return m_isFameLocked; }
	}

	public void UpdateFameLock()
	{
		App app = MonoSingleton<App>.Instance;
		if (m_missionData == null || app == null || app.LRPlayer == null)
		{
			m_isFameLocked = false;
			return;
		}
		m_isFameLocked = app.LRPlayer.FameLevel < m_missionData.minFameLevel;
	}

	/// <summary>
	/// The mission scripts, one per page: the row's colon-separated ScriptName. The colosseum plays
	/// the script of its current wave.
	/// </summary>
	public string[] GetMissionScript()
	{
		if (IsColosseum && WaveId >= 1 && WaveId <= MonoSingleton<App>.Instance.GameDB.ColosseumWavesCount)
		{
			return new string[] { MonoSingleton<App>.Instance.GameDB.GetColosseumWaveData(WaveId).scriptName };
		}
		return m_missionData.ScriptName.Split(':');
	}

	/// <summary>
	/// Null for the colosseum and the intro, which have no place on the map.
	/// </summary>
	public MapLocation GetMapLocation()
	{
		if (!MonoSingleton<App>.Instance.GameDB.MapLocationExists(m_mapLocationID))
		{
			return null;
		}
		return MonoSingleton<App>.Instance.GameDB.GetMapLocation(m_mapLocationID);
	}

	public MapRegionData GetMapRegion()
	{
		return MonoSingleton<App>.Instance.GameDB.GetMapRegion(GetMapLocation().mapRegion);
	}

	public int GetMapSection()
	{
		return MonoSingleton<App>.Instance.GameDB.GetSectionFromMapLocation(m_mapLocationID);
	}

	/// <summary>
	/// The level layout the combat scene loads with it: the map location's. The colosseum and the
	/// intro have none of their own.
	/// </summary>
	public string GetCombatScene()
	{
		MapLocation location = GetMapLocation();
		return (location != null) ? location.combatScene : string.Empty;
	}

	public int GetEnemyLevel()
	{
		if (IsColosseum && WaveId >= 1 && WaveId <= MonoSingleton<App>.Instance.GameDB.ColosseumWavesCount)
		{
			return MonoSingleton<App>.Instance.GameDB.GetColosseumWaveData(WaveId).enemyLevel;
		}
		MapLocation location = GetMapLocation();
		return (location != null) ? location.enemyLevel : 1;
	}

	#region ISavable implementation

	public string Key
	{
		get { return "Mission"; }
	}

	public void WriteSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);

		OBROFENSaveData.Dico.SetValue("IsQuestMission", m_isQuestMission);
		OBROFENSaveData.Dico.SetValue("MapLocationID", m_mapLocationID);
		OBROFENSaveData.Dico.SetValue("MissionID", m_missionID);
		OBROFENSaveHelper.WriteElapsedTimeData("StartTimeElapsed", m_startTime);
		OBROFENSaveData.Dico.SetValue("TimeToComplete", m_timeToComplete);
		OBROFENSaveData.Dico.SetValue("NoExpire", m_noExpire);
		OBROFENSaveData.Dico.SetValue("IsActive", IsActive);
		OBROFENSaveData.Dico.SetValue("AssociatedCharacterID", AssociatedCharacterID.ToString());
		OBROFENSaveData.Dico.SetValue("Completed", Completed);
		OBROFENSaveData.Dico.SetValue("NumAttempts", NumAttempts);
		OBROFENSaveData.Dico.SetValue("MissionStartPage", MissionStartPage);
		OBROFENSaveData.Dico.SetValue("TextIndex", m_textIndex);
		OBROFENSaveData.Dico.SetValue("HasReward", m_reward != null);
		if (m_reward != null)
		{
			m_reward.WriteSaveData(m_reward.Key, -1);
		}

		OBROFENSaveData.Dico.Pop();
	}

	public void ReadSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);

		m_isQuestMission = OBROFENSaveData.Dico.GetValue("IsQuestMission", false);
		m_mapLocationID = OBROFENSaveData.Dico.GetValue("MapLocationID", string.Empty);
		m_missionID = OBROFENSaveData.Dico.GetValue("MissionID", -1);
		m_startTime = OBROFENSaveHelper.ReadElapsedTimeData("StartTimeElapsed");
		m_timeToComplete = OBROFENSaveData.Dico.GetValue("TimeToComplete", -1f);
		m_noExpire = OBROFENSaveData.Dico.GetValue("NoExpire", false);
		IsActive = OBROFENSaveData.Dico.GetValue("IsActive", false);
		AssociatedCharacterID = uint.Parse(OBROFENSaveData.Dico.GetValue("AssociatedCharacterID", "0"));
		Completed = OBROFENSaveData.Dico.GetValue("Completed", false);
		NumAttempts = OBROFENSaveData.Dico.GetValue("NumAttempts", 0);
		MissionStartPage = OBROFENSaveData.Dico.GetValue("MissionStartPage", -1);
		m_textIndex = OBROFENSaveData.Dico.GetValue("TextIndex", 0);
		m_reward = null;
		if (OBROFENSaveData.Dico.GetValue("HasReward", false))
		{
			m_reward = new MissionReward(-1, RewardType.None, DifficultyLevel.Undefined, false, 0);
			m_reward.ReadSaveData(m_reward.Key, -1);
		}

		OBROFENSaveData.Dico.Pop();

		LoadMissionData();
		UpdateFameLock();
	}

	#endregion
}
