using UnityEngine;

/// <summary>
/// Plays an outro once the battle is won: the battlefield shots one after the other (each shows its
/// text and plays its voice-over, the camera panning first where asked), then the closing part on
/// the characters. When completeMission is set, the mission is completed once the outro is over.
/// CombatController.SetOutro starts it and updates it every frame.
/// </summary>
public class OutroCameraController
{
	private const float cCameraPanTime = 1.0f;

	private bool					m_completeMission;
	private OutroOrthographicCamera	m_orthographic;
	private OutroCharacterCamera	m_character;

	private int						m_actionIndex	= -1;
	private float					m_timer;
	private bool					m_characterPartStarted;
	private bool					m_finished;
	private AudioSource				m_audio;

	public OutroCameraController(bool completeMission, OutroOrthographicCamera orthographic, OutroCharacterCamera character)
	{
		m_completeMission	= completeMission;
		m_orthographic		= orthographic;
		m_character			= character;
	}

	public bool IsFinished { get { return m_finished; } }

	public bool CompletesMission { get { return m_completeMission; } }

	/// <summary>
	/// Moves the outro on by deltaTime; returns true on the update that ends it.
	/// </summary>
	public bool Update(float deltaTime)
	{
		if (m_finished)
		{
			return false;
		}

		m_timer -= deltaTime;
		if (m_timer > 0.0f)
		{
			return false;
		}

		int numActions = (m_orthographic != null) ? m_orthographic.Actions.Count : 0;
		if (m_actionIndex + 1 < numActions)
		{
			++m_actionIndex;
			StartAction(m_orthographic.Actions[m_actionIndex]);
			return false;
		}

		if (!m_characterPartStarted && m_character != null)
		{
			m_characterPartStarted = true;
			PlayClip(m_character.Music, false);
			PlayClip(m_character.Voice, false);
			m_timer = m_character.Duration;
			if (m_timer > 0.0f)
			{
				return false;
			}
		}

		Stop();
		m_finished = true;
		return true;
	}

	public void Stop()
	{
		if (m_audio != null)
		{
			m_audio.Stop();
			Object.Destroy(m_audio.gameObject);
			m_audio = null;
		}
	}

	private void StartAction(OutroAction action)
	{
		m_timer = action.Duration;

		CombatController controller = CombatController.GetInstance();
		if (action.MoveCamera && controller != null && controller.CombatCamera != null)
		{
			controller.CombatCamera.PointTo(action.CameraTarget, false, true, cCameraPanTime);
			m_timer += cCameraPanTime;
		}

		if (!string.IsNullOrEmpty(action.TextId) && PlayerHUD.Instance != null)
		{
			PlayerHUD.Instance.ShowMidScreenMessage(StringLocalisation.Localise(action.TextId), action.Duration);
		}

		PlayClip(action.Voice, true);
	}

	private void PlayClip(AudioClip clip, bool stopPrevious)
	{
		if (clip == null)
		{
			return;
		}

		if (m_audio == null)
		{
			GameObject go = new GameObject("OutroAudio");
			m_audio = go.AddComponent<AudioSource>();
		}
		else if (stopPrevious)
		{
			m_audio.Stop();
		}

		m_audio.clip = clip;
		m_audio.loop = false;
		m_audio.Play();
	}
}
