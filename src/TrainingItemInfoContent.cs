/*
 * Shows a localised training description and passes the target level to an upgradable label.
 */
using UnityEngine;

public class TrainingItemInfoContent : MonoBehaviour
{
	public UpgradableLabel upgradeToLevel;

	public UILabel descriptionLbl;

	public void Feed(string desc, int toLevel)
	{
		descriptionLbl.text = StringLocalisation.Localise(desc);
		upgradeToLevel.Setup(toLevel);
	}
}
