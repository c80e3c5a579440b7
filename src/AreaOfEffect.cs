/*
 * Applies a lasting circular effect. Activate stores an AreaOfEffectData, shows a filled range
 * circle, runs a first Tick and starts the optional sound and visual, and Update then ticks once
 * per tickPeriod until duration runs out. Each Tick rebuilds the set of entities inside the
 * radius, strips the buffs from those that left since the last tick, damages those inside and adds
 * any buffs they lack. OnDestroy strips the buffs from entities still inside and releases the
 * sound and visual. Update reads m_data, so Activate must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AreaOfEffectData
{
	public CombatAlliance alliance;
	
	/// <summary>
	/// Entity types the area can touch unless the caller replaces the list.
	/// </summary>
	public List<CombatEntityType> m_affectedTypes = new List<CombatEntityType>
	{
		CombatEntityType.Animal,
		CombatEntityType.Cart,
		CombatEntityType.DestroyableObject,
		CombatEntityType.Human,
		CombatEntityType.Tower
	};
	
	/// <summary>
	/// When set, the area targets its own alliance instead of the other alliances.
	/// </summary>
	public bool applyEffectOnAlliance;
	public float areaRadius;
	public int damage;
	public string effectTickFx = string.Empty;
	public float tickPeriod;
	public float duration;
	public CombatEntityBuffData buff;
	public CombatEntityBuffData buff2;
	public SFXBankEntry m_sfx;
}

public class AreaOfEffect : MonoBehaviour
{
	private GameObject m_rangeFinder;
	private AreaOfEffectData m_data;
	private float m_time;
	private float m_tickTime;
	private string m_buffEffectId;
	private string m_buffEffectId2;
	/// <summary>
	/// Entities found inside on the last tick; they are compared with m_currentEntities to find who
	/// left.
	/// </summary>
	private List<CombatEntity> m_prevEntities = new List<CombatEntity>(30);
	private List<CombatEntity> m_currentEntities = new List<CombatEntity>(30);
	private AudioSource m_sfx;
	private CombatEffect m_vfx;
	
	public void Activate(AreaOfEffectData data, bool applyDamageOnStart)
	{
		this.m_time = 0f;
		this.m_tickTime = 0f;
		this.m_data = data;
		if (this.m_data.buff != null)
		{
			// The id is built only from the stat, so any two areas that buff the same stat share
			// one id.
			this.m_buffEffectId = "AoE" + this.m_data.buff.m_stat;
		}
		if (this.m_data.buff2 != null)
		{
			this.m_buffEffectId2 = "AoE" + this.m_data.buff2.m_stat;
		}
		this.m_rangeFinder = (UnityEngine.Object.Instantiate(CombatController.GetInstance().rangeFinderPrefab) as GameObject);
		this.m_rangeFinder.transform.parent = base.transform;
		this.m_rangeFinder.transform.localPosition = Vector3.zero;
		CombatRangeFinder component = this.m_rangeFinder.GetComponent<CombatRangeFinder>();
		component.Show = true;
		component.ShowFilled = true;
		component.Radius = this.m_data.areaRadius;
		// Ally areas use the friendly colour, and every other alliance uses the enemy colour.
		component.Colour = ((this.m_data.alliance != CombatAlliance.Ally) ? App.Instance.GameDB.Combat.EnemyGrenadeRangeColour : App.Instance.GameDB.Combat.FriendlyGrenadeRangeColour);
		// Buffs are applied here at once even when applyDamageOnStart is false; only the damage
		// waits for the next tick.
		this.Tick(applyDamageOnStart);
		if (this.m_data.m_sfx != null)
		{
			this.m_sfx = SFXPlayer.Instance.PlaySFX(this.m_data.m_sfx, base.transform.position, true);
		}
		if (this.m_data.effectTickFx != string.Empty)
		{
			this.m_vfx = CombatController.GetInstance().CreateEffect(this.m_data.effectTickFx, base.transform.position, null, false, 1f);
		}
	}
	
	private void OnDestroy()
	{
		// buff2 is removed here only when buff is also set.
		if (this.m_data.buff != null)
		{
			for (int i = 0; i < this.m_currentEntities.Count; i++)
			{
				if (this.m_currentEntities[i] != null && this.m_currentEntities[i].IsEnable)
				{
					this.m_currentEntities[i].EffectController.RemoveCombatEffect(this.m_buffEffectId);
					if (this.m_data.buff2 != null)
					{
						this.m_currentEntities[i].EffectController.RemoveCombatEffect(this.m_buffEffectId2);
					}
				}
			}
		}
		this.m_prevEntities.Clear();
		this.m_currentEntities.Clear();
		if (this.m_sfx != null)
		{
			SFXPlayer.Instance.FadeOutAudioAndDestroy(this.m_sfx, 1f);
		}
		if (this.m_vfx != null)
		{
			CombatController.GetInstance().DestroyEffect(this.m_vfx);
		}
		this.m_vfx = null;
	}
	
	private void Update()
	{
		this.m_time += App.Instance.GameTimer.GetDeltaTime();
		// A duration of zero or less keeps the area alive until something else destroys it.
		if (this.m_data.duration > 0f && this.m_time > this.m_data.duration)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			this.m_tickTime += App.Instance.GameTimer.GetDeltaTime();
			// At most one tick per frame, and the remainder carries over: period 0.5 with 0.7
			// accumulated ticks once and leaves 0.2.
			if (this.m_tickTime >= this.m_data.tickPeriod)
			{
				this.m_tickTime -= this.m_data.tickPeriod;
				this.Tick(true);
			}
		}
	}
	
	private void Tick(bool applyDamage)
	{
		this.m_currentEntities.Clear();
		List<CombatEntity> activeEnemies = CombatController.GetInstance().GetActiveEnemies(CombatAlliance.None);
		foreach (CombatEntity current in activeEnemies)
		{
			if (this.m_data.m_affectedTypes.Contains(current.EntityType) && current.IsDamageable())
			{
				// With alliance None the area hits everyone. With applyEffectOnAlliance it hits
				// only its own alliance, and among allies only player-controllable ones. Otherwise
				// it hits every other alliance, so an Enemy area without the flag hits Ally and
				// Neutral entities.
				if (this.m_data.alliance == CombatAlliance.None || (this.m_data.applyEffectOnAlliance && current.Alliance == this.m_data.alliance && (current.Alliance != CombatAlliance.Ally || current.IsPlayerControllable)) || (!this.m_data.applyEffectOnAlliance && current.Alliance != this.m_data.alliance))
				{
					float distanceExcludingMyRadius = current.GetDistanceExcludingMyRadius(base.transform.position);
					// The check is a strict less-than, so an entity whose measured distance equals
					// areaRadius stays outside.
					if (distanceExcludingMyRadius < this.m_data.areaRadius)
					{
						this.m_currentEntities.Add(current);
					}
				}
			}
		}
		// Only entities that left lose the buffs. Those still inside keep them, so their effect is
		// not recreated each tick.
		if (this.m_data.buff != null)
		{
			for (int i = 0; i < this.m_prevEntities.Count; i++)
			{
				if (this.m_prevEntities[i] != null && this.m_prevEntities[i].IsEnable)
				{
					if (!this.m_currentEntities.Contains(this.m_prevEntities[i]))
					{
						this.m_prevEntities[i].EffectController.RemoveCombatEffect(this.m_buffEffectId);
						if (this.m_data.buff2 != null)
						{
							this.m_prevEntities[i].EffectController.RemoveCombatEffect(this.m_buffEffectId2);
						}
					}
				}
			}
		}
		for (int j = 0; j < this.m_currentEntities.Count; j++)
		{
			CombatEntity combatEntity = this.m_currentEntities[j];
			// Damage is skipped when it is zero or negative, and InflictDamage is given no source.
			if (applyDamage && this.m_data.damage > 0)
			{
				combatEntity.InflictDamage(this.m_data.damage, null, false);
			}
			// The HasCombatEffect check keeps to one effect per id on each entity.
			if (this.m_data.buff != null && !combatEntity.EffectController.HasCombatEffect(this.m_buffEffectId))
			{
				combatEntity.EffectController.AddCombatEffect(new CombatEntityBuffEffect(this.m_buffEffectId, CombatEntityEffectActivateMode.OnCreate, combatEntity, this.m_data.buff));
			}
			if (this.m_data.buff2 != null && !combatEntity.EffectController.HasCombatEffect(this.m_buffEffectId2))
			{
				combatEntity.EffectController.AddCombatEffect(new CombatEntityBuffEffect(this.m_buffEffectId2, CombatEntityEffectActivateMode.OnCreate, combatEntity, this.m_data.buff2));
			}
		}
		// Snapshot kept for the next tick's comparison.
		this.m_prevEntities.Clear();
		this.m_prevEntities.AddRange(this.m_currentEntities);
	}
}
