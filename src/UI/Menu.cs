using UnityEngine;

/// <summary>
/// The parts of a menu's prefab that EntityMenu drives: the display root, the background, the
/// title with its labels and timer, and the info panel with its current content.
/// </summary>
public class Menu : MonoBehaviour
{
	public GameObject Display;
	public GameObject GOMenuBG;
	public GameObject MenuBG;
	public GameObject Title;
	public UILabel TitleLabel;
	public UILabel SubTitleLabel;
	public GameObject TitleTimer;
	public UILabel TitleTimerLabel;
	public InfoPanel InfoPanel;

	/// <summary>
	/// Panel contents are shown under this anchor while the menu is open.
	/// </summary>
	public Transform PanelAnchor;

	public GameObject InfoPanelContent { get; set; }

	public Vector3 MenuBGDefaultPosition { get; private set; }

	void Awake()
	{
		if (GOMenuBG != null)
		{
			MenuBGDefaultPosition = GOMenuBG.transform.localPosition;
		}
	}

	public void ShowTitleTimmer(string time)
	{
		TitleTimer.SetActive(true);
		TitleTimerLabel.text = time;
	}

	public void HideTitleTimer()
	{
		TitleTimer.SetActive(false);
	}
}
