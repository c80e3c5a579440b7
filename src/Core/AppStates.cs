using UnityEngine;
using System;
using Object = UnityEngine.Object;
using System.Collections;

/// <summary>
/// An app state that owns a scene: entering loads it (args: scene name, show tips, wait for the
/// player's input) and, a frame after the load so the scene's objects have started, calls
/// OnSceneReady. OnUpdate runs OnSceneUpdate once the scene is ready.
/// </summary>
public abstract class AppSceneState : OBROFENState
{
	private bool m_sceneReady = false;
	private int m_entryCount = 0;

	public bool SceneReady
	{
		get { return m_sceneReady; }
	}

	public override void OnEnter(OBROFENState previousState, params object[] args)
	{
		string sceneName = (args.Length > 0 && args[0] is string) ? (string)args[0] : name;
		m_sceneReady = false;
		m_entryCount++;
		App.Instance.StartCoroutine(LoadScene(sceneName, m_entryCount));
	}

	public override void OnUpdate()
	{
		if (m_sceneReady)
		{
			OnSceneUpdate();
		}
	}

	public override void OnExit(OBROFENState nextState)
	{
		// A scene still loading is not left half set up: its readiness is simply dropped.
		if (m_sceneReady)
		{
			m_sceneReady = false;
			OnSceneExit();
		}
		m_entryCount++;
	}

	private IEnumerator LoadScene(string sceneName, int entry)
	{
		AsyncOperation loading = LoadSceneAsync(sceneName);
		while (!loading.isDone)
		{
			yield return null;
		}
		yield return null;

		// Left again while loading.
		if (entry != m_entryCount)
		{
			yield break;
		}
		m_sceneReady = true;
		OnSceneReady();
	}

	protected virtual AsyncOperation LoadSceneAsync(string sceneName)
	{
		return Application.LoadLevelAsync(sceneName);
	}

	protected abstract void OnSceneReady();

	protected virtual void OnSceneUpdate()
	{
	}

	protected virtual void OnSceneExit()
	{
	}
}

/// <summary>
/// The town: reads the tree's part of the save, builds the tree and its villagers, and keeps the
/// tree updated. Leaving writes the tree back into the save.
/// </summary>
public class TreeState : AppSceneState, ISavable
{
	/// <summary>
	/// Raised each time the tree has been entered and set up.
	/// </summary>
	public static Action OnTreeEntered;

	/// <summary>
	/// When false, coming back from the background does not restore the tree (a purchase in
	/// progress sends the game there).
	/// </summary>
	public static bool m_EnableRestore = true;

	private const string kTreeTimerKey = "TreeTimer";

	public string Key
	{
		get { return "TreeManager"; }
	}

	protected override void OnSceneReady()
	{
		App app = App.Instance;
		TreeManager tree = TreeManager.Instance;

		bool bIsFirstGame = !app.SavegameManager.HasTreeData;
		if (!bIsFirstGame)
		{
			// The tree's data was written at its last save: time away is measured from then.
			app.GameTimer.ReadTreeSaveData(kTreeTimerKey, 0);
			app.GameTimer.UseLastTreeSave(true);
			ResetSaveKeys();
			tree.ReadSaveData(Key, 0);
		}

		// The characters' avatars first: buildings place some of them (Wakaba in the player's house).
		app.CharacterManager.InitialiseCharactersForTree(bIsFirstGame);
		tree.Initialise(bIsFirstGame);
		app.CharacterManager.InitialiseCharactersBehaviour(bIsFirstGame);
		app.LRPlayer.InitialiseForTree();
		app.GameTimer.UseLastTreeSave(false);

		app.SavegameManager.Register(this);

		// The map panel shows on entering a town (a friend's marker tapped on the map hid it), unless
		// the tutorial hides it again.
		MenuManager.Instance.ShowMapPanel(true);
		app.TutorialManager.OnSceneEnter(name);
		app.ObjectiveManager.OnSceneEnter(name);
		app.ObjectiveManager.PostOnSceneEnter(name);
		// Back from a friend's town, the gift collected there is paid.
		if (SocialManager.Instance.ConsumeGiftWhenBackOnTree && !SocialManager.Instance.IsSpectatorMode)
		{
			SocialManager.Instance.ConsumeGiftWhenBackOnTree = false;
			app.PlayerGiftManager.ConsumeCurrentGift();
		}
		// A reward won in the last fight, or still pending when the game was saved, is handed over;
		// in the player's own town, the first reminder prompt (rate me, like me) whose time has come
		// shows before it.
		ReminderPopup reminder = SocialManager.Instance.IsSpectatorMode ? null : tree.ReminderPopups.Find(x => x.ShouldShowPrompt());
		if (reminder != null)
		{
			reminder.ShowPrompt(app.MissionRewardsManager.AwardLastMissionRewardIfNecessary);
		}
		else
		{
			app.MissionRewardsManager.AwardLastMissionRewardIfNecessary();
		}

		if (OnTreeEntered != null)
		{
			OnTreeEntered();
		}
	}

	protected override void OnSceneUpdate()
	{
		TreeManager.Instance.OnUpdate();
	}

	protected override void OnSceneExit()
	{
		App app = App.Instance;
		app.TutorialManager.OnSceneExit(name);
		// The scene is no longer ready here (WriteTreeData would skip it): the tree is written as
		// it is left, unless the whole game is being torn down.
		if (TreeManager.Instance != null)
		{
			ResetSaveKeys();
			WriteSaveData(Key, 0);
		}
		app.SavegameManager.Unregister(this);
		app.LRPlayer.NoteReadyToLeaveTree(false);
		app.CharacterManager.FinaliseCharacters();
		// Gone already when the whole game is torn down.
		if (TreeManager.Instance != null)
		{
			TreeManager.Instance.Finalise();
		}
	}

	/// <summary>
	/// Writes the tree's part into the save dictionary (nothing when the tree is not set up).
	/// </summary>
	public void WriteTreeData()
	{
		if (SceneReady && TreeManager.Instance != null)
		{
			ResetSaveKeys();
			WriteSaveData(Key, 0);
		}
	}

	public void WriteSaveData(string key, int index)
	{
		TreeManager.Instance.WriteSaveData(key, index);
		App.Instance.GameTimer.WriteTreeSaveData(kTreeTimerKey, 0);
		App.Instance.SavegameManager.NoteTreeDataWritten();
	}

	/// <summary>
	/// The tree is read when it is entered, not with the other parts.
	/// </summary>
	public void ReadSaveData(string key, int index)
	{
	}

	private static void ResetSaveKeys()
	{
		OBROFENSaveData.Dico.m_lastKeys.Clear();
		OBROFENSaveData.Dico.m_currentKey = string.Empty;
	}
}

/// <summary>
/// The world map, where missions are chosen; the villagers come along as map avatars.
/// </summary>
public class MapState : AppSceneState
{
	protected override void OnSceneReady()
	{
		App app = App.Instance;
		app.CharacterManager.InitialiseCharactersForMap();
		app.TutorialManager.OnSceneEnter(name);
		app.ObjectiveManager.OnSceneEnter(name);
		app.ObjectiveManager.PostOnSceneEnter(name);
	}

	protected override void OnSceneExit()
	{
		App.Instance.CharacterManager.FinaliseCharacters();
	}
}

/// <summary>
/// A fight: the combat scene, with the mission's level (the scene name given) loaded into it.
/// </summary>
public class InGameState : AppSceneState
{
	private string m_levelScene;
	private bool m_tutorialEntered;

	public override void OnEnter(OBROFENState previousState, params object[] args)
	{
		m_levelScene = (args.Length > 0 && args[0] is string) ? (string)args[0] : null;
		base.OnEnter(previousState, name);
	}

	protected override void OnSceneReady()
	{
		if (!string.IsNullOrEmpty(m_levelScene) && m_levelScene != name)
		{
			Application.LoadLevelAdditive(m_levelScene);
		}
		m_tutorialEntered = false;
		App.Instance.ObjectiveManager.OnSceneEnter(name);
	}

	protected override void OnSceneUpdate()
	{
		// The tutorial's fight steps work on the mission, which the combat controller has once the
		// battle starts.
		if (!m_tutorialEntered && CombatController.GetInstance() != null && CombatController.GetInstance().CurrentMission != null)
		{
			m_tutorialEntered = true;
			App.Instance.TutorialManager.OnSceneEnter(name);
		}
	}

	protected override void OnSceneExit()
	{
		App.Instance.TutorialManager.OnSceneExit(name);
	}
}

/// <summary>
/// The story scene played after the intro fight; once it has been shown the game goes on to the
/// town.
/// </summary>
public class IntroState : AppSceneState
{
	private IntroUI m_introUI;

	protected override void OnSceneReady()
	{
		App.Instance.TutorialManager.OnSceneEnter(name);
		m_introUI = Object.FindObjectOfType(typeof(IntroUI)) as IntroUI;
		if (m_introUI != null)
		{
			m_introUI.OnIntroDisplayed += OnIntroDisplayed;
		}
		else
		{
			OnIntroDisplayed();
		}
	}

	protected override void OnSceneExit()
	{
		if (m_introUI != null)
		{
			m_introUI.OnIntroDisplayed -= OnIntroDisplayed;
			m_introUI = null;
		}
	}

	private void OnIntroDisplayed()
	{
		App.Instance.SwitchScene("Tree");
	}
}
