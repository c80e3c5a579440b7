using UnityEngine;

/// <summary>
/// Content of the "builders busy" popup: the message, the building whose work can be hurried to
/// free a builder and the Amber that costs, kept up to date as the work goes on.
/// </summary>
public class BuildersBusyPopupContent : MonoBehaviour
{
	[SerializeField]
	private UILabel m_messageLabel;

	[SerializeField]
	private UILabel m_buildingNameLabel;

	[SerializeField]
	private UILabel m_hurryCostLabel;

	[SerializeField]
	private UISprite m_portrait;

	private ConfirmPopup m_popup;

	public Building HurryBuilding { get; private set; }

	public void Setup(ConfirmPopup popup, Building hurryBuilding, string text)
	{
		m_popup = popup;
		HurryBuilding = hurryBuilding;

		m_messageLabel.text = StringLocalisation.Localise(text);
		m_buildingNameLabel.text = InfoPanel.GetBuildingNameString(hurryBuilding);
		m_portrait.spriteName = InfoBoxContentFactory.GetPortraitSpriteName(hurryBuilding.Desc.Type);

		UpdateCost();
	}

	void Update()
	{
		if (HurryBuilding != null)
		{
			UpdateCost();
		}
	}

	private void UpdateCost()
	{
		int cost = MonoSingleton<App>.Instance.GameDB.ConvertMinutesToAmber(HurryBuilding.GetBuildingWorkRemainingTime());
		m_hurryCostLabel.text = cost.ToString();
		m_hurryCostLabel.color = MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, cost) ? Color.white : Color.red;
	}
}
