/*
 * Defines serializable item records: a GameItem base with shared catalog fields, and subclasses
 * for training, resources, research and equipment. Copying goes through Clone, where each subclass
 * copies its own fields and calls the base copy. ResourcesItem rescales its crafting time and
 * yield from a building's modifiers. EquipmentItem maps item types to stats and rates a candidate
 * against a Character's gear, either by equipping it for a moment and putting the old item back,
 * or by asking CharacterData for a stat with substituted primary and secondary equipment. It then
 * ranks items by that gain. EnemyGroupData splits colon-separated unit name lists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base item record. The copy constructor calls the virtual Clone, so when a subclass overrides
/// Clone, that override runs even from this constructor.
/// </summary>
[System.Serializable]
public class GameItem
{
	public GameItem() { }
	public GameItem(GameItem toBeCloned)
	{
		Clone(toBeCloned);
	}

	// Data Structure
	public string id = "invalid";
	public string SwrveID = string.Empty;
	//--------------------
	public EItemCategory category;
	public EItemType type;
	public string name = string.Empty;
	public string hiResPicture = string.Empty;
	public string hiResShadowPicture = string.Empty;
	public string description = string.Empty;
	public int levelRequirement;
	public string pixelisedIcon = string.Empty;
	public string animationBase = string.Empty;
	public string attachedParticleEffect = string.Empty;
	public string overrideAttack = string.Empty;
	//---------------------

	public int craftLevel;
	public int displayOrder = 1;
	public int craftingCost;
	public float craftingTime;

	// Runtime Structure
	public int atlasIndex
	{
		get;
		set;
	}
	
	/// <summary>
	/// Set at runtime alongside atlasIndex. Clone copies neither, so a clone starts with both at 0.
	/// </summary>
	public int atlasShadowIndex
	{
		get;
		set;
	}

	/// <summary>
	/// Copies the catalog fields from the source one by one; a null source leaves this item
	/// untouched. Strings are immutable, so sharing the references is the same as copying them.
	/// </summary>
	public virtual void Clone(GameItem ToBeCloned)
	{
		if(ToBeCloned == null)
			return;
		
		id = ToBeCloned.id;
		SwrveID = ToBeCloned.SwrveID;
		category = ToBeCloned.category;
		type = ToBeCloned.type;
		name = ToBeCloned.name;
		hiResPicture = ToBeCloned.hiResPicture;
		hiResShadowPicture = ToBeCloned.hiResShadowPicture;
		description = ToBeCloned.description;
		levelRequirement = ToBeCloned.levelRequirement;
		pixelisedIcon = ToBeCloned.pixelisedIcon;
		animationBase = ToBeCloned.animationBase;
		attachedParticleEffect = ToBeCloned.attachedParticleEffect;
		craftLevel = ToBeCloned.craftLevel;
		displayOrder = ToBeCloned.displayOrder;
		craftingCost = ToBeCloned.craftingCost;
		craftingTime = ToBeCloned.craftingTime;
	}
}



/// <summary>
/// Adds no Clone of its own, so cloning through the base copies only the GameItem fields and leaves
/// characterClass, craftBuilding and amount at their defaults.
/// </summary>
[System.Serializable]
public class TrainingItem : GameItem
{
	public ECharacterClass characterClass;
	public Building.eBuildingType craftBuilding;
	public int amount;
}

[System.Serializable]
public class ResourcesItem : GameItem
{
	public Building.eBuildingType craftBuilding;
	public int amount;

	public ResourcesItem() {}
	/// <summary>
	/// Clone is virtual, so this reaches the ResourcesItem override and copies amount and
	/// craftBuilding as well as the base fields.
	/// </summary>
	public ResourcesItem (ResourcesItem toBeCloned)
	{
		Clone(toBeCloned);
	}

	public ResourcesItem GetClone()
	{
		return new ResourcesItem(this);
	}

	/// <summary>
	/// Builds an instance of T and fills it from this item, so the result can be a subtype. Fields
	/// that T adds keep their defaults unless T overrides Clone to copy them.
	/// </summary>
	public T GetClone<T>() where T : ResourcesItem, new()
	{
		T clone = new T();
		clone.Clone(this);
		return clone;
	}

	/// <summary>
	/// Accepts only a ResourcesItem source. Any other type, or null, fails the cast and returns
	/// before anything is copied, including the base fields.
	/// </summary>
	public override void Clone(GameItem toBeCloned)
	{
		ResourcesItem cloned = toBeCloned as ResourcesItem;
		if(cloned == null)
			return;

		amount = cloned.amount;
		craftBuilding = cloned.craftBuilding;

		base.Clone(cloned);
	}

	/// <summary>
	/// Changes this item in place, so calling it again compounds the modifiers.
	/// craftAmountPercentIncrease acts as a multiplier, not an added percentage. Time example:
	/// craftingTime 100 with a reduction of 0.2 becomes 80. Amounts of 30 or less round up: 10 ×
	/// 1.25 = 12.5 gives 13.
	/// </summary>
	public void ApplyBuildingCraftModifiers(BuildingDescription desc)
	{
		// modify time
		craftingTime  = craftingTime * (1.0f - desc.craftTimePercentReduction);

		// modify the amount
		if(amount <= 30)
			amount = Mathf.CeilToInt (amount * desc.craftAmountPercentIncrease);
		else
		{
			// Larger amounts round down, then up to a multiple of 5, or of 10 once the scaled
			// amount passes 100. Example: 40 × 1.25 = 50 stays 50, while 80 × 1.3 = 104 becomes
			// 110.
			amount = Mathf.FloorToInt (amount * desc.craftAmountPercentIncrease);
			int rounding = 5;
			if(amount > 100)
				rounding = 10;
			int modulo = amount%rounding;
			
			if(modulo > 0)
				amount += rounding - modulo;
		}
	}
}

[System.Serializable]
public class ResearchItem : GameItem
{
	public ECharacterClass classId;
	public EResearchStats statModified;
	public float modifier;
	public int famePoints;
	
	public Currencies.Type currency;
	/// <summary>
	/// An overload rather than an override of GameItem.Clone, so it runs only when the source is
	/// statically a ResearchItem. Through a GameItem reference, just the base fields are copied.
	/// </summary>
	public void Clone(ResearchItem ToBeCloned)
	{
		if(ToBeCloned == null)
			return;
		
		base.Clone(ToBeCloned);
		
		classId = ToBeCloned.classId;
		statModified = ToBeCloned.statModified;
		modifier = ToBeCloned.modifier;
		famePoints = ToBeCloned.famePoints;
	}
}


/// <summary>
/// Equipment record with combat stats and pricing. It is ordered by how much its main stat would
/// help the character it is tied to.
/// </summary>
[System.Serializable]
public class EquipmentItem : GameItem, System.IComparable<EquipmentItem>
{
	public EquipmentItem() { }
	public EquipmentItem(EquipmentItem ToBeCloned)
	{
		Clone(ToBeCloned);
	}
	
	// DataStructure
	public float attackSpeed;
	public int attackDamage;
	public int healthPoints;
	public float defenseModifier;
	public float criticalMultiplier;
	public int damageRadius;
	public float delayExplode;
	public bool breakable = true;
	public bool enemyEquippable = true;
	public bool canBeTraded = true;
	public bool canBeWished = true;
	public EItemOrigin origin = EItemOrigin.Imperiale;
	public EEquipmentItemCategory equipmentItemCategory = EEquipmentItemCategory.None;
	public bool explodeOnProximity;
	public float lastingEffectDuration;
	public float tickPeriod;
	public float dollarEquivalentPrice;
	public int buySilver;
	public int buyAmber;

	public string soundBank = string.Empty;

	// Runtime Structure
	private Character craftingTiedCharacter;
	/// <summary>
	/// Runtime links reached through the SuggestedCharacter and SuggestedTradeRequestItem
	/// properties below. CompareTo ranks items by the tied character.
	/// </summary>
	private TradeRequestItem craftingTiedRequestItem;

	/// <summary>
	/// An overload, not an override, like ResearchItem's: a GameItem-typed call copies only the
	/// base. The two runtime links are read through their properties, so a trade request that has
	/// turned invalid arrives in the clone as null.
	/// </summary>
	public void Clone(EquipmentItem ToBeCloned)
	{
		if(ToBeCloned == null)
			return;

		base.Clone(ToBeCloned);

		attackSpeed = ToBeCloned.attackSpeed;
		attackDamage = ToBeCloned.attackDamage;
		healthPoints = ToBeCloned.healthPoints;
		criticalMultiplier = ToBeCloned.criticalMultiplier;
		damageRadius = ToBeCloned.damageRadius;
		delayExplode = ToBeCloned.delayExplode;

		craftingTiedCharacter = ToBeCloned.SuggestedCharacter;
		craftingTiedRequestItem = ToBeCloned.SuggestedTradeRequestItem;
		breakable = ToBeCloned.breakable;
		enemyEquippable = ToBeCloned.enemyEquippable;
		canBeTraded = ToBeCloned.canBeTraded;
		canBeWished = ToBeCloned.canBeWished;
		origin = ToBeCloned.origin;
		equipmentItemCategory = ToBeCloned.equipmentItemCategory;
		buySilver = ToBeCloned.buySilver;
		buyAmber = ToBeCloned.buyAmber;
		defenseModifier = ToBeCloned.defenseModifier;
		explodeOnProximity = ToBeCloned.explodeOnProximity;
		lastingEffectDuration = ToBeCloned.lastingEffectDuration;
		tickPeriod = ToBeCloned.tickPeriod;
		dollarEquivalentPrice = ToBeCloned.dollarEquivalentPrice;
		buySilver = ToBeCloned.buySilver;
		buyAmber = ToBeCloned.buyAmber;
		soundBank = ToBeCloned.soundBank;
	}

	public Character SuggestedCharacter
	{
		get
		{
			return craftingTiedCharacter;
		}
		set
		{
			craftingTiedCharacter = value;
		}
	}

	public TradeRequestItem SuggestedTradeRequestItem
	{
		get
		{
			// Drops a request whose valid flag has gone false. The stored reference is then
			// cleared for good, so later reads return null even if the flag changes back.
			if(craftingTiedRequestItem != null && craftingTiedRequestItem.valid == false)
				craftingTiedRequestItem = null;

			return craftingTiedRequestItem;
		}
		set
		{
			craftingTiedRequestItem = value;
		}
	}

	/// <summary>
	/// Any type whose enum value is below 100 counts as equippable, except Arrow.
	/// </summary>
	public bool IsEquippable
	{
		get
		{
			return type != EItemType.Arrow
				&& (int)type < 100;
		}
	}
	public bool IsBow
	{
		get
		{
			return type == EItemType.Bow;
		}
	}
	public bool IsArrow
	{
		get
		{
			return type == EItemType.Arrow;
		}
	}
	public bool IsMeleeWeapon
	{
		get
		{
			return
				type == EItemType.Sword
				|| type == EItemType.TwoHandedSword
				|| type == EItemType.Hammer
				|| type == EItemType.Dagger
				|| type == EItemType.Fist;
		}
	}
	public bool IsShield
	{
		get
		{
			return type == EItemType.Shield;
		}
	}
	public bool IsArmor
	{
		get
		{
			return 
				type == EItemType.Armor;
		}
	}
	public bool IsGrenade
	{
		get
		{
			return type == EItemType.Grenades;
		}
	}
	public bool IsPouch
	{
		get
		{
			return type == EItemType.Pouch;
		}
	}
	/// <summary>
	/// Counts bows and grenades as ranged; arrows and pouches are not.
	/// </summary>
	public bool IsRanged
	{
		get
		{
			return IsBow || IsGrenade;
		}
	}
	public bool IsSword
	{
		get
		{
			return type == EItemType.Sword || type == EItemType.TwoHandedSword;
		}
	}
	public bool IsHammer
	{
		get
		{
			return type == EItemType.Hammer;
		}
	}

	/// <summary>
	/// Builds a localisation key from the enum name; for example, Sword gives
	/// STRING_EQUIPMENTTYPE_SWORD.
	/// </summary>
	public string GetItemTypeUIName()
	{
		return "STRING_EQUIPMENTTYPE_" + type.ToString().ToUpper();
	}

	/// <summary>
	/// Damage and DPS share one icon. A stat without a case gets "-".
	/// </summary>
	public static string GetStatIconName(StatType stat)
	{
		switch(stat)
		{
		case StatType.Damage: 		return "ui_icon_infoboxDPS";
		case StatType.DPS: 		return "ui_icon_infoboxDPS";
		case StatType.AttackSpeed: 	return "ui_speed";
		case StatType.Health: 		return "ui_icon_infoboxLife";
		case StatType.Defense: 		return "ui_icon_infoboxDFS";
		case StatType.CriticalModifier: return "ui_icon_infoboxCritical";
		default:			return "-";
		}
	}

	public static string GetStatDescription(StatType stat)
	{
		switch(stat)
		{
		case StatType.Damage:
			return "STRING_ITEM_ATTR_DAMAGE";
		case StatType.DPS:
			return "STRING_GUI_DPS";
		case StatType.AttackSpeed:
			return "STRING_ITEM_ATTR_SPEED";
		case StatType.Health:
			return "STRING_GUI_HP";
		case StatType.Defense:
			return "STRING_ITEM_ATTR_DEFENCE";
		case StatType.CriticalModifier:
			return "STRING_ITEM_ATTR_CRITICAL";
		default:
			return "UNKNOWN_STAT";
		}
	}

	/// <summary>
	/// Converts each stat to a display integer, and DPS returns raw attackDamage just like Damage.
	/// Floats are scaled and rounded: attackSpeed 1.25 gives 125 and criticalMultiplier 1.5 gives
	/// 150. defenseModifier 0.035 gives 35 because defense is scaled by 1000 rather than 100.
	/// Unmatched stats, including Invalid, give 0.
	/// </summary>
	public static int GetStatValue(StatType statType, EquipmentItem item)
	{
		switch(statType)
		{
		case StatType.Damage:
			return item.attackDamage;
		case StatType.DPS:
			return item.attackDamage;
		case StatType.AttackSpeed:
			return Mathf.RoundToInt(item.attackSpeed*100);
		case StatType.Health:
			return item.healthPoints;
		case StatType.Defense:
			return Mathf.RoundToInt(item.defenseModifier*1000);
		case StatType.CriticalModifier:
			return Mathf.RoundToInt(item.criticalMultiplier*100);
		default:
			return 0;
		}
	}

	/// <summary>
	/// Items whose type has no main stat map to Invalid and so return 0.
	/// </summary>
	public static int GetMainStatValue(EquipmentItem item)
	{
		StatType mainStat = GetMainStat(item);
		return GetStatValue(mainStat, item);
	}

	/// <summary>
	/// Measures the effect by really equipping the item on the character and reading the stat
	/// before and after. It then re-equips whatever Equip returned.
	/// </summary>
	public static float GetStatGain(Character character, EquipmentItem toBeEquipped, StatType stat)
	{
		float gain = 0;
		
		float preEquipValue = character.CharacterData.GetStat(stat);
		
		EquipmentItem previousEquipment = character.Equip(toBeEquipped);
		
		float postEquipValue = character.CharacterData.GetStat(stat);
		
		character.Equip(previousEquipment); // set back whatever you had before
		
		// The result is the value before minus the value after, so a stat that rises when the item
		// is equipped gives a negative number: 100 before and 120 after yields -20.
		gain = preEquipValue - postEquipValue;
		
		return gain;
	}

	/// <summary>
	/// True when current scores lower than toCompare, meaning toCompare is the better pick for c.
	/// Equal scores give false.
	/// </summary>
	public static bool IsScoreBetter(Character c, EquipmentItem current, EquipmentItem toCompare)
	{
		if(GetScoreDifference(c, current, toCompare) < 0)
			return true;
		
		return false;
	}
	
	public static float GetWeaponScore(Character c, EquipmentItem weapon)
	{
		EquipmentItem previousEquipment = c.Equip(weapon);
		
		float defense = c.CharacterData.GetStat(StatType.Defense);
		float maxHp = c.CharacterData.MaxHealth;
		float dps = c.CharacterData.DPS;
		
		// The score adds DPS to an effective-health term: maxHp scaled by 1/(1 − defense), then
		// divided by 10. Example: DPS 50, maxHp 200 and defense 0.2 give 50 + 200/0.8/10 = 75. A
		// defense of exactly 1 divides by zero and gives infinity.
		float score = dps + (float)maxHp/(1-defense)/10f;
		
		// Restoring here matters because GetScoreDifference scores two items in a row on the same
		// character, and the second must start from the original gear.
		c.Equip(previousEquipment); // set back whatever you had before
		
		return score;
	}
	
	public static float GetScoreDifference(Character c, EquipmentItem current, EquipmentItem other)
	{
		return GetWeaponScore(c, current) - GetWeaponScore(c, other);
	}
	
	/// <summary>
	/// Positive when current's main-stat value exceeds other's. If the two items measure different
	/// stats, the raw integers are still compared.
	/// </summary>
	public static int GetMainStatDifference(EquipmentItem current, EquipmentItem other)
	{
		return GetMainStatValue(current) - GetMainStatValue(other);
	}
	
	/// <summary>
	/// Grenades and arrows rank by damage, bows and pouches by attack speed, shields by defense and
	/// armor by health. Any other type gives Invalid. CriticalModifier is never a main stat.
	/// </summary>
	public static StatType GetMainStat(EquipmentItem item)
	{
		switch(item.type)
		{
		case EItemType.Sword:
		case EItemType.Grenades:
		case EItemType.Arrow:
		case EItemType.Hammer:
		case EItemType.TwoHandedSword:
		case EItemType.Dagger:
		case EItemType.Fist:
			
			return StatType.Damage;
			
		case EItemType.Bow:
		case EItemType.Pouch:
			
			return StatType.AttackSpeed;
			
		case EItemType.Shield:
			
			return StatType.Defense;
			
		case EItemType.Armor:
			
			return StatType.Health;
			
		default: 		return StatType.Invalid;
		}
	}
	
	/// <summary>
	/// Lists every stat the item changes besides its main one, in the fixed order Damage,
	/// AttackSpeed, Defense, Health, CriticalModifier. A float counts as zero when
	/// Mathf.Approximately says so. Example: a Shield with attackDamage 5 and healthPoints 20 gives
	/// [Damage, Health]. Since no type has CriticalModifier as its main stat, a nonzero
	/// criticalMultiplier is always listed.
	/// </summary>
	public static List<StatType> GetSecondaryStats(EquipmentItem item)
	{
		List<StatType> statsModified = new List<StatType>();
		
		StatType mainStat = GetMainStat(item);
		
		if(item.attackDamage != 0 && mainStat != StatType.Damage)
			statsModified.Add (StatType.Damage);
		
		if(!Mathf.Approximately(item.attackSpeed, 0) && mainStat != StatType.AttackSpeed)
			statsModified.Add (StatType.AttackSpeed);
		
		if(!Mathf.Approximately(item.defenseModifier, 0) && mainStat != StatType.Defense)
			statsModified.Add (StatType.Defense);
		
		if(item.healthPoints != 0 && mainStat != StatType.Health)
			statsModified.Add (StatType.Health);
		
		if(!Mathf.Approximately(item.criticalMultiplier, 0) && mainStat != StatType.CriticalModifier)
			statsModified.Add (StatType.CriticalModifier);
		
		return statsModified;
	}

	/// <summary>
	/// Gets the item's score for a given character.
	/// </summary>
	/// <returns>The item's score over characters current equipment.</returns>
	/// <param name="c">The character.</param>
	public float getItemScoreFor (Character c)
	{
		StatType statRelevance = GetMainStat (this);
		
		// Both sides come from the same GetStat overload with explicit primary and secondary
		// equipment. IsPrimaryEquipment decides which slot this item replaces.
		float currentStatValue = c.CharacterData.GetStat(statRelevance, c.CharacterData.GetPrimaryEquipment(), c.CharacterData.GetSecondaryEquipment());
		
		float newItemValue = currentStatValue;
		
		if(c.CharacterData.IsPrimaryEquipment(type))
		{
			newItemValue = c.CharacterData.GetStat(statRelevance, this, c.CharacterData.GetSecondaryEquipment());
		}
		else
		{
			newItemValue = c.CharacterData.GetStat(statRelevance, c.CharacterData.GetPrimaryEquipment(), this);
		}
		
		// Relative gain, clamped at 0: a main stat of 100 rising to 120 scores 0.2. With
		// currentStatValue 0, the float division gives infinity, or NaN if the new value is also
		// 0, and the < 0 test leaves both as they are.
		float newItemScore = (newItemValue - currentStatValue)/(float)currentStatValue;
		if(newItemScore < 0)
			newItemScore = 0;//we don't care about this number if it's off.
		return newItemScore;
	}

	/// <summary>
	/// Gets the number of characters in the current tree that would benefit from this item
	/// </summary>
	/// <returns>The number of characters in tree that would benefit from this item.</returns>
	public int getNumberOfCharactersInTreeThatWouldBenefitFromThisItem ()
	{
		// Counts characters who can equip this item's type and would gain a positive amount in its
		// main stat. Characters below levelRequirement count as no gain because the helper returns
		// 0 for them.
		List<Character> c = MonoSingleton<App>.Instance.CharacterManager.GetAllTreeInhabitants(false);
		int numberOfBeneficialCharsInTree = 0;

		foreach(Character ch in c){
			//does the character of this type, and is the item beneficial?
			if(ch.CharacterData.GetEquippableItemTypes().Contains(type) && getItemBenefitOverCharacterCurrentEquipment(ch)>0)
				numberOfBeneficialCharsInTree++;
			}

		return numberOfBeneficialCharsInTree;
	}

	/// <summary>
	/// Gets the item beneficial for a given character.
	/// </summary>
	/// <returns>The item benefit over character's current equipment.</returns>
	/// <param name="c">The character.</param>
	public float getItemBenefitOverCharacterCurrentEquipment(Character c){
		// Returns an absolute gain clamped at 0, rather than the ratio that getItemScoreFor gives.
		// It returns 0 when the character's level is below levelRequirement.
		bool canUse = c.CharacterData.Level >= levelRequirement;
		
		if(canUse)
		{
			StatType statRelevance = GetMainStat (this);
			EquipmentItem primaryEquipped = null;
			EquipmentItem secondaryEquipped = null;
			// This item takes the primary slot if the character treats its type as primary,
			// otherwise the secondary slot. The other slot keeps what is already equipped.
			if(c.CharacterData.IsPrimaryEquipment(type))
			{
				primaryEquipped = this;
				secondaryEquipped = c.CharacterData.GetSecondaryEquipment();
			}
			else
			{
				primaryEquipped = c.CharacterData.GetPrimaryEquipment();
				secondaryEquipped = this;
			}
			
			// The baseline uses GetStat without equipment arguments, so it reflects whatever is
			// currently equipped.
			float currentStatValue = c.CharacterData.GetStat(statRelevance);
			float newStatValue = c.CharacterData.GetStat(statRelevance, primaryEquipped, secondaryEquipped);
			float difference = newStatValue-currentStatValue;
			if(difference<0)
				difference = 0;
			return difference;
		}
		return 0;
	}

	/// <summary>
	/// Given two characters, it returns the character that benefits most from this item than the other.
	/// </summary>
	/// <returns>The character that benefits more, or null if neither can use the item.</returns>
	/// <param name="c1">The first character.</param>
	/// <param name="c2">The second character.</param>
	public Character MostBeneficialTo(Character c1, Character c2){

		// Checks level first: if only one character meets levelRequirement, that character wins
		// outright, and if neither does, the result is null. When both qualify, each gain is
		// computed as in getItemBenefitOverCharacterCurrentEquipment.
		bool nodeEvaluationCanUse = c1.CharacterData.Level >= levelRequirement;
		bool suggestedCharacterCanUse = c2.CharacterData.Level >= levelRequirement;
		
		if(nodeEvaluationCanUse && suggestedCharacterCanUse)
		{
			StatType statRelevance = GetMainStat (this);
			EquipmentItem primaryEquipped = null;
			EquipmentItem secondaryEquipped = null;
			if(c1.CharacterData.IsPrimaryEquipment(type))
			{
				primaryEquipped = this;
				secondaryEquipped = c1.CharacterData.GetSecondaryEquipment();
			}
			else
			{
				primaryEquipped = c1.CharacterData.GetPrimaryEquipment();
				secondaryEquipped = this;
			}
			
			float currentStatValue = c1.CharacterData.GetStat(statRelevance);
			float newStatValue = c1.CharacterData.GetStat(statRelevance, primaryEquipped, secondaryEquipped);
			float differenceNode = newStatValue-currentStatValue;
			if(differenceNode<0)
				differenceNode = 0;
			
			EquipmentItem primaryEquippedSuggested = null;
			EquipmentItem secondaryEquippedSuggested = null;
			if(c2.CharacterData.IsPrimaryEquipment(type))
			{
				primaryEquippedSuggested = this;
				secondaryEquippedSuggested = c2.CharacterData.GetSecondaryEquipment();
			}
			else
			{
				primaryEquippedSuggested = c2.CharacterData.GetPrimaryEquipment();
				secondaryEquippedSuggested = this;
			}
			
			float currentStatValueSuggested = c2.CharacterData.GetStat(statRelevance);
			float newStatValueSuggested = c2.CharacterData.GetStat(statRelevance, primaryEquippedSuggested, secondaryEquippedSuggested);
			float differenceSuggested = newStatValueSuggested-currentStatValueSuggested;
			if(differenceSuggested<0)
				differenceSuggested = 0;
			
			// Gains within Mathf.Approximately count as a tie. Character.CompareTo settles it, and
			// c1 wins when it returns 0 or more.
			if(Mathf.Approximately(differenceNode, differenceSuggested)){
				return (c1.CompareTo(c2) >= 0)? c1: c2;
			}
			else if(differenceNode > differenceSuggested){
				return c1;//return this
			}
			
			return c2;//return the other
		}
		else if(nodeEvaluationCanUse && !suggestedCharacterCanUse)
		{
			return c1;
		}
		else if(!nodeEvaluationCanUse && suggestedCharacterCanUse)
		{
			return c2;
		}
		else
		{
			return null;// nobody thinks he/she is suitable for this.
		}
	
	}


	#region IComparable implementation
	/// <summary>
	/// Sorts items so the one with the larger benefit comes first. Each item is scored against its
	/// own SuggestedCharacter, so two items tied to different characters are compared by those
	/// characters' gains.
	/// </summary>
	public int CompareTo (EquipmentItem other)
	{
		// If either side has no character, falls back to main-stat values in descending order.
		// Example: this with damage 30 against other with 20 gives 20 − 30 = −10, so this sorts
		// first.
		if(SuggestedCharacter == null || other.SuggestedCharacter == null)
			return GetMainStatDifference(other, this);
		
		EquipmentItem equippedItemFromSuggestedCharacter = SuggestedCharacter.CharacterData.GetEquipment(type);
		EquipmentItem equippedItemFromOther = other.SuggestedCharacter.CharacterData.GetEquipment(other.type);

		StatType thisStatRelevance = GetMainStat (this);
		StatType otherStatRelevance = GetMainStat (other);

		EquipmentItem primaryEquipped = null;
		EquipmentItem secondaryEquipped = null;
		if(SuggestedCharacter.CharacterData.IsPrimaryEquipment(type))
		{
			primaryEquipped = this;
			secondaryEquipped = SuggestedCharacter.CharacterData.GetSecondaryEquipment();
		}
		else
		{
			primaryEquipped = SuggestedCharacter.CharacterData.GetPrimaryEquipment();
			secondaryEquipped = this;
		}

		float thisCurrentStatValue = SuggestedCharacter.CharacterData.GetStat(thisStatRelevance);
		float thisNewStatValue = SuggestedCharacter.CharacterData.GetStat(thisStatRelevance, primaryEquipped, secondaryEquipped);

		float difference = thisNewStatValue-thisCurrentStatValue;

		// The slot is chosen and filled with the other item's SuggestedCharacter.
		if(other.SuggestedCharacter.CharacterData.IsPrimaryEquipment(other.type))
		{
			primaryEquipped = other;
			secondaryEquipped = other.SuggestedCharacter.CharacterData.GetSecondaryEquipment();
		}
		else
		{
			primaryEquipped = other.SuggestedCharacter.CharacterData.GetPrimaryEquipment();
			secondaryEquipped = other;
		}
		
		float otherCurrentStatValue = other.SuggestedCharacter.CharacterData.GetStat(otherStatRelevance);
		float otherNewStatValue = other.SuggestedCharacter.CharacterData.GetStat(otherStatRelevance, primaryEquipped, secondaryEquipped);

		float otherDifference = otherNewStatValue-otherCurrentStatValue;

		// Clamping turns every loss into no gain, so two items that would both lower their stats
		// tie here.
		if(difference < 0)
			difference = 0;

		if(otherDifference < 0)
			otherDifference = 0;

		if(difference > otherDifference)
			return -1;

		if(difference < otherDifference)
			return 1;

		// Equal benefits defer to the order of the tied characters.
		return SuggestedCharacter.CompareTo(other.SuggestedCharacter);
	}
	
	#endregion
}


/// <summary>
/// Enemy group read from data. Its unit lists arrive as colon-separated strings, while
/// ObligatoryUnits and SecondaryUnits hold CharacterData lists assigned through their public
/// setters.
/// </summary>
[System.Serializable]
public class EnemyGroupData
{
	public string id;
	public string obligatoryUnits;
	public string secondaryUnits;

	public int numberOfColumns;
	public int fleeAfterPercentageDead;

	public List<CharacterData> ObligatoryUnits {get; set;}
	public List<CharacterData> SecondaryUnits {get; set;}

	/// <summary>
	/// Splits again on every access and returns a new array each time. "A:B" gives two names, an
	/// empty string gives one empty name, and a null string throws.
	/// </summary>
	public string[] ObligatoryUnitNames => this.obligatoryUnits.Split(':');
	public string[] SecondaryUnitNames => this.secondaryUnits.Split(':');
}
