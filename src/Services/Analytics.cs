/*
 * Turns each game event into a name plus a string-to-string parameter map and passes it to
 * AnalyticsService.Log under the "Analytics" service name. Each LR_ method pairs a fixed key array
 * with its arguments, and Log zips the two together, converts the values to strings and adds the
 * pirate flag. The component is a lazily created singleton kept across scene loads. It stores the
 * furthest first-time funnel step in PlayerPrefs under "LR_FTUF", so steps already reported are
 * not sent again in later sessions.
 */
using UnityEngine;
using System.Collections.Generic;
using ServiceStandIns;

/// <summary>
/// First-time user funnel steps, in the order a new player reaches them.
/// </summary>
public enum FTUserFunnelStepID
{
	/// <summary>
	/// None is 0, which is also the PlayerPrefs default, so a fresh install starts with no funnel
	/// step completed.
	/// </summary>
	None,
	CombatIntroSceneLoaded,
	CombatIntroCameraPanFinished,
	CombatIntroFightCompleted,
	GuidedTutorialFinished,
	FirstMissionAfterTutorialCompleted,
}

public enum IAPCompletionStatus
{
	IAP_PurchasedSuccess,
	IAP_BankCancelled,
	IAP_RefuseToBuy,
}

/// <summary>
/// The game's analytics events: each LR_ call becomes one named event with its parameters, sent
/// to the analytics service. Lives until the player leaves for the connection screen.
/// </summary>
public class LittleRaidersAnalytics : MonoBehaviour
{
	private const string kService = "Analytics";

	/// <summary>
	/// Set by the first Awake or by Instance, and cleared in OnDestroy so the next Instance access
	/// builds a new object.
	/// </summary>
	private static LittleRaidersAnalytics s_instance;

	private FTUserFunnelStepID m_lastCompletedFTUFID = FTUserFunnelStepID.None;
	private bool m_isPirate;

	public static LittleRaidersAnalytics Instance
	{
		get
		{
			// AddComponent on an active object runs Awake at once, so Awake sees s_instance still
			// null and claims it; the assignment below stores the same component.
			if (s_instance == null)
			{
				GameObject go = new GameObject("Analytics");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<LittleRaidersAnalytics>();
			}
			return s_instance;
		}
	}

	void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		// Loading the saved step here lets the guard in LR_FTUserFunnel hold from the first call
		// after launch.
		m_lastCompletedFTUFID = (FTUserFunnelStepID)PlayerPrefs.GetInt("LR_FTUF", 0);
	}

	void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	/// <summary>
	/// Set once the player is seen with more amber than the game can give; sent with every event.
	/// </summary>
	public bool IsPirate
	{
		get { return m_isPirate; }
		set { m_isPirate = value; }
	}

	public FTUserFunnelStepID LastCompletedFTUFID
	{
		get { return m_lastCompletedFTUFID; }
	}

	private void Log(string eventName, string[] keys, params object[] values)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// Pairing stops at the shorter array, so a surplus key or value is dropped. A null value
		// is sent as an empty string, and enum arguments such as currency or context are sent as
		// their member names.
		for (int i = 0; i < keys.Length && i < values.Length; ++i)
		{
			parameters[keys[i]] = values[i] != null ? values[i].ToString() : string.Empty;
		}
		if (m_isPirate)
		{
			// Written after the event's own keys, so it replaces any "pirate" key an event passes.
			parameters["pirate"] = "1";
		}
		AnalyticsService.Log(kService, eventName, parameters);
	}

	/// <summary>
	/// The five currency arguments of every event that uses these keys must come in this same
	/// order.
	/// </summary>
	private static readonly string[] kCurrencies = new string[] { "food", "silver", "amber", "wood", "stone" };

	/// <summary>
	/// For example, Keys({"mission"}, kCurrencies) gives
	/// {"mission","food","silver","amber","wood","stone"}, which lines up with
	/// LR_QuestMissionSpawned's missionId, food, silver, amber, wood and stone arguments.
	/// </summary>
	private static string[] Keys(string[] first, params string[] rest)
	{
		string[] keys = new string[first.Length + rest.Length];
		first.CopyTo(keys, 0);
		rest.CopyTo(keys, first.Length);
		return keys;
	}

	/// <summary>
	/// A funnel step is sent once, the first time it is reached.
	/// </summary>
	public void LR_FTUserFunnel(FTUserFunnelStepID step)
	{
		// Steps compare by their numeric enum value, so reaching a later step blocks every earlier
		// one. After GuidedTutorialFinished, a CombatIntroFightCompleted call is ignored, as is
		// any repeat of the same step.
		if (step <= m_lastCompletedFTUFID)
		{
			return;
		}
		m_lastCompletedFTUFID = step;
		// The step is stored before the event is logged, so the guard holds even if logging fails.
		PlayerPrefs.SetInt("LR_FTUF", (int)step);
		Log("FTUserFunnel", new string[] { "step" }, step);
	}

	public void LR_CurrencySpent(string itemID, Currencies.Type currency, int amount, Currencies.ExpenditureContext context, object specificArg, object specificArg2, bool hasDisplayedSpendingTip, object timeSkipped)
	{
		Log("CurrencySpent", new string[] { "item", "currency", "amount", "context", "arg", "arg2", "spendingTip", "timeSkipped" }, itemID, currency, amount, context, specificArg, specificArg2, hasDisplayedSpendingTip, timeSkipped);
	}

	public void LR_CurrencySpent(string itemID, Currencies.Type currency, int amount, Currencies.ExpenditureContext context, object channel, object specificArg, object specificArg2, bool hasDisplayedSpendingTip, object timeSkipped)
	{
		Log("CurrencySpent", new string[] { "item", "currency", "amount", "context", "channel", "arg", "arg2", "spendingTip", "timeSkipped" }, itemID, currency, amount, context, channel, specificArg, specificArg2, hasDisplayedSpendingTip, timeSkipped);
	}

	public void LR_FirstCurrencySpent(string packId, object packValue, string itemID, Currencies.Type currency, int amount, Currencies.ExpenditureContext context, object specificArg, object specificArg2, object timeSkipped)
	{
		Log("FirstCurrencySpent", new string[] { "pack", "packValue", "item", "currency", "amount", "context", "arg", "arg2", "timeSkipped" }, packId, packValue, itemID, currency, amount, context, specificArg, specificArg2, timeSkipped);
	}

	public void LR_CurrencyEarnt(string itemID, Currencies.Type currency, int amount, Currencies.IncomeContext context, object specificArg)
	{
		Log("CurrencyEarnt", new string[] { "item", "currency", "amount", "context", "arg" }, itemID, currency, amount, context, specificArg);
	}

	public void LR_PurchaseIAP(int success, string packageId, float priceUSD, int amount, string receipt, Currencies.ExpenditureContext context, IAPCompletionStatus status)
	{
		Log("PurchaseIAP", new string[] { "success", "package", "priceUSD", "amount", "receipt", "context", "status" }, success, packageId, priceUSD, amount, receipt, context, status);
	}

	public void LR_PromoPackOffered(string id)
	{
		Log("PromoPackOffered", new string[] { "id" }, id);
	}

	public void LR_RaiderLevelUp(object charId, int level, object classType, object questIdAcquired, object timesUsed)
	{
		Log("RaiderLevelUp", new string[] { "raider", "level", "class", "questAcquired", "timesUsed" }, charId, level, classType, questIdAcquired, timesUsed);
	}

	public void LR_FameLevelUp()
	{
		// An empty key array sends only the event name plus, when set, the pirate flag.
		Log("FameLevelUp", new string[0]);
	}

	public void LR_QuestMissionSpawned(object missionId, int food, int silver, int amber, int wood, int stone)
	{
		// The first key comes first here, then the currencies, matching the order of the
		// arguments.
		Log("QuestMissionSpawned", Keys(new string[] { "mission" }, kCurrencies), missionId, food, silver, amber, wood, stone);
	}

	public void LR_DynamicMissionSpawned(int minutesLeft, string difficulty, string rewardType, string rewardId, int food, int silver, int amber, int wood, int stone)
	{
		Log("DynamicMissionSpawned", Keys(new string[] { "minutesLeft", "difficulty", "rewardType", "rewardId" }, kCurrencies), minutesLeft, difficulty, rewardType, rewardId, food, silver, amber, wood, stone);
	}

	public void LR_WeaponCombatLoot(object rewardId, string missionName)
	{
		Log("WeaponCombatLoot", new string[] { "reward", "mission" }, rewardId, missionName);
	}

	public void LR_VisitFriend()
	{
		Log("VisitFriend", new string[0]);
	}

	public void LR_SocialInteraction(string interaction)
	{
		Log("SocialInteraction", new string[] { "interaction" }, interaction);
	}

	public void LR_NotificationsToggled(string type, bool enabled)
	{
		Log("NotificationsToggled", new string[] { "type", "enabled" }, type, enabled);
	}

	public void LR_ObjectiveComplete(string objectiveId)
	{
		Log("ObjectiveComplete", new string[] { "objective" }, objectiveId);
	}

	public void LR_ObjectiveStepComplete(string objectiveId, string step)
	{
		Log("ObjectiveStepComplete", new string[] { "objective", "step" }, objectiveId, step);
	}

	public void LR_SpecialMoveChanged(object charId, object specialMove)
	{
		Log("SpecialMoveChanged", new string[] { "raider", "specialMove" }, charId, specialMove);
	}

	public void LR_TraderOpen(object resources, int food, int silver, int amber, int wood, int stone, int restockCount, bool saleActive)
	{
		// The nested Keys calls build eight keys: "resources", the five currencies, "restocks" and
		// "sale". They match the eight arguments one for one.
		Log("TraderOpen", Keys(new string[] { "resources" }, Keys(kCurrencies, "restocks", "sale")), resources, food, silver, amber, wood, stone, restockCount, saleActive);
	}

	public void LR_TraderRestock(string restockType, int food, int silver, int amber, int wood, int stone, int restockCount)
	{
		// The keys are "restock", the five currencies and "restocks", which line up with the seven
		// arguments.
		Log("TraderRestock", Keys(new string[] { "restock" }, Keys(kCurrencies, "restocks")), restockType, food, silver, amber, wood, stone, restockCount);
	}

	public void LR_TraderSaleStarted()
	{
		Log("TraderSaleStarted", new string[0]);
	}

	public void LR_WishingWellSaleStarted()
	{
		Log("WishingWellSaleStarted", new string[0]);
	}

	public void LR_TradingPostRequestSpawned(int itemTypes, int items, int rewardAmount, Currencies.Type currency)
	{
		Log("TradingPostRequestSpawned", new string[] { "itemTypes", "items", "reward", "currency" }, itemTypes, items, rewardAmount, currency);
	}

	public void LR_TradingPostRequestCompleted(int itemTypes, int items, int rewardAmount, Currencies.Type currency, int completedCount)
	{
		Log("TradingPostRequestCompleted", new string[] { "itemTypes", "items", "reward", "currency", "completed" }, itemTypes, items, rewardAmount, currency, completedCount);
	}

	public void LR_TutorialStep(string step)
	{
		Log("TutorialStep", new string[] { "step" }, step);
	}
}
