/*
 * Holds the settings for one missile: its target, damage and area, flight curve, sounds, sprites
 * and effects, plus the state to apply on hit. Shooter details are captured either through
 * SetShooterData or through the Shooter setter. The setter reads alliance, behaviour and walkable
 * mask from the entity at that moment. Those values then stay fixed even if the entity later
 * changes.
 */
using UnityEngine;

public class MissileData
{
    public CombatEntity target = null;
    public int damage = 0;
    public float damageRadius = 0.0f;
    public float delayBeforeExplode = 0.0f;
    public int subMissiles = 0;
    public bool hitTarget = false;
    public float lifeTime = 0;
    public bool triggerDamageOnProximityUnit = false;
    public float proximityTriggerRadius = 0f;
    public CombatState m_nextStateOnHit = CombatState.Invalid;
    public CombatStateParams m_nextStateParams = null;
    public AnimationCurve flyingCurve = null;
    public Vector3 targetPos = Vector3.zero;
    public float rotateSpeed = 0f;
    public bool throwBackToShooter = false;
    public string soundBank = "";
    public ESFXEvent launchSfx = ESFXEvent.MissileFired;
    public bool launchSfxLoop = false;
    public bool forceSfxPlay = false;
    public bool repulseEnemiesOnHit = false;

    public int spriteIndex = -1;
    public int spriteShadowIndex = -1;
    public string m_animBase = string.Empty;

    public string attachParticleEffect = string.Empty;
    public string hitParticleEffect = string.Empty;

    public AreaOfEffectData aoeData = null;

    public int damageSurfaceLayer = 1;
    public bool showRangeFinder = true;

    /// <summary>
    /// Copies each value at call time; the alliance, behaviour and mask are value copies and don't
    /// follow the entity afterwards.
    /// </summary>
    public void SetShooterData(CombatEntity entity, CombatAlliance alliance, CombatBehaviour behaviour, int walkableMask)
    {
        m_shooter = entity;
        m_shooterAlliance = alliance;
        m_shooterBehaviour = behaviour;
        m_shooterWalkableMask = walkableMask;
    }

    public CombatEntity Shooter
    {
        get
        {
            return m_shooter;
        }

        set
        {
            if (value != null)
            {
                // An entity with no MovementController gets the mask stored at index 3 of
                // NavigationHelper.defaultMask.
                SetShooterData(value, value.Alliance, value.Behaviour, (value.MovementController != null) ? value.MovementController.WalkableMask : NavigationHelper.defaultMask[3]);
            }
            else
            {
                // Clearing the shooter leaves the previously captured alliance, behaviour and mask
                // in place.
                m_shooter = value;
            }
        }
    }
    public CombatAlliance ShooterAlliance
    {
        get
        {
            return m_shooterAlliance;
        }
    }
    public CombatBehaviour ShooterBehaviour
    {
        get
        {
            return m_shooterBehaviour;
        }
    }
    public int ShooterWalkableMask
    {
        get
        {
            return m_shooterWalkableMask;
        }
    }

    private CombatEntity m_shooter = null;
    private CombatAlliance m_shooterAlliance = CombatAlliance.None;
    private CombatBehaviour m_shooterBehaviour = CombatBehaviour.None;
    /// <summary>
    /// Stays -1 until shooter data is set.
    /// </summary>
    private int m_shooterWalkableMask = -1;
}
