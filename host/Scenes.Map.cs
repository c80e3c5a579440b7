// The world map scene ("Map"): what MapController finds in it. One quest marker per map location of
// the database, named "LevelMarker<id>" under "/Levels" (the tutorial finds them by that name), the
// first path, the cloud markers (the trading post, the colosseum), the fog of each region, the region
// names and their anchors, the wanted level step's camera anchors, the vignette, the ground that taps
// are cast onto, the main camera, the top bar, the map's panels and the button back to the town.
// Positions lay the markers out along the map.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterMap()
	{
		Engine.RegisterScene("Map", BuildMap);
		Engine.RegisterPrefab("Map/MapFriendMarker", go => go.AddComponent<MapFriendMarker>());
	}

	static void BuildMap()
	{
		GameDatabase db = MonoSingleton<App>.Instance.GameDB;

		GameObject levels = new GameObject("Levels");
		Child(levels, "Path0-1").AddComponent<PathMarker>();

		int numLocations = 0;
		while (db.MapLocationExists((numLocations + 1).ToString()))
		{
			numLocations++;
			GameObject marker = Child(levels, "LevelMarker" + numLocations);
			marker.transform.position = MapMarkerPosition(numLocations);
			marker.AddComponent<LevelMarkerQuest>();
		}

		// Where the wanted level's step points the camera: the sheriff's castle past the quest
		// path's end, and Darkwood, where the path starts.
		new GameObject("CameraZoomAnchor_Castle").transform.position = MapMarkerPosition(numLocations + 1);
		new GameObject("CameraZoomAnchor_Darkwood").transform.position = MapMarkerPosition(1);

		GameObject clouds = new GameObject("CloudMarkers");
		GameObject tradingPost = Child(clouds, "TradingPost");
		tradingPost.transform.position = new Vector3(-450f, 0f, 300f);
		LevelMarkerTradingPost tradingPostMarker = tradingPost.AddComponent<LevelMarkerTradingPost>();
		Set(tradingPostMarker, "mapRegion", db.GetMapLocation("1").mapRegion);
		Set(tradingPostMarker, "displayName", "STRING_TRADINGPOST_NAME");
		Set(tradingPostMarker, "infoPanelDescription", "STRING_TRADINGPOST_DESCRIPTION");
		// The colosseum's marker: its name is its map location.
		Child(clouds, "Colosseum").AddComponent<LevelMarkerColosseum>().transform.position = new Vector3(450f, 0f, 300f);

		new GameObject("Vignette").AddComponent<exSprite>();

		// The regions' fog, names and name anchors; the map's intro starts at the "Dungeon" anchor.
		List<string> regionIds = db.GetMapRegionIds();
		foreach (string region in regionIds)
		{
			new GameObject("Fog" + region).AddComponent<FogMarker>().mapRegion = region;
		}
		regionIds.Add("Dungeon");
		foreach (string region in regionIds)
		{
			GameObject anchor = new GameObject(region);
			anchor.tag = "RegionNameAnchors";
			GameObject regionName = new GameObject(region);
			regionName.tag = "RegionNames";
			regionName.AddComponent<exSprite>().enabled = false;
			// The name fades in when its region opens (MapController.DisplayRegionName).
			AnimationClip appear = new AnimationClip();
			appear.name = "RegionAppear";
			appear.length = 1f;
			regionName.AddComponent<Animation>().AddClip(appear, "RegionAppear");
		}

		new GameObject("Map");
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = new Vector3(0f, 1000f, 0f);
		cameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 480f;
		cameraObject.AddComponent<UICamera>();
		cameraObject.AddComponent<TreeCamera>().ZisVerticalAxis = true;

		BuildStatusBar();

		GameObject friendAnchors = new GameObject("FriendMarkerAnchors");
		for (int i = 1; i <= numLocations; i++)
		{
			Child(friendAnchors, "FriendAnchor" + i).transform.position = MapMarkerPosition(i) + new Vector3(40f, 0f, 0f);
		}

		GameObject controllerObject = new GameObject("MapController");
		GameObject infoPanel = Child(controllerObject, "MapMissionInfoPanel");
		MapMissionInfoPanel missionInfo = infoPanel.AddComponent<MapMissionInfoPanel>();
		// The panel and its raid button show once a marker with a mission is selected.
		GameObject raidButton = Child(infoPanel, "RaidButton");
		raidButton.AddComponent<UIButtonMessage>();
		raidButton.SetActive(false);
		Set(missionInfo, "raidButton", raidButton);
		infoPanel.SetActive(false);
		GameObject cloudInfoPanel = Child(controllerObject, "CloudMarkerInfoPanel");
		cloudInfoPanel.AddComponent<InfoContent>();
		GameObject friendInfoPanel = Child(controllerObject, "MapFriendInfoPanel");
		// The friend's panel slides in and out with one clip played both ways.
		AnimationClip panelShow = new AnimationClip();
		panelShow.name = "InfoPanelShow";
		panelShow.length = 0.3f;
		friendInfoPanel.AddComponent<Animation>().AddClip(panelShow, "InfoPanelShow");
		friendInfoPanel.AddComponent<MapFriendInfoPanel>();
		Button(friendInfoPanel, "VisitButton", friendInfoPanel, "VisitFriend");

		MapController controller = controllerObject.AddComponent<MapController>();
		controllerObject.AddComponent<MapDialogs>();
		Set(controller, "m_InfoPanel", infoPanel);
		Set(controller, "m_CloudMarkerInfoPanel", cloudInfoPanel);
		Set(controller, "m_FriendInfoPanel", friendInfoPanel);
		Set(controller, "m_friendMarkerPrefab", Resources.Load("Map/MapFriendMarker") as GameObject);
		Set(controller, "m_friendMarkerAnchorsRoot", friendAnchors.transform);
		// The button back to the town, with the wanted level gauge it shows once the system is on.
		GameObject treeButton = Button(controllerObject, "MapTreeButton", null, "GoBackToTree");
		// The gauge goes by the name that the wanted level's step highlights.
		GameObject wanted = Child(treeButton, "wantedBar");
		wanted.SetActive(false);
		WantedLevelBar bar = wanted.AddComponent<WantedLevelBar>();
		Set(bar, "m_fill", Child(wanted, "Fill").AddComponent<UISprite>());
		Set(bar, "m_levelLabel", Child(wanted, "Level").AddComponent<UILabel>());
		MapTreeButton mapTreeButton = treeButton.AddComponent<MapTreeButton>();
		Set(mapTreeButton, "m_wantedBar", wanted);
		Set(controller, "mapTreeButton", mapTreeButton);
	}

	// The quest path winds up the map, 150 units between markers.
	static Vector3 MapMarkerPosition(int locationNumber)
	{
		return new Vector3(((locationNumber % 4) - 2) * 150f, 0f, locationNumber * 150f);
	}
}
