/*
 * Manages a house tied to one hero. While upgrading it loads a construction prefab with a bed, and
 * when operational it uses its CollectableMarker child as the icon marker. It counts as idling
 * only when it can be occupied and its tied hero is in camp.
 */
using System.Collections.Generic;
using UnityEngine;


public class HeroHouse : House
{
	public HeroHouse(BuildingDescription desc, string strName)
		: base(desc, strName)
	{
	}

	protected override void ReferenceChildrenObjects(Building.eState state)
	{
		base.ReferenceChildrenObjects(state);

		//Use the collectable marker as the icon marker
		if (state == eState.eStateOperational)
		{
			Transform markerTransform = UnityObject.transform.FindChild("CollectableMarker");
			m_IconMarker = markerTransform.gameObject;
		}
	}

	protected override string GetBuildingPrefabName(eState state)
	{
		//Special purpose hut with bed for upgrading heroes
		if (state == eState.eStateUpgrading)
		{
			// With dimensions 2 and 3 this yields "Construction_WithBed_2x3_01".
			return string.Format("Construction_WithBed_{0}x{1}_01", Desc.DimensionX.ToString("d1"), Desc.DimensionY.ToString("d1"));
		}

		return base.GetBuildingPrefabName( state );
	}

	protected override CollectFxType GetIdlingFxType()
	{
		return CollectFxType.HouseIdle;
	}

	protected override bool IsIdlingSpecific()
	{
		if(CanBeOccupied())
		{
			List<Character> heroes = App.Instance.CharacterManager.ListHeroesInCamp();
			// Both ids are upper-cased, so the match ignores case, and idling is false when no
			// hero in camp matches.
			return heroes.Find(x=>x.CharacterData.Data.charId.ToUpper().Equals(Desc.TiedHero.ToUpper())) != null;
		}
		return false;
	}
}
