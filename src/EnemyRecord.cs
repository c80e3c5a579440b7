/*
 * Holds the state kept about one combat entity: awareness, whether it is within aggressive
 * distance, its last known position, accumulated damage and a remaining alert time. The alert time
 * starts from a rules value that differs for animals and humans.
 */
using UnityEngine;

public class EnemyRecord
{
    public EnemyRecord(CombatEntity entity)
    {
        m_aware = false;

        if(entity.IsAnimal) {
            // Animals and other entities read separate base alert times from the combat rules.
            m_remaimingAlertTime = MonoSingleton<App>.Instance.GameDB.Combat.Rules.AnimalAlertBaseTime;
        }
        else {
            m_remaimingAlertTime = MonoSingleton<App>.Instance.GameDB.Combat.Rules.HumanAlertBaseTime;
        }
    }

    public bool AwareOf
    {
        get { return m_aware; }
        set { m_aware = value; }
    }

    public bool InAggressiveDist
    {
        get { return m_inAggressiveDist; }
        set { m_inAggressiveDist = value; }
    }

    public Vector3 LastKnownPos
    {
        get { return m_lastPos; }
        set { m_lastPos = value; }
    }

    public void AddDamage(float damage)
    {
        m_damage += damage;
    }

    public void RemoveDamage(float amount)
    {
        // Clamped at zero, so 5 damage minus 8 leaves 0 rather than -3.
        m_damage = Mathf.Max (0, m_damage - amount);
    }

    public float Damage
    {
        get 
        {
            return m_damage;
        }
    }

    public float RemainingAlertTime
    {
        get { return m_remaimingAlertTime; }
    }

    public void IncreaseRemainingAlertTime(float time)
    {
        // There is no cap or sign check, so a negative time shortens the alert.
        m_remaimingAlertTime += time;
    }

    private float m_remaimingAlertTime;
    private Vector3 m_lastPos;
    private bool m_aware;
    private bool m_inAggressiveDist;
    private float m_damage;
}
