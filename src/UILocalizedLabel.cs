/*
 * Applies a per-language local scale to this object, taken from the first entry that matches the
 * StringDB default language. It runs in Awake or in Start depending on m_applyOnAwake.
 */
using UnityEngine;

public class UILocalizedLabel : MonoBehaviour 
{
	[System.Serializable]
	public class LanguageData
	{
		public StringDB.Languages language;

		public Vector3 scale;

	}

	[SerializeField] private LanguageData[] m_languageData;
	
	[SerializeField] private bool m_applyOnAwake = true;
	
	private void Awake()
	{
		if(m_applyOnAwake)
		{
			ProcessScale();
		}
	}
		
	private void Start()
	{
		if(!m_applyOnAwake)
		{
			ProcessScale();
		}
	}
	
	private void  ProcessScale()
	{
		// With no matching entry the scale is left unchanged.
		for (int iter = 0; iter <  m_languageData.Length; iter++)
		{
			if(StringDB.Instance.m_defaultLanguage == m_languageData[iter].language)
			{
				transform.localScale = m_languageData[iter].scale;
				break;
			}
		}
	}
	
}
