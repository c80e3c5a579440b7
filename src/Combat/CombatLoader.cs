using System.Collections;
using UnityEngine;

/// <summary>
/// The combat scene's store of shared assets: the props that mission scripts place (by
/// ECombatAsset), the range finder, the missile atlas, the obstacle animations, the panel preloaded
/// for purchases, and the parents under which indicators and missiles are kept. Once the mission's
/// level has been loaded into the combat scene, it starts the battle.
/// </summary>
public class CombatLoader : MonoSingleton<CombatLoader>
{
	public GameObject			m_InAppPurchasePanel;
	public GameObject			m_campfirePrefab;
	public GameObject			m_rangeFinderPrefab;
	public exAtlas				m_missileAtlas;
	public GameObject			m_indicatorsParent;
	public GameObject			m_missilesParent;

	// One prefab per ECombatAsset, in the enum's order.
	public GameObject[]			m_assets		= new GameObject[0];

	// Obstacle animations, named base_animation_direction.
	public exSpriteAnimClip[]	m_animations	= new exSpriteAnimClip[0];

	public GameObject	RangeFinderPrefab	{ get { return m_rangeFinderPrefab; } }
	public exAtlas		MissileAtlas		{ get { return m_missileAtlas; } }
	public GameObject	IndicatorsParent	{ get { return m_indicatorsParent; } }
	public GameObject	MissilesParent		{ get { return m_missilesParent; } }

	private void Start()
	{
		StartCoroutine(StartBattleWhenLoaded());
	}

	private IEnumerator StartBattleWhenLoaded()
	{
		// The level comes in after the combat scene; the battle starts on the frame after it.
		yield return null;
		while (Application.isLoadingLevel)
		{
			yield return null;
		}
		yield return null;

		if (CombatController.GetInstance() != null)
		{
			CombatController.GetInstance().StartState();
		}
	}

	public GameObject GetPrefab(ECombatAsset asset)
	{
		int index = (int)asset;
		return (index < m_assets.Length) ? m_assets[index] : null;
	}

	/// <summary>
	/// The clip baseName_animation_direction, or null when there is none.
	/// </summary>
	public exSpriteAnimClip GetAnimation(string baseName, string animation, string direction)
	{
		string clipName = baseName + "_" + animation + "_" + direction;
		for (int i = 0; i < m_animations.Length; ++i)
		{
			if (m_animations[i] != null && m_animations[i].name == clipName)
			{
				return m_animations[i];
			}
		}
		return null;
	}
}
