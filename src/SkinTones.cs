/*
 * ScriptableObject asset holding an editable list of named skin tones.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinTones : ScriptableObject {
	public List<SkinTone> Tones;
}
