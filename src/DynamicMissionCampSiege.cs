/*
 * Runs a siege in which the player destroys tents while enemies keep appearing from them.
 * OnMissionSetup creates the tents, the list of enemy types to draw from and the spawn interval by
 * difficulty. OnPlayerDeployed starts a countdown that Update runs; each time it expires,
 * SpawnEnemy puts one group on a random listed tent's path, up to 20 times. OnGroupDestroyed
 * answers a tent's loss with heavy swordsmen on that tent's path and removes it from Tents.
 */
using System.Collections.Generic;


public class DynamicMissionCampSiege : DestroyObjectsMission
{

	private string randomEnemyType = string.Empty;
	private float m_timer;
	private float m_timerMax = 8.0f;
	private int tentsRemaining = -1;
	private CombatEntity pickedTent;
	private bool timerActive;
	/// <summary>
	/// Holds the tents that SpawnEnemy may pick from. Destroyed tents are removed in
	/// OnGroupDestroyed while more than one remains.
	/// </summary>
	private List<CombatEntity> Tents = new List<CombatEntity>();
	/// <summary>
	/// Entries are drawn uniformly, so duplicates act as weights: 3 of 5 entries are swordsmen, and
	/// at difficulty 3 an extra archer makes it 3 of 6.
	/// </summary>
	private List<string> TentEnemyTypes = new List<string>();

	private int my_SpawnLimit;

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TENTS_NAME");
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
// ENEMIES

Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge1", GetMission().GetEnemyLevel() + 3, StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge2", GetMission().GetEnemyLevel() + 3, StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge4", GetMission().GetEnemyLevel() + 3,  StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge5", GetMission().GetEnemyLevel() + 3, StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge3", GetMission().GetEnemyLevel() + 3, StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));

TentEnemyTypes.Add("SwordsmenBasic");
TentEnemyTypes.Add("SwordsmenBasic");
TentEnemyTypes.Add("SwordsmenBasic");
TentEnemyTypes.Add("ArchersBasic");
TentEnemyTypes.Add("ArchersBasic");

if (GetMissionDifficulty() >= 2) {
	m_timerMax = 6.0f;
}

// Difficulty 3 also passes the >= 2 check above, and its 5 interval overrides the 6 set there.
if (GetMissionDifficulty() >= 3) {
	TentEnemyTypes.Add("ArchersBasic");
	m_timerMax = 5.0f;
	Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge6", GetMission().GetEnemyLevel() + 3,  StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
}
	}


    protected override void OnPlayerDeployed()
    {
        SetAllPlayerGroupsVisible(true);
		// The first group appears about 1 after deployment, and later ones every m_timerMax.
		m_timer = 1.0f;
        timerActive = true;
    }


	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		if (Tents.Count > 1 && Tents.Contains(lastDeadEntity)) {
			// The count is taken before the Remove below, so the first of 5 tents destroyed reads
			// 5 and the third reads 3.
			tentsRemaining = Tents.Count;
			if (tentsRemaining > 3) {
				CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = lastDeadEntity.Path.name, EnemyNumber = 1 });
			}
			else if (tentsRemaining > 1) {
				CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenWithLeader", PathName = lastDeadEntity.Path.name, EnemyNumber = 2 });
				// When 3 or 2 tents remain, the spawn interval goes back to 8 regardless of
				// difficulty.
				m_timerMax = 8.0f;
			}
			else {
				timerActive = false;
			}
			Tents.Remove(lastDeadEntity);
		}
	}


	private void SpawnEnemy()
	{
		my_SpawnLimit++;
		// Unity's integer Random.Range excludes its upper bound, so the index always falls inside
		// the list.
		pickedTent = Tents[UnityEngine.Random.Range(0, Tents.Count)];
		randomEnemyType = TentEnemyTypes[UnityEngine.Random.Range(0, TentEnemyTypes.Count)];
		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = randomEnemyType, PathName = pickedTent.Path.name, EnemyNumber = 1 });
	}


	private void Update()
	{
		if (timerActive) {
			if (m_timer > 0.0f) {
				// The decrement and the spawn happen on separate calls, so a spawn occurs on the
				// call after the timer crosses zero.
				m_timer -= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			}
			else {
				// After 20 spawns the timer stays at or below zero and nothing more is spawned.
				if (my_SpawnLimit < 20) {
					SpawnEnemy();
					m_timer = m_timerMax;
				}
			}
		}
	}
}
