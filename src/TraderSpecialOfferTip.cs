/// <summary>
/// Spending tip for a trader sale. Its trigger check starts the sale and always passes, the offer
/// text is filled with the promo discount as a percentage, and confirming selects the Trader
/// character.
/// </summary>
public class TraderSpecialOfferTip : SpendingTip
{

    public TraderSpecialOfferTip(string key) : base(key)
    {
    }

    protected override bool CanTrigger(object dataObject)
    {
        // Starting the sale is a side effect of the check, so it happens each time CanTrigger
        // runs.
        MonoSingleton<TreeManager>.Instance.TraderManager.StartSale();    
        return true;
    }

    protected override void OnPendingTipsOfferAboutToShow(ref SpendingTipsData data)
    {
        // Example: a TraderPricePromoDiscount of 0.8 fills the placeholder with 20.
        data.Description = string.Format(StringLocalisation.Localise(data.Description), ((1.0f - MonoSingleton<App>.Instance.GameDB.PromoPriceData.TraderPricePromoDiscount) * 100.0f));
    }
    
    protected override void OnTipConfirmed()
    {
        CmdSelectVillager cmd = new CmdSelectVillager();
        cmd.Character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Trader");
        cmd.Execute();
    }
}
