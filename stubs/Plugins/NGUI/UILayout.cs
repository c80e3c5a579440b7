// Stand-in for NGUI's layout and scrolling parts (UI library for Unity): UIGrid, UIDraggablePanel,
// UIDragPanelContents, UICenterOnChild, SpringPanel, and the helpers NGUITools and NGUIMath.
// A grid lays its children out in cells; a draggable panel moves its content and clip region together;
// a spring panel slides a panel to a target over frames and then calls onFinished.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Set to reposition the children on the next Update.</summary>
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	private bool mStarted = false;

	public static int SortByName(Transform a, Transform b)
	{
		return string.Compare(a.name, b.name);
	}

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Set to reposition the children on the next Update (the same flag as repositionNow).</summary>
	public bool QueueRepositioning
	{
		get { return repositionNow; }
		set { repositionNow = value; }
	}

	/// <summary>Lays the children out cell by cell (sorted by name when sorted), inactive ones skipped when hideInactive.</summary>
	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}

		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (t != null && (!hideInactive || t.gameObject.activeSelf))
			{
				list.Add(t);
			}
		}
		if (sorted)
		{
			list.Sort(SortByName);
		}

		int x = 0;
		int y = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, depth) :
				new Vector3(cellWidth * y, -cellHeight * x, depth);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
	}

	public bool restrictWithinPanel = true;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	/// <summary>Axes along which the content may move (1 = yes, 0 = no).</summary>
	public Vector3 scale = new Vector3(1f, 0f, 0f);
	public float momentumAmount = 35f;
	public Vector3 currentMomentum = Vector3.zero;
	public OnDragFinished onDragFinished;

	private UIPanel mPanel;
	private bool mPressed = false;
	private bool mHaveStart = false;
	private Vector3 mStartPosition;
	private Vector4 mStartClip;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	/// <summary>True while the content is held by a press.</summary>
	public bool IsDragging { get { return mPressed; } }

	void Start()
	{
		RememberStart();
	}

	private void RememberStart()
	{
		if (!mHaveStart)
		{
			mHaveStart = true;
			mStartPosition = transform.localPosition;
			mStartClip = panel != null ? panel.clipRange : Vector4.zero;
		}
	}

	/// <summary>Moves the content by the given offset; the clip region moves the other way so it stays put.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (panel != null)
		{
			Vector4 cr = panel.clipRange;
			cr.x -= relative.x;
			cr.y -= relative.y;
			panel.clipRange = cr;
		}
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		Transform trans = transform;
		Vector3 a = trans.InverseTransformPoint(absolute);
		Vector3 b = trans.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	/// <summary>Puts the content back at its starting place and stops any motion.</summary>
	public void ResetPosition()
	{
		RememberStart();
		currentMomentum = Vector3.zero;
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null)
		{
			sp.enabled = false;
		}
		MoveRelative(mStartPosition - transform.localPosition);
	}

	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy)
		{
			return;
		}
		mPressed = pressed;
		if (pressed)
		{
			currentMomentum = Vector3.zero;
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null)
			{
				sp.enabled = false;
			}
		}
		else if (onDragFinished != null)
		{
			onDragFinished();
		}
	}

	public void Drag(Vector2 delta)
	{
		if (!enabled || !gameObject.activeInHierarchy || !mPressed)
		{
			return;
		}
		Vector3 offset = Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale);
		currentMomentum = Vector3.Lerp(currentMomentum, offset * (0.01f * momentumAmount), 0.67f);
		MoveRelative(offset);
	}

	void LateUpdate()
	{
		if (!mPressed && currentMomentum.sqrMagnitude > 0.0001f && dragEffect != DragEffect.None)
		{
			float delta = Time.deltaTime;
			MoveRelative(currentMomentum * delta);
			currentMomentum *= Mathf.Clamp01(1f - 9f * delta);
			if (currentMomentum.sqrMagnitude <= 0.0001f)
			{
				currentMomentum = Vector3.zero;
			}
		}
	}
}

public class UIDragPanelContents : MonoBehaviour
{
	private UIDraggablePanel mDraggablePanel;

	public UIDraggablePanel draggablePanel
	{
		get
		{
			if (mDraggablePanel == null)
			{
				mDraggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			}
			return mDraggablePanel;
		}
		set { mDraggablePanel = value; }
	}

	void OnPress(bool pressed)
	{
		if (enabled && gameObject.activeInHierarchy && draggablePanel != null)
		{
			draggablePanel.Press(pressed);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && gameObject.activeInHierarchy && draggablePanel != null)
		{
			draggablePanel.Drag(delta);
		}
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;

	protected UIDraggablePanel mDrag;
	protected GameObject mCenteredObject;

	/// <summary>The child the panel was last centered on.</summary>
	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable()
	{
		// While the object is not yet under a draggable panel there is nothing to center on.
		if (mDrag != null || NGUITools.FindInParents<UIDraggablePanel>(gameObject) != null)
		{
			Recenter();
		}
	}

	void OnDragFinished()
	{
		if (enabled)
		{
			Recenter();
		}
	}

	/// <summary>Springs the panel so that the child nearest the clip center sits at the center.</summary>
	public void Recenter()
	{
		if (mDrag == null)
		{
			mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			if (mDrag == null)
			{
				enabled = false;
				return;
			}
			mDrag.onDragFinished = OnDragFinished;
		}
		if (mDrag.panel == null)
		{
			return;
		}

		Vector4 clip = mDrag.panel.clipRange;
		Transform dt = mDrag.panel.cachedTransform;
		Vector3 center = dt.localPosition;
		center.x += clip.x;
		center.y += clip.y;
		center = dt.parent != null ? dt.parent.TransformPoint(center) : center;

		Vector3 offsetCenter = center - mDrag.currentMomentum * (mDrag.momentumAmount * 0.1f);
		mDrag.currentMomentum = Vector3.zero;

		float min = float.MaxValue;
		Transform closest = null;
		Transform trans = transform;
		for (int i = 0; i < trans.childCount; ++i)
		{
			Transform t = trans.GetChild(i);
			float sqrDist = Vector3.SqrMagnitude(t.position - offsetCenter);
			if (sqrDist < min)
			{
				min = sqrDist;
				closest = t;
			}
		}

		if (closest != null)
		{
			mCenteredObject = closest.gameObject;

			Vector3 offset = dt.InverseTransformPoint(closest.position) - dt.InverseTransformPoint(center);
			if (mDrag.scale.x == 0f) offset.x = 0f;
			if (mDrag.scale.y == 0f) offset.y = 0f;
			if (mDrag.scale.z == 0f) offset.z = 0f;

			SpringPanel.Begin(mDrag.gameObject, dt.localPosition - offset, springStrength).onFinished = onFinished;
		}
		else
		{
			mCenteredObject = null;
		}
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	private UIDraggablePanel mDrag;

	void Update()
	{
		float delta = Time.deltaTime;
		Vector3 before = transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
		if ((after - target).magnitude < 0.01f)
		{
			after = target;
			enabled = false;
		}
		Move(after - before);

		if (!enabled && onFinished != null)
		{
			onFinished();
		}
	}

	private void Move(Vector3 offset)
	{
		if (mDrag == null)
		{
			mDrag = GetComponent<UIDraggablePanel>();
		}
		if (mDrag != null)
		{
			mDrag.MoveRelative(offset);
		}
		else
		{
			transform.localPosition += offset;
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null)
			{
				Vector4 cr = panel.clipRange;
				cr.x -= offset.x;
				cr.y -= offset.y;
				panel.clipRange = cr;
			}
		}
	}

	/// <summary>Starts sliding the object's panel to the given local position.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
		{
			sp = go.AddComponent<SpringPanel>();
		}
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

public static class NGUITools
{
	/// <summary>Activates or deactivates the object.</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}

	/// <summary>The nearest component of the type on the object or its parents.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		Transform t = go.transform;
		while (t != null)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
			t = t.parent;
		}
		return null;
	}
}

public static class NGUIMath
{
	/// <summary>Moves from towards to as a spring of the given strength does over deltaTime.</summary>
	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		float factor = 1f - Mathf.Exp(-strength * deltaTime);
		return Vector3.Lerp(from, to, factor);
	}

	/// <summary>Bounds of the widgets under the root, in the root's local space (a widget's size is its local scale).</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}

		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			float x0 = offset.x * size.x;
			float y0 = (offset.y - 1f) * size.y;
			float x1 = x0 + size.x;
			float y1 = y0 + size.y;

			Transform wt = w.cachedTransform;
			Vector3[] corners =
			{
				new Vector3(x0, y0, 0f),
				new Vector3(x0, y1, 0f),
				new Vector3(x1, y0, 0f),
				new Vector3(x1, y1, 0f),
			};
			for (int c = 0; c < corners.Length; ++c)
			{
				Vector3 v = root.InverseTransformPoint(wt.TransformPoint(corners[c]));
				vMax = Vector3.Max(v, vMax);
				vMin = Vector3.Min(v, vMin);
			}
		}

		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}
}
