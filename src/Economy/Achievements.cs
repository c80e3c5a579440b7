using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// An achievement row of the game database: the stat it follows and, for each of its three tiers,
/// the target and the reward.
/// </summary>
[Serializable]
public class AchievementData
{
	public int id;
	public string SwrveID = string.Empty;
	public string name = string.Empty;
	public string description = string.Empty;
	public AchievementCategory category;
	public Gamestats.StatTotal statType;
	public int[] targets = new int[0];
	public RewardType[] rewardTypes = new RewardType[0];
	public string[] rewardIDs = new string[0];
	public int[] rewardAmounts = new int[0];
}

/// <summary>
/// The player's progress on one achievement: its stat's current amount against the tier targets,
/// and how many tiers' rewards were collected.
/// </summary>
public class LRAchievement
{
	private AchievementData m_data;
	private int m_stepCollected;

	public LRAchievement(AchievementData data)
	{
		m_data = data;
	}

	public AchievementData Data
	{
		get { return m_data; }
	}

	public int NumSteps
	{
		get { return m_data.targets.Length; }
	}

	/// <summary>
	/// Tiers whose reward has been collected.
	/// </summary>
	public int StepCollected
	{
		get { return m_stepCollected; }
		set { m_stepCollected = value; }
	}

	public int CurrentAmount
	{
		get { return MonoSingleton<App>.Instance.Gamestats.GetStat(m_data.statType); }
	}

	/// <summary>
	/// The target of a tier; past the last tier, the last target.
	/// </summary>
	public int StepTarget(int step)
	{
		if (NumSteps == 0)
		{
			return 0;
		}
		return m_data.targets[Mathf.Clamp(step, 0, NumSteps - 1)];
	}

	/// <summary>
	/// The number of tiers reached, with the target of the next one (the last one when all are
	/// reached).
	/// </summary>
	public int GetCompletionLevel(out int nextTarget)
	{
		int amount = CurrentAmount;
		int level = 0;
		while (level < NumSteps && amount >= m_data.targets[level])
		{
			level++;
		}
		nextTarget = StepTarget(level);
		return level;
	}

	public bool HasNewAchievementCompleted
	{
		get
		{
			int target;
			return GetCompletionLevel(out target) > m_stepCollected;
		}
	}

	public bool IsFullyCollected
	{
		get { return m_stepCollected >= NumSteps; }
	}

	// The reward of the next tier to collect.
	private int RewardStep
	{
		get { return Mathf.Clamp(m_stepCollected, 0, Mathf.Max(0, NumSteps - 1)); }
	}

	public RewardType RewardType
	{
		get { return RewardStep < m_data.rewardTypes.Length ? m_data.rewardTypes[RewardStep] : RewardType.None; }
	}

	public string RewardID
	{
		get { return RewardStep < m_data.rewardIDs.Length ? m_data.rewardIDs[RewardStep] : string.Empty; }
	}

	public int RewardAmount
	{
		get { return RewardStep < m_data.rewardAmounts.Length ? m_data.rewardAmounts[RewardStep] : 0; }
	}

	/// <summary>
	/// Marks the next reached tier as collected.
	/// </summary>
	public void ConsumeStep()
	{
		if (HasNewAchievementCompleted)
		{
			m_stepCollected++;
		}
	}
}

/// <summary>
/// Keeps the player's achievements, follows the stats they read and tells when a tier is reached.
/// </summary>
public class LRAchievementManager : MonoBehaviour, ISavable
{
	public static Action<LRAchievement, int> OnAchievementComplete;

	private List<LRAchievement> m_achievements = new List<LRAchievement>();
	private LRAchievement m_lastAchieved;

	void Awake()
	{
		Gamestats.OnStatChanged += OnStatChanged;
	}

	void OnDestroy()
	{
		Gamestats.OnStatChanged -= OnStatChanged;
	}

	private void EnsureLoaded()
	{
		if (m_achievements.Count == 0 && MonoSingleton<App>.Instance != null && MonoSingleton<App>.Instance.GameDB != null && MonoSingleton<App>.Instance.GameDB.Achievements != null)
		{
			foreach (AchievementData data in MonoSingleton<App>.Instance.GameDB.Achievements)
			{
				m_achievements.Add(new LRAchievement(data));
			}
		}
	}

	public int GetNumAchievements
	{
		get
		{
			EnsureLoaded();
			return m_achievements.Count;
		}
	}

	/// <summary>
	/// The achievement reached most recently.
	/// </summary>
	public LRAchievement LastAchieved
	{
		get { return m_lastAchieved; }
	}

	public LRAchievement GetAchievement(int id)
	{
		EnsureLoaded();
		return m_achievements.Find(x => x.Data.id == id);
	}

	/// <summary>
	/// The achievements of a category, those with a reward to collect first.
	/// </summary>
	public List<LRAchievement> GetAchievements(AchievementCategory category)
	{
		EnsureLoaded();
		List<LRAchievement> achievements = m_achievements.FindAll(x => x.Data.category == category);
		List<LRAchievement> sorted = achievements.FindAll(x => x.HasNewAchievementCompleted);
		sorted.AddRange(achievements.FindAll(x => !x.HasNewAchievementCompleted));
		return sorted;
	}

	public List<LRAchievement> GetUncollectedAchievements()
	{
		EnsureLoaded();
		return m_achievements.FindAll(x => x.HasNewAchievementCompleted);
	}

	public int GetNumberOfAchievementsToCollect()
	{
		return GetUncollectedAchievements().Count;
	}

	public int GetNumberOfAchievementsToCollect(AchievementCategory category)
	{
		return GetUncollectedAchievements().FindAll(x => x.Data.category == category).Count;
	}

	// The tier each achievement had reached when last seen, so each tier is announced once.
	private Dictionary<int, int> m_reachedLevels = new Dictionary<int, int>();

	private int ReachedLevel(LRAchievement achievement)
	{
		int level;
		return m_reachedLevels.TryGetValue(achievement.Data.id, out level) ? level : 0;
	}

	private void OnStatChanged(Gamestats.StatTotal stat, int value)
	{
		EnsureLoaded();
		foreach (LRAchievement achievement in m_achievements)
		{
			if (achievement.Data.statType != stat)
			{
				continue;
			}
			int target;
			int level = achievement.GetCompletionLevel(out target);
			if (level > ReachedLevel(achievement))
			{
				m_reachedLevels[achievement.Data.id] = level;
				m_lastAchieved = achievement;
				if (OnAchievementComplete != null)
				{
					OnAchievementComplete(achievement, GetNumberOfAchievementsToCollect());
				}
			}
		}
	}

	public string Key
	{
		get { return "LRAchievementManager"; }
	}

	public void WriteSaveData(string key, int index)
	{
		EnsureLoaded();
		OBROFENSaveData.Dico.Push(key, index);
		foreach (LRAchievement achievement in m_achievements)
		{
			OBROFENSaveData.Dico.SetValue("StepCollected" + achievement.Data.id, achievement.StepCollected);
			OBROFENSaveData.Dico.SetValue("Reached" + achievement.Data.id, ReachedLevel(achievement));
		}
		OBROFENSaveData.Dico.Pop();
	}

	public void ReadSaveData(string key, int index)
	{
		EnsureLoaded();
		OBROFENSaveData.Dico.Push(key, index);
		foreach (LRAchievement achievement in m_achievements)
		{
			achievement.StepCollected = OBROFENSaveData.Dico.GetValue<int>("StepCollected" + achievement.Data.id, 0);
			m_reachedLevels[achievement.Data.id] = OBROFENSaveData.Dico.GetValue<int>("Reached" + achievement.Data.id, 0);
		}
		OBROFENSaveData.Dico.Pop();
	}
}
