using UnityEngine;

/// <summary>
/// A selectable dot on the world map, bound to one map location. Its state picks the dot's sprite
/// animation; a state change set through SetState plays the dot's exit animation, switches the
/// state off screen, then plays the enter animation.
/// </summary>
public abstract class LevelMarker : MonoBehaviour
{
	public enum MarkerType
	{
		QUEST,
		DYNAMIC,
		CLOUD
	}

	public enum TransitionState
	{
		IDLE,
		EXITING,
		ENTERING
	}

	// Sprite animation of the dot in each LevelState; empty means the dot is not drawn.
	public static string[] stateSpriteAnis = new string[]
	{
		string.Empty,		// HIDDEN
		"MapDotLocked",		// LOCKED
		"MapDotUnlocked",	// UNLOCKED
		"MapDotCompleted",	// COMPLETED
		"MapDotDynamic",	// DYNAMIC_UNLOCKED
		"MapDotComingSoon",	// COMINGSOON
		"MapDotFameLocked"	// HIDDEN_UNTIL_UNLOCKED
	};

	// Animation of the dot in each TransitionState: the idle pulse, the exit and the enter.
	public static string[] transitionAnis = new string[]
	{
		"MapDotPulse",
		"MapDotExit",
		"MapDotEnter"
	};

	[SerializeField] protected Animation dotAnimationLookup;
	[SerializeField] protected exSpriteAnimation dotSpriteAnim;
	[SerializeField] protected GameObject markerGO;
	[SerializeField] protected GameObject selectedGO;

	[System.NonSerialized] public MapLocation m_mapLocation;

	protected LevelState state = LevelState.HIDDEN;
	protected LevelState transitionToState = LevelState.NUM;
	protected TransitionState transitionState = TransitionState.IDLE;
	protected bool shouldAnimate = false;

	private bool m_isSelected = false;
	private bool m_allowPulsing = true;

	public abstract MarkerType Type { get; }

	public virtual bool IsComingSoonMarker
	{
		get { return false; }
	}

	public bool IsSelected
	{
		get { return m_isSelected; }
	}

	protected virtual void Awake()
	{
	}

	/// <summary>
	/// Plays a transition started by SetState through to its end.
	/// </summary>
	protected virtual void Update()
	{
		if (transitionState == TransitionState.EXITING)
		{
			if (!dotAnimationLookup.IsPlaying(transitionAnis[(int)transitionState]))
			{
				transitionState = TransitionState.ENTERING;
				ActuallySetState(transitionToState);
				dotAnimationLookup.Play(transitionAnis[(int)transitionState]);
			}
		}
		else if (transitionState == TransitionState.ENTERING && !dotAnimationLookup.IsPlaying(transitionAnis[(int)transitionState]))
		{
			transitionState = TransitionState.IDLE;
			shouldAnimate = true;
		}
	}

	public LevelState GetState()
	{
		return state;
	}

	public MapLocation GetMapLocation()
	{
		return m_mapLocation;
	}

	public bool IsTransitioning()
	{
		return transitionState != TransitionState.IDLE;
	}

	/// <summary>
	/// The mission the mission manager holds for this marker's location, if any.
	/// </summary>
	public Mission MarkerMission
	{
		get
		{
			if (m_mapLocation == null)
			{
				return null;
			}
			return MonoSingleton<App>.Instance.MissionManager.GetMissionAtMapLocation(m_mapLocation.id);
		}
	}

	public virtual bool HasActiveMission()
	{
		return MarkerMission != null;
	}

	public Mission GetActiveMission()
	{
		return HasActiveMission() ? MarkerMission : null;
	}

	/// <summary>
	/// Changes the state with the exit and enter animations; ActuallySetState applies it at once.
	/// </summary>
	public virtual void SetState(LevelState newState)
	{
		shouldAnimate = false;
		transitionToState = newState;
		transitionState = TransitionState.EXITING;
		dotAnimationLookup.Play(transitionAnis[(int)transitionState]);
	}

	public virtual void ActuallySetState(LevelState newState)
	{
		state = newState;
		if (stateSpriteAnis[(int)state] == string.Empty)
		{
			TurnOnMarker(false);
		}
		else
		{
			TurnOnMarker(true);
			dotSpriteAnim.Play(stateSpriteAnis[(int)state]);
		}
	}

	protected void TurnOnMarker(bool on)
	{
		if (markerGO != null)
		{
			markerGO.SetActive(on);
		}
		if (!on)
		{
			SetSelected(false, true);
		}
	}

	public void SetSelected(bool selected)
	{
		SetSelected(selected, false);
	}

	/// <summary>
	/// instant is set for markers set up while the map loads.
	/// </summary>
	public void SetSelected(bool selected, bool instant)
	{
		m_isSelected = selected;
		if (selectedGO != null)
		{
			selectedGO.SetActive(selected);
		}
	}

	public void AllowMarkerPulsing(bool allowed)
	{
		m_allowPulsing = allowed;
	}

	protected bool ShouldPulse()
	{
		return m_allowPulsing;
	}
}
