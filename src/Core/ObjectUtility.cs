using UnityEngine;
using System;
using System.Collections.Generic;

public static class ObjectUtility
{
	/// <summary>
	/// First object named childName under parent (at any depth, parent excluded), or null.
	/// </summary>
	public static GameObject FindChildObject(GameObject parent, string childName)
	{
		if (parent == null)
		{
			return null;
		}
		foreach (Transform child in parent.transform)
		{
			if (child.name == childName)
			{
				return child.gameObject;
			}
			GameObject found = FindChildObject(child.gameObject, childName);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Every object named childName under parent, at any depth, except the one given as exclude.
	/// </summary>
	public static List<GameObject> FindChildrenObjects(GameObject parent, string childName, GameObject exclude = null)
	{
		List<GameObject> found = new List<GameObject>();
		if (parent != null)
		{
			FindChildrenObjects(parent.transform, childName, exclude, found);
		}
		return found;
	}

	private static void FindChildrenObjects(Transform parent, string childName, GameObject exclude, List<GameObject> found)
	{
		foreach (Transform child in parent)
		{
			if (child.name == childName && child.gameObject != exclude)
			{
				found.Add(child.gameObject);
			}
			FindChildrenObjects(child, childName, exclude, found);
		}
	}

	/// <summary>
	/// Puts root and everything under it on the given layer.
	/// </summary>
	public static void ApplyLayerRecursive(Transform root, int layer)
	{
		if (root == null)
		{
			return;
		}
		root.gameObject.layer = layer;
		foreach (Transform child in root)
		{
			ApplyLayerRecursive(child, layer);
		}
	}

	/// <summary>
	/// Sorts in place with a stable bubble sort, which keeps the order of items the comparison
	/// calls equal.
	/// </summary>
	public static void BubbleSort<T>(IList<T> list, Comparison<T> comparison)
	{
		for (int i = 0; i < list.Count - 1; i++)
		{
			bool swapped = false;
			for (int j = 0; j < list.Count - 1 - i; j++)
			{
				if (comparison(list[j], list[j + 1]) > 0)
				{
					T tmp = list[j];
					list[j] = list[j + 1];
					list[j + 1] = tmp;
					swapped = true;
				}
			}
			if (!swapped)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Shuffles in place (Fisher-Yates).
	/// </summary>
	public static void Shuffle<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = FGRandom.GetRandomInt(i);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
}
