/*
 * Wraps one spawned effect object for combat, putting it on a layer chosen by whether it draws
 * behind characters and restarting every child particle system from the start. A flag records
 * whether the object is a live pooled instance or a prefab, which decides whether it is later
 * deactivated or destroyed.
 */
using UnityEngine;

public class CombatEffect : BaseEffect
{
    public CombatEffect(string name, GameObject prefab, Vector3 pos, GameObject attachTo, bool behind, float scale, bool isPrefab) : base(prefab, pos, attachTo, behind, scale, isPrefab)
    {
        Name = name;
        // Callers pass isPrefab false when handing over an already-live pooled instance, so
        // IsPoolEffect is true exactly when no prefab is involved.
        m_isPoolEffect = isPrefab ? false : true;
    }

    public bool IsActive
    {
        get;set;
    }

    public string Name
    {
        get;set;
    }

    public override void Restart()
    {
        base.Restart();
        GameObject.SetActive(true);
        ParticleSystem[] ps = GameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in ps)
        {
            // Stopping and clearing before Play(true) removes leftover particles from an earlier
            // run, so each system visibly starts over.
            particle.Stop();
            particle.Clear();
            particle.Play(true);
        }
    }

    public bool IsPoolEffect
    {
        get { return m_isPoolEffect; }
    }

    private bool m_isPoolEffect;

    protected override int GetLayer(bool behind)
    {
        return LayerMask.NameToLayer(behind ? "CombatEffectBehindChar" : "CombatEffect");
    }

    public override void Destroy()
    {
        string name = mEffectObject != null ? mEffectObject.name : string.Empty;
        base.Destroy();
    }
}
