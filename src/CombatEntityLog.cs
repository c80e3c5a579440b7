/*
 * Debug panel toggled by the E key. While it is shown, Update rebuilds the entity list and a
 * matching name list each frame, OnGUI's button loads those names into a drop-down and toggles it,
 * and the callback maps the chosen name back to an entity.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatEntityLog : MonoBehaviour
{
	bool m_showLog = false;
	GUIDropDownMenu m_dropDown;
	CombatEntity m_selectedEntity;
	Vector2 m_scrollPosition = new Vector2();

	public bool Visible { get { return m_showLog; } }

	List<CombatEntity> m_entities = new List<CombatEntity>();
	List<string> m_entityNames = new List<string>( 50 );

	private void Awake()
	{
		m_dropDown = gameObject.AddComponent<GUIDropDownMenu>();
	}

	void Update()
	{
		if( Input.GetKeyDown( KeyCode.E ) )
		{
			m_showLog = !m_showLog;
		}
		if( m_showLog )
		{
			// update our dropdown menu items
			m_entities = CombatController.GetInstance().GetActiveEnemies( CombatAlliance.None );
			m_entityNames = new List<string>();
			for( int i = 0; i < m_entities.Count; i++ )
			{
				m_entityNames.Add( m_entities[ i ].name );
			}
		}
	}

	void OnGUI()
	{
		if( !m_showLog )
		{
			return;
		}

		if( GUILayout.Button( "TEST" ) )
		{
			// Setup runs on every press, so the menu always gets the latest names.
			m_dropDown.Setup( m_entityNames, new Rect( 0.0f, 0.0f, 300f, 20f ), OnDropDownItemSelected );
			m_dropDown.ToggleState();
		}
	}

	private void OnDropDownItemSelected( string item )
	{
		// If names are duplicated, the first match wins. A name with no match gives null.
		m_selectedEntity = m_entities.Find( x => x.name == item );
	}
}
