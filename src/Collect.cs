/*
 * Base for clickable collect popups. Awake points UIForwardEvents at the main camera, so the
 * object must have that component and a main camera must exist. Start then removes the UIPanel and
 * moves the whole hierarchy to the "2D GUI" layer.
 */
using UnityEngine;

public class Collect : MonoBehaviour
{
  [SerializeField] protected exSprite m_icon;
  [SerializeField] protected GameObject m_popFxPrefab;
	
  public exSprite Icon { get { return m_icon; } }

  void Awake()
  {
    // for picking with raycast
    var forwarder = GetComponent<UIForwardEvents>();
    forwarder.target = Camera.main.gameObject;
  }

  void Start()
  {
    // for picking with event delegates
    Destroy(GetComponent<UIPanel>());
    ObjectUtility.ApplyLayerRecursive(transform, LayerMask.NameToLayer("2D GUI"));
  }
}
