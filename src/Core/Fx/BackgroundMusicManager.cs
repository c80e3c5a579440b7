using UnityEngine;

/// <summary>
/// Chooses the music behind the menus and scenes.
/// </summary>
public class BackgroundMusicManager : MonoSingleton<BackgroundMusicManager>
{
	[SerializeField] private string m_menuMusic = "TreeMusic";
	[SerializeField] private float m_transitionTime = 2f;

	/// <summary>
	/// Fades over to the menu music.
	/// </summary>
	public void TransitionToMenuMusic()
	{
		MonoSingleton<SFXPlayer>.Instance.PlayMusic(m_menuMusic, true, m_transitionTime);
	}
}
