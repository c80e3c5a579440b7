/*
 * Tracks one combat entity's special power through a charge, use and finish cycle. Update, called
 * each frame, adds charge points while CHARGING and, once ready, checks whether the current target
 * is in activation range. Activate then applies buffs and particles to the affected entities, runs
 * a branch chosen by the description's power name, registers with the CombatController and
 * switches to DISCHARGING. Every discharging power is deactivated once its duration has passed and
 * the owner has no UseSpecial state stacked; Charge, Blink and Throw are also ended by Update,
 * which then calls the finish callback. Deactivate undoes buffs, effects, aggro and disguises, and
 * Reset or ForceReady return the power to CHARGING.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SpecialPower
{
	/// <summary>
	/// Raised at the end of Activate with the owner and this power, only by branches that reach the
	/// final return true; Blink, Charge and Throw return early and never raise it.
	/// </summary>
	public static Action<CombatEntity, SpecialPower>	OnSpecialPowerActivated; 
	
	private CombatEntity			m_owner;
	/// <summary>
	/// CHARGING until Activate, DISCHARGING while in use, FINISHED after Deactivate until Reset or
	/// ForceReady.
	/// </summary>
	private PowerState				m_state;
	/// <summary>
	/// Compared with pointsNeeded by IsReady; it is not capped, so it can grow past pointsNeeded
	/// while charging.
	/// </summary>
	private float					m_pointsAccumulated;
	private PowerDescription		m_description;
	/// <summary>
	/// Particle effects created per affected entity in Activate, destroyed and cleared by
	/// Deactivate.
	/// </summary>
	private List<CombatEffect>		m_effects = new List<CombatEffect>();
	private float					m_timeInUse;
	private float					m_tick;
	private	AudioSource				m_activeSFX;
	/// <summary>
	/// Entities the power applies to; filled in Activate, read by Deactivate to undo CloakMode
	/// disguises, and cleared only by Reset.
	/// </summary>
	private	List<CombatEntity>		m_affected = new List<CombatEntity>( 15 );
	/// <summary>
	/// Owner position at activation; Blink warps the owner back here when it ends.
	/// </summary>
	private	Vector3					m_initEntityPos;
	/// <summary>
	/// Invoked by Update only when Charge, Blink or Throw ends.
	/// </summary>
	private Action					m_onPowerFinished;
	/// <summary>
	/// Blink attacks made so far, compared with the numAttacks parameter.
	/// </summary>
	private	int						m_numAttacks;
	/// <summary>
	/// Enemies forced to attack the owner by BerserkerMode; their targets are unlocked in
	/// Deactivate.
	/// </summary>
	private List<CombatEntity>		m_aggroedEnemy = new List<CombatEntity>( 15 );
	/// <summary>
	/// Buffs added by Activate, removed by Deactivate when removeBuffOnFinish is set.
	/// </summary>
	private List<CombatEntityEffect>	m_buffList	= new List<CombatEntityEffect>( 20 );
	private MissileLogic			m_missileThrown;
	/// <summary>
	/// Result of the last range and sight check in Update; IsActivable reads it only when
	/// rangeActivation is non-zero.
	/// </summary>
	private bool					m_isActivable;

	public SpecialPower( PowerDescription desc, CombatEntity owner )
	{
        m_owner = owner;
		m_state = PowerState.CHARGING;
		m_description = desc;
		m_pointsAccumulated = 0f;
		
		// In the level launcher with infinite special enabled the power starts fully charged, so
		// IsReady is true from the first frame; Reset does the same.
		if( MonoSingleton<App>.Instance.InLevelLauncher && MonoSingleton<App>.Instance.LevelLauncherData.m_infiniteSpecial )
		{
			m_pointsAccumulated = desc.pointsNeeded;
		}
		
	}

	public bool IsForMoving
	{
		get { return m_description.overrideMovementAni != string.Empty; }
	}
	
	public PowerDescription Data { get { return m_description; } }
	public CombatEntity		Owner { get { return m_owner; } }

	/// <summary>
	/// The range finder shows only while the power sits charged and unused, and only for the
	/// ShowOnUs mode.
	/// </summary>
	public bool ShouldShowRangeFinder { get { return !IsActive && IsReady && m_description.showRangeMode == ShowRangeMode.ShowOnUs; } }
	
	~SpecialPower()
	{
		// Drops the owner reference and empties the lists when the garbage collector finalizes
		// this object.
		m_owner = null;
		m_affected.Clear();
		m_aggroedEnemy.Clear();
		m_effects.Clear();
	}

	public bool Activate( Action onPowerFinished )
	{
		
		// Per-activation state is cleared here; m_affected is cleared only by Reset, so entities
		// are appended to whatever it already holds.
		m_buffList.Clear();
		m_numAttacks = 0;
		m_onPowerFinished = onPowerFinished;
		// Saved so Blink can warp the owner back when it ends.
		m_initEntityPos = m_owner.transform.position;
        // Registered as active with the controller; Deactivate removes it.
        CombatController.GetInstance().AddActivePower(this);
		m_state = PowerState.DISCHARGING;
		m_timeInUse = 0;
		// Use sound attached to the owner; Deactivate stops it and destroys its object.
		m_activeSFX = m_owner.AttachSFX( ESFXEvent.SpecialUsing, false );
		
		// Any other effectGroup value adds nobody, so only the power-specific branch below acts.
		switch( m_description.effectGroup )
		{
			case PowerEffectType.FriendlyGroup:
				{
					// The effect applies to the whole group
					m_affected.AddRange( m_owner.CombatGroup.GetMembers() );
				}
				break;
				
			case PowerEffectType.JustLauncher:
				{
					m_affected.Add( m_owner );
				}
				break;
				
			case PowerEffectType.FriendlyRange:
				{
					var entities = CombatController.GetInstance().GetActiveEntities( CombatAlliance.Ally );
					// The radius is scaled by the owner's range research modifier, e.g.
					// rangeEffect 5 with modifier 1.2 gives 6; only player-controllable allies
					// within it are added.
					float researchedRange = m_owner.CurrentData.ResearchModifier( EResearchStats.range ) * m_description.rangeEffect;
					foreach( var entity in entities )
					{
						if( entity.IsPlayerControllable && entity.IsWithinRangeFromMyCenter( m_owner, researchedRange ) )
						{
							m_affected.Add( entity );
						}
					}
				}
				break;
		}
		
		// Apply Effects
		StatType weaponBuffType = m_description.GetEnumParam<StatType>( "weaponBuff", StatType.Invalid );
		// Each affected entity gets up to two stat buffs, a particle effect and a weapon buff;
		// every buff goes into m_buffList so Deactivate can remove it.
		foreach( var entity in m_affected )
		{
			if( m_description.statType1 != StatType.Invalid )
			{
				// The buff id is the power name followed by the stat type name; duration and
				// percentage come from the description.
				var buffEffect = new CombatEntityBuffEffect( m_description.powerName + m_description.statType1.ToString(), CombatEntityEffectActivateMode.OnCreate, entity, 
				                                             new CombatEntityBuffData( m_description.statType1, m_description.duration, m_description.percentageChange1, 0, false, string.Empty) );
				entity.EffectController.AddCombatEffect( buffEffect );
				m_buffList.Add( buffEffect );
				
			}
			
			if( m_description.statType2 != StatType.Invalid )
			{
				var buffEffect = new CombatEntityBuffEffect( m_description.powerName + m_description.statType2.ToString(), CombatEntityEffectActivateMode.OnCreate, entity, 
				                                             new CombatEntityBuffData( m_description.statType2, m_description.duration, m_description.percentageChange2, 0, false, string.Empty) );
				entity.EffectController.AddCombatEffect( buffEffect );
				m_buffList.Add( buffEffect );
			}
			
			if( m_description.particleEffect != string.Empty )
			{
				var particleEffect = CombatController.GetInstance().CreateEffect( m_description.particleEffect, entity.transform.position, entity.gameObject, true );
				// Kept so Deactivate can destroy it.
				m_effects.Add( particleEffect );
			}
			
			if( weaponBuffType != StatType.Invalid )
			{
				var weaponEffect = new WeaponBuffEffect(m_description.powerName + "weapon", entity, new CombatEntityEffectData( CombatEntityEffectType.Weapon, m_description.duration, 0, 0) );
				// The weapon effect lasts the power's duration and wraps one or two inner buffs
				// timed by weaponBuffDuration; only the first carries a target particle.
				weaponEffect.AddBuffEffect( weaponEffect.Id + weaponBuffType.ToString(), new CombatEntityBuffData( weaponBuffType, m_description.GetParam<float>("weaponBuffDuration"), m_description.GetParam<float>("weaponBuffValue"), 0, false, m_description.GetParam<string>("buffTargetParticle") ) ); 
				StatType weaponBuff2 = m_description.GetEnumParam<StatType>( "weaponBuff2", StatType.Invalid );
				if( weaponBuff2 != StatType.Invalid )
				{
					weaponEffect.AddBuffEffect( weaponEffect.Id + weaponBuff2.ToString(), new CombatEntityBuffData( weaponBuff2, m_description.GetParam<float>("weaponBuffDuration"), m_description.GetParam<float>("weaponBuffValue2"), 0, false, string.Empty ) ); 
				}
				
				entity.EffectController.AddCombatEffect( weaponEffect );
				m_buffList.Add( weaponEffect );
			}
			
			// Special For ArrowRain
			if( m_description.powerName == "ArrowRain" && entity != Owner )
			{
				// Every affected entity except the owner plays the power's animation for its
				// duration.
				entity.Push( CombatState.Animation, new CombatEvent( CombatEventType.Params, m_description.aniToPlay, m_description.duration ) );

			}
		}
		
		// Second check, activate the normal action
		if( m_description.powerName == "FeedEveryone" )
		{
			// Built in the same order as m_affected, so the index passed to the heal callback maps
			// back to the combat entity.
			List<Character> feedCharacters = new List<Character>();
			for( int i=0; i < m_affected.Count; i++ )
			{
				feedCharacters.Add( m_affected[ i ].TreeCharacter );
			}

			float foodCostMultiplier = m_description.GetParam<float>("foodCostMultiplier");
			float maxHealPercentage = m_description.GetParam<float>("maxHealPercentage");
			// The food budget is the player's food divided by foodCostMultiplier, e.g. 1000 food
			// with multiplier 2 gives 500.
			int foodToConsume = Mathf.RoundToInt( MonoSingleton<App>.Instance.LRPlayer.Currencies.Food / foodCostMultiplier);

			// The returned figure is scaled back by the multiplier below; the callback gets an
			// index into feedCharacters and the amount healed.
			foodToConsume = MonoSingleton<App>.Instance.CharacterManager.HealCharacters( feedCharacters, foodToConsume, maxHealPercentage, 
				delegate(int index, int healed) 
				{
					CombatEntity entity = m_affected[ index ];
					if( healed != 0 )
					{
						entity.Controller.StartHealthChangeEffect( healed, false, false );
					}
					// Only idle entities turn north and play the eating animation, so busy
					// entities keep their current action.
					if( entity.CurrentState == CombatState.Idle )
					{
						entity.Controller.OverrideDirection( OscarDirection.N );
						entity.Push( CombatState.Animation, new CombatEvent( CombatEventType.Params, "Eat" ) );
					}
				} 
			);
				
			// Scaled back to food and capped at current stock, e.g. 300 returned with multiplier 2
			// gives 600, kept if the player holds at least 600; that amount is recorded as healing
			// and spent.
			foodToConsume = Mathf.Min( (int)MonoSingleton<App>.Instance.LRPlayer.Currencies.Food, Mathf.RoundToInt( foodToConsume * foodCostMultiplier ) );
			CombatController.GetInstance().CombatStats.UpdateStat( CombatStatType.HEALING, foodToConsume);
			MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency(	Currencies.Type.Food,
			(int)foodToConsume,
			Currencies.ExpenditureContext.FeedSpecialPower,
			m_description.SwrveID,m_owner.CurrentData.Level);
                 
		}
		else if( m_description.powerName == "BerserkerMode" )
		{
			var enemies = CombatController.GetInstance().GetActiveEnemies( m_owner.Alliance );

            foreach ( var enemy in enemies )
			{
				// Only enabled, non-neutral, aggressive enemies with no active power and within
				// rangeEffect, measured without radii, are affected.
				if( enemy.IsEnable && !enemy.IsNeutralObject && enemy.IsAggressive && enemy.ActivePower == null && enemy.IsWithinRangeExcludingRadiuses( m_owner, m_description.rangeEffect ) )
				{
					// Forces an attack on the owner; the enemy is remembered so Deactivate can
					// unlock its target.
					enemy.ProcessEvent( new CombatEventAttackOrder( m_owner, true, true ) ); 
					m_aggroedEnemy.Add( enemy );
				}
			}
		}
		else if( m_description.powerName == "CloakMode" )
		{
			// One random choice per activation gives the whole group the same disguise, leaves or
			// wood.
			bool blackCloak = FGRandom.GetRandomBool();
			for( int i=0; i<m_affected.Count; i++ )
			{
				var affected = m_affected[ i ];
				affected.StopNavigation();
				affected.Controller.OverrideDirection( OscarDirection.S );
				
				affected.PushOnDefaultOrSwapState( CombatState.Animation, new CombatEvent( CombatEventType.Params, blackCloak ? "StartHidingLeaves" : "StartHidingWood", 1 ) );
				var animatable = affected.Controller as OscarCharacterController;
				animatable.ActivateDisguise( blackCloak ? DisguiseType.LEAVES : DisguiseType.Wood );
				affected.IsInvisible = true;
				
				affected.ClearKnownAndPeopleWhoKnowMe( false );
			}
			
			var enemies = CombatController.GetInstance().GetActiveEnemies( m_owner.Alliance );
			for( int i = 0; i < enemies.Count; i++ )
			{
			// Look for the target of this enemies
				var enemy = enemies[i];
				// Enemies targeting anyone in the owner's group forget every member of that group,
				// not just their current target.
				if( enemy.CurrentTarget != null && enemy.CurrentTarget.CombatGroup == m_owner.CombatGroup )
				{
					enemy.ForgetEnemies( m_owner.CombatGroup.GetMembers() );
				}
			}
			
		}
		else if( m_description.powerName == "Gust" || m_description.powerName == "Sheriff_Gust" )
		{
            // Sara's Gust (and Sheriff's) Happens Here
            CombatController.GetInstance().RepulseAndDazeEntities( m_owner.Alliance, m_owner, m_description.rangeEffect, m_owner.transform.position,
			                                                      m_owner.CurrentData.ClassData.range/2.0f, true, CombatState.Dazed, new CombatStateDazedParams( m_description.GetParam<float>("dazeTime"), m_description.powerName ), 
			                                                      (int)SurfaceLayer.Arena );

        }
		else if( m_description.powerName == "FlashBomb" )
		{
			// Copies the primary weapon's look and sound and aims at the current target's
			// position, so a current target is required.
			MissileData missileData = new MissileData();
			
			// Copy the data from weapon
			missileData.spriteIndex = m_owner.PrimaryWeapon.atlasIndex;
			missileData.m_animBase = m_owner.PrimaryWeapon.animationBase;
			missileData.soundBank = m_owner.PrimaryWeapon.soundBank;
			missileData.damage = m_owner.CalculateDamage( m_owner.CurrentTarget, false);
			// A non-zero rangeEffect wins; otherwise the weapon radius times the research modifier
			// is used, e.g. 2 × 1.5 = 3.
			missileData.damageRadius = m_description.rangeEffect != 0 ? m_description.rangeEffect : m_owner.PrimaryWeapon.damageRadius * m_owner.CurrentData.ResearchModifier( EResearchStats.damageRadius );
			missileData.targetPos = m_owner.CurrentTarget.transform.position;
			
			missileData.flyingCurve = MonoSingleton<App>.Instance.GameDB.Combat.GrenadeCurve;
			missileData.attachParticleEffect = m_description.AttachParticleEffect;
			missileData.delayBeforeExplode = m_description.GetParam<float>("explodeDelay");
			missileData.hitParticleEffect = m_description.GetParam<string>("explodeFx");
			missileData.launchSfx = ESFXEvent.MissileFuse;
			missileData.launchSfxLoop = true;
			// Entities hit are repulsed and enter Dazed for dazeTime.
			missileData.m_nextStateOnHit = CombatState.Dazed;
			missileData.m_nextStateParams = new CombatStateDazedParams( m_description.GetParam<float>("dazeTime"), m_description.powerName );
			missileData.repulseEnemiesOnHit = true;
			missileData.damageSurfaceLayer = (int)SurfaceLayer.Arena;
			
			m_owner.LaunchMissile( missileData );
		}
		else if( m_description.powerName == "ClusterBomb" )
		{
			MissileData missileData = new MissileData();
			
			// Copy the data from weapon
			missileData.spriteIndex = m_owner.PrimaryWeapon.atlasIndex;
			missileData.m_animBase = m_owner.PrimaryWeapon.animationBase;
			missileData.soundBank = m_owner.PrimaryWeapon.soundBank;
			missileData.damage = m_owner.CalculateDamage( m_owner.CurrentTarget, false);
			missileData.damageRadius = m_description.rangeEffect != 0 ? m_description.rangeEffect : m_owner.PrimaryWeapon.damageRadius * m_owner.CurrentData.ResearchModifier( EResearchStats.damageRadius );
			missileData.targetPos = m_owner.CurrentTarget.transform.position;
			
			missileData.flyingCurve = MonoSingleton<App>.Instance.GameDB.Combat.GrenadeCurve;
			missileData.attachParticleEffect = m_description.AttachParticleEffect;
			missileData.delayBeforeExplode = m_description.GetParam<float>("explodeDelay");
			missileData.hitParticleEffect = m_description.GetParam<string>("explodeFx");
			missileData.launchSfx = ESFXEvent.MissileFuse;
			missileData.launchSfxLoop = true;
			
			// Same launch as FlashBomb without daze or repulse; the missile splits into subBombs
			// sub-missiles.
			missileData.subMissiles = m_description.GetParam<int>("subBombs");			
			
			m_owner.LaunchMissile( missileData );
		}
		else if( m_description.powerName == "SmokeBomb" || m_description.powerName == "Sheriff_SmokeBomb" )
		{
			MissileData missileData = new MissileData();
			
			// Copy the data from weapon
			missileData.spriteIndex = m_owner.PrimaryWeapon.atlasIndex;
			missileData.m_animBase = m_owner.PrimaryWeapon.animationBase;
			missileData.soundBank = m_owner.PrimaryWeapon.soundBank;
			missileData.damage = m_owner.CalculateDamage( m_owner.CurrentTarget, false);
			missileData.damageRadius = m_description.rangeEffect != 0 ? m_description.rangeEffect : m_owner.PrimaryWeapon.damageRadius * m_owner.CurrentData.ResearchModifier( EResearchStats.damageRadius );
			missileData.targetPos = m_owner.CurrentTarget.transform.position;
			

			missileData.flyingCurve = MonoSingleton<App>.Instance.GameDB.Combat.GrenadeCurve;
			missileData.attachParticleEffect = m_description.AttachParticleEffect;
			missileData.delayBeforeExplode = m_description.GetParam<float>("explodeDelay");
			missileData.hitParticleEffect = m_description.GetParam<string>("explodeFx");
			missileData.launchSfx = ESFXEvent.MissileFuse;
			missileData.launchSfxLoop = true;
			// No repulse; its lasting effect comes from the attached area of effect.
			missileData.repulseEnemiesOnHit = false; 
			
			// AoE Data
			AreaOfEffectData aoeData = new AreaOfEffectData();
			aoeData.m_sfx = m_owner.GetSFX( ESFXEvent.SpecialMoveAoE );
			aoeData.alliance = m_owner.Alliance;
			aoeData.m_affectedTypes = new System.Collections.Generic.List<CombatEntityType>() { CombatEntityType.Human, CombatEntityType.Animal };
			// The area matches the missile's damage radius.
			aoeData.areaRadius = missileData.damageRadius; 
			// Truncated to an int, e.g. Damage stat 40 with multiplier 0.25 gives 10.
			aoeData.damage = (int)(m_owner.CurrentData.GetStat( StatType.Damage ) * m_description.GetParam<float>("aoeDamageMultplier"));
			aoeData.tickPeriod = m_description.GetParam<float>("aoePeriod");
			aoeData.duration = m_description.GetParam<float>("aoeDuration");
			aoeData.buff = new CombatEntityBuffData( m_description.GetEnumParam<StatType>( "buff", StatType.Invalid ), m_description.GetParam<float>("buffDuration"), 
			                                        m_description.GetParam<float>("buffValue"), aoeData.tickPeriod, false, string.Empty);

			StatType buff2 = m_description.GetEnumParam<StatType>( "buff2", StatType.Invalid );
			if( buff2 != StatType.Invalid)
			{
				// The second buff is added only when the buff2 parameter is set.
				aoeData.buff2 = new CombatEntityBuffData( buff2, m_description.GetParam<float>("buffDuration"), 
			                                         m_description.GetParam<float>("buffValue2"), aoeData.tickPeriod, false, string.Empty);
			}
			
			missileData.aoeData = aoeData;
			
			m_owner.LaunchMissile( missileData );
		}
		else if( m_description.powerName == "Blink" )
		{
			var curTarget = m_owner.CurrentTarget.transform.position;
			m_owner.IsInvisible = true;
			m_owner.ClearKnownAndPeopleWhoKnowMe( true );
			// Warps to a point offset from the target against its facing direction by the owner's
			// attack range, e.g. target at (10,0,0) facing +x with range 2 puts the owner at
			// (8,0,0).
			m_owner.MovementController.Warp( curTarget - m_owner.CurrentTarget.Controller.GetDirectionVector().normalized * m_owner.GetAttackRange( m_owner.CurrentTarget ) );
			m_owner.Controller.LookAt( m_owner.CurrentTarget.transform.position );
		
			// Returns false and skips OnSpecialPowerActivated; the attack loop and return trip run
			// in Update.
			return false;
		}
		else if( m_description.powerName == "Charge" )
		{
			// Runs toward the target's position at raised movement priority; Update makes the hit
			// and sets priority back to 0.
			m_owner.SetDestination( m_owner.CurrentTarget.transform.position );
			m_owner.Controller.PlayAnimation( "Run" );
			m_owner.MovementController.Priority = 1;
			return false;
		}
		else if( m_description.powerName == "Throw" )
		{
			MissileData missileData = new MissileData();
			
			// Copy the data from weapon
			missileData.spriteIndex = m_owner.PrimaryWeapon.atlasIndex;
			missileData.soundBank = m_owner.PrimaryWeapon.soundBank;
			missileData.damage = m_owner.CalculateDamage( m_owner.CurrentTarget, false);
			missileData.damageRadius = m_description.rangeEffect != 0 ? m_description.rangeEffect : m_owner.PrimaryWeapon.damageRadius * m_owner.CurrentData.ResearchModifier( EResearchStats.damageRadius );

            missileData.target = m_owner.CurrentTarget;
			
			missileData.attachParticleEffect = m_description.AttachParticleEffect;
			missileData.delayBeforeExplode = 0;
			missileData.hitParticleEffect = m_description.GetParam<string>("explodeFx");
			
			missileData.target = m_owner.CurrentTarget;
			missileData.hitTarget = true;
			missileData.rotateSpeed = 400;
			// The missile homes on the target and returns to the owner; Update waits until it is
			// inactive before showing the weapon again and finishing.
			missileData.throwBackToShooter = true;
			missileData.repulseEnemiesOnHit = false;
			missileData.damageSurfaceLayer = (int)SurfaceLayer.Arena;
            
            m_missileThrown = m_owner.LaunchMissile( missileData );
			
		
			// The weapon is hidden while it is in flight.
			m_owner.Controller.ShowBodyPart( BodyPart.PrimaryWeapon, false);
			return false;
		}
		else if( m_description.powerName == "ArrowRain" )
		{
			AreaOfEffectData aoeData = new AreaOfEffectData();
			aoeData.alliance = m_owner.Alliance;
			aoeData.m_sfx = m_owner.GetSFX( ESFXEvent.SpecialMoveAoE );
			aoeData.areaRadius = m_description.GetParam<float>("aoeRadius");
			aoeData.damage = (int)(m_owner.CurrentData.GetStat( StatType.Damage ) * m_description.GetParam<float>("aoeDamageMultplier"));
			aoeData.tickPeriod = m_description.GetParam<float>("aoePeriod");
			aoeData.duration = m_description.GetParam<float>("aoeDuration");
			aoeData.effectTickFx = m_description.GetParam<string>("aoeFx");

			// Left unparented, so the area stays where the target stood at activation.
			GameObject aoeObj = new GameObject("aoe");
			aoeObj.transform.position = m_owner.CurrentTarget.transform.position;
			aoeObj.AddComponent<AreaOfEffect>().Activate( aoeData , true);
		}
		else if( m_description.powerName == "BubbleShield" )
		{
			AreaOfEffectData aoeData = new AreaOfEffectData();
			aoeData.alliance = m_owner.Alliance;
			aoeData.areaRadius = m_description.rangeEffect;
			aoeData.damage = 0;
			aoeData.tickPeriod = m_description.GetParam<float>("aoePeriod");
			aoeData.duration = m_description.duration;
			// Regen buff passed a duration of -1 and ticking at aoePeriod; applyEffectOnAlliance
			// directs it at the owner's side.
			aoeData.buff = new CombatEntityBuffData( StatType.HPRegen, -1, Data.GetParam<float>("hpRegen"), aoeData.tickPeriod, true, string.Empty);
			aoeData.applyEffectOnAlliance = true;
			
			StatType buff2 = m_description.GetEnumParam<StatType>( "buff2", StatType.Invalid );
			if( buff2 != StatType.Invalid)
			{
				aoeData.buff2 = new CombatEntityBuffData( buff2, m_description.GetParam<float>("buffDuration"), 
			                                         m_description.GetParam<float>("buffValue2"), aoeData.tickPeriod, false, string.Empty);
			}

			GameObject aoeObj = new GameObject("aoe");
			// Parented at the owner's local origin, so the shield follows the owner.
			aoeObj.transform.parent = m_owner.transform; 
			aoeObj.transform.localPosition = Vector3.zero;
			aoeObj.AddComponent<AreaOfEffect>().Activate( aoeData, true );
		}
		else if( m_description.powerName == "StunMine" )
		{
			MissileData missileData = new MissileData();
			
			// Copy the data from weapon
			missileData.m_animBase = m_description.GetParam<string>( "spriteAnim" );
            missileData.soundBank = "Sara";
            missileData.damage = m_owner.CalculateDamage( m_owner.CurrentTarget, false);
			missileData.damageRadius = m_description.rangeEffect != 0 ? m_description.rangeEffect : m_owner.PrimaryWeapon.damageRadius * m_owner.CurrentData.ResearchModifier( EResearchStats.damageRadius );
			missileData.m_nextStateOnHit = CombatState.Dazed;
			missileData.m_nextStateParams = new CombatStateDazedParams( m_description.GetParam<float>("dazeTime"), m_description.powerName );
			missileData.repulseEnemiesOnHit = true;
			// Placed with DropMissile rather than launched; it fires when a unit comes within
			// proximityTriggerRadius, dazing and repulsing on the ground layer.
			missileData.triggerDamageOnProximityUnit = true;
			missileData.launchSfx = ESFXEvent.MissileLanded;
			missileData.proximityTriggerRadius = m_description.GetParam<float>( "proximityTriggerRadius" );
			missileData.damageSurfaceLayer = (int)SurfaceLayer.Ground;
			missileData.showRangeFinder = true;
			missileData.forceSfxPlay = true;
			missileData.delayBeforeExplode = m_description.GetParam<float>("explodeDelay");
			m_owner.DropMissile( missileData );
		}

		if( OnSpecialPowerActivated != null ) 
            OnSpecialPowerActivated( m_owner, this );

        return true;
	}


	public void Update()
	{

		switch(m_state)
		{
		case PowerState.CHARGING:
			{
				// Hidden owners charge at their own rate; both are scaled by research, e.g. rate
				// 2, boost 1.5 and a 0.1 s frame add 0.3 points.
				float value = m_owner.IsInvisible ? m_description.pointsRegainHidingRate : m_description.pointsRegainRate;
				
                float boost = m_owner.CurrentData.ResearchModifier( EResearchStats.specialMoveChargeRate );
                value *= boost;

				// Ready state before this frame's gain, so the ready sound plays only on the
				// transition.
				bool prev = IsReady;
				m_pointsAccumulated += value * MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
				if( IsReady)
				{
					if( !prev )
					{
						MonoSingleton<SFXPlayer>.Instance.PlaySFX( ESFXEvent.SpecialReady );
					}

					// Checked only when rangeActivation is non-zero and a target exists; otherwise
					// m_isActivable keeps its last value.
					if( Mathf.Abs( m_description.rangeActivation ) > float.Epsilon && m_owner.CurrentTarget != null )
					{
						// A negative rangeActivation uses the owner's Range stat, e.g. -1 with
						// Range 4 tests a distance of at most 4.
						float rangeActivation = m_description.rangeActivation < 0 ? m_owner.CurrentData.GetStat( StatType.Range ) : m_description.rangeActivation;
    					bool inRange = m_owner.GetDistanceExcludingRadiuses( m_owner.CurrentTarget ) <= rangeActivation;  
						// Line of sight is tested only when the description requires the target in
						// sight.
						m_isActivable = inRange && ( !m_description.requireEnemyTargetInSight || m_owner.HasClearLOS(m_owner.CurrentTarget ) );
					}
				}
			}
			break;
		case PowerState.DISCHARGING:
			m_tick			+= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			m_timeInUse 	+= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();

			// The duration ends the power only once no UseSpecial state is stacked on the owner;
			// the branches below still run this frame.
			if( m_timeInUse >= m_description.duration && !m_owner.HasStateOnStack( CombatState.UseSpecial ) )
			{
				Deactivate();
			}

			if( m_description.powerName == "Charge" )
			{
				//Check the distance toward the enemy
				if( !CombatEntity.IsEnableForCombat(m_owner.CurrentTarget) )
				{
					m_owner.StopNavigation();
					m_owner.ChangeTarget( null );
					m_owner.MovementController.Priority = 0;
					
					//Keep the STATE STACK in order
					Deactivate();
					m_onPowerFinished();
				}
				else
				{
                    float curDis = m_owner.GetDistanceExcludingRadiuses(m_owner.CurrentTarget);
                    float stat = m_owner.CurrentData.GetStat(StatType.Range);
					// Under twice the Range stat the Charge animation starts; the hit happens on a
					// later frame while it plays, e.g. with Range 3 the clip switches at 5 and the
					// hit fires at 2.5.
					if( curDis < stat * 2 && !m_owner.Controller.IsPlaying("Charge") )
					{
						m_owner.Controller.StopAnimation();
						m_owner.Controller.PlayAnimation("Charge");
					}
					else if( curDis < stat )
					{
						// Stop the entity from movement
                        m_owner.StopNavigation();
						m_owner.Controller.StopAnimation();
						
						m_owner.PlaySFX( ESFXEvent.SpecialMoveAoE );
						
						// Full-circle (360) damage of the Damage stat within rangeEffect around
						// the owner, on the ground layer.
						CombatController.GetInstance().TriggerRadiusDamage( (int)m_owner.CurrentData.GetStat(StatType.Damage), m_description.rangeEffect, 360, m_owner.transform.position, 
						                                                   m_owner.Alliance, m_owner, m_description.AttachParticleEffect, false, (int)SurfaceLayer.Ground ); 
						m_owner.MovementController.Priority = 0;
						//Keep the STATE STACK in order
						Deactivate();
						m_onPowerFinished();
					}
				}
			}
			else if( m_description.powerName == "Blink" )
			{
				// Ends once the target is unfit for combat or the attack count reaches numAttacks,
				// but waits for the current animation to finish.
				if( !CombatEntity.IsEnableForCombat(m_owner.CurrentTarget) || m_numAttacks >= m_description.GetParam<int>( "numAttacks" ) )
				{
					// Come back to the initial position
					if( m_owner.Controller.HasAnimationFinished() )
					{
						CombatController.GetInstance().CreateEffect( m_description.particleEffect, m_owner.transform.position );
						
						m_owner.MovementController.Warp( m_initEntityPos );
						m_owner.ChangeTarget( null );
						Deactivate();
						// Restore invisibility here
						m_owner.IsInvisible = false;
						// The HUD is re-enabled on the way back, together with visibility.
						PlayerHUD.Instance.EnableHUD();
						m_onPowerFinished();
					}
				}
				else if( m_owner.Controller.HasAnimationFinished() )
				{
                    // Counted before attacking, so numAttacks 3 gives three attacks before the
                    // next finished animation ends the power.
                    m_numAttacks++;
                    m_owner.Controller.LookAt( m_owner.CurrentTarget.transform.position );
					m_owner.Controller.PlayAnimation(m_owner.CurrentData.GetAttackAnimation(0), 2);
					// The multiplier is hitDamageBonusMultiplier when the target has the
					// hitAttackBonusEffect status, else 1; a true result allows a health drop.
					if( m_owner.DamageTarget( m_owner.CurrentTarget, m_owner.CurrentTarget.EffectController.HasStatusEffect( m_description.GetEnumParam<CombatStatusEffectType>( "hitAttackBonusEffect" )) ? m_description.GetParam<int>( "hitDamageBonusMultiplier" ) : 1 ) ) 
                    {
                        // With hpDropChance 0.25 about a quarter of successful hits drop a health
                        // pack at the target.
                        if (UnityEngine.Random.Range(0f,1f) < m_description.GetParam<float>("hpDropChance"))
                        {
                            MissionReward reward = new MissionReward( 0, RewardType.Health, DifficultyLevel.Easy, true, 0 );
                            LootObject mreward = CombatController.GetInstance().LootManager.DropLoot( m_owner.CurrentTarget.transform.position, reward);
                            // The dropped health pack's heal is set after the drop is made.
                            mreward.amount = m_description.GetParam<int>( "hpDropRegen" );
                        }
						
					}
				}
			} else if ( m_description.powerName == "Throw" )
			{
				// Throw ends when its missile is no longer active; Deactivate leaves discharging so
				// the callback runs once.
				if( !m_missileThrown.Active )
				{
					m_owner.Controller.ShowBodyPart( BodyPart.PrimaryWeapon, true);
					Deactivate();
					m_onPowerFinished();
				}
			}

			break;
		case PowerState.FINISHED: break;
		default: break;
		}
	}
	
	public void Reset()
	{
		m_state = PowerState.CHARGING;		
		m_pointsAccumulated	= 0f;
		m_timeInUse	= 0f;
		// Only m_affected is cleared here; the buff, effect and aggro lists are handled by
		// Activate and Deactivate.
		m_affected.Clear();

		if( MonoSingleton<App>.Instance.InLevelLauncher && MonoSingleton<App>.Instance.LevelLauncherData.m_infiniteSpecial )
		{
			m_pointsAccumulated = m_description.pointsNeeded;
		}
    }

	public bool IsActive	{ get { return m_state == PowerState.DISCHARGING; } }
	public bool IsFinished	{ get { return m_state == PowerState.FINISHED; } }
	/// <summary>
	/// Points may exceed pointsNeeded; ready means at least that many.
	/// </summary>
	public bool IsReady		{ get { return m_pointsAccumulated >= m_description.pointsNeeded; } }
	/// <summary>
	/// With zero rangeActivation the power is activable whenever ready and inactive; otherwise a
	/// target and the last range check from Update are also required.
	/// </summary>
	public bool IsActivable	{ get { return !IsActive && IsReady && ( Mathf.Abs( m_description.rangeActivation ) > float.Epsilon ? m_owner.CurrentTarget != null && m_isActivable : true ); } }

	public void ForceReady()
	{
		// Reset clears points, time and the affected list first; the points are then filled,
		// leaving a charged, inactive power.
		Reset();
        m_pointsAccumulated = m_description.pointsNeeded;	
		m_state = PowerState.CHARGING;
	}

	public float GetNormalised()
	{
		float normalised = 0.0f;
		// Return the normalised value (a value between 0-1) that indicates the remaining cooldown (if charging) or effect (if discharging) of the power
        if ( m_state == PowerState.DISCHARGING )
        {
            // E.g. duration 10 with 4 s used gives 0.6; time past the duration goes negative and
            // is clamped to 0.
            normalised = (m_description.duration - m_timeInUse) / (m_description.duration);
        }
        else if( m_state == PowerState.CHARGING)
        {
            // E.g. 30 of 120 points gives 0.75; points past pointsNeeded go negative and are
            // clamped to 0.
            normalised = 1 - (m_pointsAccumulated / m_description.pointsNeeded);
        }
        else if( m_state == PowerState.FINISHED)
        {
            normalised = 0;
        }

		normalised = Mathf.Clamp( normalised, 0.0f, 1.0f );
        return normalised;
	}

	public void Deactivate()
	{
		// Only buffs still activated are deactivated; when removeBuffOnFinish is false the list is
		// kept until the next Activate clears it.
		if( m_description.removeBuffOnFinish )
		{
			for( int i = 0; i < m_buffList.Count; i++ )
			{
				if( m_buffList[i].IsActivated )
				{
					m_buffList[i].Deactivate( true );
				}
			}
			
			m_buffList.Clear();
		}
		
		// Unregistered from the controller before the state becomes FINISHED.
		CombatController.GetInstance().RemoveActivePower( this );
		
		m_state = PowerState.FINISHED;
		foreach( var eff in m_effects )
		{
			CombatController.GetInstance().DestroyEffect( eff );
		}
		m_effects.Clear();

		// Unblock all the berserkers
		foreach( var enemy in m_aggroedEnemy)
		{
			// Only BerserkerMode aggro is undone, and null entries are skipped.
			if(enemy != null && m_description.powerName == "BerserkerMode" )
			{	
				enemy.UnlockTarget();
			}
		}
		m_aggroedEnemy.Clear();
		
		if( m_description.powerName == "CloakMode" )
		{
			for( int i=0; i<m_affected.Count; i++ )
			{
				var affected = m_affected[ i ];
				var animatable = affected.Controller as OscarCharacterController;
				animatable.DeactivateDisguise();
				// An entity stays invisible only if it is currently in the Hiding state.
				affected.IsInvisible = affected.CurrentState == CombatState.Hiding;
			}
		}
		
		if( m_activeSFX != null )
		{
		    m_activeSFX.Stop();
			// Stops the use sound and destroys its GameObject.
			UnityEngine.Object.Destroy( m_activeSFX.gameObject );
		}
	}

}
