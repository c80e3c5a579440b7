/*
 * Camera actions that move the main camera's TreeCamera to a target point and complete when it
 * arrives. OnStart pushes the NoSnapBack limit mode and starts ZoomIn or ZoomOut with the
 * configured duration. OnUpdate polls TargetReached, and OnExit resets the camera's move and zoom
 * duration. The villager subclass only supplies the target point, taken from a villager name, a
 * character id, or the occupant of the first house of a building type.
 */
using UnityEngine;

namespace Tutorial
{
    public class TutorialActionCamera : TutorialAction
    {
        protected float m_cameraMoveDuration;

        /// <summary>
        /// Defaults to a 0.3 second move that zooms in; villager subclass constructors that do not
        /// chain to a base constructor also get these values.
        /// </summary>
        public TutorialActionCamera() : this(0.3f, true)
        {
        }

        bool m_zoomIn = true;
        /// <summary>
        /// Moves the camera to the target position
        /// </summary>
        /// <param name="cameraMoveDuration">The camera move duration.</param>
        /// <param name="zoomIn">Zoom in if true, otherwise zoom out.</param>
        public TutorialActionCamera(float cameraMoveDuration, bool zoomIn )
        {
            m_cameraMoveDuration = cameraMoveDuration;
            m_zoomIn = zoomIn;
        }

        /// <summary>
        /// The base target is the world origin; subclasses override this to aim elsewhere.
        /// </summary>
        protected virtual Vector3 GetTargetPosition()
        {
            return Vector3.zero;
        }
        
        public override void OnStart()
        {
            base.OnStart();
            TreeCamera cam = Camera.main.GetComponent<TreeCamera>();
            cam.PushLimitMode(TreeCamera.LimitMode.NoSnapBack);
            if (m_zoomIn)
            {
                cam.ZoomIn(GetTargetPosition(), m_cameraMoveDuration);
            }
            else
            {
                cam.ZoomOut(GetTargetPosition(), m_cameraMoveDuration);
            }
        }

        public override void OnUpdate()
        {
            // Completes on the first update in which the camera reports that it has arrived.
            if (Camera.main.GetComponent<TreeCamera>().TargetReached)
            {
                CompleteAction();
            }
        }

        public override void OnExit()
        {
            TreeCamera cam = Camera.main.GetComponent<TreeCamera>();
            // OnExit checks for null, so exiting still works when the main camera has no
            // TreeCamera.
            if (cam != null)
            {
                cam.ResetMoveZoomDuration();
            }

            base.OnExit();
        }
    }

    public class TutorialActionVillagerCamera : TutorialActionCamera
    {
        Vector3 m_offset;
        string  m_villagerName;
        /// <summary>
        /// Zero means no id was given, and GetTargetPosition then falls through to the building
        /// lookup.
        /// </summary>
        uint	m_villagerId;

        Building.eBuildingType  m_buildingOwner;

        public TutorialActionVillagerCamera(uint charId, Vector3 offset)
        {
            m_villagerId = charId;
            m_offset = offset;
        }

        public TutorialActionVillagerCamera(string villagerName, Vector3 offset)
        {
            m_offset = offset;
            m_villagerName = villagerName;
        }

        public TutorialActionVillagerCamera(string villagerName, Vector3 offset, float cameraDuration) : base(cameraDuration, true)
        {
            m_offset = offset;
            m_villagerName = villagerName;
        }

        public TutorialActionVillagerCamera(Building.eBuildingType type)
        {
            m_buildingOwner = type;
            m_villagerName = null;
            m_offset = Vector3.zero;
        }

        protected override Vector3 GetTargetPosition()
        {
            // Checked in order: name, then a non-zero id, then building type. The building-type
            // constructor clears the name and leaves the id at 0, so only the last branch applies
            // to it. For example, (5, offset) aims at character 5's controller position plus the
            // offset.
            if (m_villagerName != null)
            {
                // Village position by villager name
                return MonoSingleton<App>.Instance.CharacterManager.GetCharacter(m_villagerName).GetController().transform.position + m_offset;
            }
            else if (m_villagerId != 0)
            {
                // Village position by villager id
                return MonoSingleton<App>.Instance.CharacterManager.GetCharacter(m_villagerId).GetController().transform.position + m_offset;
            }
            else
            {
                // Takes the first building returned for the type and treats it as a House to reach
                // its occupant.
                Building building = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(m_buildingOwner)[0] as House;
                Character ch = (building as House).GetOccupant();
                return ch.GetController().transform.position + m_offset;
            }
        }
    }
}
