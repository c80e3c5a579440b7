/*
 * Runs a chest-destruction mission guarded by bandits. Setup places patrols and sentries, adds the
 * chest with its marker and caches the combat camera. Update starts the intro cutscene once the
 * battle is out of the cutscene stage, and sends bandit reinforcements from Bush1 the first time
 * the chest takes damage. Entering the Lower collider starts a deer spawner once.
 */
using System.Collections;

public class QuestMissionHuntingGrounds01 : DestroyObjectsMission
{
	private TreeCamera m_camera;

	private CombatEntity m_chest;

	private bool m_Reinforcements;

	/// <summary>
	/// -1 until the deer spawner is created; the check against it lets OnEntityEntered create the
	/// spawner only once.
	/// </summary>
	private int m_AnimalsGenericID = -1;

	private bool m_pendingIntroScene = true;

	public override bool ShouldPanCameraOnTransition()
	{
		return false;
	}

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME");
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "BanditSwordsmen1",
			PathName = "Patrol1",
			EnemyNumber = 2
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "BanditSwordsmen2",
			PathName = "Sentry5"
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "BanditSwordsmen2",
			PathName = "Sentry10"
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "BanditArchers2",
			PathName = "Sentry11"
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "BanditArchers2",
			PathName = "Patrol3r"
		});
		// The chest's third argument follows the mission's enemy level plus 6, and the marker is
		// attached to the chest.
		this.m_chest = base.CreateDestroyableUnit("WoodChest1", "ObjectSmall2", base.GetMission().GetEnemyLevel() + 6, StringLocalisation.Localise("STRING_DESTROY_CHEST"), ObjectiveType.Crate);
		base.AddMarker(this.m_chest, StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY"), UnityEngine.Vector3.zero, ObjectiveType.Crate, true);
		this.m_camera = this.m_combatController.CombatCamera;
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		if (collider == "Lower" && this.m_AnimalsGenericID == -1)
		{
			// Three deer groups on a bush path in a random direction, the first after 10 seconds
			// and the rest 40 seconds apart.
			this.m_AnimalsGenericID = base.CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Deer",
				EnemyLevel = 1,
				PathType = ECombatPathType.Bush,
				PathReversed = FGRandom.GetRandomBool(),
				InitialDelay = 10f,
				TotalGroupsToSpawn = 3,
				SpawnDelay = 40f
			});
		}
	}

	protected virtual void Update()
	{
		// Waits until the battle is not in the cutscene stage, then starts the intro a single
		// time.
		if (this.m_pendingIntroScene && this.m_combatController.GetBattleStage() != BattleStage.CUTSCENE)
		{
			this.m_pendingIntroScene = false;
			base.StartCoroutine(this.IntroCutscene());
		}
		// Any damage brings normalised health below 1. That sends two archers at once and one
		// swordsman on the reversed Bush1 path after 16 seconds.
		if (this.m_chest.GetHealthNormalised() < 1f && !this.m_Reinforcements)
		{
			base.CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BanditArchers1",
				PathName = "Bush1",
				EnemyNumber = 2,
				IsRunning = true
			});
			base.CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BanditSwordsmen1",
				PathName = "Bush1",
				PathReversed = true,
				EnemyNumber = 1,
				InitialDelay = 16f,
				IsRunning = true
			});
			this.m_Reinforcements = true;
		}
	}

	private IEnumerator IntroCutscene()
	{
		this.m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		// The camera jumps instantly to the page's start and then pans to its end over 2.5
		// seconds. After the dialogue it pans back the same way, and each wait matches its pan's
		// duration.
		this.m_camera.PointTo(new UnityEngine.Vector3(0f, 0f, this.m_currentPage.LimitZBegin - this.m_camera.GetVerticalHalfSize()), false, true, 0f);
		yield return new UnityEngine.WaitForSeconds(0f);
		this.m_camera.PointTo(new UnityEngine.Vector3(0f, 0f, this.m_currentPage.LimitZEnd - this.m_camera.GetVerticalHalfSize()), false, true, 2.5f);
		yield return new UnityEngine.WaitForSeconds(2.5f);
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return base.StartCoroutine(base.DisplayText(StringLocalisation.Localise("STRING_QUEST03_PAGE1_ROBIN"), "Robin"));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		this.m_camera.PointTo(new UnityEngine.Vector3(0f, 0f, this.m_currentPage.LimitZBegin - this.m_camera.GetVerticalHalfSize()), false, true, 2.5f);
		yield return new UnityEngine.WaitForSeconds(2.5f);
		this.m_combatController.PopStage();
		PlayerHUD.Instance.ShowAreaProgressBar(false);
		yield break;
	}
}
