using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The academy: trains one villager at a time into the class of the chosen TrainingItem. The
/// training is queued as the building's craft item; when it completes the trainee waits at the
/// academy until the player collects, which gives the villager the class and the item's level.
/// </summary>
public class TrainingBuilding : CraftBuilding
{
	// Raised when a training item finishes (before it is collected).
	public static Action<Building, TrainingItem> OnTrainingCompleted = null;
	// Raised once the trainee has been given the new class.
	public static Action<Character> OnCharacterTrained = null;

	private TrainingItem m_currentTraining = null;
	private TrainingItem m_trainingForCollection = null;
	private uint m_traineeID = 0;
	private bool m_useMixedPayment = false;

	public TrainingBuilding(BuildingDescription desc, string strName) : base(desc, strName)
	{
	}

	/// <summary>
	/// The training chosen in the academy panel, or the one in production.
	/// </summary>
	public TrainingItem CurrentTraining
	{
		get
		{
			if (m_craftQueue.Count > 0)
			{
				return m_craftQueue[0].item as TrainingItem;
			}
			return m_trainingForCollection ?? m_currentTraining;
		}
	}

	public Character Trainee
	{
		get { return m_traineeID != 0 ? MonoSingleton<App>.Instance.CharacterManager.GetCharacter(m_traineeID) : null; }
	}

	/// <summary>
	/// The highest level that the given training items teach at the given building level.
	/// </summary>
	public static int GetTrainsToLevelInfo(List<GameItem> items, BuildingDescription desc)
	{
		int level = 1;
		foreach (GameItem item in items)
		{
			TrainingItem training = item as TrainingItem;
			if (training != null && training.craftLevel <= desc.UpgradeLevel && training.amount > level)
			{
				level = training.amount;
			}
		}
		return level;
	}

	public int GetTrainsToLevelInfo()
	{
		int level = 1;
		foreach (List<GameItem> items in CraftableItems.Values)
		{
			level = Mathf.Max(level, GetTrainsToLevelInfo(items, Desc));
		}
		return level;
	}

	public void SetTrainingType(TrainingItem item)
	{
		m_currentTraining = item;
	}

	/// <summary>
	/// With mixed payment the silver that is missing for the training is paid in amber.
	/// </summary>
	public void UseMixedPayment(bool mixed)
	{
		m_useMixedPayment = mixed;
	}

	public bool IsTraining()
	{
		return m_craftQueue.Count > 0;
	}

	/// <summary>
	/// Pays for the chosen training and starts it with the character as trainee.
	/// </summary>
	public void StartTraining(Character character)
	{
		TrainingItem training = m_currentTraining;
		if (training == null || character == null)
		{
			return;
		}

		Currencies currencies = MonoSingleton<App>.Instance.LRPlayer.Currencies;
		if (!m_useMixedPayment && !currencies.CanAffordToSpend(Currencies.Type.Silver, training.craftingCost))
		{
			return;
		}

		bool mixedBefore = currencies.AutorizeMixedPayment;
		currencies.AutorizeMixedPayment = m_useMixedPayment;
		currencies.SpendCurrency(Currencies.Type.Silver, training.craftingCost, Currencies.ExpenditureContext.TrainCharacter,
		                         training.SwrveID, training.amount);
		currencies.AutorizeMixedPayment = mixedBefore;
		m_useMixedPayment = false;

		m_traineeID = character.ID;
		EnqueueItemForCrafting(training, false);
		character.StartTraining(this, training);
	}

	/// <summary>
	/// Classes whose hero is captured can't be trained, so the craftable list is rebuilt.
	/// </summary>
	public void UpdateAvailableTrainingClasses()
	{
		UpdateCraftableItems();
	}

	public override bool IsItemCraftable(GameItem item)
	{
		TrainingItem training = item as TrainingItem;
		if (training != null)
		{
			CharacterClassData classData = MonoSingleton<App>.Instance.GameDB.QueryCharacterClass(training.characterClass);
			if (classData != null && !string.IsNullOrEmpty(classData.heroName))
			{
				Character hero = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(classData.heroName);
				if (hero != null && hero.IsCaptured)
				{
					return false;
				}
			}
		}
		return base.IsItemCraftable(item);
	}

	public override void Initialise()
	{
		base.Initialise();

		Character trainee = Trainee;
		if (trainee != null)
		{
			trainee.SetTrainer(this);
		}
	}

	public override bool PrimaryFunctionEnable()
	{
		return !IsTraining() && !IsAnythingReadyToCollect() && !IsHavingWorkDone() && !IsUpgrading();
	}

	public override bool SpeedUpPrimaryFunctionEnable()
	{
		return IsTraining();
	}

	protected override bool OnTapSpecific()
	{
		// While training, a tap offers to hurry it.
		if (IsTraining())
		{
			MenuData menuData = new MenuData();
			menuData.DataObject = this;
			menuData.TriggerGameObject = UnityObject;
			menuData.Title = InfoPanel.GetBuildingNameString(this);
			menuData.Subtitle = InfoPanel.GetLevelString(Desc.UpgradeLevel);
			menuData.MenuDesc = GUIMenuDatabase.Instance.GUITrainingHurrySelectMenu;
			menuData.Portrait = InfoBoxContentFactory.GetPortraitSpriteName(Desc.Type);
			MenuManager.Instance.ShowMenu(MenuManager.eMenus.eRadialMenu, menuData);
			return true;
		}
		return false;
	}

	protected override bool GetBuildingTaskTimeLeft(out float minutesLeft)
	{
		if (base.GetBuildingTaskTimeLeft(out minutesLeft))
		{
			return true;
		}

		if (IsTraining())
		{
			minutesLeft = GetRemainingProductionTime();
			return true;
		}

		return false;
	}

	public override bool CanUpgrade()
	{
		return !IsTraining() && base.CanUpgrade();
	}

	protected override void OnProductionComplete(CraftQueueItem cqItem)
	{
		m_trainingForCollection = cqItem.item as TrainingItem;
		base.OnProductionComplete(cqItem);

		Character trainee = Trainee;
		if (trainee != null)
		{
			trainee.CompleteTraining();
		}

		if (OnTrainingCompleted != null)
		{
			OnTrainingCompleted(this, m_trainingForCollection);
		}
	}

	public override bool IsAnythingReadyToCollect()
	{
		return m_trainingForCollection != null;
	}

	/// <summary>
	/// Collecting gives the trainee the trained class and level.
	/// </summary>
	protected override void CollectSpecific()
	{
		if (!IsAnythingReadyToCollect())
		{
			return;
		}

		TrainingItem training = m_trainingForCollection;
		Character trainee = Trainee;

		m_trainingForCollection = null;
		m_currentTraining = null;
		m_traineeID = 0;

		if (m_overlayIcon != null)
		{
			m_overlayIcon.SetActive(false);
		}

		if (trainee != null)
		{
			if (trainee.GetHouse() != null)
			{
				AdjustVisitors(trainee, false);
			}
			trainee.FinaliseTraining(training.amount, training.characterClass);

			MonoSingleton<App>.Instance.LRPlayer.IncreaseFamePoints(UnityObject.transform);

			if (OnCharacterTrained != null)
			{
				OnCharacterTrained(trainee);
			}
		}
	}

	protected override CollectFxType GetCollectFxType()
	{
		return CollectFxType.CharacterLevelUp;
	}

	protected override List<GameItem> GetRemainingItemsToQueue(List<string> itemIds)
	{
		List<GameItem> remainingItems = new List<GameItem>();
		foreach (string itemId in itemIds)
		{
			TrainingItem item = MonoSingleton<App>.Instance.GameDB.QueryTraining(itemId);
			if (item != null)
			{
				remainingItems.Add(item);
			}
		}
		return remainingItems;
	}

	protected override void OnWriteSaveData()
	{
		base.OnWriteSaveData();
		OBROFENSaveData.Dico.SetValue("TraineeID", (int)m_traineeID);
		OBROFENSaveData.Dico.SetValue("TrainingForCollection", m_trainingForCollection != null ? m_trainingForCollection.id : string.Empty);
	}

	protected override void OnReadSaveData()
	{
		base.OnReadSaveData();
		m_traineeID = (uint)OBROFENSaveData.Dico.GetValue<int>("TraineeID", 0);
		string collectId = OBROFENSaveData.Dico.GetValue<string>("TrainingForCollection", string.Empty);
		m_trainingForCollection = string.IsNullOrEmpty(collectId) ? null : MonoSingleton<App>.Instance.GameDB.QueryTraining(collectId);
	}
}
