/*
 * Carries one flag, ForceReachEnd, fixed at construction and read-only afterwards.
 */
using UnityEngine;

public class CombatStateFollowPathParams : CombatStateParams
{
	private bool m_forceReachEnd;

	public CombatStateFollowPathParams(bool forceReachEnd)
	{
		m_forceReachEnd = forceReachEnd;
	}

	public bool ForceReachEnd { get { return m_forceReachEnd; } }
}
