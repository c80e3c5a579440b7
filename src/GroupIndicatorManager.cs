/*
 * Owns the indicator markers. CreateIndicator instantiates one per group. On each call, Process
 * destroys finished markers, shows or hides the rest as their targets leave or return, and lays
 * out the visible ones along the top and bottom edges using fixed x offsets.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroupIndicatorManager : MonoBehaviour
{
	[SerializeField]
	private GameObject m_groupIndicatorPrefab;

	private List<GroupIndicator> indicators = new List<GroupIndicator>();
	private List<GroupIndicator> topList = new List<GroupIndicator>();
	private List<GroupIndicator> bottomList = new List<GroupIndicator>();

	public static int cMaxIndicators = 14;
	private static float[] xOffsets = new float[] { 0.0f, -100.0f, 100.0f, -50.0f, 50.0f, -150.0f, 150.0f };

	private bool HasIndicator( CombatGroup cgroup )
	{
		foreach( GroupIndicator indicator in indicators )
		{
			if( indicator.Group == cgroup )
			{
				return true;
			}
		}
		return false;
	}

	public void CreateIndicator( CombatGroup cgroup, ObjectiveType type, GameObject obj )
	{
		// Groups that already have an indicator are skipped. Indicators for a null group, which
		// track only an object, are never deduplicated.
		if( cgroup != null )
		{
			for( int i = 0; i < indicators.Count; i++ )
			{
				if( indicators[ i ].Group == cgroup )
				{
					return;
				}
			}
		}
		GameObject gameObject = (GameObject)Instantiate( m_groupIndicatorPrefab );
		GroupIndicator indicator = gameObject.GetComponent<GroupIndicator>();
		// SetGroup must come before SetGraphics, which reads the type and group that SetGroup
		// stores.
		indicator.SetGroup( cgroup, type, obj );
		indicator.SetVisible( false );
		indicator.SetGraphics();
		indicators.Add( indicator );
		gameObject.transform.parent = MonoSingleton<CombatLoader>.Instance.IndicatorsParent.transform;
	}

	public void Process()
	{
		// Walking backwards lets RemoveAt drop entries without skipping the next one.
		for( int i = indicators.Count - 1; i >= 0; i-- )
		{
			GroupIndicator indicator = indicators[ i ];
			if( indicator.CanBeDestroyed )
			{
				Destroy( indicators[ i ].gameObject );
				if( topList.Contains( indicator ) )
				{
					topList.Remove( indicator );
				}
				else if( bottomList.Contains( indicator ) )
				{
					bottomList.Remove( indicator );
				}
				indicators.RemoveAt( i );
			}
			else
			{
				bool shouldShow = CombatController.GetInstance().ShouldShowIndicators() && indicator.IsOffscreen();
				if( shouldShow == false && indicator.IsVisible() )
				{
					if( topList.Contains( indicator ) )
					{
						topList.Remove( indicator );
					}
					else if( bottomList.Contains( indicator ) )
					{
						bottomList.Remove( indicator );
					}
					indicator.SetVisible( false );
				}
				else if( shouldShow == true && indicator.IsVisible() == false )
				{
					List<GroupIndicator> ref_list = indicator.IsOnTop() ? topList : bottomList;
					// Each edge list holds at most six markers, one fewer than xOffsets has. A
					// marker over the cap stays hidden and is tried again on the next call.
					if( ref_list.Count < xOffsets.Length - 1 ) // have to remove the one in array for this case.
					{
						ref_list.Add( indicator );
						indicator.SetVisible( true );
					}
				}
			}
		}

		for( int i = 0; i < topList.Count; i++ )
		{
			GroupIndicator indicator = topList[ i ];
			// From the fourth slot on, markers sit further in from the edge: 80 units at the top
			// and 50 at the bottom.
			float extraZ = i >= 3 ? 80f : 0f;
			// Slot i takes xOffsets[i], so the first marker is centred and later ones alternate
			// left and right.
			indicator.SetPosition( xOffsets[ i ], extraZ, true );
		}
		for( int i = 0; i < bottomList.Count; i++ )
		{
			GroupIndicator indicator = bottomList[ i ];
			float extraZ = i >= 3 ? 50f : 0f;
			indicator.SetPosition( xOffsets[ i ], extraZ, false );
		}
	}

	public void ClearAll()
	{
		foreach( GroupIndicator indicator in indicators )
		{
			Destroy( indicator.gameObject );
		}
		indicators.Clear();
		topList.Clear();
		bottomList.Clear();
	}
}
