/*
 * Passes name, position and parent to BaseEffect, and reports layer -1 whatever the behind flag
 * is.
 */
using UnityEngine;

public class TreeEffect : BaseEffect {
	public TreeEffect(string name, Vector3 pos, GameObject attachTo)
		: base(name, pos, attachTo, false, 1) {

	}

	protected override int GetLayer(bool behind) {
		return -1;
	}
}
