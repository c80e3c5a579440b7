/*
 * Groups the combat tuning data with no logic of its own: one CombatRules instance, Unity
 * AnimationCurves for grenades, arrows and towers, and Colors for grenade range rings and canopy
 * tinting.
 */
using UnityEngine;
using System;

[Serializable]
public class CombatDB
{
    public CombatRules Rules;

    public AnimationCurve GrenadeCurve;
    public AnimationCurve ArrowCurve;
    public AnimationCurve TowerCurve;

    public Color EnemyGrenadeRangeColour;
    public Color FriendlyGrenadeRangeColour;

    public Color CanopyPlayerColour;
    public Color CanopyEnemyColour;
    public Color CanopyFriendlyColour;
    public Color CanopyObjectsColour;
}
