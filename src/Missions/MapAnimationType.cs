/// <summary>
/// The steps MapController queues to play the map's progress.
/// </summary>
public enum MapAnimationType
{
	FOCUSCAMERA,
	UPDATEMARKER,
	REVEALPATH,
	REVEALFOG,
	REGIONNAMEAPPEAR
}
