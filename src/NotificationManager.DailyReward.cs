using System;

public partial class NotificationManager
{
    /// <summary>
    /// The daily reward comes at the next local midnight, once the first one has been given.
    /// </summary>
    private bool DailyRewardData(out string body, out DateTime date)
    {
        body = StringLocalisation.Localise("STRING_NOTIFICATION_DAILY_REWARD");
        DateTime now = DateTime.Now;
        date = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0) + new TimeSpan(1, 0, 0, 0);

        TreeManager tree = MonoSingleton<TreeManager>.Instance;
        return (tree != null && tree.DailyRewardManager != null && tree.DailyRewardManager.FirstDailyRewardGiven);
    }
}
