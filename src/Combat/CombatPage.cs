using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One page of a battle's level: a stretch of the battlefield along z, with the paths and trigger
/// volumes that its mission script uses. LimitZBegin/LimitZEnd bound the camera on the page,
/// LimitPAZBegin/LimitPAZEnd the play area. Pages register themselves by index in pages; NumPages
/// is the highest index.
/// </summary>
public class CombatPage : MonoBehaviour
{
	public static Dictionary<int, CombatPage> pages = new Dictionary<int, CombatPage>();
	public static int NumPages = 0;

	public int		m_pageIndex;
	public float	m_limitZBegin;
	public float	m_limitZEnd;
	public float	m_limitPAZBegin;
	public float	m_limitPAZEnd;
	public float	m_hudHeight;

	private bool	m_active	= true;

	public int		PageIndex		{ get { return m_pageIndex; } }
	public float	LimitZBegin		{ get { return m_limitZBegin; } }
	public float	LimitZEnd		{ get { return m_limitZEnd; } }
	public float	LimitPAZBegin	{ get { return m_limitPAZBegin; } }
	public float	LimitPAZEnd		{ get { return m_limitPAZEnd; } }
	public float	HUDHeight		{ get { return m_hudHeight; } }
	public float	SizeZ			{ get { return m_limitZEnd - m_limitZBegin; } }
	public float	CenterZ			{ get { return (m_limitZBegin + m_limitZEnd) * 0.5f; } }
	public float	PlayAreaSizeZ	{ get { return m_limitPAZEnd - m_limitPAZBegin; } }
	public float	PlayAreaCenterZ	{ get { return (m_limitPAZBegin + m_limitPAZEnd) * 0.5f; } }
	public bool		IsActive		{ get { return m_active; } }

	private void Awake()
	{
		Register();
	}

	public void Register()
	{
		List<int> stale = new List<int>();
		foreach (KeyValuePair<int, CombatPage> entry in pages)
		{
			if (entry.Value == this && entry.Key != m_pageIndex)
			{
				stale.Add(entry.Key);
			}
		}
		foreach (int key in stale)
		{
			pages.Remove(key);
		}

		pages[m_pageIndex] = this;
		NumPages = Mathf.Max(NumPages, m_pageIndex);
	}

	private void OnDestroy()
	{
		CombatPage registered;
		if (pages.TryGetValue(m_pageIndex, out registered) && registered == this)
		{
			pages.Remove(m_pageIndex);
		}
	}

	/// <summary>
	/// Switches what the page holds on or off as the battle enters or leaves it.
	/// </summary>
	public void Activate(bool active)
	{
		m_active = active;
		for (int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).gameObject.SetActive(active);
		}
	}

	public List<CombatPath> GetPaths()
	{
		return new List<CombatPath>(GetComponentsInChildren<CombatPath>(true));
	}

	public CombatPath GetPathByName(string pathName)
	{
		foreach (CombatPath path in GetComponentsInChildren<CombatPath>(true))
		{
			if (path.name == pathName)
			{
				return path;
			}
		}
		return null;
	}

	public int GetPathsOfTypeCount(ECombatPathType type)
	{
		int count = 0;
		foreach (CombatPath path in GetComponentsInChildren<CombatPath>(true))
		{
			if (path.type == type)
			{
				++count;
			}
		}
		return count;
	}

	/// <summary>
	/// A path of the type, drawn at random among those the fewest groups are using; null if the page
	/// has none.
	/// </summary>
	public CombatPath GetRandomPathOfType(ECombatPathType type)
	{
		List<CombatPath> candidates = new List<CombatPath>();
		int fewest = int.MaxValue;
		foreach (CombatPath path in GetComponentsInChildren<CombatPath>(true))
		{
			if (path.type != type)
			{
				continue;
			}

			if (path.NumberOfGroupsOnPath < fewest)
			{
				fewest = path.NumberOfGroupsOnPath;
				candidates.Clear();
			}

			if (path.NumberOfGroupsOnPath == fewest)
			{
				candidates.Add(path);
			}
		}

		return candidates.Count > 0 ? candidates[UnityEngine.Random.Range(0, candidates.Count)] : null;
	}

	/// <summary>
	/// The trigger volume of that name on the page.
	/// </summary>
	public Collider GetTriggerVolume(string volumeName)
	{
		foreach (Collider volume in GetComponentsInChildren<Collider>(true))
		{
			if (volume.name == volumeName)
			{
				return volume;
			}
		}
		return null;
	}
}
