/*
 * Holds the tree scene's sub-systems as one singleton. InitialiseMonoSingleton collects the
 * components that sit on the same GameObject and registers two reminder popups. Later calls such
 * as Initialise, OnUpdate, Finalise and Reset pass through to those components in a fixed order.
 * Save and load open one keyed entry in OBROFENSaveData.Dico. Each sub-system writes or reads
 * under its own key between the Push and the Pop.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreeManager : MonoSingleton<TreeManager>
{
	public GameObject			m_acornPrefab		= null;
	
	BuildingFactory				m_BuildingFactory;
	TreeStructure				m_TreeStructure;
	BuildingGraph				m_BuildingGraph;
	TreeLightController			m_LightController;
	InfoBoxContentFactory		m_InfoBoxContentFactory;
	TraderManager				m_TraderManager;
	DailyRewardsManager			m_dailyRewardsManager;
	SpendingTipsManager			m_spendingTipsManager;
	/// <summary>
	/// Filled with one RateMe and one LikeMe. Each popup saves and loads under its position in this
	/// list, so changing their order would read each popup's data into the other.
	/// </summary>
	List<ReminderPopup>			m_ReminderPopups = new List<ReminderPopup>();

	public BuildingFactory		BuildingFactory		=> m_BuildingFactory;
	public TreeStructure		TreeStructure		=> m_TreeStructure;
	public BuildingGraph		BuildingGraph		=> m_BuildingGraph;
	public TreeLightController	LightController		=> m_LightController;
	public InfoBoxContentFactory InfoBoxContentFactory => m_InfoBoxContentFactory;
	/// <summary>
	/// Returns the same component as LightController.
	/// </summary>
	public TreeLightController	TreeLightController	=> m_LightController;
	public TraderManager		TraderManager		=> m_TraderManager;
	public DailyRewardsManager	DailyRewardManager	=> m_dailyRewardsManager;
	public SpendingTipsManager	SpendingTipsManager	=> m_spendingTipsManager;
	public List<ReminderPopup>	ReminderPopups => m_ReminderPopups;

	void Start()
	{
	}

	/// <summary>
	/// Initialiases the mono singleton.
	/// Called once when the singleton instance is created.
	/// </summary>
	/// <returns>
	/// Return true if the singleton has finished its initialisation process.
	/// Return false otherwise. In that case, the singleton will be initialised over multiple frames.
	/// </returns>
	override public bool InitialiseMonoSingleton()
	{
		// Each lookup reads a component on this same GameObject. If one is missing, its field
		// stays null and the first call into it throws.
		m_BuildingFactory = GetComponent<BuildingFactory>();
		m_TreeStructure = GetComponent<TreeStructure>();
		m_BuildingGraph = GetComponent<BuildingGraph>();
		m_LightController = GetComponent<TreeLightController>();
		m_InfoBoxContentFactory = GetComponent<InfoBoxContentFactory>();
		m_TraderManager = GetComponent<TraderManager>();
		m_dailyRewardsManager = GetComponent<DailyRewardsManager>();
		m_spendingTipsManager = GetComponent<SpendingTipsManager>();
		m_ReminderPopups.Add(new RateMe());
		m_ReminderPopups.Add(new LikeMe());
		return false;
	}

	/// <summary>
	/// Finalises the mono singleton.
	/// Called when the singleton is destroyed.
	/// </summary>
	override public void FinaliseMonoSingleton()
	{
		m_BuildingFactory = null;
		m_TreeStructure = null;
		m_BuildingGraph = null;
		m_LightController = null;
		m_InfoBoxContentFactory = null;
		m_TraderManager = null;
		m_spendingTipsManager = null;
		m_ReminderPopups = null;
	}

	public void Initialise(bool bIsFirstGame)
	{
		// Lighting is applied last and once, from the current daylight, so the mask and glow are
		// correct before the first daylight change event.
		m_TreeStructure.Initialise(bIsFirstGame);
		m_TraderManager.Initialise(bIsFirstGame);
		m_dailyRewardsManager.Initialise();
		m_LightController.UpdateLight(App.Instance.GameTimer.DayLight);
	}

	public void Finalise()
	{
		m_TreeStructure.Finalise();
		m_dailyRewardsManager.Finalise();
	}

	public void OnUpdate()
	{
		m_TreeStructure.OnUpdate();
	}

	public void Reset()
	{
		// Finalise runs first, so the tree structure and daily rewards are shut down before the
		// tree structure is reset.
		Finalise();
		m_TreeStructure.Reset();
	}

	#region Save / Load
	
	public string Key => "TreeManager";
	
	public void WriteSaveData(string key, int index)
    {
		// The Push here is matched by the Pop at the end, and every sub-system write sits between
		// them.
		OBROFENSaveData.Dico.Push(key, index);

		// The tree structure is written under the building graph's key, not its own. ReadSaveData
		// uses the same key, so both sides agree.
		m_TreeStructure				.WriteSaveData(TreeManager.Instance.BuildingGraph.Key, index);
		m_TraderManager				.WriteSaveData(m_TraderManager.Key, index);
		m_dailyRewardsManager		.WriteSaveData(m_dailyRewardsManager.Key, index);
		m_spendingTipsManager		.WriteSaveData(m_spendingTipsManager.Key, index);
		// Each reminder's index is its list position, not the index passed in.
		for (int reminderIndex = 0; reminderIndex < m_ReminderPopups.Count; ++reminderIndex)
        {
			ReminderPopup reminderPopup = m_ReminderPopups[reminderIndex];
			reminderPopup.WriteSaveData(reminderPopup.Key, reminderIndex);
		}

		OBROFENSaveData.Dico.Pop();
    }

	public void ReadSaveData(string key, int index)
    {
		OBROFENSaveData.Dico.Push(key, index);

		// Reads use the same keys and order as WriteSaveData.
		m_TreeStructure				.ReadSaveData(TreeManager.Instance.BuildingGraph.Key, index);
		m_TraderManager				.ReadSaveData(m_TraderManager.Key, index);
		m_dailyRewardsManager		.ReadSaveData(m_dailyRewardsManager.Key, index);
		m_spendingTipsManager		.ReadSaveData(m_spendingTipsManager.Key, index);
		for (int reminderIndex = 0; reminderIndex < m_ReminderPopups.Count; ++reminderIndex)
		{
			m_ReminderPopups[reminderIndex].ReadSaveData(m_ReminderPopups[reminderIndex].Key, reminderIndex);
		}

		OBROFENSaveData.Dico.Pop();
	}
	#endregion
}
