/*
 * A serializable bundle of scene references for one trading post entry: its object, label, sprite,
 * markers and craft button.
 */
using System;
using UnityEngine;

[Serializable]
public class TradingPostItem
{
    public GameObject m_itemGO;
    public UILabel m_quantityLabel;
    public UISlicedSprite m_itemSprite;
    public GameObject m_completedMarkerGO;
    public GameObject m_redOverlay;
    public GameObject m_craftButton;
}
