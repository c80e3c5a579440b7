/*
 * Carries one of three search setups, one per constructor: an enemy to search toward, a position
 * to walk to, or an on-site search with a round count and per-direction time, which also sets
 * SearchOnSite. Fields a constructor skips keep their defaults.
 */
using UnityEngine;

public class CombatStateSearchParams : CombatStateParams
{
	private CombatEntity m_target;

	private bool m_searchOnSite;

	private int m_numSearchRounds;

	private float m_searchTime;

	private Vector3 m_searchPosition;

	public CombatStateSearchParams(CombatEntity target)
	{
		this.m_target = target;
	}

	public CombatStateSearchParams(Vector3 searchPosition)
	{
		this.m_searchPosition = searchPosition;
	}

	public CombatStateSearchParams(int numSearchRounds, float searchTime)
	{
		this.m_numSearchRounds = numSearchRounds;
		this.m_searchTime = searchTime;
		this.m_searchOnSite = true;
	}

	public CombatEntity Target
	{
		get
		{
			return this.m_target;
		}
	}

	public bool SearchOnSite
	{
		get
		{
			return this.m_searchOnSite;
		}
	}

	public int NumSearchRounds
	{
		get
		{
			return this.m_numSearchRounds;
		}
	}

	public float SearchTime
	{
		get
		{
			return this.m_searchTime;
		}
	}

	public Vector3 SearchPosition
	{
		get
		{
			return this.m_searchPosition;
		}
	}
}
