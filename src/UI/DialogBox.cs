using System;
using UnityEngine;

/// <summary>
/// What a character says, with its name and portrait; MenuManager shows one at a time. Tapping it
/// (or anywhere, with the full screen close) closes it and calls its closed callback.
/// </summary>
public class DialogBox : MonoBehaviour
{
	[SerializeField]
	private UILabel m_textLabel;

	[SerializeField]
	private UILabel m_nameLabel;

	[SerializeField]
	private UISprite m_portrait;

	[SerializeField]
	private GameObject m_fullScreenCloseCollider;

	private Action m_onClosed;
	private bool m_pausedGame;
	private bool m_hidMapPanel;
	private bool m_closed;

	public string Text
	{
		get { return m_textLabel.text; }
	}

	public void Setup(string text, string speakerName, string portraitId, Action onClosed, bool shouldPause, bool enableFullScreenClose, bool hideMapPanel)
	{
		m_textLabel.text = text;
		m_nameLabel.text = speakerName;
		SetPortraitId(portraitId);

		m_onClosed = onClosed;
		m_fullScreenCloseCollider.SetActive(enableFullScreenClose);

		if (shouldPause && !MonoSingleton<App>.Instance.GameTimer.IsPaused)
		{
			m_pausedGame = true;
			MonoSingleton<App>.Instance.GameTimer.Pause(true);
		}

		if (hideMapPanel)
		{
			m_hidMapPanel = true;
			MenuManager.Instance.ShowMapPanel(false);
		}
	}

	public void SetPortraitId(string portraitId)
	{
		m_portrait.spriteName = portraitId;
		m_portrait.enabled = !string.IsNullOrEmpty(portraitId);
	}

	/// <summary>
	/// Sent by the box's button and by the full screen collider.
	/// </summary>
	void OnCloseClicked()
	{
		Close();
	}

	public void Close()
	{
		Close(false);
	}

	/// <summary>
	/// silent closes without calling the closed callback.
	/// </summary>
	public void Close(bool silent)
	{
		if (m_closed)
		{
			return;
		}

		m_closed = true;

		if (m_pausedGame)
		{
			MonoSingleton<App>.Instance.GameTimer.Pause(false);
		}

		if (m_hidMapPanel)
		{
			MenuManager.Instance.ShowMapPanel(true);
		}

		if (MenuManager.Instance != null)
		{
			MenuManager.Instance.OnDialogBoxClosed(this);
		}

		Destroy(gameObject);

		if (!silent && m_onClosed != null)
		{
			m_onClosed();
		}
	}
}
