using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A squad or an enemy group: the entities that move, fight and flee together. The first member is
/// the leader; a squad is led by its hero only, and has none once he has left it (fallen or fled).
/// A group made from enemy group data lists the units still to build (allUnits, their
/// formation offsets in offsets) and is full once Size reaches DesiredSize. Members leave the group
/// when they are taken out of combat.
/// </summary>
public class CombatGroup
{
	// Distance between two places of a formation.
	private const float cFormationSpacing = 30.0f;

	private EnemyGroupData m_desc;
	private int m_level;
	private int m_spawnerID;
	private bool m_disableBehaviourAtStart;

	private List<CombatEntity> m_members = new List<CombatEntity>();
	private List<Character> m_removedCharacters = new List<Character>();
	private List<CombatGroup> m_enemyStack = new List<CombatGroup>();
	private int m_numberFled;
	private int m_numberEverAdded;

	public List<CharacterData> allUnits = new List<CharacterData>();
	public List<Vector3> offsets = new List<Vector3>();

	public CombatGroup(EnemyGroupData desc, int level, int spawnerID)
		: this(desc, level, spawnerID, 0, false)
	{
	}

	/// <summary>
	/// With group data, the group is made of enemyNumber units: its obligatory units first, then
	/// units drawn at random from its secondary units.
	/// </summary>
	public CombatGroup(EnemyGroupData desc, int level, int spawnerID, int enemyNumber, bool disableBehaviourAtStart)
	{
		m_desc = desc;
		m_level = level;
		m_spawnerID = spawnerID;
		m_disableBehaviourAtStart = disableBehaviourAtStart;

		if (desc != null)
		{
			if (desc.ObligatoryUnits != null)
			{
				for (int i = 0; i < desc.ObligatoryUnits.Count && allUnits.Count < enemyNumber; ++i)
				{
					allUnits.Add(desc.ObligatoryUnits[i]);
				}
			}

			List<CharacterData> secondary = (desc.SecondaryUnits != null && desc.SecondaryUnits.Count > 0) ? desc.SecondaryUnits : desc.ObligatoryUnits;
			while (allUnits.Count < enemyNumber && secondary != null && secondary.Count > 0)
			{
				allUnits.Add(secondary[FGRandom.GetRandomIntExcludingMax(secondary.Count)]);
			}

			// Rows of numberOfColumns units, centred on the path, each row behind the one before.
			int columns = Mathf.Max(1, desc.numberOfColumns);
			for (int i = 0; i < allUnits.Count; ++i)
			{
				int row = i / columns;
				int column = i % columns;
				int inRow = Mathf.Min(columns, allUnits.Count - row * columns);
				float x = (column - (inRow - 1) * 0.5f) * cFormationSpacing;
				offsets.Add(new Vector3(x, 0.0f, row * cFormationSpacing));
			}
		}
	}

	public int Size { get { return m_members.Count; } }

	public int DesiredSize { get { return m_desc != null ? allUnits.Count : m_members.Count; } }

	public int Level { get { return m_level; } }

	public bool RemovedFromAction { get; set; }

	/// <summary>
	/// Set by an attack order: the members go on to the next group on EnemyStack once their target's
	/// group is beaten, until a movement order.
	/// </summary>
	public bool CarryOnEngaging { get; set; }

	public List<CombatGroup> EnemyStack { get { return m_enemyStack; } }

	public int NumberOfMembersThatFled { get { return m_numberFled; } }

	/// <summary>
	/// Living members as a percentage of every member the group has had.
	/// </summary>
	public float PercentLeftAlive
	{
		get
		{
			int total = Mathf.Max(m_numberEverAdded, DesiredSize);
			return total > 0 ? (GetNumberAlive() * 100.0f) / total : 0.0f;
		}
	}

	public EnemyGroupData GetDesc()
	{
		return m_desc;
	}

	public int GetSpawnerID()
	{
		return m_spawnerID;
	}

	public void Add(CombatEntity entity)
	{
		m_members.Add(entity);
		++m_numberEverAdded;
		entity.CombatGroup = this;

		if (m_disableBehaviourAtStart)
		{
			entity.BecomePassive();
		}
	}

	/// <summary>
	/// Taken out of combat: a player character is remembered for the rewards, and a member that
	/// left fleeing is counted.
	/// </summary>
	public void Remove(CombatEntity entity)
	{
		if (!m_members.Remove(entity))
		{
			return;
		}

		if (entity.IsFleeing)
		{
			++m_numberFled;
		}

		if (entity.TreeCharacter != null && !m_removedCharacters.Contains(entity.TreeCharacter))
		{
			m_removedCharacters.Add(entity.TreeCharacter);
		}
	}

	/// <summary>
	/// A copy of the members: callers go through it while members leave the group (a member
	/// disabled for combat removes itself).
	/// </summary>
	public List<CombatEntity> GetMembers()
	{
		return new List<CombatEntity>(m_members);
	}

	public CombatEntity GetLeader()
	{
		return m_members.Count > 0 && !m_removedCharacters.Exists(c => c.IsHero()) ? m_members[0] : null;
	}

	public List<Character> GetRemovedCharacters()
	{
		return m_removedCharacters;
	}

	public int GetNumberAlive()
	{
		int count = 0;
		for (int i = 0; i < m_members.Count; ++i)
		{
			if (m_members[i].IsAlive)
			{
				++count;
			}
		}
		return count;
	}

	/// <summary>
	/// Living members still under orders (in combat and not fleeing).
	/// </summary>
	public int GetNumberFighting()
	{
		int count = 0;
		for (int i = 0; i < m_members.Count; ++i)
		{
			if (m_members[i].IsAlive && m_members[i].IsControllable)
			{
				++count;
			}
		}
		return count;
	}

	/// <summary>
	/// The pace of the slowest living member, so the group keeps together on its path.
	/// </summary>
	public float GetMovementSpeed()
	{
		float speed = float.MaxValue;
		for (int i = 0; i < m_members.Count; ++i)
		{
			if (m_members[i].IsAlive)
			{
				speed = Mathf.Min(speed, m_members[i].CurrentData.GetStat(StatType.Movement));
			}
		}
		return speed == float.MaxValue ? 0.0f : speed;
	}

	public float GetGroupTotalHealthNormalised()
	{
		float health = 0.0f;
		float maxHealth = 0.0f;
		for (int i = 0; i < m_members.Count; ++i)
		{
			health += m_members[i].CurrentData.CurrentHealth;
			maxHealth += m_members[i].CurrentData.MaxHealth;
		}
		return maxHealth > 0.0f ? health / maxHealth : 0.0f;
	}

	public bool AnyoneTargetting(CombatGroup enemyGroup)
	{
		for (int i = 0; i < m_members.Count; ++i)
		{
			CombatEntity target = m_members[i].CurrentTarget;
			if (CombatEntity.IsEnableForCombat(m_members[i]) && target != null && target.CombatGroup == enemyGroup)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Hands the event to every member. An attack order puts the target's group on top of the enemy
	/// stack; a movement, hide or use order ends carrying on.
	/// </summary>
	public void ProcessEvent(CombatEvent ev)
	{
		switch (ev.Type)
		{
			case CombatEventType.AttackOrderReceived:
				{
					CombatEventAttackOrder order = ev as CombatEventAttackOrder;
					if (order != null && order.Target != null && order.Target.CombatGroup != null)
					{
						m_enemyStack.Remove(order.Target.CombatGroup);
						m_enemyStack.Insert(0, order.Target.CombatGroup);
						CarryOnEngaging = true;
					}
				}
				break;

			case CombatEventType.MovementOrderReceived:
			case CombatEventType.HideOrderReceived:
			case CombatEventType.UseOrderReceived:
				CarryOnEngaging = false;
				m_enemyStack.Clear();
				break;
		}

		// A member may leave the group while handling the event.
		CombatEntity[] members = m_members.ToArray();
		for (int i = 0; i < members.Length; ++i)
		{
			members[i].ProcessEvent(ev);
		}
	}

	public void OnEnemyGroupDestroyed(CombatGroup enemyGroup)
	{
		m_enemyStack.Remove(enemyGroup);
	}

	/// <summary>
	/// The whole group runs away: each to its own exit, or all to the same place.
	/// </summary>
	public void SetFleeState(bool samePlace)
	{
		CombatController.GetInstance().ForceGroupToFlee(this, samePlace);
	}

	public void SetShadowStatus(bool selected)
	{
		for (int i = 0; i < m_members.Count; ++i)
		{
			if (m_members[i].IsAlive)
			{
				m_members[i].Controller.SetShadowStatus(selected ? ShadowStatus.SELECTED : ShadowStatus.NORMAL);
			}
		}
	}

	public void ShowHealthBar(float time)
	{
		for (int i = 0; i < m_members.Count; ++i)
		{
			if (m_members[i].IsAlive)
			{
				m_members[i].Controller.ShowHealthBar(time);
			}
		}
	}

	public void HealGroup(int amount)
	{
		for (int i = 0; i < m_members.Count; ++i)
		{
			if (CombatEntity.IsEnableForCombat(m_members[i]))
			{
				m_members[i].HealAmount(amount);
			}
		}
	}
}
