/*
 * A camera action whose target is the position of the scene object found by name each time it is
 * asked for; if no object has that name, reading its transform throws.
 */
using UnityEngine;
namespace Tutorial{
public class TutorialActionMapCamera : TutorialActionCamera {
    private string m_targetGameObjectName;
    public TutorialActionMapCamera(string targetGameObjectName) {
        m_targetGameObjectName = targetGameObjectName;
    }

    protected override Vector3 GetTargetPosition() {
        var obj = GameObject.Find(m_targetGameObjectName);
        return obj.transform.position;
    }
}
}
