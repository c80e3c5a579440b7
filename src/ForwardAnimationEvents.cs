/*
 * Relays animation event calls to optional delegates that other components assign. A call with no
 * delegate set does nothing.
 */
using UnityEngine;
using System;

public class ForwardAnimationEvents : MonoBehaviour {

	public Action DoDamage = null;
	public Action DoSpecialDamage = null;
	public Action LaunchMissile = null;
	public Action LaunchGrenade = null;
	
	public void AnimationEvent_DoDamage () {
		if(DoDamage != null) {
			DoDamage();
		}
	}

	public void AnimationEvent_LaunchMissile() {
		if(LaunchMissile != null)
		{
			LaunchMissile();
		}
	}
	
	public void AnimationEvent_LaunchGrenade() {
		if(LaunchGrenade != null)
		{
			LaunchGrenade();
		}
	}

	public void AnimationEvent_DoSpecialDamage () {
		if(DoSpecialDamage != null) {
			DoSpecialDamage();
		}
	}
}
