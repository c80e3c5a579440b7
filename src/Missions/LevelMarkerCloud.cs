using UnityEngine;

/// <summary>
/// A marker for a place of the map that holds no mission (a region still under cloud, the trading
/// post); selecting it shows its info panel.
/// </summary>
public class LevelMarkerCloud : LevelMarker
{
	[SerializeField] protected string displayName = string.Empty;
	[SerializeField] protected string infoPanelDescription = string.Empty;
	[SerializeField] protected string infoPanelDescription2 = string.Empty;
	[SerializeField] protected string iconName = string.Empty;
	// Region of a marker that no quest marker binds to a map location.
	[SerializeField] protected string mapRegion = string.Empty;

	public override LevelMarker.MarkerType Type { get { return LevelMarker.MarkerType.CLOUD; } }

	public string DisplayName { get { return displayName; } }
	public string InfoPanelDescription { get { return infoPanelDescription; } }
	public string InfoPanelDescription2 { get { return infoPanelDescription2; } }
	public string IconName { get { return iconName; } }

	public bool MapRegionUnlocked
	{
		get
		{
			string region = (m_mapLocation != null) ? m_mapLocation.mapRegion : mapRegion;
			return MonoSingleton<App>.Instance.MissionManager.IsMapRegionUnlocked(region);
		}
	}

	public override bool HasActiveMission()
	{
		return false;
	}

	public virtual void UpdateStateBasedOnMapRegion()
	{
		ActuallySetState(MapRegionUnlocked ? LevelState.UNLOCKED : LevelState.LOCKED);
	}
}
