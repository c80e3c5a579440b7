/*
 * Holds combat tuning numbers as plain serializable fields with no logic: strike-chance bounds,
 * ranges, alert, flee and burrow timings, loot timing and spread, aggro values, and injury and
 * revive settings. CombatDB holds one instance as Rules.
 */
using System;
using UnityEngine;

[Serializable]
public class CombatRules
{
    /// <summary>
    /// The three strike-chance values are plain ints, and nothing in this class keeps
    /// BasicStrikeChance between MinimumStrikeChance and MaximumStrikeChance.
    /// </summary>
    public int BasicStrikeChance;
    public int MinimumStrikeChance;
    public int MaximumStrikeChance;

    public float MaxRangeModifier;
	/// <summary>
	/// Fields with an initializer start at that value, and the rest start at 0, until loaded data
	/// sets them.
	/// </summary>
	public float FocusedAggressiveRangeMod = .25f;
	public float FocusedAggressiveAngleMod = .5f;
    public int AccuracyBonus;
    public float RunningSpeedModifier;
	public float TimeToBurrow = 1.0f;
    public float HumanAlertBaseTime;
    public float AnimalAlertBaseTime;
    public float MinRangeForRangedAttacks;
    public float MeleeAttackRangeForRangedUnits;
    public int BaseDazedChance;
    public float BaseDazedTime;

    public float LootDisapearanceTime = 60f;
	public float LootDropSpread = 20f;
	public float LootExtraAttractRadius = 30f;
	public float LootFlashOutTime = 5f;

    /// <summary>
    /// Each Min/Max pair bounds one flee timing, and the class does not check that Min is at most
    /// Max.
    /// </summary>
    public float FleeDamageTimeMin = 2.0f;
    public float FleeDamageTimeMax = 3.0f;
    public float FleeDamagePauseMin = 1.0f;
    public float FleeDamagePauseMax = 2.0f;

    public float ArrowAlertRange;
    public float WarnToRetreatWhenHeroesHealthBelow;
    public float WarnToRetreatWhenSquadHealthBelow;
    public float StopDistanceFromTargetPosition;
    public float MoveDistanceTowardsTargetWhenSearching;
    public float MinimumJoinDistance;
    public float RangeEventDelay;
    public float GrenadeRandomSpread;
    public float MaxFormationsSpacing;
    public float AggressiveRange;
    public float MaxRangeBeforeReturningToLeader;
    public float ReEngageRange;
    public float AssistFriendRange;
    public float EngageAttackerRange;
    public float EngageRangeFromTarget;
    /// <summary>
    /// The Agro values are plain floats, and nothing here keeps them in any range.
    /// </summary>
    public float AgroMaxHealthPercent;
    public float AgroChangeTargetPercent;
    public float AgroPercentDecayPerSecond;
    public int BaseFleePercent;

    public float SelectionRingSize;

    public int QuestMissionIdBeforeInjure = 6;

	public float VillagerInjuredChanceRate;

	public float HeroInjuredChanceRate;
    public float DecrasedInjuredChancePerHour = .1f;

    public float DecreasedInjuredDropChance;

    public float ReviveTimer;
}
