/*
 * Pairs a weapon item type with its category's icon name.
 */
using UnityEngine;

[System.Serializable]
public class WeaponPanelContentCategory
{
    public EItemType m_categoryId;
    public string m_categoryIcon;
}
