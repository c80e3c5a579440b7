/*
 * Serializable customer entry naming a map region, with m_excludeIfRegionIsLocked defaulting to
 * true.
 */
using System;

[Serializable]
public class TradingPostCustomerData
{
	public string m_name;
	public string m_mapRegionId;
    public bool  m_excludeIfRegionIsLocked = true;	
}
