using UnityEngine;

/// <summary>
/// The closing part of an outro, on the characters: the victory voice-over over the victory
/// music. It lasts as long as the longer of the two clips.
/// </summary>
public class OutroCharacterCamera
{
	private AudioClip m_voice;
	private AudioClip m_music;

	public OutroCharacterCamera(AudioClip voice, AudioClip music)
	{
		m_voice = voice;
		m_music = music;
	}

	public AudioClip Voice { get { return m_voice; } }
	public AudioClip Music { get { return m_music; } }

	public float Duration
	{
		get
		{
			float duration = 0.0f;
			if (m_voice != null)
			{
				duration = Mathf.Max(duration, m_voice.length);
			}
			if (m_music != null)
			{
				duration = Mathf.Max(duration, m_music.length);
			}
			return duration;
		}
	}
}
