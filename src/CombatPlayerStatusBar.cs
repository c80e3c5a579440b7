/*
 * Drives a combat HUD bar. Start seeds the amber label and its counter from the player's
 * currencies and picks which resource display to show. The public methods let callers update the
 * progress labels, slide the area bar in or out, switch the pause button on or off and overwrite
 * the amber amount.
 */
using UnityEngine;

public class CombatPlayerStatusBar : MonoBehaviour 
{
	[SerializeField]
	UILabel m_GoldAmountLabel = null;
	[SerializeField]
	UISprite m_RewardIcon = null;
	[SerializeField]
	UISprite m_MissionTypeIcon = null;
	[SerializeField]
	UILabel m_MissionAreaProgressLabel = null;
	[SerializeField]
	UILabel m_MissionPagesProgressLabel = null;

	[SerializeField]
	GameObject m_areaProgressBar = null;
	[SerializeField]
	GameObject m_pauseButton = null;
	[SerializeField]
	ResourceGauge m_woodGauge = null;
	[SerializeField]
	GameObject m_stoneWoodContainer = null;

	public string RewardIcon { set { m_RewardIcon.spriteName = value; } }

	void Start () 
	{
		m_GoldAmountLabel.text = MonoSingleton<App>.Instance.LRPlayer.Currencies.Amber.ToString();
		GUISimpleNumericLabelCounter numBar = m_GoldAmountLabel.GetComponent<GUISimpleNumericLabelCounter>();
		numBar.Initialise( MonoSingleton<App>.Instance.LRPlayer.Currencies.Amber, RewardType.Amber );
		m_MissionTypeIcon.spriteName = "ui_MissionProgress";

		// When the player has any stone capacity, the combined stone and wood container is shown
		// and the lone wood gauge is hidden; otherwise it is the reverse.
		bool useWoodAndStone = MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxStone > 0;
		m_stoneWoodContainer.SetActive( useWoodAndStone );
		m_woodGauge.gameObject.SetActive( !useWoodAndStone );
	}

	public void ShowAreaProgressBar( bool show )
	{
		TweenPosition tweenPosition = m_areaProgressBar.GetComponent<TweenPosition>();
		// Each tween is enabled before it plays. Play(true) runs it forward and Play(false) in
		// reverse, so one call both shows and hides the bar.
		tweenPosition.enabled = true;
		tweenPosition.Play( show );

		TweenColor tweenColor = m_areaProgressBar.GetComponent<TweenColor>();
		tweenColor.enabled = true;
		tweenColor.Play( show );
	}

	public void SetMissionPagesProgress( int currentPage, int totalPages )
	{
		// For example, 2 and 5 give "2/5".
		m_MissionPagesProgressLabel.text = string.Format( "{0}/{1}", currentPage, totalPages );
	}

	public void UpdateMissionAreaProgress( string text )
	{
		m_MissionAreaProgressLabel.text = text;
	}

	public void EnablePauseButton( bool v )
	{
		// Both components are toggled, so a disabled button neither sends its message nor scales
		// on press.
		m_pauseButton.GetComponent<UIButtonMessage>().enabled = v;
		m_pauseButton.GetComponent<UIButtonScale>().enabled = v;
	}
	
	public void SetAmber( int amberAmount )
	{
		// This writes the label directly and does not reinitialise the numeric counter set up in
		// Start.
		m_GoldAmountLabel.text = amberAmount.ToString();
	}
}
