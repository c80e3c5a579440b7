public class LevelMarkerColosseum : LevelMarkerCloud
{
	/// <summary>
	/// The arena stands among the cloud markers at the map location named as its GameObject
	/// ("Colosseum"), where MissionManager.GetMissionAtMapLocation holds its mission. Selected, it
	/// shows the mission info panel and its raid button, as a dynamic mission's dot does.
	/// </summary>
	public override LevelMarker.MarkerType Type { get { return LevelMarker.MarkerType.DYNAMIC; } }

	protected override void Awake()
	{
		base.Awake();
		m_mapLocation = MonoSingleton<App>.Instance.GameDB.GetMapLocation( name );
	}

	public override bool HasActiveMission()
	{
		return MarkerMission != null;
	}
}
