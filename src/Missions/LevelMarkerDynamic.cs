using UnityEngine;

/// <summary>
/// The small dot beside a completed quest marker that shows a dynamic mission spawned at that
/// location, labelled with its reward.
/// </summary>
public class LevelMarkerDynamic : LevelMarker
{
	[SerializeField] protected UILabel rewardLabel;

	public override LevelMarker.MarkerType Type { get { return LevelMarker.MarkerType.DYNAMIC; } }

	/// <summary>
	/// Only an active dynamic mission counts; the location's quest mission belongs to the quest
	/// marker.
	/// </summary>
	public override bool HasActiveMission()
	{
		Mission m = MarkerMission;
		return m != null && !m.IsQuestMission;
	}

	public void SetLabel(string text)
	{
		if (rewardLabel != null)
		{
			rewardLabel.text = text;
		}
	}

	/// <summary>
	/// An unlocked dot is drawn only while a mission waits at its location.
	/// </summary>
	public override void ActuallySetState(LevelState newState)
	{
		base.ActuallySetState(newState);
		if (newState == LevelState.DYNAMIC_UNLOCKED && !HasActiveMission())
		{
			TurnOnMarker(false);
		}
	}
}
