using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The skeletons that characters are built from, by name (a character's skeletonPrefab). It lives
/// for the whole game: the first use loads it from Resources ("CombatSkeletonDB") when no scene
/// holds one. s_directionStrings names the four facings (by OscarCardinal) in animation names.
/// </summary>
public class CombatSkeletonDB : MonoBehaviour
{
	public const string cResourcePath = "CombatSkeletonDB";

	public static string[] s_directionStrings = new string[] { "Up", "Right", "Down", "Left" };

	private static CombatSkeletonDB s_instance;

	public List<CombatSkeletonData> m_skeletons = new List<CombatSkeletonData>();

	public static CombatSkeletonDB Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(CombatSkeletonDB)) as CombatSkeletonDB;
			}
			if (s_instance == null)
			{
				GameObject prefab = Resources.Load(cResourcePath) as GameObject;
				if (prefab != null)
				{
					GameObject instance = Instantiate(prefab) as GameObject;
					instance.name = cResourcePath;
					s_instance = instance.GetComponent<CombatSkeletonDB>();
				}
			}
			return s_instance;
		}
	}

	private void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		if (s_instance == this)
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	public CombatSkeletonData GetSkeletonData(string skeletonName)
	{
		for (int i = 0; i < m_skeletons.Count; ++i)
		{
			if (m_skeletons[i].name == skeletonName)
			{
				return m_skeletons[i];
			}
		}
		Debug.LogError("CombatSkeletonDB: no skeleton named " + skeletonName);
		return null;
	}

	/// <summary>
	/// The name of a body part's animation on the skeleton's reference object, e.g.
	/// Face_3_Idle_Down; null when the skeleton is unknown or the facing is not one of the four.
	/// </summary>
	public string GetSkeletonAnimName(string skeletonName, string bodyPartName, string animBase, string animationName, OscarCardinal direction)
	{
		if (direction == OscarCardinal.INVALID || GetSkeletonData(skeletonName) == null)
		{
			return null;
		}

		string name = bodyPartName + "_";
		if (!string.IsNullOrEmpty(animBase))
		{
			name += animBase + "_";
		}
		return name + animationName + "_" + s_directionStrings[(int)direction];
	}
}
