/*
 * Completes when the player destroys the most recently deployed enemy group, with combat powers
 * disabled from the start. Each deploy event records the group, its index and a copy of its
 * members, and attaches a labelled world arrow to the first member. The arrow is hidden while a
 * character targets a member of that group and shown again on destination changes or other
 * targets. OnUpdate strips arrows from dead members of the copy. A group-destroyed event carrying
 * the recorded index destroys the marker, clears the state and completes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tutorial
{
	public class TutorialActionKillEnemy : TutorialAction
	{
		private CombatGroup m_combatGroup = null;
		private GameObject m_marker;
		/// <summary>
		/// -1 means no group has been deployed yet, so no destroyed index can match.
		/// </summary>
		private int m_groupIndex = -1;
		/// <summary>
		/// Holds the members as they were at deploy time; OnUpdate walks this copy rather than the
		/// live group.
		/// </summary>
		private	List<CombatEntity> m_initialEntities = new List<CombatEntity>();
		
		public TutorialActionKillEnemy()
		{
		}
		
		public override void OnStart()
		{
			CombatController.OnEnemyGroupDeployed += OnEnemyGroupDeployed;
			CombatController.GetInstance().OnEnemyGroupDestroyed += OnEnemyGroupDestroyed;
			CombatController.GetInstance().OnCharacterDestinationChanged += OnCharacterDestinationChanged;
			CombatController.GetInstance().OnCharacterTargetsEnemy += OnCharacterTargetsEnemy;
			CombatController.GetInstance().PowersDisabled = true;
		}
		
		public override void OnUpdate()
		{
			base.OnUpdate();
			
			if(m_combatGroup!= null)
			{
				for(int i = 0; i < m_initialEntities.Count; i++)
				{
					CombatEntity entity = m_initialEntities[i];
					if(entity != null)
					{
						if(!entity.IsAlive)
						{
							// The arrow is found by the name ShowKillMarker gives it.
							Transform arrowTransform = entity.transform.Find("TutorialArrowWorld");
							if(arrowTransform != null)
							{
								GameObject.Destroy(arrowTransform.gameObject);
							}
						}
					}
				}
			}
			
		}
		
		public override void OnExit()
		{
			m_marker = null;
			if(CombatController.GetInstance() != null)
			{
				CombatController.OnEnemyGroupDeployed -= OnEnemyGroupDeployed;
				CombatController.GetInstance().OnEnemyGroupDestroyed -= OnEnemyGroupDestroyed;
				CombatController.GetInstance().OnCharacterDestinationChanged -= OnCharacterDestinationChanged;
				CombatController.GetInstance().OnCharacterTargetsEnemy -= OnCharacterTargetsEnemy;
			}
			
			m_initialEntities.Clear();
		}
		
		private void OnEnemyGroupDeployed(int groupIndex, CombatGroup enemyGroup)
		{
			m_combatGroup = enemyGroup;
			
			m_initialEntities = new List<CombatEntity>(m_combatGroup.GetMembers());
			
			m_groupIndex = groupIndex;
			ShowKillMarker(true);
		}
		
		private void OnEnemyGroupDestroyed(int groupIndex)
		{
			//Target group is destroyed
			if(m_groupIndex == groupIndex)
			{
				Object.Destroy(m_marker);
				m_marker = null;
				m_combatGroup = null;
				m_initialEntities.Clear();
				CompleteAction();
			}
		}
		
		private void OnCharacterDestinationChanged(CombatEntity entity)
		{
			ShowKillMarker(true);	
		}
		
		private void OnCharacterTargetsEnemy(CombatEntity entity)
		{
			if(m_combatGroup != null)
			{
				// Targeting a member of the tutorial group hides the arrow; targeting anything
				// else shows it again.
				ShowKillMarker(!m_combatGroup.GetMembers().Contains(entity));
			}
			else 
			{
				ShowKillMarker(true);
			}
		}
		
		private void ShowKillMarker(bool show)
		{
			if(m_combatGroup == null)
				return;
			
			if(m_marker == null)
			{
				// Only i = 0 passes the check, so only the first member gets the marker. For a
				// group of 3, one arrow is made; for an empty group, none is made and the marker
				// stays null.
				for(int i = 0; i < m_combatGroup.Size; i++)
				{
					if (i < 1)
					{
						m_marker = Object.Instantiate(MonoSingleton<App>.Instance.TutorialManager.m_arrow3DWorldPrefab) as GameObject;
						m_marker.name = "TutorialArrowWorld";
						m_marker.transform.parent = m_combatGroup.GetMembers()[i].transform;
						m_marker.transform.localPosition = -Vector3.forward * 100;
						m_marker.transform.localRotation = Quaternion.identity;
						m_marker.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_TUTORIAL_TAP_TO_ATTACK");
						
					}
				}
			}
			// An existing marker is only toggled, never recreated, while the group stays recorded.
			if(m_marker != null)
			{
				m_marker.SetActive(show);
			}
		}
	}
}
