/*
 * On enable, shows both icons and the raid label and hides the gray background and the no-heroes
 * label, leaving the button's target message untouched.
 */
using UnityEngine;

public class LevelMarkerSelect : MonoBehaviour
{
    public GameObject Icon1;
    public GameObject Icon2;
    public GameObject backgroundGray;
    public UILabel       noHeroesLabel;
    public GameObject    raidLabel;
    public UIButtonMessage button;

	private void OnEnable()
	{
		bool state = true;
		
        Icon1.SetActive(state);
        Icon2.SetActive(state);
		raidLabel.SetActive(state);
		
		backgroundGray.SetActive(!state);
        noHeroesLabel.gameObject.SetActive(!state);
		
		if (! state) {
			button.functionName = string.Empty;
		}
    }
}
