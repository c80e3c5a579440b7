using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Settings of the current session that are not saved.
/// </summary>
public class GameSessionOptions
{
	/// <summary>
	/// False while visual effects of characters are switched off (the intro mission does so).
	/// </summary>
	public bool EffectsActive = true;
}

/// <summary>
/// What the level launcher (a development start state that opens one combat level) starts with.
/// </summary>
[Serializable]
public class LevelLauncherData
{
	public bool m_infiniteSpecial = false;
	// Combat page to start on; 0 starts on the level's first page.
	public int m_specialStartPage = 0;
}

/// <summary>
/// The app's own states (one per scene), kept apart from the other state machines on App's object.
/// </summary>
public class AppStateMachine : StateMachine
{
}

/// <summary>
/// The hub of the game, living in the Master scene for the whole session. It loads the database,
/// creates the managers that hang off it, loads the player's save, and moves between the scenes
/// ("Tree", "Map", "InGame", "Intro"), one app state each. It also queues the server processes
/// (reconnection, save upload, Facebook logout...) so that one runs at a time, and saves when the
/// game leaves a scene, is paused or quits.
/// </summary>
public class App : MonoSingleton<App>
{
	/// <summary>
	/// The state entered once the managers are ready ("LevelLauncher" for the level launcher).
	/// </summary>
	public string m_defaultState = "Tree";

	/// <summary>
	/// Cheat: every building is offered whatever the fame level.
	/// </summary>
	public bool UnlockAllBuildings = false;

	public Action OnApplicationResumed;

	[SerializeField] private LevelLauncherData m_levelLauncherData = new LevelLauncherData();

	private GameDatabase m_gameDB;
	private CommandManager m_commandManager;
	private GameSessionOptions m_gameSessionOptions = new GameSessionOptions();
	private GameTimer m_gameTimer;
	private ArtDatabase m_artDB;
	private Options m_gameOptions;
	private Gamestats m_gamestats;
	private SavegameManager m_savegameManager;
	private PlayerInventory m_playerInventory;
	private CharacterManager m_characterManager;
	private LRPlayer m_player;
	private ArmyManager m_armyManager;
	private MissionManager m_missionManager;
	private MissionRewardsManager m_missionRewardsManager;
	private ObjectiveManager m_objectiveManager;
	private LRAchievementManager m_achievementManager;
	private TutorialManager m_tutorialManager;
	private NotificationManager m_notificationManager;
	private Mailbox m_mailBox;
	private PlayerGiftManager m_playerGiftManager;
	private OptionsCheats m_optionsCheats;

	private AppStateMachine m_states;
	private bool m_ready = false;
	private bool m_leaving = false;

	private List<ServerProcess> m_processQueue = new List<ServerProcess>();
	private ServerProcess m_runningProcess = null;

	#region Accessors
	public GameDatabase GameDB { get { return m_gameDB; } }
	public CommandManager CommandManager { get { return m_commandManager; } }
	public GameSessionOptions GameSessionOptions { get { return m_gameSessionOptions; } }
	public GameTimer GameTimer { get { return m_gameTimer; } }
	public ArtDatabase ArtDB { get { return m_artDB; } }
	public Options GameOptions { get { return m_gameOptions; } }
	public Gamestats Gamestats { get { return m_gamestats; } }
	public SavegameManager SavegameManager { get { return m_savegameManager; } }
	public PlayerInventory PlayerInventory { get { return m_playerInventory; } }
	public CharacterManager CharacterManager { get { return m_characterManager; } }
	public LRPlayer LRPlayer { get { return m_player; } }
	public ArmyManager ArmyManager { get { return m_armyManager; } }
	public MissionManager MissionManager { get { return m_missionManager; } }
	public MissionRewardsManager MissionRewardsManager { get { return m_missionRewardsManager; } }
	public ObjectiveManager ObjectiveManager { get { return m_objectiveManager; } }
	public LRAchievementManager LRAchievementManager { get { return m_achievementManager; } }
	public TutorialManager TutorialManager { get { return m_tutorialManager; } }
	public NotificationManager NotificationManager { get { return m_notificationManager; } }
	public Mailbox MailBox { get { return m_mailBox; } }
	public PlayerGiftManager PlayerGiftManager { get { return m_playerGiftManager; } }
	public LevelLauncherData LevelLauncherData { get { return m_levelLauncherData; } }

	/// <summary>
	/// The cheat menus, when the scene holds them.
	/// </summary>
	public OptionsCheats OptionsCheats
	{
		get
		{
			if (m_optionsCheats == null)
			{
				m_optionsCheats = FindObjectOfType(typeof(OptionsCheats)) as OptionsCheats;
			}
			return m_optionsCheats;
		}
	}

	public bool InLevelLauncher
	{
		get { return m_defaultState == "LevelLauncher"; }
	}

	public bool CheatsEnabled
	{
		get
		{
#if DEVELOPMENT_BUILD
			return true;
#else
			return false;
#endif
		}
	}

	/// <summary>
	/// True once the managers are initialised and the first scene has been asked for.
	/// </summary>
	public bool IsReady
	{
		get { return m_ready; }
	}

	/// <summary>
	/// True once the scene of the current app state is loaded and set up.
	/// </summary>
	public bool IsSceneReady
	{
		get
		{
			AppSceneState state = m_states != null ? m_states.GetCurrentState() as AppSceneState : null;
			return state != null && state.SceneReady;
		}
	}

	/// <summary>
	/// The app state the game is in ("Tree", "Map", "InGame", "Intro"), or null while starting.
	/// </summary>
	public string CurrentStateName
	{
		get
		{
			OBROFENState state = m_states != null ? m_states.GetCurrentState() : null;
			return state != null ? state.name : null;
		}
	}
	#endregion

	#region Start up
	public override bool InitialiseMonoSingleton()
	{
		DontDestroyOnLoad(gameObject);

		m_gameDB = ScriptableObject.CreateInstance<GameDatabase>();
		m_gameDB.Init();

		m_commandManager = new CommandManager();

		// Created in the order they need each other: later managers reach earlier ones in Awake.
		m_gameTimer = Require<GameTimer>();
		m_artDB = Require<ArtDatabase>();
		m_gameOptions = Require<Options>();
		m_gamestats = Require<Gamestats>();
		m_savegameManager = Require<SavegameManager>();
		m_playerInventory = Require<PlayerInventory>();
		m_characterManager = Require<CharacterManager>();
		m_player = Require<LRPlayer>();
		m_armyManager = Require<ArmyManager>();
		m_missionManager = Require<MissionManager>();
		m_missionRewardsManager = Require<MissionRewardsManager>();
		m_objectiveManager = Require<ObjectiveManager>();
		m_achievementManager = Require<LRAchievementManager>();
		m_tutorialManager = Require<TutorialManager>();
		m_notificationManager = Require<NotificationManager>();
		m_mailBox = Require<Mailbox>();
		m_playerGiftManager = Require<PlayerGiftManager>();

		// The server processes' handlers.
		Require<SaveProcess>();
		Require<ReconnectionProcess>();
		Require<FacebookProcess>();
		ServerProcess.SetProcessFinishCallback(OnProcessFinished);

		m_states = Require<AppStateMachine>();
		m_states.AddState("Tree", new TreeState());
		m_states.AddState("Map", new MapState());
		m_states.AddState("InGame", new InGameState());
		m_states.AddState("Intro", new IntroState());

		// Read in the order the parts need each other: the game timer first (the others measure
		// time away from it), characters before the player who points at one of them.
		m_savegameManager.Register(m_gameTimer);
		m_savegameManager.Register(m_gameOptions);
		m_savegameManager.Register(m_gamestats);
		m_savegameManager.Register(m_playerInventory);
		m_savegameManager.Register(m_characterManager);
		m_savegameManager.Register(m_player);
		m_savegameManager.Register(m_missionManager);
		m_savegameManager.Register(m_missionRewardsManager);
		m_savegameManager.Register(m_objectiveManager);
		m_savegameManager.Register(m_achievementManager);
		m_savegameManager.Register(m_tutorialManager);
		m_savegameManager.Register(m_notificationManager);
		m_savegameManager.Register(m_mailBox);
		m_savegameManager.Register(m_playerGiftManager);
		return true;
	}

	private T Require<T>() where T : Component
	{
		// The exact type: TutorialManager, on the same object, is a StateMachine too.
		T component = null;
		foreach (T candidate in GetComponents<T>())
		{
			if (candidate.GetType() == typeof(T))
			{
				component = candidate;
			}
		}
		if (component == null)
		{
			component = gameObject.AddComponent<T>();
		}
		return component;
	}

	/// <summary>
	/// Reads the save to play: a visited friend's, else the player's own file.
	/// </summary>
	private void LoadGame()
	{
		FacebookFriend friend = SocialManager.Instance.FriendToBeVisited;
		if (friend != null && friend.SavedFile != null)
		{
			m_savegameManager.SavingEnabled = false;
			m_savegameManager.LoadFromSavedFile(friend.SavedFile);
		}
		else
		{
			m_savegameManager.Load();
		}
	}

	/// <summary>
	/// Every manager has woken: the save is read and the managers initialised before any of them
	/// starts, then the default state is entered (a new game's intro fight first). The objectives
	/// get their data before the save orders them; the others set up from what the save holds.
	/// </summary>
	private void Start()
	{
		m_gameTimer.Initialise();
		m_objectiveManager.Initialise();

		LoadGame();

		m_missionManager.Initialise();
		Mission intro = null;
		if (!m_savegameManager.IsOperational() && !InLevelLauncher && !SocialManager.Instance.IsSpectatorMode)
		{
			intro = CreateIntroMission();
			m_missionManager.SetIntroMission(intro);
		}
		m_playerInventory.Initialise();
		m_mailBox.Initialise();
		m_tutorialManager.Initialise();
		m_player.CheckForAmberCheat();
		TreeState.OnTreeEntered += OnTreeEntered;

		m_ready = true;
		if (intro != null)
		{
			// A new game opens on the intro fight, Robin the hero of its one squad (the tree's first
			// set-up finds him there afterwards); it ends on the Tree.
			Character robin = m_characterManager.GenerateCharacter("Robin");
			m_characterManager.AddCharacter(robin);
			m_armyManager.Army.CreateArmy(1);
			m_armyManager.Army.SetHero(0, robin);
			m_missionManager.StartMission(intro, false, false);
		}
		else
		{
			SwitchScene(m_defaultState);
		}
	}

	/// <summary>
	/// The fight a new game opens with: no place on the map ("Intro"), nothing to win, at the easy
	/// level, played by the IntroMission script on the combat scene's first page.
	/// </summary>
	private Mission CreateIntroMission()
	{
		Mission intro = new Mission(false, "Intro", m_gameTimer.GetTime(), 0, new MissionReward(-1, RewardType.None, DifficultyLevel.Easy, false));
		intro.MissionData = new MissionData();
		intro.MissionData.ScriptName = "IntroMission";
		return intro;
	}

	/// <summary>
	/// The session ends with App: the current state is left (the tree lets go of what it holds)
	/// without saving.
	/// </summary>
	public override void FinaliseMonoSingleton()
	{
		m_leaving = true;
		if (m_states != null)
		{
			m_states.ClearActiveStates();
		}
		TreeState.OnTreeEntered -= OnTreeEntered;
		ServerProcess.SetProcessFinishCallback(null);
	}
	#endregion

	#region States and scenes
	/// <summary>
	/// True when the game is in the named app state and its scene is up: while a scene loads, the
	/// game is in none.
	/// </summary>
	public bool IsInState(string stateName)
	{
		return CurrentStateName == stateName && IsSceneReady;
	}

	public void SwitchScene(string stateName)
	{
		SwitchScene(stateName, stateName, false, false);
	}

	/// <summary>
	/// Leaves the current app state (saving the game) and enters stateName, which loads its scene;
	/// for "InGame", sceneName is the combat level to load with it.
	/// </summary>
	public void SwitchScene(string stateName, string sceneName, bool showTips, bool requireUserInputToStart)
	{
		if (m_leaving)
		{
			return;
		}
		if (m_states.GetCurrentState() != null)
		{
			// The state being left writes its part into the save first (the tree its buildings).
			m_states.ClearActiveStates();
			m_savegameManager.SaveLocal();
		}
		Debug.Log("App: going to " + stateName + (sceneName != stateName ? " (" + sceneName + ")" : ""));
		m_states.SwapState(stateName, sceneName, showTips, requireUserInputToStart);
	}

	// Back from a friend's town, the player's own town is entered: what skips or resets on the
	// return (the mission timers, the trader) has run, and the return is over.
	private void OnTreeEntered()
	{
		SocialManager.Instance.ReturningFromVisitingFriend = false;
	}

	/// <summary>
	/// Saves, closes the game and goes back to the connection screen, which starts it again
	/// (for a friend's visit, a cloud save or a new account).
	/// </summary>
	public void GoBackToConnectionScreen()
	{
		if (m_savegameManager.SavingEnabled && m_states.GetCurrentState() != null)
		{
			m_states.ClearActiveStates();
			m_savegameManager.SaveLocal(false);
		}
		LeaveToConnectionScreen();
	}

	private void LeaveToConnectionScreen()
	{
		m_leaving = true;
		m_states.ClearActiveStates();
		m_processQueue.Clear();
		// The open menus are left while their scene is still there; the UI with its popups goes
		// with the App.
		MenuManager.Instance.Exit();
		Destroy(gameObject);
		Application.LoadLevel("ConnectionScreen");
	}

	/// <summary>
	/// Cheat: deletes the player's save and starts again from the connection screen.
	/// </summary>
	public void Reset()
	{
		m_savegameManager.SavingEnabled = false;
		SavegameManager.DeleteSavedFile(SavegameManager.CurrentUserID);
		OBROFENSaveData.Dico.Clear();
		LeaveToConnectionScreen();
	}

	/// <summary>
	/// Cheat: makes the given save file the player's and starts again with it.
	/// </summary>
	public void LoadSaveslot(string filename)
	{
		m_savegameManager.SavingEnabled = false;
		File.Copy(filename, SavegameManager.CurrentUserFilename, true);
		LeaveToConnectionScreen();
	}
	#endregion

	#region Application events
	private void OnApplicationPause(bool pause)
	{
		if (!m_ready || m_leaving)
		{
			return;
		}
		if (pause)
		{
			SaveCurrentState();
		}
		else
		{
			m_gameTimer.UpdateServerTime();
			// Coming back to the tree restores it so the time away is applied to its buildings,
			// unless a purchase sent the game to the background.
			if (IsInState("Tree") && TreeState.m_EnableRestore)
			{
				SwitchScene("Tree");
			}
			if (OnApplicationResumed != null)
			{
				OnApplicationResumed();
			}
		}
	}

	private void OnApplicationQuit()
	{
		if (m_ready && !m_leaving)
		{
			SaveCurrentState();
		}
	}

	/// <summary>
	/// Saves without leaving the current state: the tree writes its part first.
	/// </summary>
	private void SaveCurrentState()
	{
		TreeState tree = m_states.GetCurrentState() as TreeState;
		if (tree != null)
		{
			tree.WriteTreeData();
		}
		m_savegameManager.SaveLocal(false);
	}
	#endregion

	#region Server processes
	/// <summary>
	/// Queues a server process; processes run one at a time in the order given.
	/// </summary>
	public void TriggerProcess(ServerProcess process)
	{
		m_processQueue.Add(process);
		RunNextProcess();
	}

	public void RemoveQueuedProcesses(ServerProcessType type)
	{
		m_processQueue.RemoveAll(p => p.Type == type);
	}

	/// <summary>
	/// Reconnects to the server and Facebook; callback gets whether the game is connected after.
	/// </summary>
	public void TriggerReconnectionProcess(bool triggeredByUser, Action<bool> callback)
	{
		if (RaidersServer.instance.Connected)
		{
			if (callback != null)
			{
				callback(true);
			}
			return;
		}
		TriggerProcess(new ServerReconnectionProcess(ServerProcessType.Reconnection, StartReconnectionProcess, null, triggeredByUser, callback));
	}

	public void TriggerFacebookLogoutProcess(ConfirmPopup popup, Action<bool, ServerFacebookProcess> onFinished)
	{
		TriggerProcess(new ServerFacebookProcess(ServerProcessType.FacebookLogout, StartFacebookProcess, popup, onFinished));
	}

	/// <summary>
	/// Reconnects, then uploads the save showing the result to the player.
	/// </summary>
	public void ReconnectAndUploadSaveGame()
	{
		TriggerReconnectionProcess(true, delegate(bool connected)
		{
			if (connected)
			{
				TriggerProcess(new ServerUploadSaveProcess(ServerProcessType.UploadSave, StartSaveProcess, false, true, false));
			}
		});
	}

	/// <summary>
	/// Uploads the save in the background without waiting for the result.
	/// </summary>
	public void FireAndForgetUploadSaveGame()
	{
		TriggerProcess(new ServerUploadSaveProcess(ServerProcessType.UploadSave, StartSaveProcess, true, false, true));
	}

	public void StartSaveProcess(ServerProcess process)
	{
		GetComponent<SaveProcess>().Trigger(process);
	}

	private void StartReconnectionProcess(ServerProcess process)
	{
		GetComponent<ReconnectionProcess>().Trigger(process);
	}

	private void StartFacebookProcess(ServerProcess process)
	{
		GetComponent<FacebookProcess>().Trigger(process);
	}

	private void RunNextProcess()
	{
		if (m_runningProcess != null || m_processQueue.Count == 0)
		{
			return;
		}
		m_runningProcess = m_processQueue[0];
		m_processQueue.RemoveAt(0);
		m_runningProcess.Trigger();
	}

	private void OnProcessFinished(ServerProcess process)
	{
		if (process == m_runningProcess)
		{
			m_runningProcess = null;
		}
		RunNextProcess();
	}
	#endregion
}
