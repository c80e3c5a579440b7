/*
 * Shows a tappable collect popup over a building and plays its collect effects. Setup picks the
 * icon sprite, stores the pop icon name and the vanish effect prefab, and shows either the normal
 * or the idle background. ProcessCollect spawns a quantity pop and a vanish effect under the given
 * target, then hides the popup unless told to keep it. SetBackgroundIconColor tints whichever
 * background Idle selects, so Idle must be set before it runs.
 */
using UnityEngine;

public class BuildingCollect : Collect
{
  [SerializeField] private GameObject m_fullOverlay;
  private GameObject m_collectFxPrefab;
  [SerializeField] GameObject m_BG;
  [SerializeField] GameObject m_BGIdle;
  [SerializeField] Transform m_textScaler;
  [SerializeField] UILabel m_textField;

  private string m_popIconName;

  [SerializeField] float m_idleIconAlpha = 0.85f;

  public Transform TextScaler { get { return m_textScaler; } }
  public UILabel TextField { get { return m_textField; } }

  public bool Idle { get; private set; }

  public void Setup(string iconName, string popIconName, GameObject fxPrefab, bool idle)
  {
    m_popIconName = popIconName;
    // Finds the sprite by name in the icon's current atlas; the atlas itself is not changed.
    m_icon.SetSprite(m_icon.atlas, m_icon.atlas.GetIndexByName(iconName), false);
    m_collectFxPrefab = fxPrefab;
    Idle = idle;

    m_BG.SetActive(!idle);
    m_BGIdle.SetActive(idle);

    // Runs after Idle is assigned because the alpha and the background chosen depend on it.
    // Passing the icon's own colour gives the background the icon's hue.
    SetBackgroundIconColor(m_icon.color);
  }

  public void ProcessCollect(GameObject target, int quantity)
  {
    ProcessCollect(target, quantity, false);
  }

  public void ProcessCollect(GameObject target, int quantity, bool keepPopup)
  {
    // spawn resource collected icon.
    if (m_popFxPrefab != null && quantity > 0)
    {
      // The pop effect runs only when a pop prefab is assigned and quantity is above zero, yet it
      // is built by FxManager from m_popIconName and the quantity, not from that prefab.
      var fx = FxManager.Instance.CreateCollectPopFx(m_popIconName, quantity);
      // Spawn resources in front of the castle
      fx.transform.position = this.transform.position - Vector3.forward;
    }

    // spawn vanish fx
    if (m_collectFxPrefab != null)
    {
      GameObject go = (GameObject)GameObject.Instantiate(m_collectFxPrefab);
      go.transform.parent = target.transform;
      // This popup's local position is reused as a position relative to target, so the effect
      // lines up only while both share the same local frame.
      go.transform.localPosition = this.transform.localPosition;
    }

    // Hides the popup after a collect unless keepPopup is true; the two-argument overload always
    // hides it.
    gameObject.SetActive(keepPopup);
  }

  public void SetFull(bool full)
  {
    if (m_fullOverlay != null)
    {
      m_fullOverlay.SetActive(full);
    }
  }
  
  // Set the bg icon color (color for the background)
  public void SetBackgroundIconColor(Color color)
  {
    exSprite bg = null;
    // An idle popup uses m_idleIconAlpha (0.85 by default) on both icon and background; an active
    // one is fully opaque.
    float alpha = Idle ? m_idleIconAlpha : 1f;
    if (Idle)
    {
      bg = m_BGIdle.GetComponent<exSprite>();
    }
    else
    {
      bg = m_BG.GetComponent<exSprite>();
    }
    // Only the icon's alpha changes; its RGB stays as it was.
    m_icon.color = new Color(m_icon.color.r, m_icon.color.g, m_icon.color.b, alpha);
    bg.color = new Color(color.r, color.g, color.b, alpha);
  }
}
