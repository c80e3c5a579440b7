using System.Collections.Generic;

/// <summary>
/// The running counters of one battle (kills, damage taken, loot found, experience...), read by
/// the result panel when the battle ends. Reset sets every counter back to zero.
/// </summary>
public class CombatStats
{
	private Dictionary<CombatStatType, int> m_stats = new Dictionary<CombatStatType, int>();

	public void Reset()
	{
		m_stats.Clear();
	}

	public void UpdateStat(CombatStatType stat, int inc)
	{
		m_stats[stat] = GetStat(stat) + inc;
	}

	public int GetStat(CombatStatType stat)
	{
		int value;
		return m_stats.TryGetValue(stat, out value) ? value : 0;
	}
}
