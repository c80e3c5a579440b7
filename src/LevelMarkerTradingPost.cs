/// <summary>
/// Hides this marker once the player has unlocked the trading post; otherwise shows it unlocked or
/// locked by its map region.
/// </summary>
public class LevelMarkerTradingPost : LevelMarkerCloud
{

	public override void UpdateStateBasedOnMapRegion()
	{
		if( MonoSingleton<App>.Instance.LRPlayer.TradingPostUnlocked )
		{
			ActuallySetState( LevelState.HIDDEN );
		}
		else if( MapRegionUnlocked )
		{
			ActuallySetState( LevelState.UNLOCKED );
		}
		else
		{
			ActuallySetState( LevelState.LOCKED );
		}
	}
}
