/*
 * Models a bridge place of interest whose object is added to the night tint. ActivatePlank enables
 * one child whose name starts with "Plank" and disables all the others.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bridge : PlaceOfInterest
{
	private uint m_Pos = 0;
	int m_ActivePlank = 0;

	public Bridge( GameObject obj, uint PosID )
		: base(obj, PosID)
	{
		// -1 means no plank is chosen yet, so the first ActivatePlank call picks a random index
		// and later calls reuse it.
		m_ActivePlank = -1;
		AddSpriteToNightTint(UnityObject);
	}


	private void ActivatePlank()
	{
		Component[] components = UnityObject.GetComponentsInChildren(typeof(Transform)) as Component[];

		List<GameObject> plankObjectList = new List<GameObject>();
		foreach(Transform t in components)
		{
			if(t.gameObject.name.StartsWith("Plank"))
			{
				plankObjectList.Add(t.gameObject);
			}
		}

		int numObjects = plankObjectList.Count;
		if(numObjects>0)
		{
			//choose active plank
			if(m_ActivePlank<0)
				m_ActivePlank = FGRandom.GetRandomIntExcludingMax(0,numObjects);

			//enabled only plank
			for(int i=0; i<numObjects; ++i)
			{
				plankObjectList[i].SetActive(i==m_ActivePlank);
			}
		}
	}

	public override void Initialise()
	{
	}
}
