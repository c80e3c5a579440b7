/// <summary>
/// Collection step whose progress is the player's current wood total, updated through the
/// wood-changed event; the null checks skip listener setup and teardown when no App instance
/// exists.
/// </summary>
public class CollectWoodStep : ObjectiveStepCollectionBase
{
    protected override int GetCurrentTotal()
    {
        return MonoSingleton<App>.Instance.LRPlayer.Currencies.Wood;
    }

    protected override void AddCollectionListener()
    {
        if (MonoSingleton<App>.Instance != null)
        {
            MonoSingleton<App>.Instance.LRPlayer.Currencies.OnWoodChanged += Collection;
        }
    }

    protected override void RemoveCollectionListener()
    {
        if (MonoSingleton<App>.Instance != null)
        {
            MonoSingleton<App>.Instance.LRPlayer.Currencies.OnWoodChanged -= Collection;
        }
    }
}
