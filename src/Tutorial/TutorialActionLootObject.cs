/*
 * Completes once every loot object present on the first update has been picked up. The first
 * OnUpdate counts the loot manager's objects and subscribes to each one's picked event. It also
 * parents a labelled world arrow 100 units back along each object's local forward axis, then sets
 * a flag so this runs once. Each pick decrements the count.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionLootObject : TutorialAction
	{
		
		private int m_numObjects = 0;
		private bool m_objectSpawned = false;
		public TutorialActionLootObject()
		{
		}
		
		public override void OnUpdate()
		{
			base.OnUpdate();
			if(!m_objectSpawned)
			{
				m_numObjects = CombatController.GetInstance().LootManager.LootObjects.Count;
				foreach(LootObject loot in CombatController.GetInstance().LootManager.LootObjects)
				{
					loot.OnPicked+= OnObjectLootPicked;
					
					GameObject arrow = Object.Instantiate(MonoSingleton<App>.Instance.TutorialManager.m_arrow3DWorldPrefab) as GameObject;
					arrow.transform.parent = loot.transform;
					arrow.transform.localPosition = -Vector3.forward * 100;
					arrow.transform.localRotation = Quaternion.identity;
					arrow.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_TUTORIAL_MOVE_TO_LOOT");
				}
				
				m_objectSpawned = true;
			}
		}
		
		private void OnObjectLootPicked()
		{
			// With 3 objects the count goes 3, 2, 1, 0, and the third pick completes the step.
			m_numObjects--;
			
			if(m_numObjects == 0)
			{
				CompleteAction();
			}
		}
	}
}
