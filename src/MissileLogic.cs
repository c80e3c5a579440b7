using UnityEngine;
using System.Collections.Generic;
using ex2D.Runtime;

public class MissileLogic : MonoBehaviour
{
	#region Member names
	private   const  float cHitDist = 15f;
	private static float projetileSpeed = 450;
	private static float maxZ = 100.0f;
	private static float cMaxScale = 2.0f;	// The multiplier to apply to the scaler at the crossover point
	private static float	cBlinkOnMin    = 0.2f;
	private static float cBlinkOnMax    = 0.1f;
	private static float	cBlinkOffMin   = 0.1f;
	private static float	cBlinkOffMax   = 0.05f;	// How long to blink for finally towards the latter part of the landed missiles life
    private static float cPollEnemiesInLOS = 0.5f;	// How often to alert enemies of a missile near them

	
	[SerializeField] private GameObject m_rangeFinderPrefab = null; 
	[SerializeField] private GameObject m_missile          = null;
	[SerializeField] private exSprite    m_missileSprite    = null;
	[SerializeField] private exSpriteAnimation m_missileAnimation = null;
	[SerializeField] private exSprite    m_shadowSprite     = null;
	#endregion

	#region Member variables
    private MissileData m_data;
    private Vector3 m_initialVel;
    private Vector3 m_velocity;
    private Vector3 m_targetPos;
    private Vector3 m_repulseVelocity;

    private bool m_beenHeard;
    private bool m_landed;
    private bool m_repulse;
    private bool m_aimAtPos; // true if going to an arbitrary point regardless whether the target dies
    private bool m_spritesOn = true;
    private bool m_isFlyingBackToShooter;
    private bool m_triggerDamageOnProximityUnit;

    private float m_initialDist;
    private float m_lifeTime;
    private float m_blinkTimer;
    private float m_pollEnemiesTimer; // How often to alert enemies of a missile near them
    private float m_zOffset;
	private float m_repulseTime;

    private CombatEffect m_trailEffect;
    private CombatRangeFinder m_blastRadius;

    private readonly List<Behaviour> m_behaviours = new List<Behaviour>(); // List of scripts were to toggle the enable state
    private readonly List<MeshRenderer> m_renderers = new List<MeshRenderer>(); // List of renderers were to toggle the enable state
    private SFXBank m_soundBank;
	#endregion

    public bool Active { get; private set; }

    public bool CanBeRepulsed
    {
        get
        {
            return m_landed;
        }
    }

    public CombatEntity Target
    {
        get
        {
            return m_data.target;
        }
    }

    public CombatEntity Shooter
    {
        get
        {
            return m_data.Shooter;
        }
    }

    public CombatAlliance ShooterAlliance
    {
        get
        {
            return m_data.ShooterAlliance;
        }
    }

    public CombatBehaviour ShooterBehaviour
    {
        get
        {
            return m_data.ShooterBehaviour;
        }
	}

    public CombatState NextStateOnHit
    {
        get
        {
            return m_data.m_nextStateOnHit;
        }
    }

    public CombatStateParams NextStateParamsOnHit
    {
        get
        {
            return m_data.m_nextStateParams;
        }
    }

    public int Damage
    {
        get { return m_data.damage; }
    }

    public int DamageSurfaceLayer
    {
        get { return m_data.damageSurfaceLayer; }
    }

    public string AttachParticleEffect
    {
        get { return m_data.attachParticleEffect; }
    }

    public string HitParticleEffect
    {
        get { return m_data.hitParticleEffect; }
    }

    public float DelayBeforeExplode
    {
        get { return m_data.delayBeforeExplode; }
    }    

    public float DamageRadius
    {
        get { return m_data.damageRadius; }
    }  

    public Vector3 TargetPos
    {
        get
        {
            return m_targetPos;
        }
        set
        {
            // Spread shrinks as accuracy rises: with accuracy 1 the radius is 0 and the aim point
            // is used as given; with accuracy 0.5 and a spread of 40 the offset is up to 20 units
            // in a random direction.
            float maxRand = App.Instance.GameDB.Combat.Rules.GrenadeRandomSpread * (1f - Shooter.CurrentData.GetStat(StatType.Accuracy));
            Vector3 randomPosition = new Vector3(FGRandom.GetRandomFloat(0.0f, maxRand), 0.0f, 0.0f);
            Quaternion rotation = Quaternion.AngleAxis(FGRandom.GetRandomFloat() * 360.0f, Vector3.up);
            m_targetPos = value + rotation * randomPosition;

            // If no valid missile point lies within the spread radius of the jittered spot, fall
            // back to the unjittered value so the missile never aims at a point off the navigation
            // surface.
            if (!NavigationHelper.SamplePoint(m_targetPos, out m_targetPos, maxRand, NavigationHelper.validMissileMask))
            {
                m_targetPos = value;
            }
        }
    }

    public void SetActive(bool state)
	{
		Active = state;

		// Keep ourselves active so MissileLogic.Recycle can be called if needed
        enabled = state; // Monobehaviour's enable and disable calls don't collaborate well with the MissilePool dictionary

		// Toggle *all* MissileLogi scripts just in case there's baggage left behind
        for( int i = 0; i < m_behaviours.Count; ++i )
		{
            m_behaviours[ i ].enabled = state;
		}

		// Toggle all renderers in children just in case there's overlapping visuals happening
        for( int i = 0; i < m_renderers.Count; ++i )
		{
            m_renderers[ i ].enabled = state;
		}
	}

    public void Launch(MissileData missileData, Vector3 position)
	{
        m_data = missileData;

		// Default look downwards
        transform.rotation = Quaternion.Euler( 90.0f, 0.0f, 0.0f );
        transform.position = position;

        SetSoundBank();

        m_zOffset = (Shooter != null) ? Shooter.CurrentData.Data.shootHeightOffset : 0f;

		SetupGraphics();

        // A live target overrides the data's target position; Target is read before m_aimAtPos is
        // set below, so both must come after m_data is assigned.
        m_targetPos = Target != null ? Target.transform.position : m_data.targetPos;

        m_initialDist = CombatEntity.GetDistanceBetween( transform.position, m_targetPos );
        m_aimAtPos = (Target == null); 

        m_landed = false;
        m_beenHeard = false;
        m_repulse = false;
        m_isFlyingBackToShooter = false;

        m_triggerDamageOnProximityUnit = m_data.triggerDamageOnProximityUnit;

        m_blinkTimer = 0f;

        // AimAtTarget reads Target and m_isFlyingBackToShooter, so the flags above must be reset
        // first or a recycled missile could act on old state.
        AimAtTarget( m_initialDist );

        m_initialVel = m_velocity;
        // Only the horizontal heading is kept; the curve code later compares it against world
        // forward to decide how much height offset to show.
        m_initialVel.y = 0f;

		if( AttachParticleEffect != string.Empty )
		{
			m_trailEffect = CombatController.GetInstance().CreateEffect( AttachParticleEffect, m_missile.transform.position, m_missile, false, 1.0f );
		}

        float flightTime = m_initialDist / projetileSpeed;

        // If we're a self destruct timer or is not going to hit the target
        // let's disable any collision tests and use the life time to determine when he will recycle
        m_lifeTime = (m_data.hitTarget || m_aimAtPos ? DelayBeforeExplode : flightTime + FGRandom.GetRandomFloat(-0.05f, 0.2f));

        // A range finder left on from the previous use of this pooled missile is hidden until the
        // missile lands again.
        if ( m_blastRadius != null)
        {
            m_blastRadius.gameObject.SetActive(false);
        }

        PlayLaunchSounds ();
    }
    
    public void SetSoundBank()
    {
        m_soundBank = m_data.soundBank != string.Empty ?
            MonoSingleton<SFXPlayer>.Instance.GetBank(m_data.soundBank) : null;
    }

    public void OnShooterDisabledForCombat()
    { 
        // We need to know the shooter to recycle ourselves. If we're not a grenade, we
        // have no need of him after s/he is disabled.
        m_data.Shooter = null;
    }

    public void Drop(MissileData missileData, Vector3 position)
    {
        transform.position = position;
        transform.rotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);

        m_data = missileData;

        SetSoundBank();

        m_landed = true;
        m_triggerDamageOnProximityUnit = m_data.triggerDamageOnProximityUnit;

        m_lifeTime = m_data.delayBeforeExplode;

        // A zero or negative delay means the shell explodes on the first landed update once
        // nothing triggers by proximity, so no launch sound is started.
        if (m_lifeTime > 0) // If there's no time for the shell/nade to be around, don't bother playing the sound
        {
            PlayLaunchSounds();
        }

        if (m_missileAnimation != null && !string.IsNullOrEmpty(m_data.m_animBase))
        {
            m_missileAnimation.enabled = true;
            m_missileAnimation.Stop();
            m_missileAnimation.Play("Grenade_" + m_data.m_animBase + "_Land");
        }

        if (m_data.showRangeFinder)
        {
            ShowRangeFinder();
        }
    }

    public void Repulse(Vector3 vel,float time)
    {
        // Only landed missiles move under a repulse; a call while in flight is ignored.
        if(!CanBeRepulsed)
            return;
        m_repulse = true;
        m_repulseVelocity = vel;
        m_repulseTime = time;
    }

    public void Recycle()
    {
        m_triggerDamageOnProximityUnit = false;

        // The sprite child may have been spun by rotateSpeed or flipped by a shield bounce, so it
        // is reset before the missile returns to the pool.
        transform.GetChild(0).localRotation = Quaternion.identity;

        m_repulse = false;

        m_landed = false;
        m_isFlyingBackToShooter = false;

        m_velocity = Vector3.zero;
        m_blinkTimer = 0f;
        m_pollEnemiesTimer = 0f;

        SetActive(false);

        // Subscribed once in Awake; unsubscribing here means a recycled missile no longer reacts
        // to pause until something subscribes it again.
        GameTimer.OnPause -= OnPause;

        if (Shooter != null)
        {
            Shooter.RemoveMissile(this);
        }

        RemoveTrailEffect();
        CombatController.GetInstance().RemoveActiveMissile(this);
    }

    public void SetupGraphics()
    {
		exAtlas atlas = m_missileSprite.atlas;
        m_missileSprite.SetSprite(atlas, m_data.spriteIndex);
        m_shadowSprite.SetSprite(m_shadowSprite.atlas, m_data.spriteShadowIndex);
        if (m_missileAnimation != null)
        {
            m_missileAnimation.Play("Grenade_" + m_data.m_animBase + "_Flying");
        }
        // Remove the alpha value that the missile pool system added
        m_missileSprite.color = new Color(m_missileSprite.color.r, m_missileSprite.color.g, m_missileSprite.color.b, 1f);
    }

    private void PlayLaunchSounds()
    {
        // Unless forced, the launch sound is skipped at random, so not every throw is heard.
        if (m_soundBank == null || (!m_data.forceSfxPlay && FGRandom.GetRandomInt(1) == 0))
            return;

        // Only play if we're active in our level, log them otherwise
        SFXBankEntry soundBankEntry = m_soundBank.GetSFX(m_data.launchSfx);
        if (soundBankEntry != null)
        {
            audio.clip = soundBankEntry.Clip;
            audio.volume = soundBankEntry.Volume;
            audio.loop = m_data.launchSfxLoop;
            audio.Play();
        }
    }
    /////////////////////////
    ///MonoBehaviour Interface ioverrides
    /////////////////////////
    void Awake()
	{
        SetActive( false );

		// Find all of the visuals and see whether we need to toggle them
        m_renderers.AddRange( GetComponentsInChildren<MeshRenderer>(true) );

		// We also want to cache the automata within our script, so the renderers array will also want the 
		// logic scripts within this prefab.
        m_behaviours.AddRange( GetComponentsInChildren<MissileLogic>(true) );
		
		// Now add the audio sources
        m_behaviours.AddRange( GetComponentsInChildren<AudioSource>(true) );
		
		// If we not within the editor, we want to reparent ourselves
		if( MonoSingleton<CombatLoader>.Instance != null )
		{
			// This is a horrible one dac. If this is ever cleaned, we want to stop assuming
			// all of the hierarchy is ok.
			transform.parent = MonoSingleton<CombatLoader>.Instance.MissilesParent.transform;
			// m_missile is replaced with the child named "Missile", so that child must exist when
			// the combat loader is present or this throws.
			m_missile = transform.FindChild("Missile").gameObject;
            GameTimer.OnPause += OnPause;
        }
    }

    void OnDestroy()
    {
        GameTimer.OnPause -= OnPause;
    }

    void OnPause(bool pause)
    {
        if (m_missileAnimation)
            if (pause)
                m_missileAnimation.Stop(); // Stopping is fine since already all info is loaded in
            else
                m_missileAnimation.Resume();
    }

    private void AimAtTarget(float distToTarget)
    {
        if (m_isFlyingBackToShooter && !CombatEntity.IsEnableForCombat(Shooter))
        {
            Recycle();
            return;
        }

        // Only horizontal target motion is led; vertical speed is dropped.
        Vector3 targetVelocity = Target != null ? new Vector3(Target.Velocity.x, 0.0f, Target.Velocity.z) : Vector3.zero;         

        // Decide where to aim based on the target's position
        float timeToImpact = distToTarget / projetileSpeed;
        // One-step lead: the target is assumed to keep its current velocity for the straight-line
        // flight time, e.g. 450 units away gives one second of lead.
        Vector3 ballisticSolve = m_targetPos + targetVelocity * timeToImpact;

        // Scale the velocity against the defined projectile speed
        Vector3 heading = ballisticSolve - transform.position;
        m_velocity = heading.normalized * projetileSpeed;

        if (Target != null) // Only when homing missiles do we need to calculate a look angle change
        {
            // Find out the direction we want to look at (all missiles currently fly north), so work out the angle we need to rotate to.
            float lookAngle = BaseCharacterController.GetAngleTo(transform.position, ballisticSolve);
            // Converts the heading into a roll around the view axis for art that points north; the
            // 45 degree shift and wrap keep the result between 0 and 360.
            lookAngle = 360.0f + (45.0f - lookAngle);
            if (lookAngle > 360.0f) lookAngle -= 360.0f;

            transform.rotation = Quaternion.Euler(90.0f, 0.0f, lookAngle);
        }
    }

    void Update()
	{
        float deltaTime = App.Instance.GameTimer.GetDeltaTime();

        // Only update when death or exploding
        m_lifeTime -= deltaTime;

        // Move ourselves regardless of whether we land or hit a person
        Vector3 newPosition = transform.position + deltaTime * m_velocity;         

        UpdateTargetPosition();
        
        if( UpdateSpecialPowerEffects( deltaTime, newPosition ) )
        {
            transform.position = newPosition;
        }
                
        UpdateBlink(deltaTime);

        UpdateEnemiesMissileSight(deltaTime);
        
        if ( m_landed )
        {
            UpdateMissileLanded(deltaTime);
        }
			
		else UpdateMissileInAir(deltaTime);
			
		// Recycle clears Active during this frame, so the data is released only after all the
		// update steps above have run.
		if( Active == false )
		{
            m_data = null;
		}
	}

    private void UpdateTargetPosition()
    {
        if (Target != null)
        {
            // Update the area of effect if the target is still valid. Grenades aren't all persistent
            m_targetPos = Target.transform.position;

            // Don't update if the target can no longer be found to be locked on
            if (!CombatEntity.IsEnableForCombat(Target))
            {
                m_data.target = null;
                m_data.hitTarget = false;
            }
        }
    }

    private bool UpdateSpecialPowerEffects( float deltaTime, Vector3 newPosition )
    {
        bool allow = true;

        // Force the missile just to miss the target by hitting the shield
        if ( ShooterAlliance != CombatAlliance.Ally )
        {
            List<SpecialPower> specialPowers = CombatController.GetInstance().ActiveSpecialPowers;
            for ( int i = 0; i < specialPowers.Count; ++i )
            {
                SpecialPower specialPower = specialPowers[i];
                if ( specialPower != null )
                {
                    // A bounce happens only on the frame the missile crosses the shield edge from
                    // outside to inside, so a missile already inside is not bounced again every
                    // frame.
                    if ( specialPower.Data.powerName == "BubbleShield" &&
                        Vector3.Distance( newPosition, specialPower.Owner.transform.position ) <= specialPower.Data.rangeEffect &&
                        Vector3.Distance( transform.position, specialPower.Owner.transform.position ) > specialPower.Data.rangeEffect )
                    {
                        // bounce
                        m_velocity *= -0.75f;
                        transform.position += deltaTime * m_velocity;
                        transform.GetChild(0).Rotate(Vector3.up * 180.0f);

                        m_data.target = null;
                        // The aim point is mirrored through the missile so it keeps flying away
                        // from the shield instead of turning back.
                        m_targetPos = transform.position + (transform.position - m_targetPos);

                        m_data.hitTarget = false;
                        allow = false;
                    }
                }
            }
        }

        return allow;
    }

    private void UpdateMissileInAir(float deltaTime)
    {
        float distToTarget = CombatEntity.GetDistanceBetween(transform.position, m_targetPos);

        // The curve method always returns false, so this only updates the height and scale visuals
        // and never ends the update early.
        if(distToTarget > 0.0f && UpdateMissileCurveInAir(distToTarget))
        {
            return;
        }

        // Need to rotate the artwork to see it going!
        if (Mathf.Abs(m_data.rotateSpeed) > float.Epsilon)
        {
            transform.GetChild(0).Rotate(Vector3.up * deltaTime * m_data.rotateSpeed);
        }

        // If we're adjusting our aim based on the target, update the shooting angles, but when we're regardless of the unit or not, 
        // we should check whether we hit the point or we should dispose
        if (m_data.hitTarget || m_aimAtPos )
        {
            // Let us miss by a certain amount
            if (distToTarget >= cHitDist)
            {
                AimAtTarget(distToTarget);
            }

            else
            {
                if (m_isFlyingBackToShooter)
                {
                    Recycle();
                }
                else
                {
                    HitTarget();
                }
            }
        }
        // Fly our missile to the end of the earth if we don't need to hit a target due to the level of focus on the shooter
        else
        {
            if (!m_beenHeard && Target != null && distToTarget < App.Instance.GameDB.Combat.Rules.ArrowAlertRange)
            {
                Target.ProcessEvent(new CombatEvent(CombatEventType.MissileClose, transform.position));
                // Might want second thoughts on whether we want to flag the state as better than alerted
                m_beenHeard = true;
            }
            // Missiles that are not meant to hit stop once their life runs out, then vanish one
            // second later.
            if (m_lifeTime <= -1.0f) // If we are a shell, we won't hit any hud elements
            {
                Recycle();
            }
            else if (m_lifeTime <= 0.0f)
            {
                m_velocity = new Vector3(0f, 0f, 0f);
            }
        }
    }

    public bool UpdateMissileCurveInAir(float distToTarget)
    {
        if(m_data.flyingCurve == null)
        {
            return false;
        }

        // Goes from 0 at launch to 1 at the target, e.g. 300 left of 1200 gives 0.75; values pass
        // 1 if the missile overshoots.
        float normalizedPosition = (1f - distToTarget / m_initialDist);
        float curveValue = m_data.flyingCurve.Evaluate(normalizedPosition);

        float scale = Mathf.SmoothStep(1f, cMaxScale, curveValue);
        m_missile.transform.localScale = new Vector3(scale, scale, scale);

        // Height is shown fully for flights across the screen and not at all for flights straight
        // along forward, where a z offset would look like extra distance.
        float dot = 1.0f - Mathf.Abs(Vector3.Dot(m_initialVel.normalized, Vector3.forward));

        m_zOffset = curveValue * dot * maxZ;
        m_missile.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + m_zOffset);

        return false;
    }

    private void UpdateMissileLanded(float deltaTime) // Update the landed missile information
    {
        bool explode = false;

        // While waiting for a nearby enemy the fuse is not counted down; the explode check only
        // runs once the proximity trigger is off.
        if (m_triggerDamageOnProximityUnit)
        {
            List<CombatEntity> targets = CombatController.GetInstance().GetActiveEnemies(ShooterAlliance);
            float minSqrDistance = m_data.proximityTriggerRadius * m_data.proximityTriggerRadius;

            for (int i = 0; i < targets.Count; i++)
            {
                if ((targets[i].IsHuman || targets[i].IsAnimal) && (CombatEntity.GetSqrDistanceBetween(targets[i].transform.position, transform.position) <= minSqrDistance))
                {
                    m_triggerDamageOnProximityUnit = false;
                    // The fuse restarts at the full delay when an enemy steps in, and blinking
                    // begins from the start rate.
                    m_lifeTime = m_data.delayBeforeExplode;
                    m_blinkTimer = CalculateBlinkTime();

                    m_rangeFinderPrefab.GetComponent<CombatRangeFinder>().ShowFilled = true;
                    m_rangeFinderPrefab.GetComponent<CombatRangeFinder>().Radius = DamageRadius;
                    break;
                }
            }
        }
        else if (m_lifeTime <= 0.0f)
        {
            explode = true;
        }

        if (explode)
        {
            CombatController.GetInstance().TriggerRadiusDamage(Damage, DamageRadius, 360, transform.position,
                ShooterAlliance, Shooter, string.Empty, m_data.repulseEnemiesOnHit, DamageSurfaceLayer, null, NextStateOnHit, NextStateParamsOnHit);

            if (m_data.aoeData != null)
            {
                CreateAoE(m_data.aoeData);
            }

            // Calculate an appropriate scale level based on the explosion radius and the side of the explosion prefabs
            // Currently they are all based at 150px, so that is off the original rangefinder measurement. Scale it to match
            const float cParticleOriginalPixelSize = 150.0f;            
            // Effects are sized for a 150 unit radius, so a 300 radius plays them at scale 2.
            float scaleLevel = DamageRadius / cParticleOriginalPixelSize;

            // If we're another implementation, do something tacky to piggyback the particle effect into playing his part
            string particleEffect = string.IsNullOrEmpty( HitParticleEffect ) ? "sfx_part_explode" : HitParticleEffect;

            CombatController.GetInstance().CreateEffect( particleEffect, transform.position, null, false, scaleLevel );

            // Recycle is called before the explode sound, which still plays because it uses the
            // sound bank and position that stay set.
            Recycle();
            PlayClipAtPoint(ESFXEvent.MissileExplode);
        }

        // Moves the shooter if the update has been latched since the pointer has been dereferenced
        if (m_repulse == true)
        {
            Vector3 newPos = transform.position + m_repulseVelocity * deltaTime;

            // Pushing stops as soon as the next point is not walkable, by zeroing the remaining
            // time.
            if (NavigationHelper.IsWalkableAndPlayablePoint(newPos, 5f, m_data.ShooterWalkableMask))
            {
                transform.position = newPos;
            }
            else
            {
                m_repulseTime = 0;
            }
            m_repulseTime -= deltaTime;

            if (m_repulseTime <= 0)
            {
                m_repulse = false;
            }
        }
    }

    private void HitTarget()
    {
        bool removeTrail = true;
        // Apply damage.. We'd want this removed later because we don't need an ally to track the missiles
        // as we control them on the inside (for the moment!)
        if ( Target != null )
        {
            int attackHit = Damage;
            // attackHit starts as base damage; without a shooter the hit is never critical and
            // uses base damage.
            bool critical = ((Shooter != null) ? Shooter.WasCurrentHitACritical(Target, m_initialVel, out attackHit) : false);

            if (Target.IsDamageable(DamageSurfaceLayer) == true)
            {
                // Apply the damage-effect to the AOE of the target
                if (DamageRadius > 0.0f)
                {
                    CombatController.GetInstance().TriggerRadiusDamage(attackHit, DamageRadius, 360, transform.position, ShooterAlliance, Shooter, string.Empty, m_data.repulseEnemiesOnHit, DamageSurfaceLayer);
                }
                else
                {
                    Target.InflictDamage(attackHit, Shooter, critical);
                }
				
				if(CombatEntity.IsEnableForCombat(Shooter))
				{
					Shooter.ProcessDamageBuffs(attackHit, Target);				
				}

                bool critWithEffect = critical && !Target.IsNeutralObject && MonoSingleton<App>.Instance.GameSessionOptions.EffectsActive;
                if ((Target.IsPlayerControllable || ShooterBehaviour == CombatBehaviour.Controllable))
                {
                    Target.CreateParticleOnCharacter((critWithEffect) ? "ShotEffect_1" : "ShotEffect_0");
                }

                if (m_data.aoeData != null)
                {
                    CreateAoE(m_data.aoeData);
                }
            }

            if (HitParticleEffect != string.Empty)
            {
                // Calculate an appropriate scale level based on the explosion radius and the side of the explosion prefabs
                // Currently they are all based at 150px, so that is off the original rangefinder measurement. Scale it to match
                const float cParticleOriginalPixelSize = 150.0f;
                float scaleLevel = DamageRadius / cParticleOriginalPixelSize;

                CombatController.GetInstance().CreateEffect(HitParticleEffect, transform.position, null, false, scaleLevel);
            }

            // Recycle the missile, only when they don't have to check the shooter anymore
            if (CombatEntity.IsEnableForCombat(Shooter) && m_data.throwBackToShooter)
            {
                removeTrail = false;
                m_data.target = Shooter;
                m_isFlyingBackToShooter = true;
            }

            else if (Active == true)
            {
                Recycle();
            }
        }
        else // Since we lost our target, let's just go towards the last position and dodge around
        {
            m_landed = true;
            m_lifeTime = DelayBeforeExplode;

            if (m_data.showRangeFinder)
            {
                ShowRangeFinder();                
                m_blinkTimer = CalculateBlinkTime();
            }

            if (m_missileAnimation != null)
            {
                m_missileAnimation.Stop();
                m_missileAnimation.Play("Grenade_" + m_data.m_animBase + "_Land");
            }

            // For all intents and purposes, get peeps to look at the object as soon as it settles
            m_pollEnemiesTimer = 0.1f;

            PlayClipAtPoint(ESFXEvent.MissileLanded);


            if (m_data.subMissiles > 0) // Only bother setting up multiple shots if we're to spawn multiple ones later
            {
                // Sub shells are spread evenly; with 4 they aim at -135, -45, 45 and 135 degrees
                // around the landing point.
                float degreeIncPerMissile = 360.0f / m_data.subMissiles;

                PlayClipAtPoint(ESFXEvent.MissileExplode);


                // Effectively spawn sub missiles, based on how many we have configured
                for (float angle = -180f + degreeIncPerMissile / 2f; angle <= 180f; angle += degreeIncPerMissile)
                {
                    MissileData newMissileData = new MissileData();

                    // Reset to provided values. The generic MissileDatar assumes that all props are fitting
                    newMissileData.spriteIndex = m_data.spriteIndex;
                    newMissileData.spriteShadowIndex = m_data.spriteShadowIndex;
                    newMissileData.damageRadius = DamageRadius;
                    newMissileData.SetShooterData(m_data.Shooter, m_data.ShooterAlliance, m_data.ShooterBehaviour, m_data.ShooterWalkableMask);

                    newMissileData.flyingCurve = m_data.flyingCurve;

                    newMissileData.attachParticleEffect = AttachParticleEffect;
                    newMissileData.delayBeforeExplode = DelayBeforeExplode;
                    newMissileData.hitParticleEffect = HitParticleEffect;

                    newMissileData.soundBank = m_data.soundBank;

                    newMissileData.damage = Damage;
                    // Each sub shell aims one damage radius away along the incoming heading,
                    // rotated around the landing spot.
                    newMissileData.targetPos = RotatePointAroundPivot(transform.position + m_velocity.normalized * newMissileData.damageRadius, transform.position, new Vector3(0.0f, angle, 0.0f));
                    newMissileData.m_animBase = m_data.m_animBase;

                    MissileLogic newMissile = CombatController.GetInstance().GetAvailableRangeObject();
                    if (CombatEntity.IsEnableForCombat(Shooter))
                    {
                        Shooter.AddMissile(newMissile);
                    }
                    newMissile.Launch(newMissileData, transform.position);
                }
            }

            // The landed shell stops here; the velocity above was read first to set the sub shell
            // directions.
            m_velocity = Vector3.zero;
        }

        if (removeTrail)
        {
            RemoveTrailEffect();
        }
    }
    
    private void ShowRangeFinder()
    {
        GameObject newRangeFinderPrefab = m_rangeFinderPrefab;
        // The shared range finder object is reused, not copied, and is shown only when effects are
        // on.
        newRangeFinderPrefab.SetActive(MonoSingleton<App>.Instance.GameSessionOptions.EffectsActive);
        newRangeFinderPrefab.transform.parent = gameObject.transform;
        newRangeFinderPrefab.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        newRangeFinderPrefab.transform.localPosition = new Vector3(0.0f, 0.0f, 3f);
        newRangeFinderPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 0.0f);
        m_shadowSprite.enabled = false;

        // Align with grenades
        m_blastRadius = newRangeFinderPrefab.GetComponent<CombatRangeFinder>();
        m_blastRadius.Show = m_data.showRangeFinder;
        // A proximity mine shows its trigger ring as an outline; a timed one shows its blast
        // radius filled.
        m_blastRadius.Radius = m_triggerDamageOnProximityUnit ? m_data.proximityTriggerRadius : DamageRadius;
        m_blastRadius.ShowFilled = !m_triggerDamageOnProximityUnit;
        m_blastRadius.Colour = ShooterAlliance == CombatAlliance.Ally ? App.Instance.GameDB.Combat.FriendlyGrenadeRangeColour : App.Instance.GameDB.Combat.EnemyGrenadeRangeColour;
    }

    private void RemoveTrailEffect()
    {
        if( m_trailEffect != null )
        {
            CombatController.GetInstance().DestroyEffect( m_trailEffect );
            m_trailEffect = null;
        }
    }

    private void ToggleBlink()
    {
        m_spritesOn = !m_spritesOn;

        exSprite sprite = m_missile.GetComponent<exSprite>();
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, ( m_spritesOn == true ? 1.0f : 0.2f ) );

        // m_blastRadius is only set once ShowRangeFinder has run.
        if (m_blastRadius != null)
        {
            m_blastRadius.Rendering = m_spritesOn;
        }

        m_blinkTimer = CalculateBlinkTime();
    }

    private void UpdateBlink(float deltaTime)
    {
        if (m_blinkTimer > 0f)
        {
            m_blinkTimer -= deltaTime;

            if (m_blinkTimer <= 0f)
            {
                ToggleBlink();
            }
        }
    }

    private float CalculateBlinkTime()
    {
        // Fraction of the fuse used, clamped to 0 to 1; both on and off times shrink as it runs,
        // so blinking speeds up, e.g. the on time falls from 0.2 to 0.1.
        float normalizedValue = Mathf.Clamp((DelayBeforeExplode - m_lifeTime) / DelayBeforeExplode, 0f, 1f);

        float blink = 0f;
        if (m_spritesOn)
        {
            blink = Mathf.Lerp(cBlinkOnMin, cBlinkOnMax, normalizedValue);
        }
        else
        {
            blink = Mathf.Lerp(cBlinkOffMin, cBlinkOffMax, normalizedValue);
        }

        return blink;
    }

    private void PlayClipAtPoint(ESFXEvent type)
    {
        if (m_soundBank == null)
            return;

        // Only play if we're active in our level, log them otherwise
        SFXBankEntry soundBankEntry = m_soundBank.GetSFX(type);
        if (soundBankEntry != null)
        {
            MonoSingleton<SFXPlayer>.Instance.PlaySFX(soundBankEntry, transform.position, false);
        }
    }

    private void UpdateEnemiesMissileSight(float deltaTime)
    {
        // A zero timer means polling is off; it only starts once the missile lands, then repeats
        // every cPollEnemiesInLOS seconds.
        if (m_pollEnemiesTimer > 0.0f)
        {            
            m_pollEnemiesTimer -= deltaTime;
            if (m_pollEnemiesTimer <= 0.0f)
            {
                CheckForEnemiesWithLOS();
            }
        }
    }

    private void CheckForEnemiesWithLOS()
    {
        List<CombatEntity> targets = CombatController.GetInstance().GetActiveEnemies(ShooterAlliance);
        foreach (CombatEntity target in targets)
        {
            // Check the proximity to the position of the missile against the visual range of the enemy. 
            bool isWithinVisibleRange = target.IsWithinRangeFromMyCenter(transform.position, DamageRadius);            
            if (isWithinVisibleRange && target.CanReactToGrenade)
            {
                if( target.GetComponent<BaseCharacterController>().IsLookingTowards(transform.position, target.CurrentData.Data.FOVAngle / 2) &&
                    target.HasClearLOS(gameObject) )
                { 
                    // Enemies are told to flee for the remaining fuse plus a short margin.
                    target.ProcessEvent( new CombatEventBombSpotted( new CombatStateEscapeParams( transform.position, (m_lifeTime + 0.2f), 0f ) ) );
                }                           
            }
        }

        m_pollEnemiesTimer = cPollEnemiesInLOS;
    }

    private void CreateAoE(AreaOfEffectData aoeData)
    {
        GameObject aoeGameObject = new GameObject("AoE");
        aoeGameObject.transform.position = transform.position;
        aoeGameObject.AddComponent<AreaOfEffect>().Activate(aoeData, false);
    }

    private Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
    {
        Vector3 newPoint = point - pivot;
        newPoint = Quaternion.Euler(angles) * newPoint;
        point = newPoint + pivot;

        return point;
    }
}
