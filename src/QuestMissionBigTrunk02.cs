/*
 * Scripts a prison-cell mission in which the player destroys a cell guarded by swordsman sentries,
 * archers, an archery tower and three tents. Setup records each tent together with the number of
 * its path, so that a destroyed tent can be refilled with swordsmen. Entering trigger colliders
 * starts one-time reinforcement and deer spawners, each guarded by an ID that stays -1 until its
 * spawner exists. Completing the mission holds back the results panel while a closing dialogue
 * plays, then allows it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionBigTrunk02 : DestroyObjectsMission {
	private int m_Group1ID = -1;
	private int m_AnimalsGenericID = -1;
	/// <summary>
	/// Parallel with occipiedTentPathsIndices: the tent at position k was deployed on path
	/// "ObjectLarge" followed by the number at position k.
	/// </summary>
	private List<CombatEntity> occipiedTent = new List<CombatEntity>();
	private List<int> occipiedTentPathsIndices = new List<int>();

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_PRISON_CELL_NAME");
	}

	protected override float DelayMissionCompleteTime() {

		return 2f;
	}

	protected override void OnMissionSetup() {
		base.OnMissionSetup ();

		// Spawn enemies
		CreateSpawner( new SpawnConfig {
				EnemyGroupName = "SwordsmenBasic1",
				PathName = "Sentry2",
		} );
		CreateSpawner( new SpawnConfig {
				EnemyGroupName = "SwordsmenBasic1",
				PathName = "Sentry3",
		} );
		CreateSpawner( new SpawnConfig {
				EnemyGroupName = "SwordsmenBasic1",
				PathName = "Sentry5",
		} );
		CreateSpawner( new SpawnConfig {
				EnemyGroupName = "SwordsmenBasic1",
				PathName = "Sentry7",
		} );
		CreateSpawner( new SpawnConfig {
				EnemyGroupName = "ArchersBasic1",
				PathName = "Patrol3",
				EnemyNumber = 2
		} );
		// The cell is set one level above the mission's enemy level.
		CreateDestroyableUnit( "ObstacleCell",
		                       "ObjectLarge1", GetMission().GetEnemyLevel() + 1,
		                       StringLocalisation.Localise( "STRING_TUTORIAL_RELEASE_VILLAGER" ),
		                       ObjectiveType.Cell );

		// Create the defenses
		DeployEnemy( new EnemyConfig {
				CharID = "ArcheryTower",
				PathName = "ObjectLarge2"
			} );
		DeployEnemy( new EnemyConfig {
				CharID = "HealthBox",
				PathName = "ObjectSmall6"
			} );

		SpawnNavmeshObstacle( MonoSingleton<CombatLoader>.Instance.GetPrefab( ECombatAsset.Campfire ),
		                      "Campfire" , 1);

		// Store the tents
		for( int i = 4; i < 7; ++i ) {
			CombatEntity tent = DeployEnemy( new EnemyConfig {
					CharID = "Tent",
					PathName = "ObjectLarge" + i,
			} );
			occipiedTent.Add( tent );
			occipiedTentPathsIndices.Add( i );
		}

	}

	public override void OnEntityEntered( CombatEntity entity, string collider ) {

				// Only allied entities start the road reinforcement, and only once, because
				// m_Group1ID takes the spawner ID on the first entry.
				if ( entity.IsPlayerAlly &&
		     collider == "Middle" &&
                                         m_Group1ID == -1 ) {
						m_Group1ID = CreateSpawner( new SpawnConfig {
												EnemyGroupName = "SwordsmenBasic1",
												PathType = ECombatPathType.Road,
												EnemyNumber = 2,
												InitialDelay = 40f,
												TotalGroupsToSpawn = 10,
												SpawnDelay = 40f
						} );
				}

				// Unlike the check above, any entity entering Lower starts the deer spawner, again
				// only once.
				if (collider == "Lower" &&  
						m_AnimalsGenericID == -1 ) {
						m_AnimalsGenericID = CreateSpawner( new SpawnConfig {
								EnemyGroupName = "Deer",
								EnemyLevel = 1,
								PathType = ECombatPathType.Bush,
								PathReversed = FGRandom.GetRandomBool(),
								EnemyNumber = 2,
								InitialDelay = 20f,
								TotalGroupsToSpawn = 0,
								SpawnDelay = 40f
						} );
				}
		}

		public override void OnGroupDestroyed( CombatEntity lastDeadEntity, int spawnerID, int fledMemebers ) {

				// If a tent is destroyed, occupy it 50% of the times
				if ( occipiedTent.Contains( lastDeadEntity ) && UnityEngine.Random.value > 0.5f ) {
						// Example: if the second tent dies, index is 1 and the swordsmen spawn on
						// path ObjectLarge5.
						int index = occipiedTent.FindIndex( x => x == lastDeadEntity );

						CreateSpawner( new SpawnConfig {
								EnemyGroupName = "SwordsmenBasic1",
								PathName = "ObjectLarge" + occipiedTentPathsIndices[index]
						} );
				}
		}

	protected override void TriggerMissionComplete() {

				base.TriggerMissionComplete();

				// Delays results scene
				m_showResultPanel = false;

		// StartDialogue sets the flag back only after a one-second wait and its three lines, so
		// the panel stays held until then.
		StartCoroutine( StartDialogue() );
	}
	
	IEnumerator StartDialogue() {

		yield return new WaitForSeconds( 1f );

		yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_LUCIUS_MEETING1" ),
		                                         "Lucius" ) );
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_LUCIUS_MEETING2" ),
		                                         "Robin" ) );
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_LUCIUS_MEETING3" ),
		                                         "Lucius" ) );

		// Allow results scene
		m_showResultPanel = true;
	}

}
