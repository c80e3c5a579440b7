/*
 * Fills the gold-exchange body with the gold cost and a localised message built from the missing
 * resources.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoldExchangePopupContent : MonoBehaviour {

	[SerializeField]
	private UILabel m_silverValue;
	[SerializeField]
	private UILabel m_goldValue;


    /// <summary>
    /// Each missing resource adds an amount and a tag, so the pair count picks the key. For
    /// example, silver 50 and stone 10 give suffix 2 with the arguments 50, [silver], 10, [stone].
    /// </summary>
    public void Setup(int silver, int wood, int stone, int gold) {
		m_goldValue.text = gold.ToString();
		List<string> substituteValues = new List<string>();

		if(silver > 0) {
			substituteValues.Add(silver.ToString());
			substituteValues.Add("[silver]");
		}
		if(wood > 0) {
			substituteValues.Add(wood.ToString());
			substituteValues.Add("[material]");
		}
		if(stone > 0) {
			substituteValues.Add(stone.ToString());
			substituteValues.Add("[stone]");
		}

		string missingTxt = StringLocalisation.Localise("STRING_SUBSTITUTE_MISSING_" + (substituteValues.Count / 2).ToString());
		m_silverValue.text = string.Format(missingTxt, substituteValues.ToArray());
    }
}
