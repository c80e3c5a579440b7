/// <summary>
/// Delivers a purchased store package.
/// </summary>
public class CmdIAPPurchase : Command
{
	public const string COMMAND_TYPE = "CmdIAPPurchase";

	public string PackageId;
	public string TransactionReceipt;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
