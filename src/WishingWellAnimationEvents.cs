/*
 * Each public method invokes its matching Action only when a handler is assigned, and otherwise
 * does nothing.
 */
using System;
using UnityEngine;

public class WishingWellAnimationEvents : MonoBehaviour
{
	// Events
	public Action EnableDisableEvent;
	public Action AnimEndEvent;
	
	public WishingWellAnimationEvents() : base()
	{
	}


	public void WishingWellAnimEndEvent()
	{
		if(AnimEndEvent != null)
		{
			AnimEndEvent();
		}
	}


	public void WishingWellEnableDisableEvent()
	{
		if(EnableDisableEvent != null)
		{
			EnableDisableEvent();
		}
	}
}
