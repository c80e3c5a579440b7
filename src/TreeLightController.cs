/*
 * Darkens the night mask and sets building glow as daylight changes. Awake subscribes UpdateLight
 * to the game timer's daylight event. Each call sets the mask alpha from the daylight value,
 * passes that colour to the building graph, and sets the player house's and each building's glow
 * from the timer's light mode. OnDestroy removes the subscription.
 */
using UnityEngine;
using System;

public class TreeLightController : MonoBehaviour
{
	[SerializeField]
	exSprite	nightMask;
	
	private Color   m_nightColor;

	public Color LightColor
	{
		get	{ return m_nightColor; }
	}

	public float LightGlow
	{
		// Scales the timer's light mode by maxAlphaOnGlow, so a light mode of 1 with the default
		// 0.5 gives a glow of 0.5.
		get => MonoSingleton<App>.Instance.GameTimer.LightMode * maxAlphaOnGlow;
	}

	public float maxAlphaOnGlow = 0.5f;

	void Awake()      { MonoSingleton<App>.Instance.GameTimer.OnDaylightChanged += UpdateLight; }

	public void UpdateLight(float dayLight)
	{
		try
		{
			// Update the Background light.
			m_nightColor = new Color(nightMask.color.r, nightMask.color.g, nightMask.color.b, 1 - dayLight);
			nightMask.color = m_nightColor;

			// Update the buildings lighting coeff.
			TreeManager.Instance.BuildingGraph.SetDaylightColor(LightColor);

			// Update the glow when on / off
			if (TreeManager.Instance.BuildingGraph != null)
			{
				PlayerHouse playerHouse = TreeManager.Instance.BuildingGraph.GetPlayerHouse();
				if (playerHouse != null)
				{
					playerHouse.SetGlow(LightGlow);
				}
			}
			System.Collections.Generic.List<Building> buildings = TreeManager.Instance.BuildingGraph.GetAllBuildings();
			for (int i = 0; i < buildings.Count; ++i)
			{
				buildings[i].SetGlow(LightGlow);
			}
		}
		catch (Exception)
		{
			throw;
		}
	}

	void OnDestroy() {
		if (MonoSingleton<App>.Instance != null)
			MonoSingleton<App>.Instance.GameTimer.OnDaylightChanged -= UpdateLight;
	}
}
