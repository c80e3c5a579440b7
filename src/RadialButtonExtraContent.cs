/*
 * Shows a radial button's cost and currency icon, colouring the cost with an explicit colour, the
 * secondary affordable colour, the affordable colour or the not-affordable colour.
 */
using UnityEngine;

public class RadialButtonExtraContent : MonoBehaviour
{
	public Color affordableColor;
	public Color notAffordableColor;
	public Color affordableSecondaryColor;

	public UILabel costLbl;
	public UISprite costIcon;

	public string overridePriceLbl = string.Empty;

	public void Setup(ButtonExtraData buttonData)
	{
		// A non-empty override wins. Otherwise a cost of 0 shows a dash, while a cost of 250 shows
		// "250".
		costLbl.text = overridePriceLbl != string.Empty ?overridePriceLbl : (buttonData.costAmount != 0 ?  buttonData.costAmount.ToString() : "-");
		
		// An explicit colour in the data takes precedence over the affordability colours.
		if(buttonData.color != null)
		{
			costLbl.color = (Color)buttonData.color;	
		}
		else
		{
			if(buttonData.isAffordable == true)
			{
				costLbl.color = buttonData.useAffordableCostSecondaryColor == true?affordableSecondaryColor:affordableColor;
			}
			else
			{
				costLbl.color = notAffordableColor;
			}
		}

		costIcon.spriteName = buttonData.coinIcon;
	}
}
