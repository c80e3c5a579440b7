/*
 * Shows a storage interior filled in three steps that reflect how full the player's food or stone
 * stock is compared with its maximum. OnShow turns each of the three stock objects on or off by
 * comparing that fill ratio with thresholds set in the inspector.
 */
using UnityEngine;

public class StorageBuildingInterior : MonoBehaviour {
    [SerializeField]
    private float lightFullnessPercentage = 0.01f;
    [SerializeField]
    private float mediumFullnessPercentage = 0.5f;
    [SerializeField]
    private float heavyFullnessPercentage = 1.0f;
    [SerializeField]
    private EItemCategory storedResource = EItemCategory.Food;

    public void OnShow()
    {
        // Any category other than Food or Stone leaves this at 0, which is at or below the light
        // threshold, so nothing is shown.
        float fullnessPercetange = 0f;
        // Choose which global stat to check on according to the script config 
        switch (storedResource)
        {
            case EItemCategory.Food:
                fullnessPercetange = (float)App.Instance.LRPlayer.Currencies.Food / (float)App.Instance.LRPlayer.Currencies.MaxFood;
                break;
            case EItemCategory.Stone:
                fullnessPercetange = (float)App.Instance.LRPlayer.Currencies.Stone / (float)App.Instance.LRPlayer.Currencies.MaxStone;
                break;
        }

        // Display the correct stocks based on the percentage
        if(fullnessPercetange <= lightFullnessPercentage)
        { // Nothing to display
            Storage_00.SetActive(false);
            Storage_01.SetActive(false);
            Storage_02.SetActive(false);
        }
        else if(fullnessPercetange <= mediumFullnessPercentage)
        {
            Storage_00.SetActive(true);
            Storage_01.SetActive(false);
            Storage_02.SetActive(false);
        }
        else if (fullnessPercetange < heavyFullnessPercentage)
        {
            Storage_00.SetActive(true);
            Storage_01.SetActive(true);
            Storage_02.SetActive(false);
        }
        else
        {
            Storage_00.SetActive(true);
            Storage_01.SetActive(true);
            Storage_02.SetActive(true);
        }
    }

    public GameObject Storage_00;
    public GameObject Storage_01;
    public GameObject Storage_02;
}
