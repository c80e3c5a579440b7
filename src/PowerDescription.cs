/*
 * Holds a power's display, targeting, charge, animation, sound, buff and cost settings, plus two
 * free-form strings. descriptionParams is split on ';' by ParamDescriptions. powerParams is a
 * ';'-separated list of key:value pairs read through GetParam and GetEnumParam. Both getters first
 * call PopulateParamsIfNeeded, which fills a Hashtable once with string values, and they convert
 * the stored string on each read.
 */
using System;
using System.Collections;

[Serializable]
public class PowerDescription
{
    public string powerName;
    public string SwrveID;
    public string iconName;

    public string powerNameString;
    public string powerDescriptionString;

    public PowerEffectType effectGroup;

    public int rangeEffect;
	public float rangeActivation;
	public float minRangeActivation;
    public StatType statType1;
    public float percentageChange1;
    public StatType statType2;
    public float percentageChange2;

    public bool removeBuffOnFinish;

    public string particleEffect;
    public bool targetedAttack;
    public float pointsNeeded;
    public float pointsRegainRate;
    public float pointsRegainHidingRate;
    public float duration;

    public string AttachParticleEffect;
    public int boostHealthByPercent;
    public int chanceOfFleeing;
	public string aniToPlay;
	public ESFXEvent sfxToPlay;
    public OscarDirection forceDirection;

    public string chargeAnimation;
    public float chargeTime;
    public int coneAngle;

    public string overrideMovementAni;
    public string finalAni;
    public float damageMultiplier;

    public ShowRangeMode showRangeMode;

    public CombatState stateAfterCharge;

    public bool requireEnemyTargetInSight;

    public string powerParams;
    public string descriptionParams;

    public int buyAmber;

    private Hashtable m_paramTable = new Hashtable();

    /// <summary>
    /// Splits on every read without caching, and returns null rather than an empty array when
    /// descriptionParams is null or empty.
    /// </summary>
    public string[] ParamDescriptions
    {
        get
        {
            if(!string.IsNullOrEmpty(descriptionParams))
            {
                return descriptionParams.Split(';');
            }
            else
            {
                return null;
            }
        }
    }

    public T GetParam<T>(string key)
    {
        PopulateParamsIfNeeded();
        if(m_paramTable.ContainsKey(key))
        {
            // Convert.ChangeType turns the stored string into T, so "4" becomes 4 for int; a
            // string that cannot convert throws.
            return (T) Convert.ChangeType(m_paramTable[key], typeof(T));
        }
        else
        {
            return default(T);
        }
    }

    public T GetEnumParam<T>(string key)
    {
        return GetEnumParam(key, default(T));
    }

    public T GetEnumParam<T>(string key, T defaultValue)
    {
        PopulateParamsIfNeeded();
        if(m_paramTable.ContainsKey(key))
        {
            // Enum.Parse matches the name case-sensitively and throws on an unknown name. A
            // missing key returns the caller's default instead.
            return (T) Enum.Parse(typeof(T), m_paramTable[key].ToString());
        }
        else
        {
            return defaultValue;
        }
    }


    private void PopulateParamsIfNeeded()
    {
        // Fills only while the table is empty, so edits to powerParams are not seen once it has
        // entries. Example: "a:4;b:Fire" gives {a: "4", b: "Fire"}.
        if(m_paramTable.Count == 0 && !string.IsNullOrEmpty(powerParams))
        {
            string[] statsStrings = powerParams.Split(';');
            for(int n = 0; n < statsStrings.Length; ++n)
            {
                // Each entry needs a ':', and a trailing ';' leaves an empty entry that fails at
                // parts[1]. Text after a second ':' is ignored.
                string[] parts = statsStrings[n].Split(':');
                // Hashtable.Add throws on a repeated key. If that happens partway, the entries
                // already added stay and no later call retries.
                m_paramTable.Add(parts[0], parts[1]);
            }
        }
    }
}
