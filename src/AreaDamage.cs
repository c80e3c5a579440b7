/*
 * Runs a timed damage zone. SetDamage and SetRespawnableEntity configure it, Start schedules
 * RemoveEffect after the linger time and RespawnAndDie after the respawn delay, and Update deals
 * radius damage once per tick period until RemoveEffect sets m_dissipating. Each tick also tells
 * nearby enemies that can react to grenades to flee. Start reads the linger and respawn values, so
 * both setters must run before Start for their values to apply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AreaDamage : MonoBehaviour
{
	/// <summary>
	/// Bounds of the random flee duration, in seconds, given to each enemy that escapes the zone.
	/// </summary>
	private const float cMinRunawayTime = 2f;
	
	private const float cMaxRunawayTime = 3f;
	
	[SerializeField]
	private ParticleSystemAutoDestroy m_lingeringEffect;
	[SerializeField]
	private CombatRangeFinder m_rangeFinder;
	[SerializeField]
	private GameObject m_respawnableRoot;
	private float m_currentTime;
	private int m_damage;
	private float m_radius;
	/// <summary>
	/// These 100-second defaults stay in force only when the setters are not called before Start.
	/// </summary>
	private float m_lingerTime = 100f;
	private float m_respawnDelay = 100f;
	private float m_tickPeriod = 1f;
	private CombatEntity m_damager;
	private string m_respawnName = string.Empty;
	private CombatPath m_respawnPath;
	private bool m_respawnPathReversed;
	private int m_respawnLevel;
	private bool m_dissipating;
	
	private void Start()
	{
		base.Invoke("RemoveEffect", this.m_lingerTime);
		base.Invoke("RespawnAndDie", this.m_respawnDelay);
	}
	
	private void OnDestroy()
	{
		this.m_respawnPath = null;
		this.m_damager = null;
	}
	
	private void Update()
	{
		if (!this.m_dissipating)
		{
			this.m_currentTime += App.Instance.GameTimer.GetDeltaTime();
			// Each pass spends one tick period, so one long frame can deal several ticks. With
			// delay 0.5 and period 1, m_currentTime starts at -0.5 and the first tick lands once
			// 1.5 s have passed.
			for (; this.m_currentTime > this.m_tickPeriod; this.m_currentTime -= this.m_tickPeriod)
			{
				// ExcludeClause is passed as the entity filter and returns true only for entities
				// that are not explosive.
				CombatController.GetInstance().TriggerRadiusDamage(this.m_damage, this.m_radius, 360, base.transform.position, CombatAlliance.Neutral, this.m_damager, string.Empty, false, 1, new Predicate<CombatEntity>(this.ExcludeClause), CombatState.Invalid, null);
				List<CombatEntity> activeEnemies = CombatController.GetInstance().GetActiveEnemies(CombatAlliance.None);
				foreach (CombatEntity current in activeEnemies)
				{
					if (current.IsWithinRangeFromMyCenter(base.transform.position, this.m_radius) && current.CanReactToGrenade)
					{
						current.ProcessEvent(new CombatEventBombSpotted(new CombatStateEscapeParams(base.transform.position, FGRandom.GetRandomFloat(cMinRunawayTime, cMaxRunawayTime), 0f)));
					}
				}
			}
		}
	}
	
	public void SetDamage(int dmg, float radius, float lingerTime, float tickPeriod, float delay, CombatEntity damager)
	{
		this.m_damage = dmg;
		this.m_radius = radius;
		// The delay is added so dissipation counts from the same start as the ticks: linger 5 with
		// delay 2 calls RemoveEffect after 7 s.
		this.m_lingerTime = lingerTime + delay;
		this.m_tickPeriod = tickPeriod;
		this.m_currentTime -= delay;
		this.m_damager = damager;
		if (this.m_currentTime < 0f)
		{
			ParticleSystem component = base.GetComponent<ParticleSystem>();
			component.Stop();
			component.Play();
			ParticleSystem[] componentsInChildren = base.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				ParticleSystem particleSystem = componentsInChildren[i];
				// Holds the child particles back until the delay ends. A delay of 2 leaves
				// m_currentTime at -2, so startDelay becomes 2.
				particleSystem.startDelay = -this.m_currentTime;
				particleSystem.Stop();
				particleSystem.Play();
			}
		}
		if (this.m_rangeFinder != null)
		{
			this.m_rangeFinder.Show = true;
			this.m_rangeFinder.Radius = radius;
			this.m_rangeFinder.Colour = App.Instance.GameDB.Combat.EnemyGrenadeRangeColour;
		}
	}
	
	public void SetRespawnableEntity(string name, CombatPath path, bool pathReversed, int enemyLevel, float respawnDelay)
	{
		this.m_respawnName = name;
		this.m_respawnPath = path;
		this.m_respawnPathReversed = pathReversed;
		this.m_respawnLevel = enemyLevel;
		this.m_respawnDelay = respawnDelay;
		// Enables the respawn visuals only once a respawnable entity is assigned.
		this.m_respawnableRoot.SetActive(true);
	}
	
	private bool ExcludeClause(CombatEntity entity)
	{
		return !entity.IsExplosive;
	}
	
	private void RemoveEffect()
	{
		this.m_dissipating = true;
		this.m_lingeringEffect.Trigger();
	}
	
	private void RespawnAndDie()
	{
		// Nothing is deployed unless SetRespawnableEntity stored a name; the object is destroyed
		// either way.
		if (this.m_respawnName != string.Empty)
		{
			CharacterData data = App.Instance.GameDB.QueryCharacterData(this.m_respawnName);
			CombatEntity combatEntity = CombatController.GetInstance().DeployEnemy(data, this.m_respawnPath, this.m_respawnLevel, this.m_respawnPathReversed, CombatState.Invalid);
			combatEntity.Controller.PlayAnimation("Grow");
			combatEntity.PlaySFX(ESFXEvent.Regrow);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
