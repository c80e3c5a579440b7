/*
 * Spawns and tracks combat effects by name, drawing from per-name pools of reusable instances when
 * a pool exists and otherwise from a name-keyed prefab table. Awake must run first: it creates the
 * shared pool parent object and fills both tables. AddEffect puts each new effect in the running
 * list. Process advances those effects and retires finished ones through DestroyEffect, which
 * deactivates pooled objects under the pool parent and destroys the rest.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class PoolEffect
{
    public List<GameObject> instances = new List<GameObject> ();
    public string name;
    public int numUsed;

    private GameObject m_prefab;

    public PoolEffect(GameObject prefab)
    {
        m_prefab = prefab;
    }

    /// <summary>
    /// Hands out the first inactive instance that has not been destroyed, clearing and replaying
    /// its particles. When every instance is busy it instantiates another copy of the prefab, so
    /// the pool grows instead of failing.
    /// </summary>
    public GameObject GetAvailableInstance()
    {
        for (int i = 0; i < instances.Count; i++) {
            // Destroyed objects compare equal to null under Unity's equality, so they are skipped
            // but stay in the list.
            if(instances[i] == null) {
                continue;
            }

            if(!instances[i].activeSelf) {
                instances[i].SetActive (true);
                ParticleSystem[] ps = instances[i].GetComponentsInChildren<ParticleSystem>();
                foreach(ParticleSystem particle in ps) {
                    particle.Clear();
                    particle.Play ();
                }
                numUsed++;
                return instances[i];
            }
        }

        // Unlike the copies made in Awake, this one keeps Unity's default clone name.
        GameObject prefab = ((GameObject) GameObject.Instantiate (m_prefab));
        prefab.SetActive (true);
        instances.Add (prefab);
        // Depends on CombatEffectManager.Awake having already created s_poolGo.
        prefab.transform.parent = CombatEffectManager.s_poolGo.transform;
        numUsed++;
        return prefab;
    }
}

public class CombatEffectManager : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> m_effectPrefabs;

    [SerializeField]
    private List<GameObject> m_preInstantiatedEffectPrefabs;
	
	public GameObject m_characterLevelUpFX;
	
    List<CombatEffect> effects = new List<CombatEffect>();

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so prefab names must be unique across the
    /// inspector list and every AddRegionEffectPrefabs call.
    /// </summary>
    Dictionary<string, GameObject> m_effectPrefabsDictionary = new Dictionary<string, GameObject> ();
    /// <summary>
    /// AddEffect checks this table first, so a name that also appears in the prefab table always
    /// comes from the pool.
    /// </summary>
    Dictionary<string, PoolEffect> m_poolEffects = new Dictionary<string, PoolEffect>();
    public static GameObject s_poolGo;

    void Awake()
    {
        s_poolGo = new GameObject("PoolEffects");
        for (int i = 0; i < m_effectPrefabs.Count; i++) {
            m_effectPrefabsDictionary.Add(m_effectPrefabs[i].name, m_effectPrefabs[i]);
        }

        for(int i = 0; i < m_preInstantiatedEffectPrefabs.Count; i++) {
            PoolEffect effect = new PoolEffect(m_preInstantiatedEffectPrefabs[i]);
            effect.name = m_preInstantiatedEffectPrefabs[i].name;
            m_poolEffects.Add(effect.name, effect);
            // Each pooled prefab starts with 10 inactive copies, and GetAvailableInstance adds
            // more on demand.
            int NUM_EFFECTS = 10;
            for(int j = 0; j < NUM_EFFECTS; j++) {
                GameObject prefab = ((GameObject) GameObject.Instantiate (m_preInstantiatedEffectPrefabs[i]));
                // Resets the name so it no longer carries the "(Clone)" suffix that Instantiate
                // appends.
                prefab.name = effect.name;
                prefab.SetActive(false);
                prefab.transform.parent = s_poolGo.transform;
                effect.instances.Add (prefab);
            }
        }
    }

    public void AddRegionEffectPrefabs(List<GameObject> effects)
    {
        foreach (GameObject effectObj in effects) {
            m_effectPrefabsDictionary.Add (effectObj.name, effectObj);
        }
    }

    void OnDestroy() 
    {
    }

    public void DestroyEffect(CombatEffect effect)
    {
        effects.Remove (effect);
        if(effect.IsPoolEffect && effect.GameObject != null) {
            ParticleSystem[] particleSystems = effect.GameObject.GetComponentsInChildren<ParticleSystem>();
            foreach(ParticleSystem ps in particleSystems) {
                if(ps != null) {
                    ps.Stop ();
                    ps.Clear ();
                }
            }
            // Moving it back under the pool root and resetting its position detaches it from any
            // character, so it is not carried along with the character or destroyed with it.
            // Deactivating it lets GetAvailableInstance hand it out again.
            effect.GameObject.transform.parent = s_poolGo.transform;
            effect.GameObject.transform.position = Vector3.zero;
            effect.GameObject.SetActive(false);
            effect.Recycle();
        } else {                
            effect.Destroy();
        }
        effect.IsActive = false;
        effect = null;
    }

    public bool IsEffectRunning (CombatEffect effect)
    {
        return effects.Contains (effect);
    }

    public CombatEffect AddEffect(string name, Vector3 pos, GameObject attachTo, bool behind, float scale)
    {        
        CombatEffect effect;
        // On a pool hit the live instance is wrapped with isPrefab false, so the effect counts as
        // pooled. Otherwise the prefab itself is passed, and an unknown name makes the dictionary
        // indexer throw KeyNotFoundException.
        if(m_poolEffects.ContainsKey(name)) {
            GameObject effectObj = m_poolEffects[name].GetAvailableInstance();
            effect = new CombatEffect(name, effectObj, pos, attachTo, behind, scale, false);
        }
        else {
            effect = new CombatEffect (name, m_effectPrefabsDictionary[name], pos, attachTo, behind, scale, true);
        }
       
        if (effect != null) {
            effects.Add (effect);
        }
        effect.IsActive = true;
        return effect;
    }

    public void Process()
    {
        // The loop runs backwards because DestroyEffect removes entries from effects. Going
        // forwards would skip the element that shifts into index i.
        for (int i = effects.Count - 1; i >= 0; i--)
        {
            // A true result from the effect's own Process retires it.
            if (effects[i].Process())
            {
                DestroyEffect(effects[i]);
            }
        }
    }

    public void DestroyEffectsAttachedTo(GameObject obj)
    {
        // Matches are collected first because DestroyEffect changes effects, and doing that during
        // the scan would skip entries.
        List<CombatEffect> toRemove = new List<CombatEffect>();
        for (int i = 0; i < effects.Count; i++)
        {
            CombatEffect effect = effects[i];
            if (effect.GetAttachedTo() == obj)
            {
                toRemove.Add(effect);
            }
        }

        for (int i = 0; i < toRemove.Count; i++)
        {
            DestroyEffect(toRemove[i]);
        }
    }
}
