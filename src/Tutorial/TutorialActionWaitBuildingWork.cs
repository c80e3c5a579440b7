/*
 * Waits until the first building of a given type stops working, then completes. OnStart takes
 * index 0 of the buildings of that type. OnUpdate polls IsWaiting and clears the building on
 * completion, so the check stops.
 */
namespace Tutorial
{
	public class TutorialActionWaitBuildingWork : TutorialAction
	{
		private Building.eBuildingType m_buildingType;	// Target
		private Building m_building;


		public TutorialActionWaitBuildingWork(Building.eBuildingType buildingType)
		{
			m_buildingType = buildingType;
		}

		public override void OnStart ()
		{
			base.OnStart ();
			m_building = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(m_buildingType)[0];
		}

		public override void OnUpdate ()
		{
			base.OnUpdate ();
			if(m_building != null)
			{
				if(!IsWaiting())
				{
					m_building = null;
					CompleteAction();
				}
			}
		}

		private bool IsWaiting()
		{
			return m_building.IsHavingWorkDone() || ((m_buildingType == Building.eBuildingType.eTraining) 
			                                         && (m_building as TrainingBuilding).IsTraining()) ;
		}
	}
}
