using System.Collections.Generic;

/// <summary>
/// Delivers a special offer once its purchase is done (Success), with the offer's items.
/// </summary>
public class CmdSpecialOfferPurchase : Command
{
	public const string COMMAND_TYPE = "CmdSpecialOfferPurchase";

	public IAPSpecialPackageData data;
	public List<EquipmentItem> Items;
	public bool Success;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
