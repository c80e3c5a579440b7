/*
 * Serializable skin tone pairing a reference name with its tint colour.
 */
using UnityEngine;

[System.Serializable]
public class SkinTone
{
	public string NameForReference;
	public InputColour TintColour;
}
