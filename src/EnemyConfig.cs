/// <summary>
/// Holds the settings for one enemy placement: character ID, alliance, behaviour, starting combat
/// state, the path it uses (name, type and direction), its level and whether path actions are
/// ignored. Each setting is a plain get/set property over its own field.
/// </summary>
public class EnemyConfig
{
	string m_charID = string.Empty;

	CombatAlliance m_alliance;
	CombatBehaviour m_behaviour;
	CombatState m_initialState;

	string m_pathName = string.Empty;
	/// <summary>
	/// Starts at ECombatPathType.Count, not a concrete path type, until PathType is set.
	/// </summary>
	ECombatPathType m_pathType = ECombatPathType.Count;
	bool m_pathReversed;

	/// <summary>
	/// Starts at -1 until a level is assigned.
	/// </summary>
	int m_enemyLevel = -1;
	bool m_ignorePathActions;

	public CombatAlliance Alliance
	{
		get { return m_alliance; }
		set { m_alliance = value; }
	}

	public CombatBehaviour Behaviour
	{
		get { return m_behaviour; }
		set { m_behaviour = value; }
	}

	public string PathName
	{
		get { return m_pathName; }
		set
		{
			m_pathName = value;

			// Try getting path. For backwards compatibility
			// reasons, it's okay if path lookup fails, and we just
			// use the default action in this case.
			var path = CombatController.GetInstance().CurrentPage.GetPathByName(value);
		}
	}

	public ECombatPathType PathType
	{
		get { return m_pathType; }
		set { m_pathType = value; }
	}

	public CombatState InitialState
	{
		get { return m_initialState; }
		set { m_initialState = value; }
	}

	public string CharID
	{
		get { return m_charID; }
		set { m_charID = value; }
	}

	public bool PathReversed
	{
		get { return m_pathReversed; }
		set { m_pathReversed = value; }
	}

	public int EnemyLevel
	{
		get { return m_enemyLevel; }
		set { m_enemyLevel = value; }
	}

	public bool IgnorePathActions
	{
		get { return m_ignorePathActions; }
		set { m_ignorePathActions = value; }
	}
}
