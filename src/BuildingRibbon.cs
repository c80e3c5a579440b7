/*
 * Sizes a building's ribbon to the building's slot width. The box collider gets 100 units of width
 * per slot, and one of four ribbon variants is shown. PlayOpeningAnim spawns a temporary effect at
 * the ribbon's position.
 */
using UnityEngine;

public class BuildingRibbon : MonoBehaviour {
    public GameObject rSize1;
    public GameObject rSize2;
    public GameObject rSize3;
    public GameObject rSize5;

    public GameObject inaugurationAnim;

    [SerializeField] private BoxCollider m_collider;

    public void SetSize(int slotDimensionX) {
        // Only the x size changes, and y and z keep their current values. For example, 3 slots
        // gives a width of 300.
        m_collider.size = new Vector3(100 * slotDimensionX, m_collider.size.y, m_collider.size.z);
        switch(slotDimensionX) {
            case 1:
                rSize1.SetActive(true);
                rSize2.SetActive(false);
                rSize3.SetActive(false);
                rSize5.SetActive(false);
            break;
            case 2:
                rSize1.SetActive(false);
                rSize2.SetActive(true);
                rSize3.SetActive(false);
                rSize5.SetActive(false);
            break;
            case 3:
                rSize1.SetActive(false);
                rSize2.SetActive(false);
                rSize3.SetActive(true);
                rSize5.SetActive(false);
            break;
            // Widths 4 and 5 both use the size-5 ribbon.
            case 4:
            case 5:
                rSize1.SetActive(false);
                rSize2.SetActive(false);
                rSize3.SetActive(false);
                rSize5.SetActive(true);
            break;
            // Any other width, such as 0 or 6, shows the size-1 ribbon while the collider still
            // takes the given width.
            default:
            rSize1.SetActive(true);
            rSize2.SetActive(false);
            rSize3.SetActive(false);
            rSize5.SetActive(false);
            break;
        }
    }

    public void PlayOpeningAnim() {
        GameObject explodeFX = Instantiate(inaugurationAnim) as GameObject;
        explodeFX.transform.position = transform.position;
        // The spawned copy is destroyed 5 seconds later, whether or not its effect has finished.
        Destroy(explodeFX, 5);
    }

}
