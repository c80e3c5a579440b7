/*
 * Gives the camera action a world position to move to: the position of a building chosen by its
 * type from the tree manager's building graph. The building is looked up again each time the
 * target is asked for.
 */
using UnityEngine;
namespace Tutorial{
public class TutorialActionBuildingCamera : TutorialActionCamera {
    private Building.eBuildingType m_buildingType;
    public TutorialActionBuildingCamera(Building.eBuildingType type) {
        m_buildingType = type;
    }
    public TutorialActionBuildingCamera(Building.eBuildingType type, float moveDuration, bool zoomIn): base(moveDuration, zoomIn) {
        m_buildingType = type;
    }

    /// <summary>
    /// Builders yard, trading post, campfire and player house each have their own accessor on the
    /// graph. Any other type takes the first building the graph lists for it, so that list must
    /// hold at least one.
    /// </summary>
    protected override Vector3 GetTargetPosition() {
        if (m_buildingType == Building.eBuildingType.eBuilderYard) {
            return MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard.UnityObject.transform.position;
        } else if (m_buildingType == Building.eBuildingType.eTradingPost) {
            return MonoSingleton<TreeManager>.Instance.BuildingGraph.TradingPost.UnityObject.transform.position;
        }else if (m_buildingType == Building.eBuildingType.eCampfire) {
            return MonoSingleton<TreeManager>.Instance.BuildingGraph.Campfire.UnityObject.transform.position;
        } else if (m_buildingType == Building.eBuildingType.ePlayerHouse) {
            return MonoSingleton<TreeManager>.Instance.BuildingGraph.GetPlayerHouse().UnityObject.transform.position;
        } else {
            return MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(m_buildingType)[0].UnityObject.transform.position;
        }
    }
}
}
