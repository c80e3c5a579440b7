using UnityEngine;
using System;

#region Character Properties
// Data structure for storing character class data from JSON
// Either a string or int for FromJson, must match the name of the JSON variable
[System.Serializable]
public class CharacterClassData
{
    /// <summary>
    /// Field names must match the JSON keys exactly for deserialisation to fill them.
    /// </summary>
    public ECharacterClass name;
    public string heroName;
    public string SwrveID;
    public float movementSpeed;
    public float nerve;
    public float range;
    public float dexterity;
    public float accuracy;
    public float perception; // chance to counter-attack when hit
    public float critChance;
    public float healthModifier;
    public float attackDamageModifier;
    public float attackSpeedModifier;
    public float healingAmountModifier;
    public float healingSpeedModifier;
    public float critEffectModifier;
    public float regen;
    public float regenRate;
    public float attackRegen;
    public float xpModifier; // modifier applied to XP gained for combat promotion
    public string defaultPrimaryWeaponId;
    public string defaultSecondaryWeaponId;
    public EquipmentItem defaultPrimaryWeapon;
    public EquipmentItem defaultSecondaryWeapon;
    public string icon;
    public float defenseModifier;
    public bool canEquip;
    public bool isMelee;
    public PathLocation academyTrainingPosition;
    public Building.eBuildingType craftBuilding;
    public int baseAvoidancePriority;
    public string layerRestriction;
    public bool ignoreLayerCosts;
    public float respawnDelay;
    public float questClassModifier;

    public string DisplayName
    { 
        get
        {
            //This assumes that there are STRING_CLASS entries for each class, 1-1 match
            return StringLocalisation.Localise("STRING_CLASS_" + name.ToString().ToUpper());
        }
    }
}


// character stuff per isomer level
[System.Serializable]
public class CharacterLevelStatsData
{
    /// <summary>
    /// One record per level. Health, damage and healing are whole numbers; speed and the modifiers
    /// are fractional.
    /// </summary>
    public int level;
    public float xpPerLevel;
    public int health;
    public int attackDamage;
    public float attackSpeed;
    public int healing;
    public float critEffect;
    public float baseXP;
    public float goldModifier;
    public float silverModifier;
    public float knockedOutTime;
    public float reviveCost;
    public float defense;
	public int famePoints;
}  
#endregion

#region Character Body
// isomer health levels
public class CharacterDamageSpec
{
    public BodyPart bodyPart;
    /// <summary>
    /// Whole-number percentage of health at which this damage spec applies to the named body part.
    /// </summary>
    public int healthPercentage;
}
#endregion Character

public class CharacterParticleSpec
{
    public string fxName;
    /// <summary>
    /// Whole-number percentage of health at which the named effect applies.
    /// </summary>
    public int healthPercentage;
}
