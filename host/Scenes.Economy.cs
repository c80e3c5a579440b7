using System.Reflection;
using UnityEngine;

// The economy's part of the host: the game database asset's inspector data that no table of the
// database file holds, the tutorial's prefabs, the rows of the economy panels and the top bar's
// objective lines.
public static partial class Scenes
{
	// The economy panels' rows, in place of the plain rows the menus register: their buttons send
	// what the rows' prefabs send, and the goal rows zoom out as their reward is collected.
	static partial void RegisterEconomy()
	{
		// A tap on a trader's row selects it; its button buys the goods, or compares the equipment on
		// the villagers who can use it, each villager's row with its buy button.
		RegisterItem("TraderPanel", typeof(TraderGridItem), go =>
		{
			go.AddComponent<UIButtonMessage>().functionName = "SelectItem";
			SetMenuField(go.GetComponent<TraderGridItem>(), "actionBtn", MenuButton(go, "BuyButton", go, "OnBuy"));
		});
		RegisterItem("EquipComparePanel", typeof(EquipCompareMenuItem), go => MenuButton(go, "BuyButton", go, "OnBuyItem"));
		RegisterItem("ObjectivesPanel", typeof(AchievementGridItem), go => BuildGoalItem(go, go.GetComponent<AchievementGridItem>()));
		// An objective's row shows its step, ticked once met, in a checkbox with its label: each
		// objective of the data has one step.
		RegisterItem("ObjectivesPanel", typeof(ObjectiveGridItem), go =>
		{
			BuildGoalItem(go, go.GetComponent<ObjectiveGridItem>());
			GameObject step = MenuChild(go, "Step");
			MenuChild(step, "Label").AddComponent<UILabel>();
			SetMenuField(go.GetComponent<ObjectiveGridItem>(), "m_steps", new UICheckbox[] { step.AddComponent<UICheckbox>() });
		});
		RegisterItem("TradingPostPanel", typeof(TradingPostItemController), go =>
		{
			BuildTradingPostItem(go);
			SetMenuField(go.GetComponent<TradingPostItemController>(), "m_mainButtonOBJ", MenuButton(go, "SendButton", go, "MainButtonPressed"));
		});
		// The wish's reward panel, with its button that sends the item to the storehouse.
		RegisterPanel<MainPanelWishingWellReward>("WishingWellRewardPanel", go => MenuButton(go, "StorehouseButton", go, "OnSendToStoreHouse"));
	}

	// The top bar's objective title and step caption, which fade and slide in and out; the caption
	// pulses as its objective completes.
	static void BuildObjectiveLines(GUIObjectivesLabel objectives)
	{
		GameObject line = null;
		foreach (string name in new string[] { "m_objective", "m_subObjective" })
		{
			line = MenuChild(objectives.gameObject, name.Substring(2));
			line.AddComponent<UILabel>();
			line.AddComponent<TweenColor>();
			line.AddComponent<TweenPosition>();
			SetMenuField(objectives, name, line);
		}
		AnimationClip pulse = new AnimationClip();
		pulse.name = "ObjectivePulsing";
		pulse.length = 0.5f;
		line.AddComponent<Animation>().AddClip(pulse, "ObjectivePulsing");
	}

	private static void BuildGoalItem(GameObject go, Component item)
	{
		go.AddComponent<TweenScale>();
		SetMenuField(item, "m_rewardButton", MenuButton(go, "CollectButton", go, "CollectReward"));
	}

	static partial void AddEconomyToMaster(GameObject master)
	{
		AddTutorialPrefabs(master);

		GameDatabase db = MonoSingleton<App>.Instance != null ? MonoSingleton<App>.Instance.GameDB : null;
		if (db == null)
		{
			return;
		}

		// The trading post's customers, of the first region and always there: a renewed request's
		// customer is drawn from those not holding one of the three requests.
		FieldInfo clients = typeof(GameDatabase).GetField("m_tradingPostClients", BindingFlags.Instance | BindingFlags.NonPublic);
		TradingPostCustomerData[] current = clients.GetValue(db) as TradingPostCustomerData[];
		if (current == null || current.Length == 0)
		{
			clients.SetValue(db, new TradingPostCustomerData[]
			{
				Customer("STRING_TRADINGPOST_CUSTOMER_FARMER", "Darkwood", false),
				Customer("STRING_TRADINGPOST_CUSTOMER_HUNTER", "Darkwood", false),
				Customer("STRING_TRADINGPOST_CUSTOMER_MERCHANT", "Darkwood", false),
				Customer("STRING_TRADINGPOST_CUSTOMER_KNIGHT", "Darkwood", false),
			});
		}
	}

	private static TradingPostCustomerData Customer(string name, string region, bool excludeIfRegionIsLocked)
	{
		TradingPostCustomerData customer = new TradingPostCustomerData();
		customer.m_name = name;
		customer.m_mapRegionId = region;
		customer.m_excludeIfRegionIsLocked = excludeIfRegionIsLocked;
		return customer;
	}

	// The tutorial's highlight, arrow and hand prefabs: each a root with a text label under a child,
	// the highlights with the anchors the tutorial moves. They are kept under an inactive holder.
	private static void AddTutorialPrefabs(GameObject master)
	{
		TutorialManager tutorial = master.GetComponent<TutorialManager>();
		if (tutorial == null)
		{
			return;
		}
		GameObject holder = Child(master, "TutorialPrefabs");
		holder.SetActive(false);

		GameObject highlight = TutorialPrefab(holder, "TutorialHighlight", "Anchor");
		Set(tutorial, "m_highlightItemPrefab", highlight);
		Set(tutorial, "m_highlightUIItemPrefab", TutorialPrefab(holder, "TutorialHighlightUI", "TutorialArrowWorld"));
		tutorial.m_arrow3DWorldPrefab = TutorialPrefab(holder, "TutorialArrow3DWorld", "Arrow");
		// The world arrow keeps its size on screen (mission markers scale it down).
		tutorial.m_arrow3DWorldPrefab.transform.GetChild(0).gameObject.AddComponent<PixelPerfectTranformScale>();
		tutorial.m_arrowUIPrefab = TutorialPrefab(holder, "TutorialArrowUI", "Arrow");
		tutorial.m_horizontalArrowUIPrefab = TutorialPrefab(holder, "TutorialHorizontalArrowUI", "Arrow");
		tutorial.m_handUIPrefab = TutorialPrefab(holder, "TutorialHandUI", "Hand");
		tutorial.m_swipeHandUIPrefab = TutorialPrefab(holder, "TutorialSwipeHandUI", "Hand");
	}

	private static GameObject TutorialPrefab(GameObject holder, string name, string anchorName)
	{
		GameObject prefab = Child(holder, name);
		GameObject anchor = Child(prefab, anchorName);
		GameObject labelRoot = Child(anchor, "LabelRoot");
		Child(labelRoot, "Label").AddComponent<UILabel>();
		return prefab;
	}
}
