/*
 * Shows the map's wanted bar when the wanted level system is enabled and the player is not
 * spectating, turns the bar on when the system unlocks, and switches to the "Tree" scene from
 * GoBackToTree.
 */
using UnityEngine;

public class MapTreeButton : MonoBehaviour
{
	[SerializeField]
	private GameObject m_wantedBar;

	private void Awake()
	{
		m_wantedBar.SetActive(App.Instance.MissionManager.WantedLevelSystem.IsEnabled && !SocialManager.Instance.IsSpectatorMode);
		WantedLevelSystem.OnWantedLevelSystemUnlock += OnWantedLevelSystemUnlock;
	}

	private void OnDestroy()
	{
		WantedLevelSystem.OnWantedLevelSystemUnlock -= OnWantedLevelSystemUnlock;
	}

	private void OnWantedLevelSystemUnlock()
	{
		m_wantedBar.SetActive(true);
	}

	private void GoBackToTree()
	{
		App.Instance.SwitchScene("Tree");
	}
}
