/*
 * Handles Unity's application pause callback, returning early when no App singleton exists before
 * checking for the "Tree" state.
 */
using UnityEngine;

public class BackgroundMemoryManager : MonoBehaviour
{
    void OnApplicationPause(bool pause)
    {
        if (MonoSingleton<App>.Instance == null)
        {
            return;
        }

        if (MonoSingleton<App>.Instance.IsInState("Tree"))
        {
        }
    }
}
