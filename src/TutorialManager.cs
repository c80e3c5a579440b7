/*
 * Runs the game's guided first-play sequence and a pool of event-driven hint steps on top of the
 * StateMachine base. Awake builds an ordered list of fixed steps and a pool of dynamic steps, and
 * registers every fixed step as a state under its own name. Initialise then either routes game
 * commands to the current fixed step or, once that list is used up, registers and initialises each
 * dynamic step not yet consumed. OnTutorialStepComplete advances the fixed index or picks the next
 * queued dynamic step. OnSceneEnter and OnSceneExit restart or roll back the fixed step to match
 * the scene, and the step index and consumed dynamic step names are saved through ISavable.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Steps are switched with SwapState by name, so each step's Name is also its state key, and the
/// same names are used to find dynamic steps when a save is read.
/// </summary>
public class TutorialManager : StateMachine, ISavable
{
    /// <summary>
    /// Instantiated only while m_highlightItem is null, then reused and reparented for every
    /// world-space highlight.
    /// </summary>
    [SerializeField] GameObject m_highlightItemPrefab = null;
	/// <summary>
	/// Lazily instantiated into m_highlightUIItem in the same way and reused for every UI
	/// highlight.
	/// </summary>
	[SerializeField] GameObject m_highlightUIItemPrefab = null;
    /// <summary>
    /// Searched in OnSceneEnter, once the fixed list is done, for the entry whose questTrigger
    /// equals the current quest mission's ID. Entries with hasVillagerRescued get their "Villager"
    /// lines rewritten in place.
    /// </summary>
    [SerializeField] List<MapDialog> m_treeQuestDialogs = null;
    public GameObject m_arrow3DWorldPrefab;
    public GameObject m_arrowUIPrefab;
    /// <summary>
    /// Passed to the "ShowQuestMission" dynamic step, while m_arrowUIPrefab goes to
    /// "ShowDynamicMission". Both are read when Awake calls CreateDynamicStep, so they must be
    /// assigned in the inspector.
    /// </summary>
    public GameObject m_horizontalArrowUIPrefab;
    public GameObject m_handUIPrefab;
    public GameObject m_swipeHandUIPrefab;

	/// <summary>
	/// Fixed guided steps in play order. m_currentStepIndex points into this list, and an index
	/// equal to Count means the guided part is over.
	/// </summary>
	private List<Tutorial.TutorialStep> m_tutorialSteps = new List<Tutorial.TutorialStep>();
    /// <summary>
    /// Every dynamic step, consumed or not. Only the Consumed flag of each one is saved, keyed by
    /// its Name.
    /// </summary>
    private List<Tutorial.TutorialDynamicStep> m_dynamicTutorialSteps = new List<Tutorial.TutorialDynamicStep>();
	/// <summary>
	/// Queue of triggered dynamic steps that are waiting or running. Index 0 is the default next
	/// pick when the active one finishes or is cancelled.
	/// </summary>
	private List<Tutorial.TutorialDynamicStep> m_currentDynamicTutorialSteps = new List<Tutorial.TutorialDynamicStep>();
    /// <summary>
    /// Public mirror of CurrentStep.Name, kept in step with every index change and empty once the
    /// list is finished.
    /// </summary>
    public string currentTutorialStep = string.Empty;

	private GameObject m_highlightItem = null;
 	private GameObject m_highlightUIItem = null;
    /// <summary>
    /// The dynamic step whose state is running, or null while the "Empty" state or a fixed step is
    /// active.
    /// </summary>
    private Tutorial.TutorialDynamicStep m_activeDynamicStep = null;
	private int m_currentStepIndex = 0;
    /// <summary>
    /// Set by Initialise when a fixed step is pending. The first OnSceneEnter into a scene other
    /// than that step's own then rolls back to an earlier step of the entered scene, and the flag
    /// is cleared at the end of that call.
    /// </summary>
    private bool m_rollbackToSceneStep = false;

    /// <summary>
    /// Original storehouse cost and build time, saved by OnBuildStoreHouseStart before it zeroes
    /// them and written back by OnBuildStoreHouseExit.
    /// </summary>
    private int m_storeHouseWoodPrice = 0;
    private float m_storeHouseBuildingTime = 0.0f;
    public float m_dynamicMissionSpawnTime;
    private bool m_seenTappingTutorial = false;
    /// <summary>
    /// Original "Archer1" training time. Initialise captures it only while this is still 0, because
    /// Initialise may run more than once and would otherwise capture its own 0.09 boost.
    /// OnTutorialEnd writes it back.
    /// </summary>
    private float m_cacheTrainingTime = 0.0f;

    public GameObject HighlightUIPrefab => m_highlightUIItemPrefab;
    public GameObject HighlightItem => m_highlightItem;
    /// <summary>
    /// True if either the world highlight or the UI highlight exists and is active in the
    /// hierarchy.
    /// </summary>
    public bool IsItemHighlighted {
        get {
            return (m_highlightItem != null && m_highlightItem.activeInHierarchy) || (m_highlightUIItem != null && m_highlightUIItem.activeInHierarchy);
        }
    }

	/// <summary>
	/// Returns null once the index passes the last step. The rest of the class treats a null here
	/// as "guided tutorial complete".
	/// </summary>
	public Tutorial.TutorialStep CurrentStep {
		get {
			if (m_currentStepIndex < m_tutorialSteps.Count)
				return m_tutorialSteps[m_currentStepIndex];
			return null;
		}
	}

	/// <summary>
	/// Set true when the guided part is finished or already done, and saved. While it is false,
	/// entering "Tree" during the guided part also switches off the tree structure's collectable
	/// spawning.
	/// </summary>
	public bool EnableCollectableSpawning { get; set; }

	public bool SeenTappingTutorial {
		get { return m_seenTappingTutorial; }
		set { m_seenTappingTutorial = value; }
	}

	/// <summary>
	/// Builds the guided sequence in play order, then registers an "Empty" state and one state per
	/// step, then fills the dynamic pool. No step is entered here; the first SwapState comes from
	/// OnSceneEnter or from step completion.
	/// </summary>
	private void Awake()
	{
		EnableCollectableSpawning = false;

		// Intro step: the camera moves to the player house, then the dialog plays. Its start hook
		// puts Robin to rest, pauses rent and stops dynamic missions.
		Tutorial.TutorialStep step = CreateIntroStep("DialogIntro", new Tutorial.TutorialDialog[] {
			new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_INTRO_TEXT1ab") ),
			new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_INTRO_TEXT1c"))
			},
			new string[] { "MapButton", "GUIPlayerStatusBar" },
			"Tree");
		step.OnStepStart += OnTutorialStart;
		m_tutorialSteps.Add(step);

		// Because a dialog is given, CreateTutorialConstructionStep adds the dialog and not this
		// camera action. The trailing 0 is the forcedBuildingCost passed to the purchase action;
		// the other construction steps keep the default of -1.
		step = CreateTutorialConstructionStep("BuildStorehouse",
			new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.eBuilderYard, 1.0f, true),
			"Storehouse_00",
			true,
			new Tutorial.TutorialDialog[] {
				new Tutorial.TutorialDialog("Brunel",StringLocalisation.Localise("STRING_TUTORIAL_BRUNEL_INTRO_TEXTa") ),
			},
			new string[] { "MapButton" },
			"Tree",
			false,
			null,
			0);
        // The start hook makes the storehouse free and near instant by editing its shared
        // description, and the exit hook restores it. The two hooks must stay paired or the edited
        // values remain for the rest of the session.
        step.OnStepStart = OnBuildStoreHouseStart;
        step.OnStepExit = OnBuildStoreHouseExit;
		m_tutorialSteps.Add(step);

		// Built directly rather than through CreateTutorialCollectBuildingStep, using the
		// collect-step class with the "tap to unveil" label and a zero offset.
		m_tutorialSteps.Add(new Tutorial.TutorialCollectBuildingStep("CollectStorehouse",
			new string[] { "MapButton" },
			"Tree",
			null,
			true,
			Building.eBuildingType.eStorehouse,
			true,
			StringLocalisation.Localise("STRING_TUTORIAL_TAP_TO_UNVEIL"),
			Vector3.zero));

		// Camera goes to the storehouse, then two dialog lines. The second line highlights the
		// wood part of the top bar. The resource bar effect is on for the length of the step.
		step = CreateTutorialCongratsStorehouse("CongratsStorehouse",
			new Tutorial.TutorialDialog[] {
				new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_CONGRATS_STOREHOUSE1") ),
				new Tutorial.TutorialDialogTopBarHighlight("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_CONGRATS_STOREHOUSE2"),new ETopBarScalerEffectType[] {ETopBarScalerEffectType.Wood}, "MaterialGauge" ,new Vector3(110.0f, 95.0f,0.0f), new Vector3(0,0,180),false,TutorialImage.StoreHouse),
			},
			new string[] { "MapButton" },
			"Tree");
        step.OnStepStart = OnStorehouseCollectedStart;
        step.OnStepExit = OnStorehouseCollectedExit;
		m_tutorialSteps.Add(step);

		// First collectable found to restore health
		step = CreateTutorialPickupCollectableStep("Pickup1",
			new Tutorial.TutorialDialog[] {
        		   new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_PICKUP_MUSHROOMSb") ),
			},
			new string[] { "MapButton" },
			"Tree",3, true);
        // The start hook sets food to 0 before the collectable pickup; the pickup action gets a
        // maximum spawn of 3 and turns spawning on.
        step.ZoomOutOnEnter = true;
        step.OnStepStart = OnPickupMushroomStart;
		m_tutorialSteps.Add(step);

		// Feeding Robin is the step's goal. Its exit hook switches Robin's HP recovery back on,
		// which OnTutorialStart had switched off.
		step = CreateTutorialFeedVillagerStep("SelectRobin",
			"Robin",
			new Tutorial.TutorialDialog[] { new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_FEED_VILLAGERa")) },
			new string[] { "MapButton" },
			"Tree");
		step.OnStepExit += OnRobinFed;
		m_tutorialSteps.Add(step);

		step = CreateTutorialSelectMapButtonStep("GoToMap_01",new Tutorial.TutorialDialog[] {
    		   new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_GO_TO_COMBAT1a")),
			   new Tutorial.TutorialDialog("Robin",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_GO_TO_COMBAT1f")),
			   new Tutorial.TutorialDialog("Robin",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_GO_TO_COMBAT1f3"))
		},
			new string[] { "MapButton" },
			"Tree");
            // The start hook waits 4 seconds through Invoke before locking the main character for
            // the camera and playing the salute.
            step.OnStepStart = OnGoToCombatStart;
		m_tutorialSteps.Add(step);

		// Map mission steps always run in the "Map" scene, because the factory hard-codes it. With
		// null dialog only the marker selection and the raid button are required.
		step = CreateTutorialSelectMapMissionStep("FirstMission",
			null,
			"LevelMarker1",
			new string[]{"ButtonTree"});
		// The start hook stops marker pulsing, map input and the status bar so that only the
		// scripted marker can be chosen.
		step.OnStepStart += OnSelectMapMissionStart;
		m_tutorialSteps.Add(step);

		// Combat steps run in "InGame". In this one the player kills an enemy, loots, then kills
		// again.
		m_tutorialSteps.Add(CreateTutorialFirstCombatStep("FirstCombat", new string[]{"FlagTree"}));
		// Built inline: the camera moves to the campfire, then a dialog line plays. Nothing else
		// has to be done to complete it.
		step = new Tutorial.TutorialStep("CampfireStep", new string[] { "MapButton" }, "Tree", true);
		step.AddAction(new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.eCampfire));
		step.AddAction(new Tutorial.TutorialActionDialog(new Tutorial.TutorialDialog[] { new Tutorial.TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_BUILD_HOUSEa")) }));

		m_tutorialSteps.Add(step);

		// OnBuildHouseDialogClosed sets wood and silver to their initial values when this dialog
		// closes, so the house can be paid for. The dialog being non-null is what attaches that
		// callback.
		m_tutorialSteps.Add(CreateTutorialConstructionStep("BuildHouse",
			new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.eBuilderYard),
			"FlatVillagerHouse_00",
			true,
			new Tutorial.TutorialDialog[] {
				new Tutorial.TutorialDialog("Brunel",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_BUILD_HOUSEb") ),
			},
			new string[] { "MapButton" },
			"Tree",
			true,
			OnBuildHouseDialogClosed));

		// Dialog with an empty effect list, then the player selects the dwelling and hurries its
		// construction through the first radial entry.
		m_tutorialSteps.Add(CreateTutorialHurryBuildingStep("HurryHouse",Building.eBuildingType.eDwelling,new Tutorial.TutorialDialog[] {
				new Tutorial.TutorialDialogTopBarHighlight("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_ACCELERATE_CONSTRUCTIONa") ,new ETopBarScalerEffectType[] {} ),
			},
			new string[] { "MapButton" },
			"Tree"));

		m_tutorialSteps.Add(CreateTutorialCollectBuildingStep("CollectHouse",Building.eBuildingType.eDwelling,
			null,
			new string[] { "MapButton" },
			"Tree"));

		// The exit hook pauses rent again on every House, which includes the dwelling just
		// occupied.
		step = CreateTutorialMoveInVillagerStep("MoveInHouse",Building.eBuildingType.eDwelling,
			new Tutorial.TutorialDialog[] {
				new Tutorial.TutorialDialogTopBarHighlight("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_MOVE_IN") ,new ETopBarScalerEffectType[] {ETopBarScalerEffectType.Population} ),
			},
			new string[] { "MapButton" },
			"Tree");
		step.OnStepExit = OnFirstRefugeeMovedIn;
		m_tutorialSteps.Add(step);

		// No zoom action and a non-null dialog, so the step opens straight on the three dialog
		// lines and then enters the builder's-yard chain.
		m_tutorialSteps.Add(CreateTutorialConstructionStep("BuildAcademy",
			null,
			"ArcheryTraining_00",
			true,
			new Tutorial.TutorialDialog[] {
				new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_TAP_TO_MOVE_IN2")),
				new Tutorial.TutorialDialog("Robin",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_BUILD_ACADEMY1ab") ),
				new Tutorial.TutorialDialog("Brunel",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_BUILD_ACADEMY2a") )
			},
			new string[] { "MapButton" },
			"Tree",
			true,
			null));

		m_tutorialSteps.Add(new Tutorial.TutorialCollectBuildingStep("CollectAcademy",
			new string[] { "MapButton" },
			"Tree",
			null,
			true,
			Building.eBuildingType.eTraining,
			true,
			StringLocalisation.Localise("STRING_TUTORIAL_TAP_TO_UNVEIL"),
			Vector3.zero));

		m_tutorialSteps.Add(CreateTutorialTrainVillagerStep("TrainVillager",
			 new Tutorial.TutorialDialog[] { new Tutorial.TutorialDialog("Robin",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_TRAIN_VILLAGER")) },
			new string[] { "MapButton" },
			"Tree"));

		// Collects the finished training. The second trailing argument pair gives the label a
		// fixed offset and sets an extra flag, and the label text is null, unlike the academy
		// collect step.
		m_tutorialSteps.Add(new Tutorial.TutorialCollectBuildingStep("CollectTrainning",
			new string[] { "MapButton" },
			"Tree",
			null,
			true,
			Building.eBuildingType.eTraining,
			true,
			null,
			new Vector3(265.0f, 200.0f, 0.0f), true));

		// Feed the character that has just trained
		m_tutorialSteps.Add(CreateTutorialFeedVillagerStep("FeedRobin",
			"Robin",
			new Tutorial.TutorialDialog[] {
				new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_EAT_REMINDER1"))
				,new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_EAT_REMINDER2"))},
			new string[] { "MapButton" },
			"Tree"));

		// Second trip to the map, with both lines highlighting the population part of the top bar.
		m_tutorialSteps.Add(CreateTutorialSelectMapButtonStep("GoToMap_02",new Tutorial.TutorialDialog[] {
					new Tutorial.TutorialDialogTopBarHighlight("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_GO_TO_COMBAT1") ,new ETopBarScalerEffectType[] {ETopBarScalerEffectType.Population} ),
					new Tutorial.TutorialDialogTopBarHighlight("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_GO_TO_COMBAT2")  ,new ETopBarScalerEffectType[] {ETopBarScalerEffectType.Population})
		},
			new string[] { "MapButton" },
			"Tree"));

        m_tutorialSteps.Add(CreateTutorialSelectMapMissionStep("SecondMission",
			null,
			"LevelMarker2",
			new string[]{"ButtonTree"}));

		m_tutorialSteps.Add(CreateTutorialSecondCombatStep("SecondCombat", new string[] { "FlagTree" }));

		// The start hook raises Robin to level 2 if needed and queues the level-up bubble. Robin
		// is then selected with a large negative z offset.
		step = new Tutorial.TutorialStep("SelectRobinLevelUp",
			new string[] { "MapButton" },
			"Tree",
			true);
		step.AddAction(new Tutorial.TutorialActionDialog(new Tutorial.TutorialDialog[] { new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_LEVELUPa")) } ));
		step.AddAction(new Tutorial.TutorialActionSelectVillager("Robin", new Vector3(0.0f, 0.0f, -15000.0f), true));
		step.OnStepStart = OnEnterRobinLevelUp;
		m_tutorialSteps.Add(step);

		m_tutorialSteps.Add(CreateDialogStep("NewWeapon",
			new Tutorial.TutorialDialog[] {
				new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_LEVELUPb")),
			},
			new string[] { "MapButton" },
			"Tree"));

		m_tutorialSteps.Add(CreateTutorialConstructionStep("BuildFletchery",
			new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.eBuilderYard),
			"FletcherHouse_00",
			true,
			new Tutorial.TutorialDialog[] {
				new Tutorial.TutorialDialog("Brunel",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_BUILD_FLETCHERa")),
			},
			new string[] { "MapButton" },
			"Tree",
			true,
			null));

		m_tutorialSteps.Add(CreateTutorialHurryBuildingStep("HurryFletchery",Building.eBuildingType.eFletcher,
			new Tutorial.TutorialDialog[] {
				new Tutorial.TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_TRAIN_HURRY1"))
			},
			new string[] { "MapButton" },
			"Tree"));

		m_tutorialSteps.Add(CreateTutorialCollectBuildingStep("CollectFletchery",Building.eBuildingType.eFletcher,
			null,
			new string[] { "MapButton" },
			"Tree"));

		m_tutorialSteps.Add(CreateTutorialCraftBowStep("CraftBow",
			new Tutorial.TutorialDialog[] {
				new Tutorial.TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_CRAFT_ITEM1"))
			},
			new string[] { "MapButton" },
			"Tree"));

		// Hurries the bow craft at the fletcher; no dialog is attached.
		m_tutorialSteps.Add(new Tutorial.TutorialHurryCraftStep("HurryCraftBow",
			new string[] { "MapButton" },
			"Tree",
			true,
			Building.eBuildingType.eFletcher));

		// Faking, as name is hard coded
		m_tutorialSteps.Add(CreateTutorialEquipStep("EquipBow",
			new Tutorial.TutorialDialog[] {
				new Tutorial.TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_EQUIP1") )
			},
			new string[] { "MapButton" },
			"Tree"));

		// Robin is locked for the camera during these two lines and released on exit.
		step = new Tutorial.TutorialStep("EquipCongrats",
			new string[] { "MapButton" },
			"Tree",
			true);
		step.AddAction(new Tutorial.TutorialActionDialog(new Tutorial.TutorialDialog[] { new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_EQUIP_CONGRATSa")),
			new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_EQUIP_CONGRATSc"))
		}));
		step.OnStepStart += LockRobin;
		step.OnStepExit += RelaseRobinLock;
		m_tutorialSteps.Add(step);

		// Has no actions and is auto-completed by OnTutorialStepComplete as soon as it becomes
		// current, so the flow passes straight through it.
		step = new Tutorial.TutorialStep("Rent",
			new string[] { string.Empty },
			"Tree",
			true);
        m_tutorialSteps.Add(step);

		// Final guided step. LockRobin runs on start, and OnTutorialEnd, which also releases the
		// lock, runs on exit.
		step = new Tutorial.TutorialStep("EndTuto",
			new string[] { string.Empty },
			"Tree",
			true);
		step.AddAction(new Tutorial.TutorialActionDialog(new Tutorial.TutorialDialog[] {
			new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_OUT_OF_SPACE1") ),
			new Tutorial.TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_OUT_OF_SPACE4") ),
		}));
		step.OnStepStart = LockRobin;
		step.OnStepExit = OnTutorialEnd;
		m_tutorialSteps.Add(step);

        // Index 0 makes CurrentStep non-null here because the list has just been filled. A save
        // read afterwards can move the index.
        m_currentStepIndex = 0;

        currentTutorialStep = CurrentStep.Name;

        // "Empty" is the idle state swapped to whenever neither a fixed step nor a dynamic step
        // should run.
        AddState("Empty", new Tutorial.TutorialStep(string.Empty, new string[] { },string.Empty,true));

		foreach (var tutorialStep in m_tutorialSteps)
		{
			AddState(tutorialStep.Name, tutorialStep);
		}

		// Dynamic steps are only created here. They become states later, in Initialise or when the
		// guided list completes.
		CreateDynamicStep();
	}


    /// <summary>
    /// Removes the event subscriptions, drops each fixed step's hook delegates, finalises dynamic
    /// steps that never finished, then removes the states before the pool list is cleared.
    /// </summary>
    void OnDestroy()
	{
        // MenuManager may already be gone during teardown, so the unsubscribe is guarded.
        if (MenuManager.Instance != null)
        {
            MenuManager.Instance.OnMenuOpenCallback -= OnMenuOpen;
        }

        ObjectiveManager.CurrentObjectiveChanged -= OnCurrentObjectiveChanged;

		foreach (var tutorialStep in m_tutorialSteps) {
			tutorialStep.OnStepStart = null;
			tutorialStep.OnStepExit = null;
		}
		m_tutorialSteps.Clear();

		// Consumed steps are skipped; only steps still pending get Finalise here.
		foreach (var dynamicStep in m_dynamicTutorialSteps) {
			if (!dynamicStep.Consumed)
				dynamicStep.Finalise();
		}

		CleanupStates();
		m_dynamicTutorialSteps.Clear();
	}
    /// <summary>
    /// Returns the live queue, not a copy, so any change a caller makes alters what
    /// OnTutorialStepComplete and CancelTutorialStep pick next.
    /// </summary>
    public List<Tutorial.TutorialDynamicStep> GetActiveTutorialSteps()
    {
        return m_currentDynamicTutorialSteps;
    }

    public Tutorial.TutorialDynamicStep GetDynamicTutorialStep(string name)
    {
        // The first dynamic step with that exact name, or null.
        return m_dynamicTutorialSteps.Find(x => x.Name == name);
    }

    /// <summary>
    /// Returns false both for an unknown name and for a step that exists but has not been consumed.
    /// </summary>
    public bool IsDynamicTutorialCompleted(string name)
    {
        var step = GetDynamicTutorialStep(name);

        if (step != null)
        {
            return step.Consumed;
        }

        return false;
    }

	/// <summary>
	/// Fills the pool. List order is the order in which Initialise registers and initialises the
	/// steps and OnSceneEnter notifies them. The name strings are the save keys, so renaming one
	/// means an older save's consumed flag for that step no longer matches anything.
	/// </summary>
	private void CreateDynamicStep()
	{
		Tutorial.TutorialHealVillagerStep healVillager = new Tutorial.TutorialHealVillagerStep("HealVillager",new string[] { "MapButton" },"Tree", true);
		m_dynamicTutorialSteps.Add(healVillager);

        // The quest variants of the show-map steps take two extra arguments that are passed
        // straight through; the dynamic-mission variants below leave them out.
        Tutorial.TutorialShowMapButtonStep showQuestMission = new Tutorial.TutorialShowMapButtonStep("ShowQuestMission",new string[] { }, "Tree", true, m_horizontalArrowUIPrefab, new Vector3(-100f, 0, 0f),true, "3");
		m_dynamicTutorialSteps.Add(showQuestMission);

		Tutorial.TutorialShowMapMissionStep showQuestMapMission = new Tutorial.TutorialShowMapMissionStep("ShowQuestMapMission",new string[] { }, "Map", true,true, "3");
		m_dynamicTutorialSteps.Add(showQuestMapMission);

		Tutorial.TutorialCollectObjectiveStep objectiveStep = new Tutorial.TutorialCollectObjectiveStep("CollectObjective",new string[] { "MapButton" },"Tree",true);
		m_dynamicTutorialSteps.Add(objectiveStep);

		Tutorial.TutorialCheckObjectiveCollectedStep objectiveCollectedStep = new Tutorial.TutorialCheckObjectiveCollectedStep("CheckObjectiveCollected",new string[] { "MapButton" },"Tree",true);
		m_dynamicTutorialSteps.Add(objectiveCollectedStep);

		Tutorial.TutorialExplainDynamicMissionStep explainDynamicMission = new Tutorial.TutorialExplainDynamicMissionStep("ExplainDynamicMission",new string[] { string.Empty }, "Tree", true);
		m_dynamicTutorialSteps.Add(explainDynamicMission);

        Tutorial.TutorialShowMapButtonStep showDynamicMission = new Tutorial.TutorialShowMapButtonStep("ShowDynamicMission",new string[] { }, "Tree", true, m_arrowUIPrefab, new Vector3(-110f, 60f, 0f));
        m_dynamicTutorialSteps.Add(showDynamicMission);

		Tutorial.TutorialShowMapMissionStep showDynamicMapMission = new Tutorial.TutorialShowMapMissionStep("ShowDynamicMapMission",new string[] { }, "Map", true);
		m_dynamicTutorialSteps.Add(showDynamicMapMission);

        Tutorial.TutorialTrainThridVillagerStep thirdVillagerReminder = new Tutorial.TutorialTrainThridVillagerStep("trainThirdVillager",new string[] { "MapButton" }, "Tree", true );
		m_dynamicTutorialSteps.Add(thirdVillagerReminder);

		Tutorial.TutorialCheckVillagersHealthStep healthReminder = new Tutorial.TutorialCheckVillagersHealthStep("CheckVillagersHealth",new string[] { "MapButton" },"Tree", true);
		m_dynamicTutorialSteps.Add(healthReminder);

		Tutorial.TutorialMaterialRewardStep materialStep = new Tutorial.TutorialMaterialRewardStep("MaterialReward",new string[] {},"Tree", true);
		m_dynamicTutorialSteps.Add(materialStep);

		Tutorial.TutorialSocialBuildingRewardStep goldStep = new Tutorial.TutorialSocialBuildingRewardStep("SocialBuildingReward",new string[] {}, "Tree", true);
		m_dynamicTutorialSteps.Add(goldStep);

		Tutorial.TutorialCharacterTrainedStep characterTrainedStep = new Tutorial.TutorialCharacterTrainedStep("TrainCharacter",new string[] { }, "Tree", true);
		m_dynamicTutorialSteps.Add(characterTrainedStep);

		Tutorial.TutorialFirstDailyRewardStep dailyRewardStep = new Tutorial.TutorialFirstDailyRewardStep("FirstDailyReward",new string[] { }, "Tree", true);
		m_dynamicTutorialSteps.Add(dailyRewardStep);

		// The only pool entry built with false as its fourth constructor argument; all others pass
		// true.
		Tutorial.TutorialAcornStep squirrelStep = new Tutorial.TutorialAcornStep("Acorn",new string[] { "MapButton" }, "Tree", false);
		m_dynamicTutorialSteps.Add(squirrelStep);

    	// The troop selection steps all belong to "Map" and list "Button_Back" as their HUD entry.
    	var tutorialTroopSelectionStep = new Tutorial.TutorialTroopSelectionStep("TroopSelection", new string[] {"Button_Back"}, "Map", true);
		m_dynamicTutorialSteps.Add(tutorialTroopSelectionStep);

        Tutorial.TutorialRestrictionTroopSelectionStep tutorialRestrictionTroopSelectionStep = new Tutorial.TutorialRestrictionTroopSelectionStep("RestrictedTroopSelection", new string[] {"Button_Back"}, "Map", true);
		m_dynamicTutorialSteps.Add(tutorialRestrictionTroopSelectionStep);

		Tutorial.TutorialRestrictionTroopSelectionNoWood tutorialRestrictionTroopSelectionNoWoodStep = new Tutorial.TutorialRestrictionTroopSelectionNoWood("RestrictedTroopSelectionNoWood", new string[] {"Button_Back"}, "Map", true);
		m_dynamicTutorialSteps.Add(tutorialRestrictionTroopSelectionNoWoodStep);

		Tutorial.TutorialRestrictionTroopSelectionNoHouseStep tutorialRestrictionTroopSelectionNoHouseStep = new Tutorial.TutorialRestrictionTroopSelectionNoHouseStep("RestrictedTroopSelectionNoHouse", new string[] {"Button_Back"}, "Map", true);
		m_dynamicTutorialSteps.Add(tutorialRestrictionTroopSelectionNoHouseStep);

		Tutorial.TutorialRestrictionTroopSelectionNotTrainedStep tutorialRestrictionTroopSelectionNotTrainedStep = new Tutorial.TutorialRestrictionTroopSelectionNotTrainedStep("RestrictedTroopSelectionNotTrained", new string[] {"Button_Back"}, "Map", true);
		m_dynamicTutorialSteps.Add(tutorialRestrictionTroopSelectionNotTrainedStep);

		Tutorial.TutorialTroopSelectTeamSwapStep tutorialTroopSelectTeamSwapStep = new Tutorial.TutorialTroopSelectTeamSwapStep("TroopSelectionSwapTroop", new string[] {"Button_Back"}, "Map", true);
		m_dynamicTutorialSteps.Add(tutorialTroopSelectTeamSwapStep);

		Tutorial.TutorialFoodBuildingStep foodBuildingStep = new Tutorial.TutorialFoodBuildingStep("FoodBulding",new string[] { },"Tree", true);
		m_dynamicTutorialSteps.Add(foodBuildingStep);

		Tutorial.TutorialBlueprintStep blueprintStep = new Tutorial.TutorialBlueprintStep("BlueprintFound",new string[] { },"Tree", true);
		m_dynamicTutorialSteps.Add(blueprintStep);

		Tutorial.TutorialNewClassStep newClassStep = new Tutorial.TutorialNewClassStep("MoveInLucius",new string[] { }, "Tree", true);
		m_dynamicTutorialSteps.Add(newClassStep);

        Tutorial.TutorialVillagerSearchStep villagerSearchStep = new Tutorial.TutorialVillagerSearchStep("VillagerSearchPanel", new string[] { "MapButton" }, "Tree", true);
        m_dynamicTutorialSteps.Add(villagerSearchStep);

        // Steps built with "InGame" only receive OnSceneEnter calls when a combat scene is
        // entered.
        Tutorial.TutorialSpecialPowerStep specialPowerStep = new Tutorial.TutorialSpecialPowerStep("SpecialPower", new string[] { }, "InGame", true);
        m_dynamicTutorialSteps.Add(specialPowerStep);

        Tutorial.TutorialLuciusRescued luciousRescuedStep = new Tutorial.TutorialLuciusRescued("LuciusRescued", new string[] { }, "Tree", true);
		m_dynamicTutorialSteps.Add(luciousRescuedStep);

        // The hero name is passed in, so the step reacts to that character being housed.
        Tutorial.TutorialSpawnRefugeeMissionWhenHeroHoused spawnRefiggeeWhenLuciusHoused = new Tutorial.TutorialSpawnRefugeeMissionWhenHeroHoused("spawnRefugeeWhenLuciusHoused", new string[] { }, "Tree", true,"Lucius");
     		m_dynamicTutorialSteps.Add(spawnRefiggeeWhenLuciusHoused);

        Tutorial.TutorialSelectHeroStep selectHeroButtonStep = new Tutorial.TutorialSelectHeroStep("SelectHeroButton", new string[] { }, "InGame", true);
        m_dynamicTutorialSteps.Add(selectHeroButtonStep);

        Tutorial.TutorialSwipeSelectHeroesStep swipeSelectHeroesStep = new Tutorial.TutorialSwipeSelectHeroesStep("SwipeSelectHeros", new string[] { }, "InGame", true);
        m_dynamicTutorialSteps.Add(swipeSelectHeroesStep);

        Tutorial.TutorialGuardianFirstDynamicMissionStep guardianStep = new Tutorial.TutorialGuardianFirstDynamicMissionStep("GuardianFirstMission", new string[] { }, "InGame", true);
        m_dynamicTutorialSteps.Add(guardianStep);

        Tutorial.TutorialAlchemistFirstDynamicMissionStep alchemistStep = new Tutorial.TutorialAlchemistFirstDynamicMissionStep("AlchemistFistMission", new string[] { }, "InGame", true);
        m_dynamicTutorialSteps.Add(alchemistStep);

        Tutorial.TutorialAlchemistSpecialPowerStep alchemistSpecialPowerStep = new Tutorial.TutorialAlchemistSpecialPowerStep("AlchemistSpecialPower", new string[] { }, "InGame", true);
        m_dynamicTutorialSteps.Add(alchemistSpecialPowerStep);

        Tutorial.TutorialBigTrunkFailed bigTrunkFailedStep = new Tutorial.TutorialBigTrunkFailed("BigTrunkFailed", new string[] { }, "Tree", true);
        m_dynamicTutorialSteps.Add(bigTrunkFailedStep);

        Tutorial.TutorialTraderRescued traderRescued = new Tutorial.TutorialTraderRescued("TraderRescued", new string[] { "MapButton" }, "Tree", true);
        m_dynamicTutorialSteps.Add(traderRescued);

        Tutorial.TutorialTraderClosed traderClosed = new Tutorial.TutorialTraderClosed("TraderClosed", new string[] { }, "Tree", true);
        m_dynamicTutorialSteps.Add(traderClosed);

        Tutorial.TutorialAchievementComplete achievementComplete = new Tutorial.TutorialAchievementComplete("AchievementComplete", new string[] { "MapButton" }, "Tree", true);
        m_dynamicTutorialSteps.Add(achievementComplete);

        Tutorial.TutorialExplainObjectives explainObjectives = new Tutorial.TutorialExplainObjectives("ExplainObjectives", new string[] { }, "Tree", true);
        m_dynamicTutorialSteps.Add(explainObjectives);

        Tutorial.TutorialTurkRescued turkRescued = new Tutorial.TutorialTurkRescued("TurkRescued", new string[] { }, "Tree", true);
        m_dynamicTutorialSteps.Add(turkRescued);

        Tutorial.TutorialLuciusCaptured luciusCaptured = new Tutorial.TutorialLuciusCaptured("TutorialLuciusCaptured", new string[] { "MapButton" }, "Tree", true);
        m_dynamicTutorialSteps.Add(luciusCaptured);

        Tutorial.TutorialSecondSwordsmanQuest secondSwordsmen = new Tutorial.TutorialSecondSwordsmanQuest("TutorialSecondSwordsmanQuest", new string[] { "MapButton" }, "Tree", true);
        m_dynamicTutorialSteps.Add(secondSwordsmen);

        Tutorial.TutorialNeedSecondArcher needSecondArcher = new Tutorial.TutorialNeedSecondArcher("TutorialNeedSecondArcher", new string[] { "ButtonTree" }, "Map", true);
        m_dynamicTutorialSteps.Add(needSecondArcher);

        Tutorial.TutorialInjuredTroopSelect injuredTroop = new Tutorial.TutorialInjuredTroopSelect("TutorialInjuredTroopSelect", new string[] { }, "Map", true);
        m_dynamicTutorialSteps.Add(injuredTroop);


        Tutorial.TutorialSwampFinished swampStep = new Tutorial.TutorialSwampFinished("TutorialSwampFinished", new string[] { "MapButton" }, "Tree", true);
        m_dynamicTutorialSteps.Add(swampStep);

        Tutorial.TutorialRogueRescued rogueStep = new Tutorial.TutorialRogueRescued("TutorialRogueRescued", new string[] { "MapButton" }, "Tree", true);
        m_dynamicTutorialSteps.Add(rogueStep);

		Tutorial.TutorialStoneStoreBuiltStep stoneStoreStep = new Tutorial.TutorialStoneStoreBuiltStep("StoneStoreBuiltStep", new string[] { }, "Tree", true);
        m_dynamicTutorialSteps.Add(stoneStoreStep);

        Tutorial.TutorialEndOfQuest30Dialougue endOfQuest30Dialogue = new Tutorial.TutorialEndOfQuest30Dialougue("EndOfQuest30Dialogue", new string[] { }, "Tree", true);
        m_dynamicTutorialSteps.Add(endOfQuest30Dialogue);
        Tutorial.TutorialEndOfQuest32Dialougue endOfQuest32Dialogue = new Tutorial.TutorialEndOfQuest32Dialougue("EndOfQuest32Dialogue", new string[] { }, "Tree", true);
        m_dynamicTutorialSteps.Add(endOfQuest32Dialogue);
        Tutorial.TutorialEndOfQuest33Dialougue endOfQuest33Dialogue = new Tutorial.TutorialEndOfQuest33Dialougue("EndOfQuest33Dialogue", new string[] { }, "Tree", true);
        m_dynamicTutorialSteps.Add(endOfQuest33Dialogue);

		Tutorial.TutorialSpecialPowerSelectMenu specialPowerSelectStep = new Tutorial.TutorialSpecialPowerSelectMenu("TutorialSpecialPowerSelectMenu", new string[] { "MapButton" }, "Tree", true);
		m_dynamicTutorialSteps.Add(specialPowerSelectStep);

		Tutorial.TutorialTradingPostUnlocked tradingPostUnlocked = new Tutorial.TutorialTradingPostUnlocked("TradingPostUnlocked", new string[] { }, "Tree", true);
		m_dynamicTutorialSteps.Add(tradingPostUnlocked);

		// The extra argument is a tip key handed to the step.
		Tutorial.TutorialSpendingTipLouncher spendingTipLouncherTutorial = new Tutorial.TutorialSpendingTipLouncher("TraderSpecialOffer1",new string[] { }, "Tree", true, "TraderSpecialOfferTip1");
		m_dynamicTutorialSteps.Add(spendingTipLouncherTutorial);

        Tutorial.TutorialWantedLevelSystemUnlock wantedLevelSystemUnlock = new Tutorial.TutorialWantedLevelSystemUnlock("wantedLevelSystemUnlock", new string[] { }, "Map", true);
		m_dynamicTutorialSteps.Add(wantedLevelSystemUnlock);

        Tutorial.TutorialIngameReviveUnlock ingameReviveUnlock = new Tutorial.TutorialIngameReviveUnlock("ingameReviveUnlock", new string[] { }, "InGame", true);
		m_dynamicTutorialSteps.Add(ingameReviveUnlock);

        Tutorial.TutorialIngameReviveFreeRaider ingameReviveFreeRaider = new Tutorial.TutorialIngameReviveFreeRaider("ingameReviveFreeRaider", new string[] { }, "InGame", true);
		m_dynamicTutorialSteps.Add(ingameReviveFreeRaider);

        Tutorial.TutorialExplainWinningStreak explainWinningStreak = new Tutorial.TutorialExplainWinningStreak("explainWinningStreak", new string[] { }, "Map", true);
		m_dynamicTutorialSteps.Add(explainWinningStreak);

        Tutorial.TutorialEndOfQuest35Dialougue endOfQuest35Dialougue = new Tutorial.TutorialEndOfQuest35Dialougue("endOfQuest35Dialougue", new string[] { }, "Tree", true);
        m_dynamicTutorialSteps.Add(endOfQuest35Dialougue);
	}

	/// <summary>
	/// Start hook of the intro step. It points the tree camera 200 units above graph position 15,
	/// lowers Robin's health, pauses rent, stops dynamic missions and runs a daylight transition.
	/// </summary>
	private void OnTutorialStart()
	{
		// Move to tree view
		var robinPosition = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetPosition(15);
		TreeCamera treeCamera = Camera.main.GetComponent<TreeCamera>();
		treeCamera.SetPointerPosition(robinPosition + new Vector3(0, 200.0f, 0.0f));

		// Set Robin in sleep mode
		Character robinCharacter = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Robin");
		// Health becomes the Health stat minus 30, truncated to an int. For example, a stat of
		// 100.0 gives 70.
		robinCharacter.CharacterData.CurrentHealth = (int)(robinCharacter.CharacterData.GetStat(StatType.Health) - 30.0f);
		// Recovery stays off until OnRobinFed switches it back on when the feeding step exits.
		robinCharacter.DisableHPRecovering = true;
		robinCharacter.InitInRestingState();

		// Disable rent for first villager
		var playerHouse = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetPlayerHouse();
		playerHouse.PauseRent();

        // Mission should not respawn during the tutorial
        MonoSingleton<App>.Instance.MissionManager.EnableDynamicMissions = false;

		// Daylight is forced first and then transitioned, so the transition always starts from the
		// same forced value.
		MonoSingleton<App>.Instance.GameTimer.ForceDayLight(0.0f);
		MonoSingleton<App>.Instance.GameTimer.TransitionToDayLight(3.0f, 1.0f);
	}

	/// <summary>
	/// Exit hook of the final guided step. It undoes every override the sequence made: the Robin
	/// lock, the training time, the camera limits and the paused rent.
	/// </summary>
	private void OnTutorialEnd()
	{
		RelaseRobinLock();
		MonoSingleton<App>.Instance.GameDB.QueryTraining("Archer1").craftingTime = m_cacheTrainingTime;

		// Restore limitMode
		var camera = Camera.main.GetComponent<TreeCamera>();
		camera.ClearLimitModes();

		// Restart rent
        var allBuildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetAllBuildings();
		// Resumes rent on every House, undoing both the intro pause and the pause applied after
		// the first move-in.
		foreach (var building in allBuildings)
		{
			var house = building as House;
			if (house != null)
				house.ResumeRent();
        }

		// Repositionne the camera on Robin
		var robin = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Robin").GetController();
		camera.PointTo(robin.transform.position);
		// The builder's-yard idle icon was hidden by OnSceneEnter during the guided part.
		MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard.EnableIdleIcon = true;
		MonoSingleton<App>.Instance.ObjectiveManager.Activate();

		LittleRaidersAnalytics.Instance.LR_FTUserFunnel(FTUserFunnelStepID.GuidedTutorialFinished);
	}

	private void OnRentTutorialStart()
	{
		var playerHouses = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.ePlayerHouse);
		var playerHouse = playerHouses[0] as PlayerHouse;
		playerHouse.ForceRent();
	}

	/// <summary>
	/// Exit hook of "MoveInHouse". It pauses rent on every House again, including ones that started
	/// renting as they were occupied.
	/// </summary>
	private void OnFirstRefugeeMovedIn()
	{
		var houses = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetAllBuildings();
		foreach (var building in houses)
		{
			var house = building as House;
			if (house != null)
				house.PauseRent();
        }
	}

	private void OnBuildStoreHouseStart()
	{
		// Allow the player to build storehouse free of charge and no wait
		MonoSingleton<App>.Instance.GameTimer.TransitionToRealDayLight(3.0f);
        // This description is shared game data, so the zeroed cost and 1/60 build time are seen by
        // every reader of it until OnBuildStoreHouseExit restores them.
        var buildingDescription = MonoSingleton<App>.Instance.GameDB.GetBuildingDescription("Storehouse_00");
		m_storeHouseWoodPrice = buildingDescription.WoodCost;
		m_storeHouseBuildingTime = buildingDescription.BuildTime;

		buildingDescription.BuildTime = 1.0f / 60.0f;
		buildingDescription.WoodCost = 0;
	}

	private void OnBuildStoreHouseExit()
	{
		// Any storehouse for which IsHavingWorkDone returns true is set to finish in 1/60, so it
		// completes before the collect step that follows.
		var storehouses = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eStorehouse);
		foreach (var storehouse in storehouses)
		{
			if (storehouse.IsHavingWorkDone())
                storehouse.SetConstructionTime(1.0f / 60.0f);
        }

		var buildingDescription = MonoSingleton<App>.Instance.GameDB.GetBuildingDescription("Storehouse_00");
		buildingDescription.WoodCost = m_storeHouseWoodPrice;
		buildingDescription.BuildTime = m_storeHouseBuildingTime;
    }

	private void OnStorehouseCollectedStart()
	{
        // Turned on for the storehouse congratulations step and off again by its exit hook.
        MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.ShowResourceBarEffect(true);
	}

	private void OnStorehouseCollectedExit()
	{
       MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.ShowResourceBarEffect(false);
	}

	private void OnRobinFed()
	{
		var character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Robin");
		character.DisableHPRecovering = false;
    }

	private void OnPickupMushroomStart()
	{
		MonoSingleton<App>.Instance.LRPlayer.Currencies.SetCurrency(Currencies.Type.Food,0);
    }

	/// <summary>
	/// Start hook for the level-up step. It makes sure Robin is at least level 2 and shows the
	/// level-up bubble once.
	/// </summary>
	private void OnEnterRobinLevelUp()
	{
		var character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Robin");
		character.SetLockedForCamera(true);

		if (character.CharacterData.Level < 2)
		{
			// Adds exactly the XP still needed. For example, XP 40 with NextLevelXP 100 adds 60.
			float xp = character.CharacterData.NextLevelXP - character.CharacterData.XP;
			character.AddXP(xp, true);
		}

		// Sets LevelUps to 1 and shows the bubble only if no level-up popup is already queued, so
		// a natural level-up does not produce a second one.
		if (!character.IsCollectPopupTypeAlreadyQueued(CollectFxType.CharacterLevelUp))
		{
			character.LevelUps = 1;
			character.ShowCharacterCollectBubble(CollectFxType.CharacterLevelUp);
		}

		// The salute is only pushed for a character that is not resting.
		if (!character.IsResting())
			character.m_StateMachine.PushSaluteCameraState();
	}

	/// <summary>
	/// Used as the start hook of both "EquipCongrats" and "EndTuto". It locks Robin for the camera
	/// and salutes unless Robin is resting.
	/// </summary>
	private void LockRobin()
	{
		var character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Robin");
		character.SetLockedForCamera(true);
		if (!character.IsResting())
			character.m_StateMachine.PushSaluteCameraState();
	}

	/// <summary>
	/// Releases the camera lock; called by the "EquipCongrats" exit hook and by OnTutorialEnd.
	/// </summary>
	private void RelaseRobinLock()
	{
		var character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Robin");
		character.SetLockedForCamera(false);
	}

	private void OnBuildHouseDialogClosed()
	{
		// Give initial wood and silver to player for first house
		MonoSingleton<App>.Instance.LRPlayer.Currencies.SetCurrency(Currencies.Type.Wood, MonoSingleton<App>.Instance.GameDB.InitialWood());
		// Amounts come from the GameDB initial values and replace whatever the player holds
		// instead of adding to it.
		MonoSingleton<App>.Instance.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, MonoSingleton<App>.Instance.GameDB.InitialSilver());
	}

    private void OnGoToCombatStart()
    {
        // Unity's Invoke finds the method by its name string, so renaming
        // OnGoToCombatStartDelegate stops the call without a compile error.
        Invoke("OnGoToCombatStartDelegate", 4.0f);
    }

	private void OnGoToCombatStartDelegate()
	{
		// The main character's state machine is checked first, since it may not exist when the
		// delay ends.
		if (MonoSingleton<App>.Instance.LRPlayer.MainCharacter.m_StateMachine != null)
		{
			MonoSingleton<App>.Instance.LRPlayer.MainCharacter.SetLockedForCamera(true);
			MonoSingleton<App>.Instance.LRPlayer.MainCharacter.m_StateMachine.PushSaluteCameraState();
		}
	}

	private void OnSelectMapMissionStart()
	{
		MapController.GetInstance().AllowMarkersToPulse(false);
		MapController.GetInstance().EnableInputs = false;

		MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(false);
    }

	/// <summary>
	/// Entry point for starting or resuming the tutorial. It sets up either the guided flow or the
	/// dynamic pool, then arranges for dynamic missions to be switched on.
	/// </summary>
	public void Initialise()
	{
		// NO tutorial in spectator mode
		if (SocialManager.Instance.IsSpectatorMode) {
			return;
		}

		// No tutorial when in LevelLauncher mode
		if (MonoSingleton<App>.Instance.m_defaultState == "LevelLauncher") {
			// Moves the index past the end, so CurrentStep is null and the guided part counts as
			// complete. Returning here means no dynamic step is registered.
			m_currentStepIndex = m_tutorialSteps.Count;
			return;
		}

		if (!MonoSingleton<App>.Instance.SavegameManager.IsOperational())
		{
			// Setup first start items
            MonoSingleton<App>.Instance.LRPlayer.Currencies.SetInitialCurrency(
				MonoSingleton<App>.Instance.GameDB.InitialGold(),
				0,
				0,
				0,
                0,
                MonoSingleton<App>.Instance.GameDB.InitialTokens()
			);

			// The four blueprints match the buildings the guided steps ask the player to
			// construct.
			MonoSingleton<App>.Instance.PlayerInventory.ConsumeBlueprint("StoreHouse1BP", false);
			MonoSingleton<App>.Instance.PlayerInventory.ConsumeBlueprint("FlatVillagerHouse1BP", false);
			MonoSingleton<App>.Instance.PlayerInventory.ConsumeBlueprint("Academy1BP", false);
			MonoSingleton<App>.Instance.PlayerInventory.ConsumeBlueprint("FletcherHouse1BP", false);
		}

        // If there's a tutorial step
        if (CurrentStep != null) {
            // Boost archery training speed
            var archerTraining = MonoSingleton<App>.Instance.GameDB.QueryTraining("Archer1");
            // Captured only when still 0, so a later call does not overwrite the original with the
            // 0.09 boost set just below.
            if (m_cacheTrainingTime == 0.0f)
                m_cacheTrainingTime = archerTraining.craftingTime;
            archerTraining.craftingTime = 0.09f;

            m_rollbackToSceneStep = true;
            // From here on, commands go to ExecuteCommand, which forwards them to the current
            // fixed step.
            MonoSingleton<App>.Instance.CommandManager.HookCommands(ExecuteCommand);
        } else {
            this.EnableCollectableSpawning = true;
            // Already consumed steps, for example ones marked by ReadSaveData, are neither
            // registered nor initialised.
            foreach (var dynamicStep in m_dynamicTutorialSteps) {
                if (!dynamicStep.Consumed) {
                    AddState(dynamicStep.Name, dynamicStep);
                    dynamicStep.Initialise();
                }
            }
        }

        // Players already past objective 0 get dynamic missions at once. Otherwise
        // OnCurrentObjectiveChanged switches them on when objective 1 starts.
        if (MonoSingleton<App>.Instance.ObjectiveManager.CurrentObjective.Data.ObjectiveID >= 1) {
			// Ok to enable them for old player / IAP hack
            MonoSingleton<App>.Instance.MissionManager.EnableDynamicMissions = true;
        } else {
			// Only monitor objective once, this call is called each HUD dissmissal
            ObjectiveManager.CurrentObjectiveChanged += OnCurrentObjectiveChanged;
        }
    }

	private void OnCurrentObjectiveChanged(Objective obj)
	{
		// Only ID 1 acts, and the handler then unsubscribes itself.
		if (obj.Data.ObjectiveID == 1) {
			MonoSingleton<App>.Instance.MissionManager.EnableDynamicMissions = true;
			ObjectiveManager.CurrentObjectiveChanged -= OnCurrentObjectiveChanged;
		}
	}

	/// <summary>
	/// Removes the step from the queue and always hides highlights. Only when it is the active step
	/// is it cancelled and replaced by the queue head, or by "Empty" if the queue is empty.
	/// </summary>
	public void CancelTutorialStep(Tutorial.TutorialDynamicStep step)
	{
		DisableHighlight();
		m_currentDynamicTutorialSteps.Remove(step);

		if (m_activeDynamicStep != null && step == m_activeDynamicStep) {
            m_activeDynamicStep.Cancel();

            if (m_currentDynamicTutorialSteps.Count > 0) {
                m_activeDynamicStep = m_currentDynamicTutorialSteps[0];
                SwapState(m_activeDynamicStep.Name);
            } else {
                m_activeDynamicStep = null;
                SwapState("Empty");
            }
        }
	}

	/// <summary>
	/// Called by a finished step. There are three paths: the active dynamic step, some other
	/// dynamic step, or the current fixed step.
	/// </summary>
	public void OnTutorialStepComplete(Tutorial.TutorialStep step)
	{
		DisableHighlight();
		if (m_activeDynamicStep != null && step == m_activeDynamicStep) {
			m_activeDynamicStep.Consumed = true;
			m_activeDynamicStep.Finalise();
			m_currentDynamicTutorialSteps.Remove(m_activeDynamicStep);

			// Next pick after the active step leaves the queue. The head wins unless a step with
			// higher claim exists, as traced below.
			if (m_currentDynamicTutorialSteps.Count > 0) {
				m_activeDynamicStep = m_currentDynamicTutorialSteps[0];
				// With a low-priority head, the first non-low-priority step takes its place if it
				// has ForceTrigger, or if any step at or after it does. Example: after removal the
				// queue is [B low, C forced]; i=1 finds C not low and forced, so C runs.
				if (m_activeDynamicStep.IsLowPriority) {
					for (int i = 1;i < m_currentDynamicTutorialSteps.Count;i++) {
						if (!m_currentDynamicTutorialSteps[i].IsLowPriority) {
							if (!m_currentDynamicTutorialSteps[i].ForceTrigger) {
								for (int j = i;j < m_currentDynamicTutorialSteps.Count;j++) {
									if (m_currentDynamicTutorialSteps[j].ForceTrigger) {
										m_activeDynamicStep = m_currentDynamicTutorialSteps[i];
										break;
									}
								}
							} else {
								m_activeDynamicStep = m_currentDynamicTutorialSteps[i];
							}
							break;
						}
					}
				} else if (!m_activeDynamicStep.ForceTrigger) {
					for (int i = 1;i < m_currentDynamicTutorialSteps.Count;i++) {
						if (m_currentDynamicTutorialSteps[i].ForceTrigger) {
							m_activeDynamicStep = m_currentDynamicTutorialSteps[i];
							break;
						}
					}
				}

				SwapState(m_activeDynamicStep.Name);
			} else {
				m_activeDynamicStep = null;
				SwapState("Empty");
			}
		} else if (step as Tutorial.TutorialDynamicStep != null) {
			// Called on level up for btoc
			var dynamicStep = step as Tutorial.TutorialDynamicStep;
			// Consumed and taken off the queue without a state swap, because it was not the
			// running state.
			dynamicStep.Consumed = true;
			dynamicStep.Finalise();
			m_currentDynamicTutorialSteps.Remove(dynamicStep);
		} else if (CurrentStep != null) {
			// The completion is reported to analytics before the index moves on, so the reported
			// name is the step just finished.
			LittleRaidersAnalytics.Instance.LR_TutorialStep(CurrentStep.Name);

			// Actions are cleared before moving on, so a later RollbackToStepScene back to this
			// step relies on Reset to rebuild it.
			CurrentStep.ClearActions();
			++m_currentStepIndex;
			if (CurrentStep != null) {
				currentTutorialStep = CurrentStep.Name;
				SwapState(CurrentStep.Name);

				if (CurrentStep.name == "Rent") {
					// Skip this one as we are not removing "DialogTapToget" tutorial step for now
					OnTutorialStepComplete (CurrentStep);
				}
			} else {
				// Last step
				currentTutorialStep = string.Empty;
				// Past the last step, the index stays at Count, so IsTutorialCompleted becomes
				// true and the save stores it.
				SwapState("Empty");

				if (MonoSingleton<App>.Instance.IsInState("Tree")) {
					MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(true);
				}

				// Command routing to fixed steps ends, and the dynamic pool is started the same
				// way Initialise does it.
				MonoSingleton<App>.Instance.CommandManager.HookCommands(null);
                foreach (var dynamicStep in m_dynamicTutorialSteps) {
                    if (!dynamicStep.Consumed) {
                        AddState(dynamicStep.Name, dynamicStep);
                        dynamicStep.Initialise();
                    }
                }
            }
		}
	}

	public bool IsTutorialCompleted()
	{
		// we are completed when there are no more tutorial step
		return CurrentStep == null;
	}

	private void ExecuteCommand(Command command)
	{
		if (CurrentStep != null)
			CurrentStep.ExecuteCommand(command);
    }

	/// <summary>
	/// The scene the player was last seen entering, empty once it is left.
	/// </summary>
	public string SceneEntered { get; private set; }

	/// <summary>
	/// The guided step running in the scene being left is left with it, while what it works on is
	/// still there; it starts again when the player comes back.
	/// </summary>
	public void OnSceneExit(string sceneName)
	{
		SceneEntered = string.Empty;
		// Only clears when the running state is the current fixed step and that step belongs to
		// the scene being left. A dynamic step, or a step for another scene, keeps running.
		if (CurrentStep != null && CurrentStep.SceneName == sceneName && GetCurrentState() != null && GetCurrentState().name == CurrentStep.Name)
		{
			ClearActiveStates();
		}
	}

	public void OnSceneEnter(string sceneName)
	{
		// Recorded before the spectator check, so SceneEntered is set even when nothing else runs.
		SceneEntered = sceneName;
		if (SocialManager.Instance.IsSpectatorMode) {
            return;
        }

        if (CurrentStep != null) {
			// The status bar stays hidden in "Tree" and "Map" for the whole guided part; the last
			// step re-enables it.
			if (sceneName == "Tree" || sceneName == "Map") {
				MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(false);

				if (sceneName == "Tree") {
					// Building bubble
					MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard.EnableIdleIcon = false;
					if (!EnableCollectableSpawning)
						MonoSingleton<TreeManager>.Instance.TreeStructure.EnableCollectableSpawning = false;
				}
			}

			// Entering a scene other than the step's own rolls back once, right after Initialise.
			// After that, command routing is dropped, so input in that scene does not reach a step
			// that belongs elsewhere.
			if (CurrentStep.SceneName != sceneName) {
				if (m_rollbackToSceneStep) {
					RollbackToStepScene(sceneName);
				} else {
					MonoSingleton<App>.Instance.CommandManager.HookCommands(null);
				}
			} else {
				MonoSingleton<App>.Instance.CommandManager.HookCommands(ExecuteCommand);
			}

			// If that step is already the running state, it is cleared first and then set again by
			// the SwapState below.
			if (GetCurrentState() != null && GetCurrentState().name == CurrentStep.Name) {
				ClearActiveStates();
			}

			SwapState(CurrentStep.Name);
			m_rollbackToSceneStep = false;

			// Menu openings are forwarded to the current fixed step through OnMenuOpen.
			MenuManager.Instance.OnMenuOpenCallback += OnMenuOpen;
		} else {
            foreach (var dynamicStep in m_dynamicTutorialSteps) {
				// The running dynamic step is skipped, so only waiting steps react to the scene
				// change.
				if (!dynamicStep.Consumed && dynamicStep != m_activeDynamicStep) {
					dynamicStep.OnSceneEnter(sceneName);
				}
			}

            // Once the guided part is over, returning to "Tree" before the last completed mission
            // has been shown on the map can start a quest dialog tied to the current quest
            // mission.
            if (sceneName == "Tree" && !MonoSingleton<App>.Instance.MissionManager.HasLastCompletedMissionBeenShownOnTheMap) {
                // Find MapDialog
                var mapDialog = m_treeQuestDialogs.Find(x => x.questTrigger == MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID);

                if (mapDialog != null) {
                    // Dialog lines marked "Villager" are rewritten to the villager in the last
                    // taken seat at the campfire. With no villager waiting, the whole dialog is skipped.
                    if (mapDialog.hasVillagerRescued) {
                        var campfire = MonoSingleton<TreeManager>.Instance.BuildingGraph.Campfire;
                        // Scans downward from the seat just below kHeroSeatIndex and takes the
                        // first non-zero character ID. For example, with kHeroSeatIndex 3 and
                        // seats 0 to 2 holding 5, 9 and 0, the scan starts at seat 2 and stops at
                        // seat 1, giving 9.
                        int seat = Campfire.kHeroSeatIndex - 1;
                        while (seat >= 0 && campfire.GetCharacterIdAt(seat) == 0) seat--;
                        if (seat >= 0) {
                            var charId = campfire.GetCharacterIdAt(seat);
                            var character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(charId);

                            for (int i = 0;i < mapDialog.dialogs.Length;i++) {
                                if (mapDialog.dialogs[i].m_charId == "Villager") {
                                    // The serialized dialog entry is changed in place, so later
                                    // visits see the resolved character ID instead of "Villager".
                                    mapDialog.dialogs[i].m_charId = character.CharacterData.CharId;
                                }
                            }
                        } else {
                            return;
                        }
                    }

                    // A new step is built on every qualifying entry. It is not in
                    // m_dynamicTutorialSteps, so it is never saved as consumed. It is pushed ahead
                    // of whatever is running.
                    var tutorialReminderStep = new Tutorial.TutorialDynamicTreeDialogStep("QuestTreeDialog" + mapDialog.questTrigger, new string[] { "MapButton" }, "Tree", true, mapDialog.dialogs);
                    TriggerDynamicStep(tutorialReminderStep, true);
                }
            }
        }
    }

	/// <summary>
	/// Walks backward from the step before the current one to the nearest step of the given scene,
	/// resets it and runs it. For example, entering "Tree" while "SecondMission" is current goes
	/// back to "GoToMap_02". With no match, or no current step, the index is left as it is.
	/// </summary>
	public void RollbackToStepScene(string sceneName)
	{
		var index = m_tutorialSteps.IndexOf(CurrentStep);
		for (int i = index - 1; i >= 0; --i)
		{
			if (m_tutorialSteps[i].SceneName == sceneName)
			{
				m_currentStepIndex = i;
				currentTutorialStep = CurrentStep.Name;
				CurrentStep.Reset();
				SwapState(CurrentStep.Name);
				break;
			}
		}
	}

	private void OnMenuOpen(EntityMenu menu)
	{
		if (CurrentStep != null)
			CurrentStep.OnMenuOpen(menu);
	}

	/// <summary>
	/// Queues the step once. It starts at once if nothing dynamic is running. If forceTrigger is
	/// set or the running step is low priority, it moves to the front and the running step is
	/// cancelled but stays queued. Otherwise it waits.
	/// </summary>
	public void TriggerDynamicStep(Tutorial.TutorialDynamicStep step, bool forceTrigger)
	{
		if (!m_currentDynamicTutorialSteps.Contains(step)) {
			m_currentDynamicTutorialSteps.Add(step);
		}

		if (m_activeDynamicStep == null) {
			m_activeDynamicStep = step;
			SwapState(m_activeDynamicStep.Name);
		} else if (forceTrigger || m_activeDynamicStep.IsLowPriority) {
			m_currentDynamicTutorialSteps.Remove(step);
			m_currentDynamicTutorialSteps.Insert(0, step);

			if (m_activeDynamicStep != null) {
				m_activeDynamicStep.Cancel();
			}

			m_activeDynamicStep = step;
			SwapState(m_activeDynamicStep.Name);
		}
	}

	public void HighlightUIElement(string uiElementName, GameObject uiRoot)
	{
		// uiElementName is resolved with Transform.Find under uiRoot, so it may be a child path.
		// The element must exist, since the result is used directly.
		HighlightUIElement(uiRoot.transform.Find(uiElementName).gameObject, Vector3.zero, Vector3.zero);
	}

	public void HighlightUIElement(string uiElementName, GameObject uiRoot, Vector3 overallOffset, Vector3 arrowOffset)
	{
		HighlightUIElement(uiRoot.transform.Find(uiElementName).gameObject, overallOffset, arrowOffset);
	}

	public void HighlightUIElement(string uiElementName, GameObject uiRoot, Vector3 overallOffset, Vector3 arrowOffset, Vector3 rotation)
	{
		HighlightUIElement(uiRoot.transform.Find(uiElementName).gameObject, overallOffset, arrowOffset, rotation);
	}

	public GameObject HighlightElement(GameObject parent, Vector3 pos, Vector3 arrowOffset, Vector3 arrowRotation)
	{
		return HighlightElement(parent, pos, arrowOffset, string.Empty, arrowRotation);
	}

	/// <summary>
	/// Shows the single world highlight under parent. Any UI highlight is hidden first, so only one
	/// kind is visible at a time. Scale and rotation are reset before pos is applied.
	/// </summary>
	public GameObject HighlightElement(GameObject parent, Vector3 pos, Vector3 arrowOffset, string arrowText, Vector3 arrowRotation)
	{
		if (m_highlightItem == null)
			m_highlightItem = Instantiate(m_highlightItemPrefab) as GameObject;

		if (m_highlightUIItem != null)
			m_highlightUIItem.SetActive(false);

		m_highlightItem.SetActive(true);

		m_highlightItem.transform.parent = parent != null ? parent.transform : null;
		m_highlightItem.transform.localScale = Vector3.one;
		m_highlightItem.transform.localPosition = pos;
		m_highlightItem.transform.localRotation = Quaternion.identity;

		// The arrow child "Anchor" carries both the offset and the rotation, so the highlight root
		// itself stays unrotated.
		var anchor = m_highlightItem.transform.Find("Anchor");
		anchor.localPosition = arrowOffset;
		anchor.localRotation = Quaternion.Euler(arrowRotation);

		(m_highlightItem.GetComponentInChildren<UILabel>()).text = arrowText;
		(m_highlightItem.GetComponentInChildren<UILabel>()).transform.parent.localRotation = Quaternion.Euler(-arrowRotation);

		return m_highlightItem;
	}

	/// <summary>
	/// Checks only the UI highlight; TutorialHighlightArrowActive checks the world one.
	/// </summary>
	public bool TutorialArrowActive()
	{
		if (m_highlightUIItem != null && m_highlightUIItem.activeInHierarchy) {
			return true;
		} else {
			return false;
		}
	}

	public bool TutorialHighlightArrowActive()
	{
		if (m_highlightItem != null && m_highlightItem.activeInHierarchy) {
			return true;
		} else {
			return false;
		}
	}

	public void DisableHighlight()
	{
		DisableHighlight(Vector3.zero);
	}

	/// <summary>
	/// Adds itemOffset to the highlighted element's local position before detaching the highlight,
	/// so a caller can move the element back by the amount HighlightUIElement shifted it. Both
	/// instances are kept for reuse, not destroyed.
	/// </summary>
	public void DisableHighlight(Vector3 itemOffset)
	{
		if (m_highlightUIItem != null) {
			if (m_highlightUIItem.transform.parent != null) {
 				m_highlightUIItem.transform.parent.localPosition += itemOffset;
				m_highlightUIItem.transform.parent = null;
 			}
			m_highlightUIItem.SetActive(false);
		}

		if (m_highlightItem != null) {
			m_highlightItem.transform.parent = null;
			m_highlightItem.SetActive(false);
		}
	}

	public GameObject HighlightUIElement(GameObject uiElement)
	{
		return HighlightUIElement(uiElement, Vector3.zero, Vector3.zero);
	}

	public GameObject HighlightUIElement(GameObject uiElement, Vector3 overallOffset)
	{
		return HighlightUIElement(uiElement, overallOffset, Vector3.zero);
	}

	public GameObject HighlightUIElement(GameObject uiElement, Vector3 overallOffset, Vector3 arrowOffset)
	{
		return HighlightUIElement(uiElement, overallOffset, arrowOffset, Vector3.zero);
	}

	public GameObject HighlightUIElement(GameObject uiElement, Vector3 overallOffset, Vector3 arrowOffset, Vector3 rotation)
	{
		return HighlightUIElement(uiElement, Vector3.zero, overallOffset, arrowOffset, rotation);
	}

	/// <summary>
	/// Parents the single UI highlight to uiElement and hides any world highlight. The element
	/// itself is moved by minus (Vector3.forward + uiElementOffset); with zero offsets its z drops
	/// by 1, the highlight sits at local z 0.5 and the "TutorialArrowWorld" arrow at local z -0.5
	/// relative to the highlight.
	/// </summary>
	public GameObject HighlightUIElement(GameObject uiElement, Vector3 uiElementOffset, Vector3 overallOffset, Vector3 arrowOffset, Vector3 rotation)
	{
		if (m_highlightUIItem == null)
			m_highlightUIItem = Instantiate(m_highlightUIItemPrefab) as GameObject;

		if (m_highlightItem != null)
			m_highlightItem.SetActive(false);

		if (!m_highlightUIItem.activeSelf)
			m_highlightUIItem.SetActive(true);

		uiElement.transform.localPosition -= Vector3.forward + uiElementOffset;
		m_highlightUIItem.transform.parent = uiElement.transform;
		m_highlightUIItem.transform.localScale = Vector3.one;
		m_highlightUIItem.transform.localPosition = Vector3.forward * 0.5f + overallOffset;
		m_highlightUIItem.transform.localRotation = Quaternion.Euler(rotation);
		var anchor = m_highlightUIItem.transform.Find("TutorialArrowWorld");
		anchor.localPosition = Vector3.back * 0.5f + arrowOffset;

		return m_highlightUIItem;
	}

    #region ISavable
	/// <summary>
	/// Fixed key under which this manager's save scope is stored.
	/// </summary>
	public string Key {
		get { return "TutorialManager"; }
	}

	/// <summary>
	/// Lets the current fixed step save its own state first, then writes inside this manager's
	/// scope. The layout is a count under "DynamicStepFinished" followed by entries "DynamicStep" 0
	/// to count-1, each holding a "Name", and ReadSaveData must read it in the same shape. For
	/// example, 3 consumed steps give a count of 3 and entries 0, 1 and 2.
	/// </summary>
	public void WriteSaveData(string key, int index)
	{
		if (CurrentStep != null) {
			CurrentStep.OnSave();
		}

		OBROFENSaveData.Dico.Push(key, index);

		OBROFENSaveData.Dico.SetValue("StepIndex", m_currentStepIndex);
		OBROFENSaveData.Dico.SetValue("EnableCollectableSpawning", this.EnableCollectableSpawning);

		// we store completed dynamic steps only for easier serialization
		int num = 0;
		foreach (var dynamicStep in m_dynamicTutorialSteps) {
			if (dynamicStep.Consumed)
				num++;
		}
		OBROFENSaveData.Dico.SetValue("DynamicStepFinished", num);

		num = 0;
		foreach (var dynamicStep in m_dynamicTutorialSteps) {
			if (dynamicStep.Consumed) {
				OBROFENSaveData.Dico.Push("DynamicStep", num++);
				OBROFENSaveData.Dico.SetValue("Name", dynamicStep.Name);
				OBROFENSaveData.Dico.Pop();
			}
		}

		OBROFENSaveData.Dico.SetValue("seenTappingTutorial", m_seenTappingTutorial);

		OBROFENSaveData.Dico.Pop();
	}

	/// <summary>
	/// Missing values fall back to the current fields, except seenTappingTutorial, which falls back
	/// to false. Saved names that match no pool step are ignored, and steps absent from the save
	/// keep their current Consumed flag.
	/// </summary>
	public void ReadSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);

		m_currentStepIndex = OBROFENSaveData.Dico.GetValue<int>("StepIndex", m_currentStepIndex);

		// Recomputed here because the stored index may equal Count, in which case CurrentStep is
		// null and the name becomes empty.
		currentTutorialStep = CurrentStep != null ? CurrentStep.Name : string.Empty;
        this.EnableCollectableSpawning = OBROFENSaveData.Dico.GetValue<bool>("EnableCollectableSpawning", this.EnableCollectableSpawning);

		int num = OBROFENSaveData.Dico.GetValue<int>("DynamicStepFinished", 0);
		for (int i = 0;i < num;i++) {
			OBROFENSaveData.Dico.Push("DynamicStep", i);
			var stepName = OBROFENSaveData.Dico.GetValue<string>("Name", string.Empty);
			var step = m_dynamicTutorialSteps.Find(x => x.Name.Equals(stepName));
			if (step != null) {
				step.Consumed = true;
			}
			OBROFENSaveData.Dico.Pop();
		}

		m_seenTappingTutorial = OBROFENSaveData.Dico.GetValue<bool>("seenTappingTutorial", false);

		OBROFENSaveData.Dico.Pop();
	}
    #endregion

	#region TutorialStepFactoryMethods
	/// <summary>
	/// Factory methods that build each kind of step as a fixed chain of actions. Within each step,
	/// actions are added in the order the player goes through them.
	/// </summary>
	public static Tutorial.TutorialStep CreateIntroStep(string stepName, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, startScene, true);
		step.AddAction(new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.ePlayerHouse, 3.0f, true));
		step.AddAction(new Tutorial.TutorialActionDialog(dialog));

		return step;
	}

	public static Tutorial.TutorialStep CreateDialogStep(string stepName, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, startScene, true);
		step.AddAction(new Tutorial.TutorialActionDialog(dialog));

		return step;
	}

	public static Tutorial.TutorialStep CreateTutorialFeedVillagerStep(string stepName, string villagerName, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene)
	{
		// Unlike most factories, this step is built with false as its fourth argument. A dialog,
		// if given, replaces the villager camera action; otherwise the camera moves to the
		// villager.
		var step = new Tutorial.TutorialFeedVillagerStep(stepName, disableHUDs, startScene, false, villagerName);
		if (dialog != null)
			step.AddAction(new Tutorial.TutorialActionDialog(dialog));
		else
			step.AddAction(new Tutorial.TutorialActionVillagerCamera(villagerName, Vector3.zero));

		step.AddAction(new Tutorial.TutorialActionSelectVillager(villagerName, Vector3.zero));
		step.AddAction(new Tutorial.TutorialActionFeedVillager());

		return step;
	}

	/// <summary>
	/// A non-null dialog takes precedence and carries onDialogBoxClosed; zoomCameraAction is added
	/// only when dialog is null. Every construction step then follows the same chain: builder's
	/// yard camera, select the yard, radial entry 3, purchase buildingName, place it.
	/// </summary>
	public static Tutorial.TutorialStep CreateTutorialConstructionStep(string stepName, Tutorial.TutorialActionCamera zoomCameraAction, string buildingName, bool goToCategory, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene, bool disableDrag, System.Action onDialogBoxClosed, int forcedBuildingCost = -1)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, startScene,true);

		if (dialog != null)
			step.AddAction(new Tutorial.TutorialActionDialog(dialog, onDialogBoxClosed));
		else if (zoomCameraAction != null)
			step.AddAction(zoomCameraAction);

		step.AddAction(new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.eBuilderYard));
		step.AddAction(new Tutorial.TutorialActionSelectBuilding(Building.eBuildingType.eBuilderYard, Vector3.zero));
		step.AddAction(new Tutorial.TutorialActionSelectRadial(3));
		step.AddAction(new Tutorial.TutorialActionPurchaseBuilding(buildingName, goToCategory, forcedBuildingCost));
		step.AddAction(new Tutorial.TutorialActionPlaceBuilding(disableDrag));

		return step;
	}

	public static Tutorial.TutorialStep CreateTutorialHurryBuildingStep(string stepName, Building.eBuildingType type, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene)
	{
		// Hurrying uses radial entry 1, while the construction, move-in, training and craft chains
		// use entry 3.
		var step = new Tutorial.TutorialHurryBuildingStep(stepName, disableHUDs, startScene, true, type);

		step.AddAction(new Tutorial.TutorialActionBuildingCamera(type));

		if (dialog != null)
			step.AddAction(new Tutorial.TutorialActionDialog(dialog));

		step.AddAction(new Tutorial.TutorialActionSelectBuilding(type, Vector3.zero));
		step.AddAction(new Tutorial.TutorialActionSelectRadial(1));
		step.AddAction(new Tutorial.TutorialActionHurryBuilding());

		return step;
	}

	public static Tutorial.TutorialStep CreateTutorialMoveInVillagerStep(string stepName, Building.eBuildingType type, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, startScene, true);

		step.AddAction(new Tutorial.TutorialActionBuildingCamera(type));

		if (dialog != null)
			step.AddAction(new Tutorial.TutorialActionDialog(dialog));

        // The select action here carries the "tap to move in" label and an extra false argument,
        // unlike the plain selects.
        step.AddAction(new Tutorial.TutorialActionSelectBuilding(type, StringLocalisation.Localise("STRING_TUTORIAL_TAP_TO_MOVE_IN"), Vector3.zero, false));
		step.AddAction(new Tutorial.TutorialActionSelectRadial(3));
		step.AddAction(new Tutorial.TutorialActionSelectPanelVillager(new Vector3(-225.0f, 0.0f, 0.0f)));

		return step;
	}


	public static Tutorial.TutorialStep CreateTutorialCollectBuildingStep(string stepName, Building.eBuildingType type, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, startScene, true);

		step.AddAction(new Tutorial.TutorialActionBuildingCamera(type));

		if (dialog != null)
			step.AddAction(new Tutorial.TutorialActionDialog(dialog));

		// Completes on selecting the building while it shows the "tap to unveil" label.
		step.AddAction(new Tutorial.TutorialActionSelectBuilding(type, StringLocalisation.Localise("STRING_TUTORIAL_TAP_TO_UNVEIL"), Vector3.zero));

		return step;
	}
	public static Tutorial.TutorialStep CreateTutorialCongratsStorehouse(string stepName, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, startScene, true);

		step.AddAction(new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.eStorehouse));

		if (dialog != null)
			step.AddAction(new Tutorial.TutorialActionDialog(dialog));

		return step;
	}

	public static Tutorial.TutorialStep CreateTutorialPickupCollectableStep(string stepName, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene, int maxSpawn, bool enableCollectableSpawning)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, startScene, true);

		// With no dialog, the camera moves to Robin instead.
		if (dialog == null)
			step.AddAction(new Tutorial.TutorialActionVillagerCamera("Robin", Vector3.zero));
		else
			step.AddAction(new Tutorial.TutorialActionDialog(dialog));

		step.AddAction(new Tutorial.TutorialActionPickupCollectable(maxSpawn, enableCollectableSpawning));

		return step;
	}

    public static Tutorial.TutorialStep CreateTutorialTrainVillagerStep(string stepName, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, startScene, true);

		step.AddAction(new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.eTraining));

		if (dialog != null)
			step.AddAction(new Tutorial.TutorialActionDialog(dialog));

		step.AddAction(new Tutorial.TutorialActionSelectBuilding(Building.eBuildingType.eTraining, Vector3.zero));
		step.AddAction(new Tutorial.TutorialActionSelectRadial(3));
		// The training type is fixed to Archer, matching the "Archer1" training whose time
		// Initialise shortens.
		step.AddAction(new Tutorial.TutorialActionSelectTrainingType(ECharacterClass.Archer));
		step.AddAction(new Tutorial.TutorialActionSelectPanelVillager(new Vector3(-225.0f, 0.0f, 0.0f)));

		return step;
	}

	public static Tutorial.TutorialStep CreateTutorialHurryTraining(string stepName, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, startScene, false);

		step.AddAction(new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.eTraining));

		if (dialog != null)
			step.AddAction(new Tutorial.TutorialActionDialog(dialog));

		step.AddAction(new Tutorial.TutorialActionSelectBuilding(Building.eBuildingType.eTraining, Vector3.zero));
		step.AddAction(new Tutorial.TutorialActionSelectRadial(1));
		step.AddAction(new Tutorial.TutorialActionHurryBuilding());

		return step;
	}

	public static Tutorial.TutorialStep CreateTutorialCollectTraining(string stepName, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, startScene, false);

		step.AddAction(new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.eTraining));

		if (dialog != null)
			step.AddAction(new Tutorial.TutorialActionDialog(dialog));

		step.AddAction(new Tutorial.TutorialActionSelectBuilding(Building.eBuildingType.eTraining,new Vector3(265.0f, 200.0f, 0.0f),true));

		return step;
	}

	public static Tutorial.TutorialStep CreateTutorialSelectMapButtonStep(string stepName, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, startScene, true);

		if (dialog != null)
			step.AddAction(new Tutorial.TutorialActionDialog(dialog));
		else
			step.AddAction(new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.ePlayerHouse));

		step.AddAction(new Tutorial.TutorialActionSelectMapButton());

		return step;
	}

	public static Tutorial.TutorialStep CreateTutorialSelectMapMissionStep(string stepName, Tutorial.TutorialDialog[] dialog, string levelMarker,string[] disableHUDs)
	{
		// The scene is always "Map", and the fourth argument is false, as in the combat steps.
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, "Map", false);

		if (dialog != null)
			step.AddAction(new Tutorial.TutorialActionDialog(dialog));

		step.AddAction(new Tutorial.TutorialActionSelectMapMission(levelMarker));
		step.AddAction(new Tutorial.TutorialActionSelectRaidButton());

		return step;
	}

	public static Tutorial.TutorialStep CreateTutorialCraftBowStep(string stepName, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, startScene, true);

		step.AddAction(new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.eFletcher));

		if (dialog != null)
			step.AddAction(new Tutorial.TutorialActionDialog(dialog));

		step.AddAction(new Tutorial.TutorialActionSelectBuilding(Building.eBuildingType.eFletcher, Vector3.zero));
		step.AddAction(new Tutorial.TutorialActionSelectRadial(3));
		// The craft label is Robin's localised name.
		step.AddAction(new Tutorial.TutorialActionCraftItem(StringLocalisation.Localise("STRING_NAME_ROBIN"),Building.eBuildingType.eFletcher));

		return step;
	}

	// Fake cable back
	public static Tutorial.TutorialStep CreateTutorialEquipStep(string stepName, Tutorial.TutorialDialog[] dialog, string[] disableHUDs, string startScene)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs, startScene, true);

		step.AddAction(new Tutorial.TutorialActionBuildingCamera(Building.eBuildingType.eFletcher));

		if (dialog != null)
			step.AddAction(new Tutorial.TutorialActionDialog(dialog));

		step.AddAction(new Tutorial.TutorialActionSelectBuilding(Building.eBuildingType.eFletcher, new Vector3(160.0f, 200.0f, 0.0f)));
		// Equips the item named "CableBack" from the fletcher.
		step.AddAction(new Tutorial.TutorialActionEquipFromCraftBuilding("CableBack"));
		step.AddAction(new Tutorial.TutorialActionSelectPanelVillager(new Vector3(-225.0f, 0.0f, 0.0f)));


		return step;
	}

	public static Tutorial.TutorialStep CreateTutorialFirstCombatStep(string stepName,string[] disableHUDs)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs , "InGame",false);

		// Movement is shown first, then the player kills an enemy, loots, and kills a second
		// enemy.
		step.AddAction(new Tutorial.TutorialActionShowCombatMovement());
		step.AddAction(new Tutorial.TutorialActionKillEnemy());
		step.AddAction(new Tutorial.TutorialActionLootObject());
		step.AddAction(new Tutorial.TutorialActionKillEnemy());

		return step;
	}

	public static Tutorial.TutorialStep CreateTutorialSecondCombatStep(string stepName, string[] disableHUDs)
	{
		var step = new Tutorial.TutorialStep(stepName, disableHUDs , "InGame",false);

		// The player drags the camera, then must complete the mission.
		step.AddAction(new Tutorial.TutorialActionDragCamera());
		step.AddAction(new Tutorial.TutorialActionCompleteMission());

		return step;
	}
	#endregion
}
