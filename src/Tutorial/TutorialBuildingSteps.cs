using UnityEngine;
using System.Collections.Generic;

namespace Tutorial
{
	/// <summary>
	/// Brings the camera to a building whose work is done and has the player tap it to unveil it.
	/// </summary>
	public class TutorialCollectBuildingStep : TutorialStep
	{
		private Building.eBuildingType m_buildingType;

		public TutorialCollectBuildingStep(string name, string[] disableHUDs, string startScene, TutorialDialog[] dialog, bool enableHUDsOnExit, Building.eBuildingType buildingType, bool completeAfterSelect, string textToDisplay, Vector3 vignetteOffset, bool skipCamera = false)
			: base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			m_buildingType = buildingType;

			if (!skipCamera)
			{
				AddAction(new TutorialActionBuildingCamera(buildingType));
			}
			if (dialog != null)
			{
				AddAction(new TutorialActionDialog(dialog));
			}
			AddAction(new TutorialActionSelectBuilding(buildingType, textToDisplay, vignetteOffset, completeAfterSelect));
		}

		public Building.eBuildingType BuildingType
		{
			get { return m_buildingType; }
		}
	}

	/// <summary>
	/// Feeding a villager; skipped when the villager is already at full health.
	/// </summary>
	public class TutorialFeedVillagerStep : TutorialStep
	{
		private string m_villagerName;

		public TutorialFeedVillagerStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit, string villagerName)
			: base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			m_villagerName = villagerName;
		}

		protected override void BeginStep()
		{
			Character character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(m_villagerName);
			if (character != null && character.IsAtFullHealth())
			{
				SkipStep();
				return;
			}
			base.BeginStep();
		}
	}

	/// <summary>
	/// Hurrying a building's works with amber; skipped when no building of that type is being
	/// worked on any more.
	/// </summary>
	public class TutorialHurryBuildingStep : TutorialStep
	{
		private Building.eBuildingType m_buildingType;

		public TutorialHurryBuildingStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit, Building.eBuildingType buildingType)
			: base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			m_buildingType = buildingType;
		}

		protected override void BeginStep()
		{
			List<Building> buildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(m_buildingType);
			if (!buildings.Exists(x => x.IsHavingWorkDone()))
			{
				SkipStep();
				return;
			}
			base.BeginStep();
		}
	}

	/// <summary>
	/// Hurrying the item being crafted in a building; skipped when nothing is being crafted there.
	/// </summary>
	public class TutorialHurryCraftStep : TutorialStep
	{
		private Building.eBuildingType m_buildingType;

		public TutorialHurryCraftStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit, Building.eBuildingType buildingType)
			: base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			m_buildingType = buildingType;

			AddAction(new TutorialActionBuildingCamera(buildingType));
			AddAction(new TutorialActionSelectBuilding(buildingType, Vector3.zero));
			AddAction(new TutorialActionSelectRadial(1));
			AddAction(new TutorialActionHurryCraftItem());
		}

		protected override void BeginStep()
		{
			List<Building> buildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(m_buildingType);
			if (!buildings.Exists(x => x is CraftBuilding && (x as CraftBuilding).GetRemainingProductionTime() > 0.0f))
			{
				SkipStep();
				return;
			}
			base.BeginStep();
		}
	}
}
