/*
 * Each frame, tints a fixed set of materials with a colour blended between a night colour and gray
 * by the game timer's daylight value.
 */
using UnityEngine;

public class DaylightMaterialEffect : MonoBehaviour
{
    [SerializeField] Material[] m_materials;
    [SerializeField] Color m_nightColor = new Color(0.23137255f, 0.6313726f, 0.8745098f, 0.5019608f);

    void Awake()
    {

    }


    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {
        // lerp the night color to gray by the amount of daylight
        Color blendColor = Color.Lerp(m_nightColor, Color.gray, MonoSingleton<App>.Instance.GameTimer.DayLight);

        // DayLight 0 gives m_nightColor, 1 gives gray and 0.5 gives the midpoint; Color.Lerp
        // clamps outside values to 0..1.
        for (int i = 0; i < m_materials.Length; ++i)
        {
            // Setting a colour on a shared Material changes every renderer that uses it, not just
            // this object.
            m_materials[i].SetColor("_TintColor", blendColor);
        }
    }
}
