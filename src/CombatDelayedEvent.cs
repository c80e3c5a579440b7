/*
 * Wraps a combat event with a range, an include-myself flag and a time delay; the delay is the
 * only value with a setter, so it is the one field a holder can change after construction.
 */
using UnityEngine;
using System;

public class CombatDelayedEvent 						
{	
	private CombatEvent m_combatEvent;
	private float m_range;
	private float m_timeDelay;
	private bool m_includeMyself = true;

	public CombatDelayedEvent(CombatEvent combatEvent, float range, bool includeMyself, float timeDelay)
	{
		m_combatEvent = combatEvent;
		m_range = range;
		m_includeMyself = includeMyself;
		m_timeDelay = timeDelay;
	}
	
	public CombatEvent CombatEvent
	{
		get
		{
			return m_combatEvent;
		}
	}
	
	public float Range
	{
		get
		{
			return m_range;
		}
	}

	public bool IncludeMyself
	{
		get
		{
			return m_includeMyself;
		}
	}

	public float TimeDelay
	{
		get
		{
			return m_timeDelay;
		}
		set
		{
			m_timeDelay = value;
		}
	}
}
