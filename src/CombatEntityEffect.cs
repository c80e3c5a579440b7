/*
 * Defines timed combat effects on entities and the per-entity controller that stores, activates,
 * ticks and removes them. Effect data records carry a duration, a value and a tick period. Effects
 * wrap that data, remember an owner and a target, and expose activate, update and deactivate hooks
 * that the buff subclasses use to add and remove stat bonuses. The controller keys effects by id
 * in a hashtable: OnCreate effects activate on the owner as soon as they are added, while OnHit
 * effects wait until ProcessDamageBuff activates them on a hit target. UpdateEffects advances
 * active effects each frame and removes expired ones only after its enumeration ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Settings shared by every effect kind: a duration of zero or below means the effect never expires
/// on its own, and a tick period of zero or below disables ticks.
/// </summary>
public class CombatEntityEffectData
{
	public CombatEntityEffectType m_effectType;
	public float m_duration;
	public float m_value;
	public float m_tickPeriod;

	public CombatEntityEffectData (CombatEntityEffectType effectType, float duration, float value, float tickPeriod)
	{
		m_effectType = effectType;
		m_duration = duration;
		m_value = value;
		m_tickPeriod = tickPeriod;
	}
}
#region status
public class CombatEntityStatusData : CombatEntityEffectData
{		
	public CombatStatusEffectType m_type;

	/// <summary>
	/// Status effects never tick, because the tick period passed to the base is zero.
	/// </summary>
	public CombatEntityStatusData (CombatStatusEffectType type, float duration, float value) : base (CombatEntityEffectType.StatusEffect, duration, value, 0)
	{
		m_type = type;
	}
}
#endregion
#region buff
public class CombatEntityBuffData : CombatEntityEffectData
{
	public StatType m_stat;
	public bool m_tickOnCreate;
	public string m_targetParticleEffect = string.Empty;
		
	/// <summary>
	/// tickOnCreate only matters when tickPeriod is above zero; a null or empty particle name skips
	/// the attached particle.
	/// </summary>
	public CombatEntityBuffData (StatType stat, float duration, float value, float tickPeriod, bool tickOnCreate, string targetParticleEffect) : base (CombatEntityEffectType.Buff, duration, value, tickPeriod)
	{
		m_stat = stat;
		m_targetParticleEffect = targetParticleEffect;
		m_tickOnCreate = tickOnCreate;
	}
}
#endregion
#region combat entity effect
public class CombatEntityEffect
{	
	private string m_id = null;
		
	private CombatEntityEffectData m_data;
		
	private CombatEntityEffectActivateMode m_activateMode;

	/// <summary>
	/// Time accumulated since the last Activate or Reset, compared against the duration in Update.
	/// </summary>
	private float m_activeTime;
	/// <summary>
	/// Time carried toward the next tick; Update subtracts one period per tick, so any overshoot
	/// counts toward the following one.
	/// </summary>
	private float m_tickTime;
	
	private bool m_activated = false;
		
	/// <summary>
	/// The entity whose controller holds this effect; Deactivate clears it.
	/// </summary>
	protected CombatEntity m_owner = null;
	/// <summary>
	/// The entity Activate applies the effect to; the parameterless Activate uses the owner.
	/// </summary>
	protected CombatEntity m_target = null;

	public CombatEntityEffect (string id, CombatEntityEffectActivateMode activateMode, CombatEntity entity, CombatEntityEffectData effectData)
	{
		m_id = id;
		m_activateMode = activateMode;
		m_owner = entity;
		m_data = effectData;
	}
	
	public string Id
	{
		get
		{
			return m_id;
		}
	}

	public CombatEntityEffectActivateMode ActivateMode
	{
		get
		{
			return m_activateMode;
		}
	}

	public bool IsActivated 
	{ 
		get
		{
			return m_activated;
		}
	}
		
	/// <summary>
	/// True for zero or negative durations, which are the values Update never expires.
	/// </summary>
	public bool IsDurationInifinite
	{
		get
		{
			return m_data.m_duration <= 0;
		}
	}

	public float Value 
	{ 
		get
		{
			return m_data.m_value;
		}
	}
	
	public float Duration
	{
		get
		{
			return m_data.m_duration;
		}
	}

	public CombatEntityEffectData Data
	{
		get
		{
			return m_data;
		}
	}
	
	public void Activate ()
	{
		Activate(m_owner);
	}
		
	/// <summary>
	/// Activating an effect that is already active restarts its duration and runs OnActivated
	/// again; ProcessDamageBuff does this on every hit.
	/// </summary>
	public void Activate (CombatEntity target)
	{
		m_target = target;
		
		m_activated = true;
		
		m_activeTime = 0;
				
		OnActivated();
	}
	
	/// <summary>
	/// Restarts the duration without running OnActivated again; AddCombatEffect uses this when an
	/// effect with the same id is added a second time.
	/// </summary>
	public void Reset ()
	{
		m_activeTime = 0;
	}
	
	// Return false if needs to be removed
	public bool Update (float deltaTime)
	{
		// With a zero duration the timing is skipped, so the effect stays active and never ticks;
		// with a negative duration it accumulates time and ticks but never expires.
		if (IsActivated)
		{
			if (Mathf.Abs (Duration) > float.Epsilon)
			{
				m_activeTime += deltaTime;
						
				// check if reached duration
				if (Duration > 0 && m_activeTime >= Duration)
				{	
					// Passes false because UpdateEffects removes effects that return false itself,
					// once its enumeration has finished.
					Deactivate(false);
							
					return false;
				}
				else //process ticks
				{
					if (m_data.m_tickPeriod > 0)
					{
						m_tickTime += deltaTime;

						// Example: a tick period of 1 and frames of 0.6 give 0.6, then 1.2, which
						// ticks and leaves 0.2. At most one tick fires per call, so the extra time
						// from a long frame carries over to later frames.
						if (m_tickTime >= m_data.m_tickPeriod)
						{
							m_tickTime -= m_data.m_tickPeriod;
							
							OnTick();
						}
					}
				}
			}
					
			return true;
		}	
		
		// Inactive effects also report false, although UpdateEffects only calls Update on active
		// ones.
		return false;
	}
	
	/// <summary>
	/// Passing true also takes the effect out of the owner's controller; that controller's own
	/// removal passes false, so the two methods do not call each other in a loop.
	/// </summary>
	public void Deactivate (bool removeFromOwnerList)
	{
		m_activated = false;
		
		m_activeTime = 0;
				
		OnDeactivated();

		if (removeFromOwnerList)
		{
			m_owner.EffectController.RemoveCombatEffect(this);
		}
		
		// Cleared last, because the removal above goes through the owner.
		m_owner = null;
	}
	
	protected virtual void OnActivated()
	{
	}
	
	protected virtual void OnDeactivated()
	{
	}

	protected virtual void OnTick ()
	{
	}
}
#endregion
#region weaponBuff
public class WeaponBuffEffect : CombatEntityEffect
{
	/// <summary>
	/// Buff settings keyed by id; Hashtable.Add throws on a repeated id.
	/// </summary>
	private Hashtable m_buffs = new Hashtable();
	
	public WeaponBuffEffect (string id, CombatEntity entity, CombatEntityEffectData data) : 
		base (id, CombatEntityEffectActivateMode.OnHit, entity, data)
	{
	}

	public void AddBuffEffect (string id, CombatEntityBuffData data)
	{
		m_buffs.Add(id, data);
	}

	/// <summary>
	/// On each activation the target gets one new OnCreate buff effect per stored entry, owned by
	/// the target. The target's controller activates it at once, or only resets the timer if a buff
	/// with that id is already there.
	/// </summary>
	protected override void OnActivated()
	{
		base.OnActivated();
		
		IDictionaryEnumerator enumerate = m_buffs.GetEnumerator();		
		while(enumerate.MoveNext())
		{	
			m_target.EffectController.AddCombatEffect(new CombatEntityBuffEffect(enumerate.Key.ToString(), CombatEntityEffectActivateMode.OnCreate, m_target, enumerate.Value as CombatEntityBuffData));
		}
	}
	
	protected override void OnDeactivated()
	{
		base.OnDeactivated();
		
		// After this clear, later activations of the same instance add no buffs to targets.
		m_buffs.Clear();
	}
}
#endregion
#region buff
public class CombatEntityBuffEffect : CombatEntityEffect
{
	private CombatEffect m_buffFx = null;
	
	public CombatEntityBuffEffect (string id, CombatEntityEffectActivateMode activateMode, CombatEntity entity, CombatEntityBuffData effectData) : 
		base (id, activateMode, entity, effectData)
	{
	}

	public CombatEntityBuffData BuffData
	{
		get
		{
			return Data as CombatEntityBuffData;
		}
	}

	public StatType BuffType
	{
		get
		{
			return BuffData.m_stat;
		}
	}

	protected override void OnActivated()
	{
		// handle AttackTimer offset calculation in order to avoid the fast re-buff exploit
		if (BuffType == StatType.AttackSpeed)
		{
			// Example: an attack time of 2.0 before the bonus and 1.5 after it shifts the timer by
			// -0.5, so a timer at 0.3 becomes 0, with the clamp keeping it from going negative.
			float attackTimeBeforeBuff = m_target.GetAttackTime();
		
			m_target.CurrentData.AddStatBonus(BuffType, (float)Value);
			
			float attackTimeAfterBuff = m_target.GetAttackTime();
			
			m_target.AttackTimer = Mathf.Max(0, m_target.AttackTimer + (attackTimeAfterBuff - attackTimeBeforeBuff));
		}
		else
		{
			m_target.CurrentData.AddStatBonus(BuffType, (float)Value);
		}

		string particleFxName = ((Data as CombatEntityBuffData).m_targetParticleEffect);
		if (!string.IsNullOrEmpty(particleFxName))
		{
			// The particle is attached through the owner, which is also the target when
			// WeaponBuffEffect creates the buff.
			m_buffFx = m_owner.CreateParticleOnCharacterAttach(particleFxName);
		}

		// An immediate tick on creation; later ticks come from Update.
		if (BuffData.m_tickPeriod > 0 && BuffData.m_tickOnCreate)
		{
			OnTick();
		}

		base.OnActivated();
	}
	
	protected override void OnDeactivated()
	{
		// Removes the same value that OnActivated added, so both calls read the same data.
		m_target.CurrentData.RemoveStatBonus(BuffType, (float)Value);
		
		if (m_buffFx != null)
		{
			CombatController.GetInstance().DestroyEffect(m_buffFx);
			m_buffFx = null;
		}

		base.OnDeactivated();
	}

	protected override void OnTick ()
	{
		base.OnTick ();

		// Ticks only apply while the owner passes the combat check, and they go through the
		// owner's controller, which reads the owner's stat value rather than this buff's value
		// alone.
		if (CombatEntity.IsEnableForCombat(m_owner))
		{
			m_owner.EffectController.ApplyEffectOverTime(BuffType);
		}
	}
}
#endregion
#region status
/// <summary>
/// The cast in Type holds because the constructor only accepts status data.
/// </summary>
public class CombatEntityStatusEffect : CombatEntityEffect
{	
	public CombatEntityStatusEffect (string id, CombatEntityEffectActivateMode activateMode, CombatEntity entity, CombatEntityStatusData effectData) : 
		base (id, activateMode, entity, effectData)
	{
	}
	
	public CombatStatusEffectType Type
	{
		get
		{
			return (Data as CombatEntityStatusData).m_type;
		}
	}	
}
#endregion
#region manager
/// <summary>
/// Per-entity store of effects keyed by id; it holds at most one effect per id at a time.
/// </summary>
public class CombatEntityEffectController : MonoBehaviour
{
	[SerializeField]
	private CombatEntity m_entity;
	
	//effects
	private Hashtable m_combatEffects = new Hashtable(10);
	
	/// <summary>
	/// Effects that expired during UpdateEffects wait here, because a hashtable cannot be changed
	/// while its values are being enumerated; the list is reused across frames.
	/// </summary>
	private List<CombatEntityEffect> m_effectsToRemove = new List<CombatEntityEffect>(5);

	public void RemoveCombatEffect (CombatEntityEffect effect)
	{
		RemoveCombatEffect(effect.Id);
	}
	
	/// <summary>
	/// Unknown ids are ignored. An active effect is first deactivated with false, so its bonuses
	/// are removed without Deactivate calling back into this method.
	/// </summary>
	public void RemoveCombatEffect (string effectId)
	{
		if (m_combatEffects.ContainsKey(effectId))
		{
			if ((m_combatEffects[effectId] as CombatEntityEffect).IsActivated)
			{
				(m_combatEffects[effectId] as CombatEntityEffect).Deactivate(false);
			}
			
			m_combatEffects.Remove(effectId);
		}
	}

	public bool HasCombatEffect (string id)
	{
		return m_combatEffects.ContainsKey(id);
	}

	/// <summary>
	/// A repeated id resets the stored effect's timer and discards the new instance.
	/// </summary>
	public void AddCombatEffect (CombatEntityEffect effect)
	{
		if (m_combatEffects.ContainsKey(effect.Id))
		{
			(m_combatEffects[effect.Id] as CombatEntityEffect).Reset();
		}
		else
		{
			m_combatEffects.Add(effect.Id, effect);
			
			// Effects in other modes stay inactive until ProcessDamageBuff activates them.
			if (effect.ActivateMode == CombatEntityEffectActivateMode.OnCreate)
			{
				effect.Activate();
			}
		}
	}

	/// <summary>
	/// Returns the first match in hashtable order, which is not fixed, or null when nothing
	/// matches.
	/// </summary>
	public CombatEntityStatusEffect GetStatusEffect (CombatStatusEffectType type)
	{
		foreach(object value in m_combatEffects.Values)
		{
			CombatEntityStatusEffect combatEffect = value as CombatEntityStatusEffect;
			
			if (combatEffect != null && combatEffect.Type == type)
			{
				return combatEffect;
			}		
		}

		return null;
	}

	public bool HasStatusEffect (CombatStatusEffectType type)
	{		
		IDictionaryEnumerator enumerate = m_combatEffects.GetEnumerator();
			
		while(enumerate.MoveNext())
		{
			CombatEntityStatusEffect statusEffect = enumerate.Value as CombatEntityStatusEffect;
			if (statusEffect != null)
			{
				if (statusEffect.Type == type)
				{
					return true;
				}		
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Only HPRegen is handled; other stat types do nothing.
	/// </summary>
	public void ApplyEffectOverTime (StatType statType)
	{
		switch(statType)
		{
			case StatType.HPRegen:
			{
				// Reads the entity's current stat value, not the value of the buff that ticked.
				float hpRegen = m_entity.CurrentData.GetStat(statType);
				
				// if negative value, this is considered as a poison debuff
				if (hpRegen < 0)
				{
					// The cast truncates, so a regen of -5.7 deals 5 damage.
					m_entity.InflictDamage((int)-hpRegen, null, false);
				}
				else if (hpRegen > 0)
				{
					// Positive regen is a fraction of max health, capped by the missing health: a
					// max of 200 at 0.05 gives 10, but with only 4 missing, 4 is restored.
					int healthToBeRestored = (int)Mathf.Min(m_entity.CurrentData.MaxHealth * hpRegen, m_entity.CurrentData.MaxHealth - m_entity.CurrentData.CurrentHealth);
					
					if (healthToBeRestored > 0)
					{
						m_entity.HealAmount(healthToBeRestored);
					}
				}

				break;
			}
		}
	}

	/// <summary>
	/// Uses the game timer's delta; inactive effects, such as OnHit ones that have not hit yet,
	/// keep their time unchanged.
	/// </summary>
	public void UpdateEffects ()
	{
		foreach(CombatEntityEffect effect in m_combatEffects.Values)
		{
			if (effect.IsActivated)
			{
				if (!effect.Update(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()))
				{
					m_effectsToRemove.Add(effect);
				}
			}
		}
		
		// remove effects
		for(int i = 0; m_effectsToRemove != null && i < m_effectsToRemove.Count; i ++)
		{
			// Update has already deactivated these effects, so removal only drops them from the
			// table.
			RemoveCombatEffect(m_effectsToRemove[i]);
		}
		if (m_effectsToRemove.Count > 0)
		{
			m_effectsToRemove.Clear();
		}
	}

	/// <summary>
	/// Every stored effect is deactivated, which removes buff stat bonuses, and then the table is
	/// emptied.
	/// </summary>
	public void DisableForCombat()
	{
		IDictionaryEnumerator enumerate = m_combatEffects.GetEnumerator();
		
		while(enumerate.MoveNext())
		{
			var effect = enumerate.Value as CombatEntityEffect;
			effect.Deactivate(false);
		}

		m_combatEffects.Clear();
	}

	/// <summary>
	/// Called with the entity that was hit: each OnHit effect is activated on it, which restarts
	/// that effect's duration.
	/// </summary>
	public void ProcessDamageBuff(CombatEntity target)
	{
		IDictionaryEnumerator enumerate = m_combatEffects.GetEnumerator();
		
		while(enumerate.MoveNext())
		{
			var intrinsic = enumerate.Value as CombatEntityEffect;
			if (intrinsic.ActivateMode == CombatEntityEffectActivateMode.OnHit)
			{
				intrinsic.Activate(target);
			}
		}
	}
}
#endregion
