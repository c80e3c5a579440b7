// The town scene ("Tree"): the tree manager and the subsystems TreeManager takes from its own object
// (building factory, tree structure, building graph, light, info box factory, trader, daily rewards,
// spending tips), the tree camera, the tagged tree elements TreeStructure tracks, the special
// locations BuildingGraph places buildings at, and the tree collectables. The building prefabs are
// built from the database's descriptions: an exterior and interior (construction stages for the
// construction prefabs), the anchors of their icons and walkable paths from a centre hub to the
// spots villagers go to. The Master scene gets the villagers' name lists, the heroes' names and the
// portrait camera; a human skeleton gets its body part bones, health bar and villager state machine.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	// Spots each kind of building prefab has a path to (besides its centre hub).
	// The sides and roof are where bridges and the canopy's square connect.
	static readonly PathLocation[] s_buildingPaths = { PathLocation.Left, PathLocation.Right, PathLocation.RoofTopLeft, PathLocation.RoofTopCentre,
		PathLocation.RoofTopRight, PathLocation.RoofBottomLeft, PathLocation.RoofBottomCentre, PathLocation.RoofBottomRight, PathLocation.BalconyBottomRight };
	static readonly PathLocation[] s_housePaths = s_buildingPaths.Append(PathLocation.Bed).ToArray();
	static readonly PathLocation[] s_constructionPaths = { PathLocation.Saw, PathLocation.Hammer, PathLocation.Hammer1 };

	const int kNumTreeCollectables = 4;

	// Anchors of the icons, progress bar and ribbon shown over a building (and, in the player's
	// house, of Wakaba and the acorn).
	static readonly string[] s_buildingMarkers = { "CollectableMarker", "Building_ProgressBar", "RibbonMarker", "MenuOffsetAnchor", "CenterMenuAnchorPoint", "Wakaba", "AcornPosition", "RobinGiveAcornAnchor", "UpgradeSignAnchor" };

	// The name lists (string keys) that generated villagers draw from.
	static readonly string[] s_femaleForenames = { "STRING_NAME_FEMALE_01", "STRING_NAME_FEMALE_02", "STRING_NAME_FEMALE_03", "STRING_NAME_FEMALE_04" };
	static readonly string[] s_maleForenames = { "STRING_NAME_MALE_01", "STRING_NAME_MALE_02", "STRING_NAME_MALE_03", "STRING_NAME_MALE_04" };
	static readonly string[] s_surnames = { "STRING_SURNAME_01", "STRING_SURNAME_02", "STRING_SURNAME_03", "STRING_SURNAME_04" };

	// The heroes (the database's Hero characters), whom their houses and quests' rewards name.
	static readonly string[] s_heroesNames = { "Robin", "Lucius", "Turk", "Emelia", "Sara" };

	static partial void AddTownToMaster(GameObject master)
	{
		CharacterNames names = new CharacterNames();
		names.FemaleForenames.AddRange(s_femaleForenames);
		names.MaleForenames.AddRange(s_maleForenames);
		names.Surnames.AddRange(s_surnames);
		master.GetComponent<CharacterManager>().NamesFromUnity = names;
		master.GetComponent<CharacterManager>().heroesNames = s_heroesNames;

		// The ribbon a finished building shows until it is tapped.
		master.GetComponentInChildren<FxManager>().m_buildingRibbonFX = Resources.Load("Fx/BuildingRibbon") as GameObject;

		// Renders the villagers' portraits, in the town and on the map.
		TreeChild(master, "CameraPortait", Vector3.zero).AddComponent<CameraPortait>();
	}

	static partial void RegisterTree()
	{
		Engine.RegisterScene("Tree", BuildTree);
		Engine.RegisterPrefab("Prefabs/GUIPrefabs/BuildingCreationsOptions", BuildPlacementOptions);
		Engine.RegisterPrefab("Tree/TrunkSection", go => { go.tag = "TrunkSectionPrefab"; go.AddComponent<exSprite>(); });
		Engine.RegisterPrefab("Tree/Acorn", go =>
		{
			// The acorn's sprite, animated as it grows.
			GameObject sprite = TreeChild(go, "Sprite", Vector3.zero);
			sprite.AddComponent<exSprite>();
			sprite.AddComponent<exSpriteAnimation>();
			sprite.AddComponent<Animation>();
			Set(go.AddComponent<AcornController>(), "m_spriteObject", sprite);
		});
		Engine.RegisterPrefab("Tree/UpgradeSign", go => { go.AddComponent<exSprite>(); go.AddComponent<exSpriteAnimation>(); });
		Engine.RegisterPrefab("Fx/BuildingRibbon", go => { go.AddComponent<BuildingRibbon>(); go.AddComponent<CommandClick>(); });
		Engine.RegisterPrefab("Prefabs/GUIPrefabs/BuildingProgressBar", go =>
		{
			ProgressBar bar = go.AddComponent<ProgressBar>();
			bar.fillSprite = TreeChild(go, "Fill", Vector3.zero).AddComponent<UISprite>();
			bar.remainingLbl = TreeChild(go, "Label", Vector3.zero).AddComponent<UILabel>();
		});
	}

	static void BuildTree()
	{
		RegisterBuildingPrefabs();

		// The bars shown over buildings at work and over houses where villagers recover.
		GUIMenuDatabase menus = GUIMenuDatabase.Instance;
		menus.BuildingGUIProgressBar = Resources.Load("Prefabs/GUIPrefabs/BuildingProgressBar") as GameObject;
		menus.HouseGUIRecoverBar = menus.BuildingGUIProgressBar;

		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		cameraObject.AddComponent<UICamera>();
		cameraObject.AddComponent<TreeCamera>();
		new GameObject("ScaleRoot");
		// The sign a rescued trader stands at.
		new GameObject("TraderSign").transform.position = new Vector3(100f, -250f, 0f);

		GameObject tree = new GameObject("TreeManager");
		tree.AddComponent<TreeManager>().m_acornPrefab = Resources.Load("Tree/Acorn") as GameObject;
		Set(tree.AddComponent<BuildingFactory>(), "m_upgradeSignPrefab", Resources.Load("Tree/UpgradeSign"));
		tree.AddComponent<TreeStructure>();
		tree.AddComponent<BuildingGraph>();
		tree.AddComponent<TreeLightController>();
		FillInfoBoxContentFactory(tree.AddComponent<InfoBoxContentFactory>());
		tree.AddComponent<TraderManager>();
		tree.AddComponent<DailyRewardsManager>();
		tree.AddComponent<SpendingTipsManager>();

		tree.GetComponent<TreeStructure>().m_TrunkSectionPrefab = Resources.Load("Tree/TrunkSection") as GameObject;

		new GameObject("NightMask").AddComponent<exSprite>();

		// The tints of a building being placed: where it may stand, and where it may not.
		GUICreator guiCreator = new GameObject("GUICreator").AddComponent<GUICreator>();
		guiCreator.allowed = new Color(0.5f, 1f, 0.5f, 1f);
		guiCreator.not_allowed = new Color(1f, 0.4f, 0.4f, 1f);

		// The trunk that TreeStructure replaces, and the tagged parts of the tree it tracks.
		new GameObject("TrunkSection").transform.position = Vector3.zero;
		Tagged("TreeScene_RootGround", "RootGround", new Vector3(0f, -200f, 0f));
		Tagged("TreeScene_TrunkTop", "TrunkTop", new Vector3(0f, 200f, 0f));
		GameObject canopy = Tagged("TreeScene_Canopy", "Canopy_04", new Vector3(0f, 400f, 0f));
		Tagged("TreeScene_ScrollLimitUpper", "ScrollLimitUpper", new Vector3(0f, 800f, 0f));
		Tagged("TreeScene_ScrollLimitLower", "ScrollLimitLower", new Vector3(0f, -400f, 0f));
		Tagged("Camp", "Camp", new Vector3(-300f, -250f, 0f));

		// Where BuildingGraph puts the buildings that stand outside the trunk grid.
		Location("BuildersYard", new Vector3(-200f, -250f, 0f));
		Location("Campfire", new Vector3(-300f, -250f, 0f));
		Location("WishingWell", new Vector3(200f, -250f, 0f));
		Location("TradingPost", new Vector3(300f, -250f, 0f));
		Location("BoyHouseLocation", new Vector3(0f, 450f, 0f));
		Location("TownSquare", new Vector3(0f, 420f, 0f));
		for (uint loc = (uint)BuildingGraph.SpecialLocation.HeroHouse_A0; loc <= (uint)BuildingGraph.SpecialLocation.HeroHouse_F1; ++loc)
		{
			Location(((BuildingGraph.SpecialLocation)loc).ToString(), new Vector3(-300f + 50f * (loc - 2), 500f, 0f));
			// Where the canopy puts the bridge to a hero house there.
			TreeChild(canopy, ((BuildingGraph.SpecialLocation)loc).ToString().Replace("House", "Bridge"), new Vector3(-300f + 50f * (loc - 2), 80f, 0f));
		}

		for (int i = 0; i < kNumTreeCollectables; ++i)
		{
			GameObject collectable = new GameObject("TreeCollectable" + i);
			collectable.transform.position = new Vector3(-100f + 60f * i, 50f * i, -1f);
			collectable.AddComponent<CommandClick>();
			collectable.AddComponent<TreeCollectable>().Type = ECollectableType.Mushroom;
		}

		// The town's top bar and map panel (ui part).
		BuildStatusBar();
		BuildMapPanel();
	}

	static GameObject Tagged(string tag, string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.position = position;
		return go;
	}

	static void Location(string name, Vector3 position)
	{
		new GameObject(name).transform.position = position;
	}

	/// <summary>
	/// The tick and cross shown under a building being placed.
	/// </summary>
	static void BuildPlacementOptions(GameObject go)
	{
		foreach (string button in new[] { "Cross", "Tick" })
		{
			GameObject sprite = TreeChild(TreeChild(go, button, Vector3.zero), button + "Sprite", Vector3.zero);
			sprite.AddComponent<CommandClick>();
			sprite.AddComponent<UISprite>();
			sprite.AddComponent<BoxCollider>();
		}
		GameObject gloss = TreeChild(go.transform.Find("Tick").gameObject, "TickButtonGloss", Vector3.zero);
		// The tick pulses when the tutorial asks for the placement to be confirmed.
		go.transform.Find("Tick").gameObject.AddComponent<TweenScale>().enabled = false;
		TreeChild(gloss, "Gloss", Vector3.zero).AddComponent<UISprite>();
	}

	/// <summary>
	/// One prefab per building description, and the construction stages of each footprint.
	/// </summary>
	static void RegisterBuildingPrefabs()
	{
		GameDatabase db = MonoSingleton<App>.Instance.GameDB;
		HashSet<string> footprints = new HashSet<string>();
		for (Building.eBuildingType type = Building.eBuildingType.eDwelling; type < Building.eBuildingType.NumBuildingTypes; ++type)
		{
			foreach (BuildingDescription desc in db.GetBuildingsOfType(type))
			{
				PathLocation[] paths = (type == Building.eBuildingType.eDwelling || type == Building.eBuildingType.ePlayerHouse || type == Building.eBuildingType.eHeroHouse) ? s_housePaths : s_buildingPaths;
				Engine.RegisterPrefab("Prefabs/BuildingPrefabs/" + desc.PrefabName, go => BuildBuildingPrefab(go, paths));
				footprints.Add(string.Format("{0}x{1}", desc.DimensionX.ToString("d1"), desc.DimensionY.ToString("d1")));
			}
		}
		foreach (string footprint in footprints)
		{
			Engine.RegisterPrefab("Prefabs/BuildingPrefabs/Construction_" + footprint + "_00", BuildConstructionPrefab);
			Engine.RegisterPrefab("Prefabs/BuildingPrefabs/Construction_" + footprint + "_01", BuildConstructionPrefab);
		}
	}

	static void BuildBuildingPrefab(GameObject go, PathLocation[] paths)
	{
		TreeChild(go, "Exterior", Vector3.zero).AddComponent<exSprite>();
		TreeChild(go, "Interior", Vector3.zero).AddComponent<exSprite>();
		foreach (string marker in s_buildingMarkers)
		{
			TreeChild(go, marker, Vector3.zero);
		}
		// Where the builders' yard seats its builders and the campfire its villagers.
		GameObject pathPoints = TreeChild(go, "PathPoints", Vector3.zero);
		for (int seat = 1; seat <= 6; ++seat)
		{
			TreeChild(pathPoints, "Seat0" + seat, new Vector3(20f * seat, -20f, -1f));
			TreeChild(go, "Seat" + seat, new Vector3(20f * seat, -20f, -1f));
		}
		AddPaths(go, paths);
	}

	static void BuildConstructionPrefab(GameObject go)
	{
		TreeChild(go, "ConstructionA", Vector3.zero).AddComponent<exSprite>();
		TreeChild(go, "ConstructionB", Vector3.zero).AddComponent<exSprite>();
		// Where the builders' yard, while it is upgraded, seats its builders.
		GameObject pathPoints = TreeChild(go, "PathPoints", Vector3.zero);
		for (int seat = 1; seat <= 3; ++seat)
		{
			TreeChild(pathPoints, "Seat0" + seat, new Vector3(20f * seat, -20f, -1f));
		}
		AddPaths(go, s_constructionPaths);
	}

	/// <summary>
	/// The hit box, and paths that all start at one hub point, each ending at its spot a little way
	/// off.
	/// </summary>
	static void AddPaths(GameObject go, PathLocation[] locations)
	{
		// What a tap on the building hits (its progress bar sits under it).
		go.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);

		GameObject hub = TreeChild(go, "PathHub", new Vector3(0f, -20f, -1f));
		for (int i = 0; i < locations.Length; ++i)
		{
			PathDefinition path = go.AddComponent<PathDefinition>();
			path.Name = "To" + locations[i];
			path.EndLocation = locations[i];
			path.Points = new List<GameObject> { hub, TreeChild(go, "Path" + locations[i], new Vector3(-30f + 30f * i, -20f, -1f)) };
		}
	}

	/// <summary>
	/// What a human skeleton holds besides its controller: the body part bones (a sprite and its
	/// animation each) that the character controller and the town's avatar find by name, and the
	/// villager state machine the town switches on.
	/// </summary>
	static void AddHumanSkeletonParts(GameObject go)
	{
		GameObject limbs = Bone(go, "Limbs");
		// The leaves or wood a hiding character is disguised as (off until it hides).
		Bone(limbs, "Disguise");
		GameObject body = Bone(limbs, "Body");
		Bone(Bone(body, "Clothes"), "Armour");
		Bone(body, "Pouch");
		Bone(Bone(body, "Face"), "Hair");
		// The weapon in one hand, the shield on the other arm.
		Bone(Bone(body, "Arm"), "Weapon");
		Bone(Bone(body, "ShieldArm"), "Shield");
		// The health bar over the character, and the bones as the controller holds them once set
		// up (the reference skeleton is read without being set up at run time).
		OscarCharacterController controller = go.GetComponent<OscarCharacterController>();
		GameObject healthPanel = TreeChild(go, "HealthPanel", new Vector3(0f, 60f, -1f));
		TreeChild(healthPanel, "HealthBarFill", Vector3.zero).AddComponent<exSprite>();
		Set(controller, "healthPanel", healthPanel);
		controller.SetupSkeleton();
		go.AddComponent<CharacterStateMachine>().enabled = false;
		go.AddComponent<AudioSource>();
	}

	// A bone's sprite is drawn by the mesh renderer beside it, with the sprite atlas's material (the
	// controller shows and hides a body part through it).
	static GameObject Bone(GameObject parent, string name)
	{
		GameObject bone = TreeChild(parent, name, Vector3.zero);
		bone.AddComponent<MeshRenderer>().sharedMaterial = CombatAtlas.material;
		bone.AddComponent<exSprite>();
		bone.AddComponent<exSpriteAnimation>();
		return bone;
	}

	static GameObject TreeChild(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPosition;
		return child;
	}
}
