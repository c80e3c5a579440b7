// Stand-in for ex2D (2D sprite library for Unity): exPlane, exSprite, exAtlas, exPixelPerfectCamera.
// Nothing is drawn: a sprite keeps its atlas, sprite index, color, scale, size and flip state.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A sprite atlas: the sprites it holds, by index.</summary>
public class exAtlas : ScriptableObject
{
	[Serializable]
	public class Element
	{
		public string name = "";
		public float width = 0f;
		public float height = 0f;
	}

	public Element[] elements = new Element[0];
	public Material material;

	/// <summary>Index of the sprite with that name, -1 when the atlas has none.</summary>
	public int GetIndexByName(string name)
	{
		if (elements == null)
		{
			return -1;
		}
		for (int i = 0; i < elements.Length; ++i)
		{
			if (elements[i] != null && elements[i].name == name)
			{
				return i;
			}
		}
		return -1;
	}
}

/// <summary>A flat quad in the scene.</summary>
public class exPlane : MonoBehaviour
{
	[Flags]
	public enum UpdateFlags
	{
		None = 0,
		Vertex = 1,
		UV = 2,
		Color = 4,
		Text = 8,
		Index = 16,
		All = Vertex | UV | Color | Text | Index,
	}

	[SerializeField] protected float width_ = 0f;
	[SerializeField] protected float height_ = 0f;

	/// <summary>What changed since the last Commit.</summary>
	[NonSerialized] public UpdateFlags updateFlags = UpdateFlags.None;

	public float width
	{
		get { return width_; }
		set { width_ = value; updateFlags |= UpdateFlags.Vertex; }
	}

	public float height
	{
		get { return height_; }
		set { height_ = value; updateFlags |= UpdateFlags.Vertex; }
	}

	/// <summary>The plane's rectangle around its center, scaled.</summary>
	public virtual Rect boundingRect
	{
		get { return new Rect(-width_ * 0.5f, -height_ * 0.5f, width_, height_); }
	}

	/// <summary>Applies the pending changes.</summary>
	public virtual void Commit()
	{
		updateFlags = UpdateFlags.None;
	}
}

public class exSprite : exPlane
{
	[SerializeField] protected exAtlas atlas_;
	[SerializeField] protected int index_ = -1;
	[SerializeField] protected Color color_ = Color.white;
	[SerializeField] protected Vector2 scale_ = Vector2.one;
	[SerializeField] protected bool useTextureOffset_ = false;

	public exAtlas atlas
	{
		get { return atlas_; }
	}

	public int index
	{
		get { return index_; }
	}

	public Color color
	{
		get { return color_; }
		set { color_ = value; updateFlags |= UpdateFlags.Color; }
	}

	public Vector2 scale
	{
		get { return scale_; }
		set { scale_ = value; updateFlags |= UpdateFlags.Vertex; }
	}

	public bool useTextureOffset
	{
		get { return useTextureOffset_; }
		set { useTextureOffset_ = value; }
	}

	/// <summary>True while the sprite is mirrored left to right.</summary>
	public bool isHFlipped { get { return scale_.x < 0f; } }

	public override Rect boundingRect
	{
		get
		{
			float w = width_ * Mathf.Abs(scale_.x);
			float h = height_ * Mathf.Abs(scale_.y);
			return new Rect(-w * 0.5f, -h * 0.5f, w, h);
		}
	}

	/// <summary>Shows the sprite of that index of the atlas, taking its size when the atlas gives one.</summary>
	public void SetSprite(exAtlas atlas, int index, bool useTextureOffset = false)
	{
		atlas_ = atlas;
		index_ = index;
		useTextureOffset_ = useTextureOffset;
		if (atlas != null && atlas.elements != null && index >= 0 && index < atlas.elements.Length && atlas.elements[index] != null)
		{
			exAtlas.Element el = atlas.elements[index];
			if (el.width > 0f && el.height > 0f)
			{
				width_ = el.width;
				height_ = el.height;
			}
		}
		updateFlags |= UpdateFlags.UV | UpdateFlags.Vertex;
	}

	/// <summary>Mirrors the sprite left to right.</summary>
	public void HFlip()
	{
		scale_ = new Vector2(-scale_.x, scale_.y);
		updateFlags |= UpdateFlags.Vertex;
	}

	/// <summary>Mirrors the sprite top to bottom.</summary>
	public void VFlip()
	{
		scale_ = new Vector2(scale_.x, -scale_.y);
		updateFlags |= UpdateFlags.Vertex;
	}
}

public class exPixelPerfectCamera : MonoBehaviour
{
	/// <summary>Size of the screen area, in pixels, that the camera maps one to one.</summary>
	public int width = 0;
	public int height = 0;
}
