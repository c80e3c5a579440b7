using System;
using UnityEngine;

/// <summary>
/// One skeleton: the prefab that units of that build are made from, and the reference object that
/// holds every animation of its body parts.
/// </summary>
[Serializable]
public class CombatSkeletonData
{
	public string		name;
	public GameObject	skeleton;
	public GameObject	skeletonAnim;
}
