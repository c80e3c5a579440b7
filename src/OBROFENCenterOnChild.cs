/*
 * Extends NGUI's UICenterOnChild with two ways of picking the child nearest the centre of the
 * enclosing draggable panel's clip area. RecalculateCenteredObject only records the nearest active
 * child. RecenterAfterDrag also cancels momentum and springs the panel so that the chosen child is
 * centred. Both look up the draggable panel among the parents on first use and disable this
 * component when none is found.
 */
using UnityEngine;

public class OBROFENCenterOnChild : UICenterOnChild
{
   
	public void RecalculateCenteredObject()
	{
		if (mDrag == null)
		{
			mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			if (mDrag == null)
			{
				enabled = false;
				return;
			}
		}

		if(mDrag.panel == null)
			return;
		
		// Clip centre: the panel's local position plus the clip's x and y offset, converted to
		// world space through the panel's parent.
		Vector4 clip = mDrag.panel.clipRange;
		Transform dt = mDrag.panel.cachedTransform;
		Vector3 ddcp = dt.localPosition;
		ddcp.x += clip.x;
		ddcp.y += clip.y;
		ddcp = dt.parent.TransformPoint(ddcp);

		// Calculate the panel's center in world coordinates
		Vector3 localRealCenter = ddcp - mDrag.currentMomentum * (mDrag.momentumAmount * 0.1f);

		// The centre above is offset by the current momentum times a tenth of momentumAmount, and
		// here the momentum itself is left untouched.
		float min = float.MaxValue;
		Transform closest = null;
		Transform trans = transform;

		// Determine which child is closest to the center
		for (int i = 0, imax = trans.childCount; i < imax; ++i)
		{
			Transform t = trans.GetChild(i);
			
			//Doing this enables us to recenter even when we select the last active object.
			if (t.gameObject.activeSelf == true)
			{
				float sqrDist = Vector3.SqrMagnitude(t.position - localRealCenter);
				
				// Using <= means that on a tie the later child wins.
				if (sqrDist <= min)
				{
					min = sqrDist;
					closest = t;
				}
			}
		}

		if (closest != null)
		{
			mCenteredObject = closest.gameObject;
		}
		else
		{
			mCenteredObject = null;
		}
	}
	
	public void RecenterAfterDrag()
	{
		if (mDrag == null)
		{
			mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			if (mDrag == null)
			{
				enabled = false;
				return;
			}
		}
		
		if(mDrag.panel == null)
			return;

		Vector4 clip = mDrag.panel.clipRange;
		Transform dt = mDrag.panel.cachedTransform;
		Vector3 ddcp = dt.localPosition;
		ddcp.x += clip.x;
		ddcp.y += clip.y;
		ddcp = dt.parent.TransformPoint(ddcp);
		
		//Order placed important
		Vector3 localRealCenter = ddcp - mDrag.currentMomentum * (mDrag.momentumAmount * 0.3f);
		// Momentum is zeroed only after it has been used for the offset; the spring then takes
		// over the motion.
		mDrag.currentMomentum = Vector3.zero;

		float min = float.MaxValue;
		Transform closest = null;
		Transform trans = transform;

		// Determine which child is closest to the center
		for (int i = 0, imax = trans.childCount; i < imax; ++i)
		{
			Transform t = trans.GetChild(i);
			// Unlike RecalculateCenteredObject, inactive children are also considered here, and
			// ties keep the earlier child.
			float sqrDist = Vector3.SqrMagnitude(t.position - localRealCenter);
			
			if (sqrDist < min)
			{
				min = sqrDist;
				closest = t;
			}
		}

		if (closest != null)
		{
			mCenteredObject = closest.gameObject;

			// Center on the child
		
			Vector3 depVec = dt.InverseTransformPoint(closest.position);
			// Both points are taken into the panel's local space, and their difference is how far
			// the panel must move.
			Vector3 medep = dt.InverseTransformPoint(ddcp);
			Vector3 magic = depVec - medep;

			// Axes the draggable panel can't scroll along are left unchanged.
			if (mDrag.scale.x == 0) magic.x = 0;
			if (mDrag.scale.y == 0) magic.y = 0;
			if (mDrag.scale.z == 0) magic.z = 0;

			// Springs the panel by that offset and passes the inherited onFinished callback on.
			SpringPanel.Begin(mDrag.gameObject, dt.localPosition-magic, springStrength).onFinished = onFinished;
		}
		else
		{
			mCenteredObject = null;
		}
	}

}
