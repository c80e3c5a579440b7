/*
 * Base info box whose SetInfoPanelContent does nothing unless overridden.
 */
using UnityEngine;

public class InfoBox : MonoBehaviour
{
    public virtual void SetInfoPanelContent(object obj)
    {
    }
}
