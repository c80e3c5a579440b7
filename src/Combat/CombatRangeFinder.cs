using UnityEngine;

/// <summary>
/// The ring drawn on the ground around a unit, bomb or area to show a range: Radius scales it,
/// Colour tints it, ShowFilled fills the disc, Rotate spins it slowly. It is drawn while Show is
/// set and Rendering (switched off and on to make it blink) is set.
/// </summary>
public class CombatRangeFinder : MonoBehaviour
{
	// Radius of the ring at scale 1, in world units.
	private const float cBaseRadius		= 1.0f;
	// Degrees per second.
	private const float cRotationSpeed	= 30.0f;

	private bool	m_show;
	private bool	m_rendering	= true;
	private bool	m_showFilled;
	private bool	m_rotate;
	private float	m_radius	= cBaseRadius;
	private Color	m_colour	= Color.white;

	public bool		Show		{ get { return m_show; } set { m_show = value; Apply(); } }
	public bool		Rendering	{ get { return m_rendering; } set { m_rendering = value; Apply(); } }
	public bool		ShowFilled	{ get { return m_showFilled; } set { m_showFilled = value; } }
	public bool		Rotate		{ get { return m_rotate; } set { m_rotate = value; } }
	public float	Radius		{ get { return m_radius; } set { m_radius = value; Apply(); } }
	public Color	Colour		{ get { return m_colour; } set { m_colour = value; } }

	private void Awake()
	{
		Apply();
	}

	private void Update()
	{
		if (m_show && m_rotate)
		{
			transform.Rotate(0.0f, 0.0f, cRotationSpeed * Time.deltaTime);
		}
	}

	private void Apply()
	{
		float scale = m_radius / cBaseRadius;
		transform.localScale = new Vector3(scale, scale, transform.localScale.z);

		foreach (Renderer ringRenderer in GetComponentsInChildren<Renderer>(true))
		{
			ringRenderer.enabled = m_show && m_rendering;
		}
	}
}
