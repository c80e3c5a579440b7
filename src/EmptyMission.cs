/// <summary>
/// Abstract mission of type None whose setup does nothing and whose text comes from two private
/// fields.
/// </summary>
public abstract class EmptyMission : ScriptableMission
{
	private string m_objStr;
	private string m_returnStr;

	protected override MissionType GetMissionType()
	{
		return MissionType.None;
	}

	protected override string GetMissionObjectivesDescription()
	{
		return m_objStr;
	}

	protected override string GetAreaProgress()
	{
		return m_returnStr;
	}

	protected override void OnMissionSetup()
	{
	}
}
