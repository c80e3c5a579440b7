using System.Collections.Generic;

/// <summary>
/// Picks indices in [0, count) at random without repeating one until every index has been picked;
/// then a new cycle starts.
/// </summary>
public class RandomIndexCycler
{
	private int m_count;
	private bool m_avoidRepeatAcrossCycles;
	private List<int> m_remaining = new List<int>();
	private int m_last = -1;

	/// <param name="avoidRepeatAcrossCycles">When true, a new cycle never starts with the index that ended the last one.</param>
	public RandomIndexCycler(int count, bool avoidRepeatAcrossCycles)
	{
		m_count = count;
		m_avoidRepeatAcrossCycles = avoidRepeatAcrossCycles;
		Reset();
	}

	public void Reset()
	{
		m_remaining.Clear();
		for (int i = 0; i < m_count; i++)
		{
			m_remaining.Add(i);
		}
	}

	/// <summary>
	/// The next index, or -1 when the count is 0.
	/// </summary>
	public int PickNext()
	{
		if (m_count <= 0)
		{
			return -1;
		}
		if (m_remaining.Count == 0)
		{
			Reset();
		}
		int pick = FGRandom.GetRandomIntExcludingMax(m_remaining.Count);
		if (m_avoidRepeatAcrossCycles && m_remaining.Count == m_count && m_count > 1 && m_remaining[pick] == m_last)
		{
			pick = (pick + 1) % m_remaining.Count;
		}
		m_last = m_remaining[pick];
		m_remaining.RemoveAt(pick);
		return m_last;
	}
}
