using UnityEngine;
using System;

/// <summary>
/// Holds the game's effect prefabs and makes the collect icons and "+N" pops. The collect icons
/// are the prefabs Resources/Fx/BuildingCollect, Fx/CharacterCollect and Fx/CollectPop; each kind
/// of collect shows the sprite named after it ("Collect" + kind, "Pop" + kind for its pop).
/// </summary>
public class FxManager : MonoSingleton<FxManager>
{
	private const string kBuildingCollectPrefab = "Fx/BuildingCollect";
	private const string kCharacterCollectPrefab = "Fx/CharacterCollect";
	private const string kCollectPopPrefab = "Fx/CollectPop";
	private const float kPopLifeTime = 2f;

	public GameObject m_buildingRibbonFX;
	public GameObject m_characterLevelUpFX;
	public GameObject m_craftingBuildingFX;
	public GameObject m_fireworksFX;
	public GameObject m_hurryHealFX;
	public GameObject m_mapDotUnlockAnimFX;
	public GameObject m_mapRegionNamesAppearEffectPrefab;
	public GameObject m_newFxBigPrefab;
	public GameObject m_newFxPrefab;
	public GameObject m_placeBuildingFX;
	public GameObject m_spendGoldFx;
	public GameObject m_stoneBarUnlockFX;
	public GameObject m_swapVillagerFX;
	public GameObject m_villagerHappyFX;
	public GameObject m_wakabaEatCoinsFX;
	public GameObject m_wakabaWishingWellAnimFX;
	public GameObject m_wishinWellOpeningAnimFX;

	public override bool InitialiseMonoSingleton()
	{
		// Each effect carries the behaviour its users reach for.
		Prepare(ref m_buildingRibbonFX, "BuildingRibbonFX", typeof(BuildingRibbon), typeof(CommandClick));
		Prepare(ref m_characterLevelUpFX, "CharacterLevelUpFX");
		Prepare(ref m_craftingBuildingFX, "CraftingBuildingFX");
		Prepare(ref m_fireworksFX, "FireworksFX", typeof(ParticleSystemAutoDestroy));
		Prepare(ref m_hurryHealFX, "HurryHealFX", typeof(FxActions));
		Prepare(ref m_mapDotUnlockAnimFX, "MapDotUnlockAnimFX");
		Prepare(ref m_mapRegionNamesAppearEffectPrefab, "MapRegionNamesAppearFX", typeof(ParticleSystem));
		Prepare(ref m_newFxBigPrefab, "NewFxBig");
		Prepare(ref m_newFxPrefab, "NewFx");
		Prepare(ref m_placeBuildingFX, "PlaceBuildingFX");
		Prepare(ref m_spendGoldFx, "SpendGoldFX");
		Prepare(ref m_stoneBarUnlockFX, "StoneBarUnlockFX");
		Prepare(ref m_swapVillagerFX, "SwapVillagerFX");
		Prepare(ref m_villagerHappyFX, "VillagerHappyFX", typeof(VillagerHappyFX));
		Prepare(ref m_wakabaEatCoinsFX, "WakabaEatCoinsFX");
		Prepare(ref m_wakabaWishingWellAnimFX, "WakabaWishingWellAnimFX", typeof(WakabaWishingWellFX));
		Prepare(ref m_wishinWellOpeningAnimFX, "WishingWellOpeningAnimFX", typeof(WishingWellAnimationEvents), typeof(Animation));
		// The well's opening plays on its own and tells its end, which opens the well.
		Animation opening = m_wishinWellOpeningAnimFX.animation;
		if (opening.clip == null)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = "WishingWellOpening";
			clip.length = 2f;
			AnimationEvent end = new AnimationEvent();
			end.time = clip.length;
			end.functionName = "WishingWellAnimEndEvent";
			clip.AddEvent(end);
			opening.AddClip(clip, clip.name);
			opening.playAutomatically = true;
		}
		return true;
	}

	/// <summary>
	/// Makes sure a prefab is there (an empty one kept under the manager when none was given) and
	/// carries the given components.
	/// </summary>
	private void Prepare(ref GameObject prefab, string prefabName, params Type[] components)
	{
		if (prefab == null)
		{
			prefab = new GameObject(prefabName);
			prefab.transform.parent = transform;
			prefab.SetActive(false);
		}
		foreach (Type component in components)
		{
			if (prefab.GetComponent(component) == null)
			{
				prefab.AddComponent(component);
			}
		}
	}

	/// <summary>
	/// Spawns an effect where asked; it goes after lifeTime seconds. Prefabs kept inactive come out
	/// active.
	/// </summary>
	public GameObject PlayFxOnce(GameObject prefab, Vector3 position, float lifeTime)
	{
		GameObject fx = (GameObject)Instantiate(prefab, position, Quaternion.identity);
		fx.SetActive(true);
		Destroy(fx, lifeTime);
		return fx;
	}

	/// <summary>
	/// A new collect icon of the given kind, to put over a building.
	/// </summary>
	public GameObject CreateBuildingCollectFx(CollectFxType type, bool idle)
	{
		GameObject icon = (GameObject)Instantiate(Resources.Load(kBuildingCollectPrefab));
		return SetUpBuildingCollectFx(type, icon, idle);
	}

	/// <summary>
	/// Shows the given kind on an existing building collect icon.
	/// </summary>
	public GameObject SetUpBuildingCollectFx(CollectFxType type, GameObject icon, bool idle)
	{
		BuildingCollect collect = icon.GetComponent<BuildingCollect>();
		collect.Setup(IconName(type), PopIconName(type), null, idle);
		return icon;
	}

	/// <summary>
	/// A new collect bubble of the given kind, to put over a character.
	/// </summary>
	public GameObject CreateCharacterCollectPopFx(CollectFxType type)
	{
		GameObject bubble = (GameObject)Instantiate(Resources.Load(kCharacterCollectPrefab));
		bubble.GetComponent<CharacterCollect>().Setup(type == CollectFxType.None ? string.Empty : IconName(type), type);
		return bubble;
	}

	public GameObject CreateCollectPopFx(CollectFxType type, int amount)
	{
		return CreateCollectPopFx(PopIconName(type), amount);
	}

	/// <summary>
	/// A "+amount" pop with the named icon, which goes after a moment.
	/// </summary>
	public GameObject CreateCollectPopFx(string popIconName, int amount)
	{
		GameObject pop = (GameObject)Instantiate(Resources.Load(kCollectPopPrefab));
		pop.name = popIconName;
		UILabel label = pop.GetComponentInChildren<UILabel>();
		if (label != null)
		{
			label.text = "+" + amount;
		}
		Destroy(pop, kPopLifeTime);
		return pop;
	}

	private static string IconName(CollectFxType type)
	{
		return "Collect" + type;
	}

	private static string PopIconName(CollectFxType type)
	{
		return "Pop" + type;
	}
}
