using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Static definition shared by every live instance of a character type; colon-separated strings are
/// expanded lazily into the lists below.
/// </summary>
[System.Serializable]
public class CharacterData
{
	public string charId;
	public string name;
	public string SwrveID;

	public ECharacterClass classId;
	public CharacterClassData classData;
	public CharacterType characterType;
	public string portrait;
	public string frontEndPortrait;
	public string description;
	public string skeletonPrefab;
	public CombatEntityType entityType = CombatEntityType.Character;

	public CombatAlliance defaultAlliance;
	public CombatBehaviour defaultBehaviour;

	public int avoidancePriority;
	public Gender gender = Gender.None;
	public NamePolicy namePolicy = NamePolicy.GreekGeneral;


	// Preferred origin of the character, used when generating an appropriate name and customisation for this character.
	public EItemOrigin preferredOrigin = EItemOrigin.None;

	public int collisionRadius;
	public int collisionWidth;
	public bool obstructLineOfSight;
	public int visionRange;
	public int shoutingRange;
	public float xpModifier;

	public string animationBaseName;

	public string aoeEffect;
	public CharacterAoEData aoeEffectData;

	// All expected to be normalised but could do something more extreme to make a particularly interesting unit?
	public float accuracyBonus = 0f;
	public float dexterityBonus = 0f;
	public float movementSpeedModifier = 0f;
	public float nerveBonus = 0f;
	public float rangeBonus = 0f;
	public float perceptionBonus = 0f;
	
	public float critChanceBonus = 0f;
	public float healthModifier = 0f;
	public float attackDamageModifier = 0f;
	public float attackSpeedModifier = 0f;
	public float critEffectModifier = 0f;
	public float regenModifier = 0f;			// How fast the unit regens health out of combat
	public float regenRateModifier = 0f;
	public float attackRegenModifier = 0f;	// How fast the unit regens attacks
	
	// Loot
	public float personalDropChance;
	public int lootEquipment;
	public string lootFood;
	public int silverMin;
	public int silverMax;
	public int gold;
	public int lootHealth;
	
	public int FOVAngle;
	private List<string> lootFoodStrings = new List<string>();

	private List<string> specialPowerNameStrings = new List<string>();
	public string specialPowerName;
	public bool autoEquip;
	public List<string> SpecialPowers
	{
		get
		{
			// If the name string yields no entries, the list stays empty and the string is
			// re-split on every access.
			if (specialPowerNameStrings.Count == 0)
			{
				// Cached on first read: the split runs only while the list is empty, so editing
				// specialPowerName afterwards has no effect. Empty entries from "::" or a trailing
				// ':' are dropped, and a null specialPowerName throws here.
				string [] split = specialPowerName.Split(new char[] { ':' });
				foreach (var spec in split)
				{
					if (!spec.Equals(string.Empty))
					{
						specialPowerNameStrings.Add(spec);
					}
				}
			}
			return specialPowerNameStrings;
		}
	}

	public List<string> LootFood
	{
		get
		{
			if(lootFoodStrings.Count == 0)
			{
				// Same lazy parse as SpecialPowers: "a::b:" gives ["a","b"], and the result is
				// kept for the life of this object.
				string[] split = lootFood.Split(new char[] { ':' });
				foreach (var spec in split)
				{
					if (!spec.Equals(string.Empty))
					{
						lootFoodStrings.Add(spec);
					}
				}
			}
			return lootFoodStrings;
		}
	}
	
	public int     shootHeightOffset = 0;
	public string  deactivateParts;
	private List<CharacterParticleSpec> particleSpecs  = new List<CharacterParticleSpec>();
	private List<CharacterDamageSpec>   damageSpecs    = new List<CharacterDamageSpec>();
	public List<CharacterParticleSpec>  ParticleSpecs
	{
		get
		{
			// Populate with values from the string if need be
			if (particleSpecs.Count == 0 && particleEffects != string.Empty)
			{
				int loop = 0;
				// Expects "percent:fx" pairs such as "50:Smoke:25:Fire", which gives two specs. An
				// odd entry count throws on split[loop + 1], and a non-integer percent throws in
				// int.Parse.
				string[] split = particleEffects.Split(new char[] { ':' });
				// Parse in turning point/fx name pairs
				for (loop = 0; loop < split.Length; loop += 2)
				{
					CharacterParticleSpec partSpec = new CharacterParticleSpec();
					
					partSpec.healthPercentage = int.Parse(split[loop]);
					partSpec.fxName = split[loop + 1];
					
					particleSpecs.Add(partSpec);
				}
			}
			
			return particleSpecs;
		}
	}
	public List<CharacterDamageSpec>    DamageSpecs
	{
		get
		{
			// Populate with values from the string if required
			if (damageSpecs.Count == 0 && deactivateParts != string.Empty)
			{
				int loop = 0;
				// Expects "percent:BodyPart" pairs such as "50:Clothes". Enum.Parse is
				// case-sensitive and throws for a name not in BodyPart.
				string [] split = deactivateParts.Split(new char[] { ':' });
				// Parse in turning point/body part pairs
				for (loop = 0; loop < split.Length; loop += 2)
				{
					CharacterDamageSpec damSpec = new CharacterDamageSpec();
					
					damSpec.healthPercentage = int.Parse(split[loop]);
					damSpec.bodyPart = (BodyPart) System.Enum.Parse(typeof(BodyPart), split[loop + 1]);
					
					damageSpecs.Add(damSpec);
				}
			}
			
			return damageSpecs;
		}
	}
	
	// These are used in the search and stats view
	public string soundBanks;
	public string particleEffects;
	public float defenseModifier;

	
	public EquipmentItem DefaultPrimaryEquipment
	{
		get { return classData.defaultPrimaryWeapon; }
	}
	public EquipmentItem DefaultSecondaryEquipment
	{
		get { return classData.defaultSecondaryWeapon; }
	}
}
