// Stand-in for NGUI's widgets (UI library for Unity): UIWidget, UILabel, UISprite, UISlicedSprite,
// UIFilledSprite, UITexture, UIAtlas, UIPanel, UIPanelAlpha, UIRoot. Nothing is drawn: each widget keeps
// the state that the game sets and reads back (text, color, alpha, sprite, atlas, pivot, depth, fill...).
// As in NGUI of that time, a widget's size is its transform's local scale.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth = 0;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Transform cachedTransform { get { return transform; } }

	public GameObject cachedGameObject { get { return gameObject; } }

	public virtual Texture mainTexture { get; set; }

	public virtual Material material { get; set; }

	/// <summary>The panel that draws this widget: the nearest UIPanel in the parents.</summary>
	public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }

	/// <summary>Size relative to the transform's scale.</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Offset of the widget's rectangle from its pivot, in units of its size (0..1 right, 0..-1 down).</summary>
	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			switch (mPivot)
			{
				case Pivot.Top: case Pivot.Center: case Pivot.Bottom: v.x = -0.5f; break;
				case Pivot.TopRight: case Pivot.Right: case Pivot.BottomRight: v.x = -1f; break;
			}
			switch (mPivot)
			{
				case Pivot.Left: case Pivot.Center: case Pivot.Right: v.y = 0.5f; break;
				case Pivot.BottomLeft: case Pivot.Bottom: case Pivot.BottomRight: v.y = 1f; break;
			}
			return v;
		}
	}

	public virtual void MakePixelPerfect() { }

	public virtual void MarkAsChanged() { }
}

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	[SerializeField] private string mText = "";
	[SerializeField] private Effect mEffectStyle = Effect.None;
	[SerializeField] private Color mEffectColor = Color.black;
	[SerializeField] private int mLineWidth = 0;
	[SerializeField] private int mMaxLineCount = 0;
	[SerializeField] private bool mMultiline = true;
	[SerializeField] private bool mEncoding = true;

	private Vector2 mEffectDistance = Vector2.one;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { mEffectStyle = value; }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { mEffectColor = value; }
	}

	public Vector2 effectDistance
	{
		get { return mEffectDistance; }
		set { mEffectDistance = value; }
	}

	public int lineWidth
	{
		get { return mLineWidth; }
		set { mLineWidth = value; }
	}

	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { mMaxLineCount = value; }
	}

	public bool multiLine
	{
		get { return mMultiline; }
		set { mMultiline = value; }
	}

	public bool supportEncoding
	{
		get { return mEncoding; }
		set { mEncoding = value; }
	}

	/// <summary>The text as it would be shown.</summary>
	public string processedText { get { return mText; } }
}

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
}

public class UISprite : UIWidget
{
	[SerializeField] private UIAtlas mAtlas;
	[SerializeField] private string mSpriteName = "";
	[SerializeField] private float mFillAmount = 1f;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UISlicedSprite : UISprite
{
	public bool fillCenter = true;
}

public class UIFilledSprite : UISprite
{
	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360,
	}

	public FillDirection fillDirection = FillDirection.Radial360;
	public bool invert = false;
}

public class UITexture : UIWidget
{
	[SerializeField] private Texture mTexture;

	public override Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}

public class UIPanel : MonoBehaviour
{
	[SerializeField] private float mAlpha = 1f;
	[SerializeField] private Vector4 mClipRange = Vector4.zero;
	[SerializeField] private Vector2 mClipSoftness = new Vector2(40f, 40f);

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>Clipping rectangle: x, y center offset, z, w size.</summary>
	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	public Transform cachedTransform { get { return transform; } }

	public void Refresh() { }
}

public class UIPanelAlpha : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIRoot : MonoBehaviour
{
	public bool automatic = true;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
}
