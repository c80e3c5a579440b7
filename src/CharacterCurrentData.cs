/*
 * Holds one character's live state on top of its static CharacterData, class data and per-level
 * stats: health, XP and level, equipment, special power, temporary mutator bonuses and research
 * multipliers. GetStat is the hub: every overload funnels into the five-argument version, which
 * combines level data, class and character modifiers, equipment, and the bonus and research
 * fields, so max health, DPS and display values all follow from it. Health changes go through
 * CurrentHealth so OnHealthChange listeners are told, and equipment or health-bonus changes
 * rescale current health to keep its ratio to the new maximum. XP grows through AddXP, which calls
 * SetNewLevel for each threshold crossed, and SetNewLevel also refreshes the customisation.
 * SetNewClass swaps gear with the player inventory before resetting XP and level.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterCurrentData
{
	/// <summary>
	/// Factor that turns the 0 to 1 defense value into a display number in GetStatForDisplay, so
	/// 0.1 defense shows as 50.
	/// </summary>
	public const float DEF_DISPLAY_MOD = 500f;

	public delegate void HealthChangeEvent( CharacterCurrentData sender );
	public event HealthChangeEvent OnHealthChange;

	/// <summary>
	/// Raises OnHealthChange only when there is a subscriber; the null check avoids invoking an
	/// empty delegate.
	/// </summary>
	void	FireHealthChangeEvent()
	{
		if ( OnHealthChange != null )
		{
			OnHealthChange( this );
		}
	}


    CharacterData m_character;
    CharacterLevelStatsData m_levelData;
    ECharacterClass m_classType;
    CharacterClassData m_classData;
    int m_level;
    uint m_id;
    string m_stringId;
    string m_firstName;
    string m_lastName;
    EquipmentItem m_primaryEquipment;
    EquipmentItem m_secondaryEquipment;
	PowerDescription m_forcedSpecialPower;
	PowerDescription m_currentSpecialPower;

	public CharacterData Data { get { return m_character; } }
	public CharacterClassData ClassData { get { return m_classData; } set { m_classData = value; } }
    public CharacterLevelStatsData LevelStatsData { get { return m_levelData; } }
    
    public int CurrentHealth
    {
		get
		{
			return m_currentHealth;
		}
		set
		{
			// The change test uses the raw incoming value before clamping, so assigning -5 while
			// health is already 0 still fires the event even though the stored value stays 0.
			// Values below zero are clamped to 0; there is no upper clamp against MaxHealth.
			bool receiveEvent = (m_currentHealth != value);
			m_currentHealth = value < 0 ? 0 : value;

			if ( receiveEvent )
			{
				FireHealthChangeEvent();
			}
		}
	}
	/// <summary>
	/// Cast to int before returning, so fractions are dropped: baseXP 100 with character modifier
	/// 0.25 and class modifier 0.1 gives 135.
	/// </summary>
	public float ExperienceYield { get { return (int)(m_levelData.baseXP * (1f + m_character.xpModifier + m_classData.xpModifier)); } }

	// Specific override for the boss frontend, in order to guarantee designer defined special power
	public void SetForcedSpecialPower( PowerDescription power )
	{
		m_forcedSpecialPower = power;
	}

	public PowerDescription CurrentSpecialPower
	{
		get
		{
			// A forced power always wins over the selected one; the setter below changes only the
			// selected power, so it cannot displace a forced one.
			if ( m_forcedSpecialPower != null )
			{
				return m_forcedSpecialPower;	
			}

			return m_currentSpecialPower;
		}
		set
		{
			m_currentSpecialPower = value;
		}	
	}	
 
	/// <summary>
	/// Reads the selected power directly, so it ignores any power set through
	/// SetForcedSpecialPower.
	/// </summary>
	public string SelectedPowertName { get { return m_currentSpecialPower != null ? m_currentSpecialPower.powerName : string.Empty; } }

    /// <summary>
    /// CurrentHealth is an int but GetStat returns a float, so this is a float division: 30 of 120
    /// gives 0.25.
    /// </summary>
    public float NormalisedHealth { get { return CurrentHealth / GetStat( StatType.Health ); } }
    public int MaxHealth { get { return (int)GetStat( StatType.Health ); } }
    public int Level { get { return m_level; } }
    public uint ID { get { return m_id; } }
	public string CharId { get { return m_stringId; } }
	
	public string Name 
	{ 
		get 
		{ 
			// With no last name only the localised first name is used; for a Japanese system
			// language the last name comes first, so first 'A' and last 'B' give 'B A'.
			if( string.IsNullOrEmpty(m_lastName) )
			{
				return StringLocalisation.Localise(m_firstName);
			}
			else if( Application.systemLanguage == SystemLanguage.Japanese )
			{
				return StringLocalisation.Localise(m_lastName) + " " + StringLocalisation.Localise(m_firstName);
            }
			else
			{
				return StringLocalisation.Localise(m_firstName) + " " + StringLocalisation.Localise(m_lastName);
			}
		} 
	}
	public string FirstNameId { get { return m_firstName; } }
	public string LastNameId { get { return m_lastName; } }

	public void SetName(string firstName, string lastName)
	{
		m_firstName = firstName;
		m_lastName = lastName;
	}
	
	public float XP { get;  set; }
	/// <summary>
	/// xpPerLevel acts as a cumulative XP threshold: IsAtMaxExperienceLevel compares total XP
	/// against it, and the members below subtract the previous level's value to get per-level
	/// figures.
	/// </summary>
	public float NextLevelXP { get { return m_levelData.xpPerLevel; } }
	public float CurrentLevelXP
	{
		get
		{
			// Returns the XP earned inside the current level: at level 3 with XP 350 and a level 2
			// threshold of 300, this gives 50. At level 1 the total XP is returned as is.
			if ( m_levelData.level > 1 )
			{
				CharacterLevelStatsData prevLevelData = MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats( m_levelData.level - 1 );
				return XP - prevLevelData.xpPerLevel;
			}
			return XP;
		}
	}

	public float XPForCurrentLevel
	{
		get
		{
			// Width of the current level's XP band: a level 3 threshold of 600 minus a level 2
			// threshold of 300 gives 300.
			if ( m_levelData.level > 1 )
			{
				CharacterLevelStatsData prevLevelData = MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats( m_levelData.level - 1 );
				return m_levelData.xpPerLevel - prevLevelData.xpPerLevel;
			}
			return m_levelData.xpPerLevel;
		}
	}

	public float XPForLevel(int level)
	{
		// Same band width as XPForCurrentLevel but for any level, looked up in the game database
		// on each call; level 1 returns its full threshold.
		CharacterLevelStatsData levelData = MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats( level );
		if ( level > 1 )
		{
			CharacterLevelStatsData prevLevelData = MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats( level - 1 );
			return levelData.xpPerLevel - prevLevelData.xpPerLevel;
		}
		return levelData.xpPerLevel;
	}

	public int Leadership
	{
		// Heroes contribute 4 leadership, every other character type 0.
		get { return Data.characterType == CharacterType.Hero ? 4 : 0; }
	}	
		
	public float DPS { get { return GetStat( StatType.DPS ); } }
	
	CharacterCustomisationInstance m_customisation;
	public CharacterCustomisationInstance Customisation { get { return m_customisation; } }
	
	/// <summary>
	/// Short form with no class, equipment, power or XP; passing ECharacterClass.None makes the
	/// full constructor take its class data from the CharacterData.
	/// </summary>
	public CharacterCurrentData( string ID, string firstName, string lastName, CharacterData character, CharacterCustomisationInstance customisation, int level, float statsModifier )
		: this( ID, firstName, lastName, character, customisation, level, ECharacterClass.None, null, null, null, 0.0f, statsModifier ) {}
    public CharacterCurrentData( string ID, string firstName, string lastName, CharacterData character, CharacterCustomisationInstance customisation, int characterLevel, ECharacterClass classType, EquipmentItem primaryEquipment, EquipmentItem secondaryEquipment, PowerDescription specialPower, float xp, float statsModifier )
    {
		// m_statsModifier is set before the GetStat health call at the end of the constructor,
		// which scales max health by it.
		m_statsModifier = statsModifier;
		m_customisation = customisation;
		XP = xp;
		m_stringId = ID;
        // The numeric ID is the CRC32 of the string ID, so equal string IDs give equal numeric
        // IDs.
        m_id = (uint)new CRC32(ID);
        m_firstName = firstName;
        m_lastName = lastName;
        m_level = characterLevel;
        m_character = character;
        m_classType = classType;
        if (classType == ECharacterClass.None)
        {
            // This allows me to have one character class with 
            // unique class data. classId needs to be texturally the same asthe filename
            // used for the levelUp png icon
            m_classData = character.classData;
            // The class type is then taken from the class data's name, so m_classType is no longer
            // None after this branch.
            m_classType = m_classData.name;
        }
        else
        {
            m_classData = MonoSingleton<App>.Instance.GameDB.QueryCharacterClass(classType);
        }
        // Level data must be loaded before the health stat is read below, since GetStat uses
        // m_levelData.
        m_levelData = MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats(characterLevel);
		// A missing primary or secondary item falls back to the class default.
		m_primaryEquipment = (primaryEquipment != null) ? primaryEquipment : m_classData.defaultPrimaryWeapon;
		m_secondaryEquipment = (secondaryEquipment != null) ? secondaryEquipment : m_classData.defaultSecondaryWeapon;
		
		// Auto-equipped characters drop the passed and default gear: the primary comes from the
		// game database for this level, and Heavy and Bomb classes get the 'Hands' item as
		// secondary instead of a level-based weapon. The lookups receive this, so the class fields
		// set above are already in place.
		if(character.autoEquip)
		{
			m_primaryEquipment = MonoSingleton<App>.Instance.GameDB.GetEnemyPrimaryWeapon(this, characterLevel);
			if(m_classType == ECharacterClass.Heavy || m_classType == ECharacterClass.Bomb)
			{
				m_secondaryEquipment = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>("Hands");
			}
			else
			{
				m_secondaryEquipment = MonoSingleton<App>.Instance.GameDB.GetEnemySecondaryWeapon(this, characterLevel);
			}
		}
        // Health starts full and is computed only after the equipment is chosen, because item
        // healthPoints add to the maximum.
        CurrentHealth = (int)GetStat( StatType.Health );
		
		// With no explicit power, the first entry of the character's special power list is used;
		// with an empty list the power stays null.
		if(specialPower == null)
		{
			if(Data.SpecialPowers.Count > 0)
			{
				CurrentSpecialPower = MonoSingleton<App>.Instance.GameDB.QueryPowerDescription(Data.SpecialPowers[0]);
			}
		}
		else
		{
			CurrentSpecialPower = specialPower;
		}
    }
	
    /// <summary>
    /// Backing value for CurrentHealth; writes should go through the property so listeners are
    /// notified.
    /// </summary>
    int m_currentHealth;
    
    // useful stuff for mutators
    int m_healthBonus;
    /// <summary>
    /// Damage, movement and attack speed bonuses are multipliers that start at 1; the others are
    /// added and start at 0. ResetStatBonus restores these starting values.
    /// </summary>
    float m_speedBonus = 1;
    float m_attackSpeedBonus = 1;
    float m_damageBonus = 1;
	float m_defenseBonus;
	float m_attackRegenBonus;
	float m_regenBonus;
	
	/// <summary>
	/// Scales damage and health in GetStat, including the added health bonus.
	/// </summary>
	float m_statsModifier = 1.0f;
	
	
	// research stats
	float m_researchAttackSpeed = 0f;
	/// <summary>
	/// Attack speed and defence research values are added as given; the others are multipliers that
	/// ApplyResearchStat keeps at 1 or above.
	/// </summary>
	float m_researchDefence = 0f;
	float m_researchHealth = 1f;
	float m_researchMovementSpeed = 1f;
	float m_researchXPRate = 1f;
	float m_researchRange = 1f;
	float m_researchRadius = 1f;
	float m_researchSpecialMoveChargeRate = 1f;
	
	public void Reequip()
	{
		// Only breakable items are replaced, with the inventory's best equipment of the class
		// default's type for the current level; if none is found, the class default is used.
		if(m_primaryEquipment.breakable)
		{
			m_primaryEquipment = MonoSingleton<App>.Instance.PlayerInventory.FindBestEquipment(m_classData.defaultPrimaryWeapon.type, Level);
			if(m_primaryEquipment == null)
			{
				m_primaryEquipment = m_classData.defaultPrimaryWeapon;
			}
		}
		if(m_secondaryEquipment.breakable)
		{
			m_secondaryEquipment = MonoSingleton<App>.Instance.PlayerInventory.FindBestEquipment(m_classData.defaultSecondaryWeapon.type, Level);
			if(m_secondaryEquipment == null)
			{
				m_secondaryEquipment = m_classData.defaultSecondaryWeapon;
			}
		}
	}
	public void ResetBonus()
	{
		// Walks every StatType value; types without a case in ResetStatBonus are left unchanged.
		System.Array values = System.Enum.GetValues(typeof(StatType));
		foreach(StatType type in values)
		{
			ResetStatBonus(type);
		}
	}
	
	public void ResetStatBonus(StatType type)
	{
		switch (type)
		{
		case StatType.Damage:
			m_damageBonus = 1;
			break;
		case StatType.AttackRegen:
			m_attackRegenBonus = 0;
			break;
		case StatType.HPRegen:
			m_regenBonus = 0;
			break;
		case StatType.AttackSpeed:
			m_attackSpeedBonus = 1;
			break;
		case StatType.Movement:
			m_speedBonus = 1;
			break;
		case StatType.Health:
		{
		        // Health keeps its ratio to the maximum and rounds up here, while AddStatBonus and
		        // RemoveStatBonus truncate: with stats modifier 1, 50 of 120 with a bonus of 20
		        // reset gives max 100 and current 42 (41.67 rounded up).
		        float m_ratio = CurrentHealth / GetStat( StatType.Health );
                m_healthBonus = 0;
                CurrentHealth = Mathf.CeilToInt(GetStat( StatType.Health ) * m_ratio);
		}
		    break;
		case StatType.Defense:
			m_defenseBonus = 0;
			break;
		}
	}
	public void AddStatBonus(StatType type, float bonus)
	{
		switch (type)
		{
		    case StatType.Damage:
			    m_damageBonus+=bonus;
			    break;
		    case StatType.AttackSpeed:
			    m_attackSpeedBonus+=bonus;
			    break;
		    case StatType.AttackRegen:
			    m_attackRegenBonus+=bonus;
			    break;
		    case StatType.HPRegen:
			    m_regenBonus+=bonus;
			    break;
		    case StatType.Movement:
			    m_speedBonus+=bonus;
			    break;
		    case StatType.Health:
		    {
		        // The ratio is taken before the bonus changes, so current health scales with the
		        // new maximum: 50 of 100 plus a bonus of 20 gives 60 of 120. The bonus is
		        // truncated to int before it is added.
		        float m_ratio = CurrentHealth / GetStat( StatType.Health );
                m_healthBonus+=(int)(bonus);
                CurrentHealth = (int)(GetStat( StatType.Health ) * m_ratio);
		    }
		        break;
		    case StatType.Defense:
			    m_defenseBonus+=bonus;
			    break;
		}
	}
	
	public void RemoveStatBonus(StatType type, float bonus)
	{
		switch (type)
		{
		case StatType.Damage:
			m_damageBonus-=bonus;
			break;
		case StatType.AttackSpeed:
			m_attackSpeedBonus-=bonus;
			break;
		case StatType.AttackRegen:
			m_attackRegenBonus-=bonus;
			break;
		case StatType.HPRegen:
			m_regenBonus-=bonus;
			break;
		case StatType.Movement:
			m_speedBonus-=bonus;
			break;
		case StatType.Health:
		{
		        // Same ratio-keeping step as AddStatBonus, so 60 of 120 minus a bonus of 20
		        // returns to 50 of 100.
		        float m_ratio = CurrentHealth / GetStat( StatType.Health );
                m_healthBonus-=(int)bonus;
                CurrentHealth = (int)(GetStat( StatType.Health ) * m_ratio);
		}
		    break;
		case StatType.Defense:
			m_defenseBonus-=bonus;
			break;
		}
	}
	public float GetStatBonus(StatType type)
	{
		switch (type)
		{
		case StatType.Damage:
			return m_damageBonus;
		case StatType.AttackSpeed:
			return m_attackSpeedBonus;
		case StatType.AttackRegen:
			return m_attackRegenBonus;
		case StatType.HPRegen:
			return m_regenBonus;
		case StatType.Movement:
			return m_speedBonus;
		case StatType.Health:
			return m_healthBonus;
		case StatType.Defense:
			return m_defenseBonus;
		}
		// Stats without a bonus field, such as Nerve or Range, report 0.
		return 0;
	}
	
	public void ApplyResearchStat( EResearchStats stat, float value)
	{
		switch(stat)
		{
		case EResearchStats.attackSpeed:
		    // Attack speed and defence research are stored raw and added in GetStat.
		    m_researchAttackSpeed = value;
			break;
		case EResearchStats.damageRadius:
		    // Multiplier research values are stored as 1 plus the value and never drop below 1, so
		    // 0.25 gives 1.25 and -0.5 gives 1.
		    m_researchRadius = Mathf.Max(1, 1f + value);
			break;
		case EResearchStats.defenseModifier:
		    m_researchDefence = value;
			break;
		case EResearchStats.healthPoints:
		    m_researchHealth = Mathf.Max(1, 1f + value);
			break;
		case EResearchStats.movementSpeed:
		    m_researchMovementSpeed = Mathf.Max(1, 1f + value);
			break;
		case EResearchStats.range:
		    m_researchRange = Mathf.Max(1, 1f + value);
			break;
		case EResearchStats.xpEarnRate:
		    m_researchXPRate = Mathf.Max(1, 1f + value);
			break;
		case EResearchStats.specialMoveChargeRate:
		    m_researchSpecialMoveChargeRate = Mathf.Max(1, 1f + value);
			break;
		}
	}
	
	public float ResearchModifier( EResearchStats stat )
	{
		switch(stat)
		{
		case EResearchStats.attackSpeed:
		    return m_researchAttackSpeed;
		case EResearchStats.damageRadius:
		    return m_researchRadius;
		case EResearchStats.defenseModifier:
		    return m_researchDefence;
		case EResearchStats.healthPoints:
		    return m_researchHealth;
		case EResearchStats.movementSpeed:
		    return m_researchMovementSpeed;
		case EResearchStats.range:
		    return m_researchRange;
		case EResearchStats.xpEarnRate:
		    return m_researchXPRate;
		case EResearchStats.specialMoveChargeRate:
		    return m_researchSpecialMoveChargeRate;
		}
		// Unhandled research stats return 0.
		return 0;
	}
	
	public void SetNewLevel( int newLevel, bool recoverHP )
	{
		// The level only changes when the database has an entry for it; the customisation refresh
		// below runs either way.
		CharacterLevelStatsData levelData = MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats( newLevel );
		if (levelData != null)
		{
			m_level = newLevel;
			// IsAtMaxLevel already sees the new m_level, so this tests whether newLevel is the
			// last level; XP is then set to the outgoing level's threshold, read before
			// m_levelData is replaced. With thresholds that rise by level, XP ends below the new
			// threshold, which stops the loop in AddXP.
			if ( IsAtMaxLevel )
			{
				XP = m_levelData.xpPerLevel;
			}
			m_levelData = levelData;

			
			if (recoverHP)
			{
				// Recovery refills health to the new level's maximum; without it current health
				// keeps its value.
				CurrentHealth = (int)GetStat( StatType.Health );
			}
		}
		switch(m_character.characterType)
		{
		case CharacterType.Hero:
			// Heroes get a fresh customisation for their ID at the new level.
			m_customisation = new CharacterCustomisationInstance(MonoSingleton<App>.Instance.GameDB.QueryCharacterCustomisation( Data.charId, Level));
			break;
		case CharacterType.Villager:
			string baseString;
			if (GetClass() != ECharacterClass.Untrained)
			{
				//Apply clothes for new level.
				baseString = MonoSingleton<App>.Instance.GameDB.CustomisationGlobal.GetCustomBaseString(m_classType);
			}
			else
			{
				//Apply generic base customisation to tier 0 fit systems
				baseString = MonoSingleton<App>.Instance.GameDB.CustomisationGlobal.GetCustomBaseString(m_classType, m_character.gender);
			}

			// Some critter enemies have no gender and get no base string here
			if(baseString != null)
			{
				// Villagers keep their existing customisation and copy only clothes and limbs from
				// the level's base customisation.
				CharacterCustomisationInstance newCustom = new CharacterCustomisationInstance(MonoSingleton<App>.Instance.GameDB.QueryCharacterCustomisation( baseString, Level));
				m_customisation.SetBodyPart(BodyPart.Clothes,  newCustom.GetBodyPart(BodyPart.Clothes));
				m_customisation.SetBodyPart(BodyPart.Limbs,  newCustom.GetBodyPart(BodyPart.Limbs));
			}
			break;
		}
	}
	
	
	public void SetNewClass( ECharacterClass newClass, int newLevel )
	{
		//Return old gear
		if(m_classType != ECharacterClass.Untrained)
		{
			// Gear goes back to the inventory only when it differs from the old class default and
			// has a category; any non-default item is then cleared. Untrained characters skip this
			// step.
			if(m_primaryEquipment.id != m_classData.defaultPrimaryWeaponId && m_primaryEquipment.equipmentItemCategory != EEquipmentItemCategory.None)
				MonoSingleton<App>.Instance.PlayerInventory.AddEquipmentItem(m_primaryEquipment.id, false);
			if(m_secondaryEquipment.id != m_classData.defaultSecondaryWeaponId && m_secondaryEquipment.equipmentItemCategory != EEquipmentItemCategory.None)
				MonoSingleton<App>.Instance.PlayerInventory.AddEquipmentItem(m_secondaryEquipment.id, false);
				
			if(m_primaryEquipment.id != m_classData.defaultPrimaryWeaponId)
				m_primaryEquipment = null;
			if(m_secondaryEquipment.id != m_classData.defaultSecondaryWeaponId)		
				m_secondaryEquipment = null;
		}
		
		m_classType = newClass;
		// Class data must be swapped before the searches below, which look for the new class's
		// default weapon IDs.
		m_classData = MonoSingleton<App>.Instance.GameDB.QueryCharacterClass(newClass);
		
		//Apply new gear
		InventoryItem itemData = MonoSingleton<App>.Instance.PlayerInventory.EquipmentItems.Find(x => x.m_itemData.id == m_classData.defaultPrimaryWeapon.id);
		if(itemData != null)
		{
		    m_primaryEquipment = itemData.m_itemData;
		    MonoSingleton<App>.Instance.PlayerInventory.RemoveEquipmentItem( itemData );
		}
		else
		{
		    m_primaryEquipment = m_classData.defaultPrimaryWeapon;
		}
		        
		itemData = MonoSingleton<App>.Instance.PlayerInventory.EquipmentItems.Find(x => x.m_itemData.id ==  m_classData.defaultSecondaryWeapon.id);
		if(itemData != null)
		{
		    m_secondaryEquipment = itemData.m_itemData;
		    MonoSingleton<App>.Instance.PlayerInventory.RemoveEquipmentItem( itemData );
		}
		else
		{
		    m_secondaryEquipment = m_classData.defaultSecondaryWeapon;
		}

        // XP restarts at the start of the new level: level 1 gives 0, and level 3 gives level 2's
        // threshold. SetNewLevel then refills health.
        XP = newLevel == 1 ? 0f : MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats(newLevel-1).xpPerLevel;

		SetNewLevel(newLevel, true);
	}

	public ECharacterClass GetClass()
	{
		return m_classType;
	}

    public string AnimationBase()
    {
        // Guardians share the 'Heavy' animation base; other classes use the character's own base
        // name.
        return m_classType == ECharacterClass.Guardian ? "Heavy" : m_character.animationBaseName;
    }
    
    public bool IsClassMelee()
    {
        return m_classData.isMelee;
    }
    
    public bool IsClassRanged()
    {
        return !IsClassMelee();
    }
    
    public bool IsFighterEquipableClass()
    {
		// Untrained characters never count as equippable, even if their class data allows
		// equipping.
		return m_classData.canEquip && m_classType != ECharacterClass.Untrained;
    }

    public int AddXP(float xp, bool recoverHP)
    {
		int levelsGained = 0;
		if(!IsAtMaxLevel)
		{
        	// XP is scaled by the research rate, so 50 at rate 1.2 adds 60. The loop can raise
        	// several levels in one call, and each step re-reads the new level's threshold.
        	XP += xp * m_researchXPRate;

        	while (IsAtMaxExperienceLevel)
        	{
				SetNewLevel( m_level + 1, recoverHP );
				levelsGained++;
        	}
		}
		return levelsGained;
	}
    public bool IsAtMaxExperienceLevel
    {
        get { return XP >= m_levelData.xpPerLevel; }
    }
    public bool IsAtMaxLevel
    {
        get
        {
            // Max level means the database has no entry for the next level.
            return MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats(m_level + 1) == null;
        }
    }
	
	public EquipmentItem GetPrimaryEquipment()
	{
		return m_primaryEquipment;
	}
	
    public EquipmentItem GetSecondaryEquipment()
    {
		return m_secondaryEquipment;
	}
	
	public List<EItemType> GetEquippableItemTypes()
	{
		List<EItemType> items = new List<EItemType>();
		// Null items and items of Undefined type are left out, so the list holds zero to two
		// entries.
		if(m_primaryEquipment != null && m_primaryEquipment.type != EItemType.Undefined)
		{
			items.Add(m_primaryEquipment.type);
		}
		if(m_secondaryEquipment != null && m_secondaryEquipment.type != EItemType.Undefined)
		{
			items.Add(m_secondaryEquipment.type);
		}
		return items;
	}
	
	public EquipmentItem GetEquipment(EItemType type)
	{
		// Primary is checked first, so when both slots share a type the primary item is returned.
		if(m_primaryEquipment.type == type)
		{
			return m_primaryEquipment;
		}
		else if(m_secondaryEquipment.type == type)
		{
			return m_secondaryEquipment;
		}
		return null;
	}
	
	public bool HasRangedWeapon
	{
		// False when there is no primary item.
		get { return m_primaryEquipment != null && (m_primaryEquipment.IsBow || m_primaryEquipment.IsGrenade); }
	}
	
	public bool HasSword
	{
		get { return m_primaryEquipment.IsMeleeWeapon; }
	}

	public bool HasWeapon
	{
		get { return m_primaryEquipment != null && m_primaryEquipment.type != EItemType.Undefined; }
	}

	public bool IsPrimaryEquipment(EItemType type)
	{
		return GetPrimaryEquipment().type == type;
	}
	public void SetPrimaryEquipment(EquipmentItem item)
	{
		// Health keeps its ratio to the maximum across the swap, rounded to nearest: 75 of 100
		// with a new max of 140 becomes 105.
		float ratio = CurrentHealth / GetStat( StatType.Health );
		m_primaryEquipment = item;
		CurrentHealth = (int)Mathf.Round(GetStat( StatType.Health ) * ratio);
	}
	
	public void SetSecondaryEquipment(EquipmentItem item)
	{
		float ratio = CurrentHealth / GetStat( StatType.Health );
		m_secondaryEquipment = item;
		CurrentHealth = (int)Mathf.Round(GetStat( StatType.Health ) * ratio);
	}

    public string GetAttackAnimation( float distToTarget, bool noMelee = false )
    {
        // Guardian and Rogue classes use fixed attacks whatever they carry.
        if ( GetClass() == ECharacterClass.Guardian )
        {
            return CombatStateAttacking.cGuardianAttackStr;
        }
        else if ( GetClass() == ECharacterClass.Rogue )
        {
            return CombatStateAttacking.cRogueAttackStr;
        }
		else if ( m_primaryEquipment.IsBow )
		{
            // Bows and grenades fall back to the melee attack when the target is within the
            // minimum ranged distance, unless noMelee is set; a non-empty overrideAttack replaces
            // the default ranged attack.
            if ( noMelee || distToTarget > MonoSingleton<App>.Instance.GameDB.Combat.Rules.MinRangeForRangedAttacks )
            {
            	if(m_primaryEquipment.overrideAttack != string.Empty)
            	{
					return m_primaryEquipment.overrideAttack;
            	}
            	return CombatStateAttacking.cBowAttackStr;
            }
            else
            {
            	return CombatStateAttacking.cMeleeAttackStr;
            }
		}
		else if ( m_primaryEquipment.IsGrenade )
		{
            if ( noMelee || distToTarget > MonoSingleton<App>.Instance.GameDB.Combat.Rules.MinRangeForRangedAttacks )
            {
            	if(m_primaryEquipment.overrideAttack != string.Empty)
            	{
					return m_primaryEquipment.overrideAttack;
            	}
            	return CombatStateAttacking.cGrenadeAttackStr;
            }
            else
            {
            	return CombatStateAttacking.cMeleeAttackStr;
            }
		}
		else if ( m_primaryEquipment.IsMeleeWeapon )
		{
			if(m_primaryEquipment.overrideAttack != string.Empty)
			{
				return m_primaryEquipment.overrideAttack;
			}
			return CombatStateAttacking.cSwordAttackStr;
		}

		// Reached when the primary is not a bow, a grenade or a melee weapon.
		return CombatStateAttacking.cBasicAttackStr;
	}

	public float GetStat( StatType type )
	{
		// Each overload fills missing arguments from the current equipment, class data and level
		// data, then ends in the five-argument version.
		return GetStat(type, GetPrimaryEquipment(), GetSecondaryEquipment(), m_classData);
	}
	
	public float GetStat( StatType type, CharacterClassData classData )
	{
		return GetStat(type, GetPrimaryEquipment(), GetSecondaryEquipment(), classData);
	}
	
	public float GetStat( StatType type, CharacterClassData classData, int level)
	{
		// Reads the given level's data from the database while keeping the current equipment,
		// bonuses and research.
		return GetStat(type, GetPrimaryEquipment(), GetSecondaryEquipment(), classData, MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats(level));
	}
	
	public float GetStat( StatType type, EquipmentItem primaryItem, EquipmentItem secondaryItem )
	{
		return GetStat(type, primaryItem, secondaryItem, m_classData);
	}
	
	public float GetStat( StatType type, EquipmentItem primaryItem, EquipmentItem secondaryItem, CharacterClassData classData )
	{
		return GetStat(type, primaryItem, secondaryItem, classData, m_levelData );
	}
	
	// movement is too variable to be consistently applied at a per-weapon level.
	public float GetStat( StatType type, EquipmentItem primaryItem, EquipmentItem secondaryItem, CharacterClassData classData, CharacterLevelStatsData levelData )
	{
		// Without class data every stat is 0.
		if(classData == null) return 0;
		switch(type)
		{
		case StatType.AttackRegen:
			return classData.attackRegen * (1f + m_character.attackRegenModifier) + m_attackRegenBonus;
		case StatType.HPRegen:
			return classData.regen * (1f + m_character.regenModifier) + m_regenBonus;
		case StatType.Nerve:
			// Nerve is clamped to the 0 to 1 range.
			return Mathf.Clamp(classData.nerve + m_character.nerveBonus, 0.0f, 1.0f);
		case StatType.Movement:
			return classData.movementSpeed * (1f + m_character.movementSpeedModifier) * m_researchMovementSpeed * m_speedBonus;
		case StatType.Perception:
			return classData.perception + m_character.perceptionBonus;
		case StatType.Dexterity:
			return classData.dexterity + m_character.dexterityBonus;
		case StatType.Accuracy:
			return classData.accuracy + m_character.accuracyBonus;
		case StatType.Range:
			return (classData.range + m_character.rangeBonus) * m_researchRange;
		case StatType.Damage:
			// Level damage 10 with class and character modifiers 0.2 and 0.3 gives 15; items add 5
			// and 2 for 22; with stats modifier 1 and damage bonus 1.5 this rounds to 33, never
			// below 0.
			int damage = (int)(levelData.attackDamage * (1f + classData.attackDamageModifier + m_character.attackDamageModifier ));
			damage += primaryItem != null ? primaryItem.attackDamage : 0;
			damage += secondaryItem != null ? secondaryItem.attackDamage : 0;
			return Mathf.Max(0, Mathf.RoundToInt((damage*m_statsModifier*m_damageBonus)));
		case StatType.AttackSpeed:
			float speed = levelData.attackSpeed * (1f + classData.attackSpeedModifier + m_character.attackSpeedModifier);
			speed += primaryItem != null ? primaryItem.attackSpeed : 0;
			speed += secondaryItem != null ? secondaryItem.attackSpeed : 0;
			speed += m_researchAttackSpeed;
			return speed * m_attackSpeedBonus;
		case StatType.Health:
			// Level health 100 with modifier 0.1 gives 110, items add 10 for 120, research 1.2
			// gives 144, and a mutator bonus of 6 gives 150; the stats modifier then scales the
			// total and the result is truncated.
			float health = levelData.health * (1f + classData.healthModifier + m_character.healthModifier);
			health += primaryItem != null ? primaryItem.healthPoints : 0;
			health += secondaryItem != null ? secondaryItem.healthPoints : 0;
			health *= m_researchHealth;
			health += m_healthBonus;
			return (int)(health*m_statsModifier);
		case StatType.CriticalModifier:
			// This reads the items passed in, and an empty slot adds nothing.
			return levelData.critEffect * (1f + classData.critEffectModifier + m_character.critEffectModifier) + (primaryItem != null ? primaryItem.criticalMultiplier : 0) + (secondaryItem != null ? secondaryItem.criticalMultiplier : 0);
		case StatType.DPS:
			// DPS is damage times attack speed for the same equipment, class and level.
			return GetStat(StatType.Damage, primaryItem, secondaryItem, classData, levelData) * GetStat(StatType.AttackSpeed, primaryItem, secondaryItem, classData, levelData);
		case StatType.Defense:
			// Defense sums the level, class, character, item, research and bonus values and is
			// clamped to the 0 to 1 range.
			float defense = levelData.defense + classData.defenseModifier + m_character.defenseModifier;
			defense += primaryItem != null ? primaryItem.defenseModifier : 0;
			defense += secondaryItem != null ? secondaryItem.defenseModifier : 0;
			defense += m_researchDefence;
			return Mathf.Clamp(defense + m_defenseBonus, 0.0f, 1.0f);
		}
		return 0;
	}
	
	public float GetStatForDisplay(StatType type)
	{
		return GetStatForDisplay(type, GetPrimaryEquipment(), GetSecondaryEquipment(), m_classData);
	}
	
	public float GetStatForDisplay(StatType type, CharacterClassData classData)
	{
		return GetStatForDisplay(type, GetPrimaryEquipment(), GetSecondaryEquipment(), classData);
	}
	
	public float GetStatForDisplay(StatType type, CharacterClassData classData, int level)
	{
		return GetStatForDisplay(type, GetPrimaryEquipment(), GetSecondaryEquipment(), classData, MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats(level));
	}
	
	public float GetStatForDisplay(StatType type, EquipmentItem primaryItem, EquipmentItem secondaryItem)
	{
		return GetStatForDisplay(type, primaryItem, secondaryItem, m_classData);
	}
	
	public float GetStatForDisplay(StatType type, EquipmentItem primaryItem, EquipmentItem secondaryItem, CharacterClassData classData)
	{
		return GetStatForDisplay(type, primaryItem, secondaryItem, classData, m_levelData);
	}
	
	public float GetStatForDisplay(StatType type, EquipmentItem primaryItem, EquipmentItem secondaryItem, CharacterClassData classData, CharacterLevelStatsData levelData)
	{
		// Every other stat is shown exactly as GetStat returns it.
		float stat = GetStat(type, primaryItem, secondaryItem, classData, levelData);
		if(type == StatType.Defense)// defence scaled up for display
			return stat * DEF_DISPLAY_MOD;

		return stat;
	}
}
