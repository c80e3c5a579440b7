using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Placement preview of a hero house. Hero houses stand at the canopy's special locations rather
/// than on the trunk grid, so while dragging the preview jumps to the free canopy location nearest
/// the pointer.
/// </summary>
public class SpecialDraggable : Draggable
{
    public enum DragReason
    {
        NEW,
        MOVE
    }

    private Character m_hero = null;
    private DragReason m_reason = DragReason.NEW;

    public void SetDragContext(Character hero, DragReason reason)
    {
        m_hero = hero;
        m_reason = reason;
    }

    protected override bool IsSpecial()
    {
        return true;
    }

    protected override uint GetSnappedPosition(uint newID)
    {
        return newID;
    }

    protected override void Update()
    {
        if (state != ePlacementState.Dragging)
        {
            return;
        }

        Vector3 mousePos = UICamera.lastTouchPosition;
        Vector3 hitPos = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, startPosition.z)) - draggingOffset;

        List<uint> validPositions = new List<uint>();
        TreeManager.Instance.TreeStructure.GetCanopyLocale().GetValidAndInvalidPositionsForConstruction(validPositions, new List<uint>());

        uint nearestID = m_PosID;
        float nearestSqrDist = float.MaxValue;
        foreach (uint posID in validPositions)
        {
            Vector3 toPos = TreeManager.Instance.BuildingGraph.GetPosition(posID) - hitPos;
            toPos.z = 0.0f;
            if (toPos.sqrMagnitude < nearestSqrDist)
            {
                nearestSqrDist = toPos.sqrMagnitude;
                nearestID = posID;
            }
        }

        if (nearestID != m_PosID)
        {
            MoveToPosition(nearestID, false);
            SetColor(m_BuildingGFXNode, normalColour);
        }
    }
}
