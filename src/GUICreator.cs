/*
 * Holds two colours and a top anchor for other code to use, reached through a static instance that
 * Awake sets and OnDestroy clears.
 */
using UnityEngine;

public class GUICreator : MonoBehaviour
{
	public Color allowed;
	public Color not_allowed;
	public GameObject m_TopAnchor;
		
	static GUICreator instance = null;
	public static GUICreator Instance
	{
		get
		{
			return instance;
		}	
	}
	
	void Awake()
	{
		instance = this;
	}
	void OnDestroy()
	{
		instance =null;
	}
}
