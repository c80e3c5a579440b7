using System.Collections.Generic;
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
	private List<AudioSource>		m_sources		= new List<AudioSource>();
	private AudioSource				m_voiceSource;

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
			PlayClip(m_character.Voice, true);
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
		foreach (AudioSource source in m_sources)
		{
			if (source != null)
			{
				source.Stop();
				Object.Destroy(source.gameObject);
			}
		}
		m_sources.Clear();
		m_voiceSource = null;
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

	// A voice-over cuts the one before it; music plays on its own source beside it.
	private void PlayClip(AudioClip clip, bool isVoice)
	{
		if (clip == null)
		{
			return;
		}

		AudioSource source = isVoice ? m_voiceSource : null;
		if (source == null)
		{
			GameObject go = new GameObject(isVoice ? "OutroVoice" : "OutroMusic");
			source = go.AddComponent<AudioSource>();
			m_sources.Add(source);
			if (isVoice)
			{
				m_voiceSource = source;
			}
		}

		source.Stop();
		source.clip = clip;
		source.loop = false;
		source.Play();
	}
}
