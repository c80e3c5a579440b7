using UnityEngine;

/// <summary>
/// One shot of an outro: a line of text (a string id) shown for a duration, with its voice-over,
/// the camera optionally panning to a point first. When waitForVoice is set the shot lasts at
/// least as long as its voice-over.
/// </summary>
public class OutroAction
{
	private string		m_textId;
	private AudioClip	m_voice;
	private bool		m_moveCamera;
	private Vector3		m_cameraTarget;
	private float		m_duration;
	private bool		m_waitForVoice;

	public OutroAction(string textId, AudioClip voice, bool moveCamera, Vector3 cameraTarget, float duration, bool waitForVoice)
	{
		m_textId		= textId;
		m_voice			= voice;
		m_moveCamera	= moveCamera;
		m_cameraTarget	= cameraTarget;
		m_duration		= duration;
		m_waitForVoice	= waitForVoice;
	}

	public string		TextId			{ get { return m_textId; } }
	public AudioClip	Voice			{ get { return m_voice; } }
	public bool			MoveCamera		{ get { return m_moveCamera; } }
	public Vector3		CameraTarget	{ get { return m_cameraTarget; } }

	public float Duration
	{
		get
		{
			if (m_waitForVoice && m_voice != null)
			{
				return Mathf.Max(m_duration, m_voice.length);
			}
			return m_duration;
		}
	}
}
