/*
 * Spawns a given number of mushroom collectables on the tree with arrows over them, and completes
 * after that many pickups. OnStart locks manual camera control and zooms out to the trunk base
 * before spawning. ProcessCommand performs each pickup through the tree structure and counts down
 * m_maxSpawns. At zero, collectable spawning on both the tree structure and the tutorial manager
 * is set from the constructor flag before completing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tutorial
{
	public class TutorialActionPickupCollectable : TutorialAction
	{	
		private int m_maxSpawns = 0;
		private bool m_enableCollectableSpawningOnExit;

		public TutorialActionPickupCollectable(int maxSpawns, bool enableCollectableSpawningOnExit)
		{
			m_enableCollectableSpawningOnExit = enableCollectableSpawningOnExit;
			m_maxSpawns = maxSpawns;
		}
		
		public override void OnStart()
		{
			Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(false);
			Camera.main.GetComponent<TreeCamera>().ZoomOut(MonoSingleton<TreeManager>.Instance.TreeStructure.GetTrunkBasePosition(), 2);
			base.OnStart();
			List<TreeCollectable> existingCollectables = MonoSingleton<TreeManager>.Instance.TreeStructure.Collectables;
			List<TreeCollectable> disableList = new List<TreeCollectable>();
			foreach (TreeCollectable iterator in existingCollectables)
			{
				if (iterator.gameObject.activeSelf)
					disableList.Add(iterator);
			} 
			
			List<TreeCollectable> spawned = MonoSingleton<TreeManager>.Instance.TreeStructure.SpawnCollectable(ECollectableType.Mushroom, m_maxSpawns);
			foreach(TreeCollectable iterator in spawned)
			{
				GameObject arrow = GameObject.Instantiate(MonoSingleton<App>.Instance.TutorialManager.m_arrow3DWorldPrefab) as GameObject;
				arrow.GetComponentInChildren<UILabel>().enabled = false;
				arrow.transform.parent = iterator.transform;
				// The arrow's label is disabled and the arrow sits one unit up in the
				// collectable's local space, so only the arrow shows.
				arrow.transform.localPosition = Vector3.up;
			}
		}
		
		public override void ProcessCommand(Command cmd)
		{
			if (cmd.GetCommandType() == CmdPickupTreeCollectable.COMMAND_TYPE)
			{
				MonoSingleton<TreeManager>.Instance.TreeStructure.PickupCollectable(cmd);
				// Every pickup command counts, whether or not it targets a spawned mushroom. With
				// maxSpawns 2, the first pickup leaves 1 and the second reaches 0 and completes.
				m_maxSpawns--;
				if (m_maxSpawns == 0)
				{
					MonoSingleton<TreeManager>.Instance.TreeStructure.EnableCollectableSpawning = m_enableCollectableSpawningOnExit;
					MonoSingleton<App>.Instance.TutorialManager.EnableCollectableSpawning = m_enableCollectableSpawningOnExit;
					CompleteAction();
				}
			}
		}
	}
}
