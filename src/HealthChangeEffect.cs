/*
 * Shows a floating number for a health or XP change. Awake caches the label and icon components
 * along with the label's starting look. Init restores that look, then picks colour, effect and
 * scale from the sign and flags, writes the text and starts the combat animation clip. While the
 * clip plays, Update fades both widgets out; after it stops, Update deactivates the object, first
 * moving it out of a parent named "dummy" and destroying that parent. m_animation is only assigned
 * in Init, so Init must run before the first Update.
 */
using UnityEngine;

public class HealthChangeEffect : MonoBehaviour
{
	private const string animStr = "HealthAnimCombat";

	public GameObject m_labelGO;

	public GameObject m_iconGO;

	private UILabel m_label;

	private UISprite m_icon;

	private Animation m_animation;

	private bool m_polarity;

	private float m_value;

	/// <summary>
	/// Seconds of game-timer time that pass before the fade starts; until then alpha stays at 1.
	/// </summary>
	public float mfadeStartTime = 1f;

	private float mElapsedTime;

	/// <summary>
	/// Set in Init to the clip length minus mfadeStartTime, so alpha reaches 0 as the clip ends;
	/// for example, a 2 s clip and a 1 s start give a 1 s fade.
	/// </summary>
	private float mfadeLength;

	private Color m_defaultLabelColor;

	private UILabel.Effect m_defaultLabelEffect;

	private Vector2 m_defaultLabelEffectDistance;

	private Color m_defaultLabelEffectColor;

	private UIWidget.Pivot m_defaultLabelPivot;

	private Vector3 m_defaultLabelScale;

	private UIWidget.Pivot m_defaultIconPivot;

	public Color LabelColor
	{
		get
		{
			return m_label.color;
		}
		set
		{
			m_label.color = value;
		}
	}

	/// <summary>
	/// Snapshots the label's and icon's styling so that Init can undo critical or XP styling when
	/// the same object is shown again.
	/// </summary>
	private void Awake()
	{
		m_label = m_labelGO.GetComponent<UILabel>();
		m_icon = m_iconGO.GetComponent<UISprite>();
		m_defaultLabelColor = m_label.color;
		m_defaultLabelEffect = m_label.effectStyle;
		m_defaultLabelEffectColor = m_label.effectColor;
		m_defaultLabelEffectDistance = m_label.effectDistance;
		m_defaultLabelScale = m_label.transform.localScale;
		m_defaultLabelPivot = m_label.pivot;
		m_defaultIconPivot = m_icon.pivot;
	}

	private void Start()
	{
	}

	public void Init(float val, bool rotateForCombat, bool isCritical, bool isXP, bool isAlly)
	{
		// The label is reset to the Awake snapshot first, so styling from a previous Init never
		// carries over.
		m_animation = base.gameObject.GetComponent<Animation>();
		m_label.text = string.Empty;
		m_label.color = m_defaultLabelColor;
		m_label.transform.localScale = m_defaultLabelScale;
		m_label.pivot = m_defaultLabelPivot;
		m_label.effectStyle = m_defaultLabelEffect;
		m_label.effectColor = m_defaultLabelEffectColor;
		m_label.effectDistance = m_defaultLabelEffectDistance;
		m_icon.pivot = m_defaultIconPivot;
		// Zero counts as positive, so a change of 0 is shown as "+0" in the heal colour.
		m_polarity = val >= 0f;
		m_value = Mathf.Abs(val);
		if (isXP)
		{
			m_label.color = MonoSingleton<App>.Instance.ArtDB.Colours.XP;
			m_label.effectStyle = UILabel.Effect.Shadow;
			m_label.effectDistance = new Vector2(1.5f, 1.5f);
			m_label.effectColor = new Color(1f, 1f, 1f, 1f);
		}
		else if (isAlly)
		{
			m_label.color = (m_polarity ? MonoSingleton<App>.Instance.ArtDB.Colours.CharacterFullHealth : MonoSingleton<App>.Instance.ArtDB.Colours.AlliesDamage);
		}
		else
		{
			m_label.color = (m_polarity ? MonoSingleton<App>.Instance.ArtDB.Colours.CharacterFullHealth : MonoSingleton<App>.Instance.ArtDB.Colours.EnemiesDamage);
		}
		// Text examples: -12.5 gives "-12.5", and 30 with isXP gives "+30XP".
		m_label.text = (m_polarity ? "+" : "-") + m_value + (isXP ? "XP" : string.Empty);
		m_icon.pivot = UIWidget.Pivot.Right;
		// Critical styling is applied last, so it overrides the colours chosen above, even for a
		// positive value. The 1.25 scale multiplies the default scale restored at the start of
		// Init, so repeated Inits do not compound it.
		if (isCritical)
		{
			m_label.color = (isAlly ? MonoSingleton<App>.Instance.ArtDB.Colours.AlliesDamage : MonoSingleton<App>.Instance.ArtDB.Colours.EnemiesDamage);
			m_label.effectStyle = UILabel.Effect.Outline;
			m_label.effectDistance = new Vector2(2f, 2f);
			m_label.effectColor = new Color(0.6f, 0f, 0f, 1f);
			m_label.transform.localScale *= 1.25f;
		}
		m_animation.Play("HealthAnimCombat");
		mfadeLength = m_animation.GetClip("HealthAnimCombat").length - mfadeStartTime;
		mElapsedTime = 0f;
	}

	private void Update()
	{
		if (m_animation.IsPlaying("HealthAnimCombat"))
		{
			mElapsedTime += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			// Fade trace: with elapsed 1.5, start 1 and length 1, the ratio is 0.5 and alpha is
			// 0.5. Before the start time the ratio is negative, the Max clamps it to 0, and alpha
			// stays at 1.
			float num = mElapsedTime - mfadeStartTime;
			float num2 = num / mfadeLength;
			float num3 = 1f - Mathf.Max(num2, 0f);
			m_label.alpha = num3;
			m_icon.alpha = num3;
		}
		else if (base.transform.parent != null && base.transform.parent.name == "dummy")
		{
			// The object is moved up to its grandparent before the dummy parent is destroyed,
			// because Object.Destroy also destroys the children of the destroyed object.
			m_animation.Stop();
			GameObject gameObject = base.transform.parent.gameObject;
			base.transform.parent = gameObject.transform.parent;
			base.gameObject.SetActive(false);
			Object.Destroy(gameObject);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}
}
