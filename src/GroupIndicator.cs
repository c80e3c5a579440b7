/*
 * Shows an edge-of-screen marker for a combat group or for a single tracked object. Each frame,
 * Update collects the positions of living, active members plus the object. IsOffscreen and
 * GetDistOffscreen compare those positions with the camera's vertical span along z. SetPosition
 * pins the marker to the top or bottom edge, points its arrow at the target and fades it by
 * distance. SetGroup must run before SetGraphics, which reads the stored type and group.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroupIndicator : MonoBehaviour 
{
	const float cRightMargin = 10f;
	/// <summary>
	/// SetPosition keeps the marker this far in from the top or bottom camera edge, in world z
	/// units.
	/// </summary>
	const float cTopMargin = 150f;
	const float cBottomMargin = 200f;

	private CombatGroup combatGroup = null;
	private GameObject m_gameObject = null;
	private Camera mainCam = null;

	//parts
	private exSpriteAnimation hairAni = null;
	private exSpriteAnimation faceAni = null;
	private exSprite objectiveSprite = null;
	private exSprite circleSprite = null;
	private Transform arrowTrans = null;

	private bool visible = false;
	private ObjectiveType m_type;

	private exSprite[] sprites;

	/// <summary>
	/// These positions are rebuilt in every Update. The list is empty when no member is alive and
	/// active and there is no tracked object.
	/// </summary>
	private List<Vector3> m_positions = new List<Vector3>();
	/// <summary>
	/// SetGraphics indexes this array with (int)ObjectiveType and appends the entry to "Objective_"
	/// to name an atlas sprite.
	/// </summary>
	private static string[] objectiveSprites = new string[] 
	{ 
		string.Empty, "blueprint", "cart", "destroyObject", "reachWaypoint", "wood", "cell", "tent", "beast", "crate", "tower", "cog", "Darkknight", "DarkknightBronze", "Shinkin", "HidingSpot" 
	};

	public CombatGroup Group { get { return combatGroup; } }

	public bool CanBeDestroyed
	{
		get
		{
			// our m_gameObject is still around or we're not done
			if( m_gameObject )
			{
				return false;
			}
			if( combatGroup != null && ( combatGroup.GetNumberAlive() != 0 ) )
			{
				return false;
			}
			return true;
		}
	}

	void Awake()
	{
		mainCam = Camera.main;
		SetVisible( false );
	}

	void Start()
	{
		// The sprites are cached here for UpdateAlpha, which runs on every SetPosition.
		sprites = GetComponentsInChildren<exSprite>();
	}

	public void SetVisible( bool status )
	{
		MeshRenderer[] meshes = GetComponentsInChildren<MeshRenderer>();
		foreach( MeshRenderer rend in meshes )
		{
			rend.enabled = status;
		}
		visible = status;
	}

	public bool IsVisible()
	{
		return visible;
	}


	public bool IsOffscreen()
	{
		// Only z is tested. A position counts as on screen when it lies strictly between camera z
		// minus and plus orthographicSize.
		float z = mainCam.gameObject.transform.position.z;
		float uprez = z + mainCam.orthographicSize;
		float downz = z - mainCam.orthographicSize;
		// With no positions, the indicator counts as on screen, so it stays hidden.
		if( m_positions.Count == 0 ) 
		{
			return false;
		}
		for( int i = 0; i < m_positions.Count; i++ )
		{
			float w = m_positions[ i ].z;
			if( w < uprez && w > downz )
			{
				return false;
			}
		}
		return true;
	}

	public float GetDistOffscreen()
	{
		// Returns 0 as soon as any position is inside the span. Otherwise it returns the smallest
		// distance beyond either edge: camera z 0, size 500 and positions at 700 and -900 give
		// 200. With no positions, the result is float.MaxValue.
		float z = mainCam.gameObject.transform.position.z;
		float uprez = z + mainCam.orthographicSize;
		float downz = z - mainCam.orthographicSize;
		float distToCam = float.MaxValue;
		for( int i = 0; i < m_positions.Count; i++ )
		{
			float w = m_positions[ i ].z;
			float testDist = 0f;
			if( w > uprez )
			{
				testDist = w - uprez;
			}
			else if( w < downz )
			{
				testDist = downz - w;
			}
			else
			{
				return 0f;
			}

			if( testDist > 0.0f && testDist < distToCam )
			{
				distToCam = testDist;
			}
		}
		return distToCam;
	}

	public bool IsOnTop()
	{
		float z = mainCam.gameObject.transform.position.z;
		float uprez = z + mainCam.orthographicSize;
		// The edge is chosen from the leader's or object's position, not from every member.
		float groupz = GetPosition().z;
		return groupz > uprez;
	}

	public void SetGroup( CombatGroup _group, ObjectiveType type, GameObject obj )
	{
		combatGroup = _group;
		m_type = type;
		m_gameObject = obj;
		if( _group != null )
		{
			
			// The GameObject is named after the description id, or after the leader's name when
			// there is no description, followed by the spawner id.
			if (_group.GetDesc() == null)
			{
				name = _group.GetLeader().name + " " + _group.GetSpawnerID();
			}
			else
			{
				name = _group.GetDesc().id + " " + _group.GetSpawnerID();
			}
		}
	}

	void OnDestroy()
	{
		combatGroup = null;
		m_gameObject = null;
	}

	string GetCircleColour()
	{
		if( combatGroup != null )
		{
			// The circle is red only when a leader exists and is an enemy. A missing group or
			// leader gives green.
			return ( combatGroup.GetLeader() == null || combatGroup.GetLeader().Alliance != CombatAlliance.Enemy ) ? "Green" : "Red";
		}
		
		return "Green";
	}

	void UpdateCircle()
	{
		exAtlas atlas = circleSprite.atlas;
		// For example, an enemy leader yields "Indicator_BorderRed_00".
		string path = "Indicator_Border" + GetCircleColour() + "_00";
		int spriteIndex = atlas.GetIndexByName( path );
		circleSprite.SetSprite( atlas, spriteIndex );
	}

	void PlayRefAni( exSpriteAnimation aniPart, exSpriteAnimation refPart, string animStr )
	{
		// If the reference part has no state with this name, the indicator part keeps its current
		// animations.
		exSpriteAnimState refAniState = refPart.GetAnimation( animStr );
		if( refAniState != null )
		{
			// Clearing first leaves the copied clip as the part's only animation.
			aniPart.animations.Clear();
			refAniState = aniPart.AddAnimation( refAniState.clip );
			aniPart.Play( animStr );
		}
	}

	public void SetGraphics()
	{
		Transform hairTrans = this.transform.FindChild( "Hair" );
		Transform faceTrans = this.transform.FindChild( "Face" );
		Transform objectTrans = this.transform.FindChild( "Objective" );
		hairAni = hairTrans.gameObject.GetComponent<exSpriteAnimation>(); 
		faceAni = faceTrans.gameObject.GetComponent<exSpriteAnimation>(); 
		objectiveSprite = objectTrans.gameObject.GetComponent<exSprite>(); 

		Transform circleTrans = this.transform.FindChild ( "Circle" );
		circleSprite = circleTrans.gameObject.GetComponent<exSprite>();

		arrowTrans = this.transform.FindChild( "ArrowTrans" );

		// A kill objective with a human, non-animal leader shows that leader's face and hair.
		// Other objectives show a sprite. A kill objective without such a leader shows only the
		// circle.
		if( m_type == ObjectiveType.kill && combatGroup != null && combatGroup.GetLeader() != null && combatGroup.GetLeader().IsHuman &&
			combatGroup.GetLeader().CurrentData.ClassData.name != ECharacterClass.Animal )
		{
			OscarCharacterController ref_charCntrl = combatGroup.GetLeader().GetComponent<OscarCharacterController>();
			OscarCharacterController charCntrl = null;
			// The skeleton prefab found by the leader's skeleton name supplies the reference clips
			// that the face and hair copy.
			GameObject gameObject = CombatSkeletonDB.Instance.GetSkeletonData( ref_charCntrl.GetSkeletonName() ).skeletonAnim as GameObject;
			charCntrl = gameObject.GetComponent<OscarCharacterController>();

			faceAni.gameObject.SetActive( true );
			hairAni.gameObject.SetActive( true );

			// set on real hairstyle
			string refFaceStr = "Face_" + ref_charCntrl.GetCustomisation( BodyPart.Face ) + "_Idle_Down";
			PlayRefAni( faceAni, charCntrl.GetSpriteAnimationPart( BodyPart.Face ), refFaceStr );

			string refHairStr = "Hair_" + ref_charCntrl.GetCustomisation( BodyPart.Hair ) + "_Idle_Down";
			PlayRefAni( hairAni, charCntrl.GetSpriteAnimationPart( BodyPart.Hair ), refHairStr );
			objectiveSprite.gameObject.SetActive( false );
		}
		else if( m_type != ObjectiveType.kill)
		{
			faceAni.gameObject.SetActive( false );
			hairAni.gameObject.SetActive( false );
			string spriteName = "Objective_" + objectiveSprites[ (int)m_type ];

			int spriteIndex = objectiveSprite.atlas.GetIndexByName( spriteName );
			objectiveSprite.gameObject.SetActive( true );
			objectiveSprite.SetSprite( objectiveSprite.atlas, spriteIndex );
		}
		else
		{
			//there is no leader to find.. so get rid of all the images..
			//to support all play mode .. i normally wouldnt do this.
			faceAni.gameObject.SetActive( false );
			hairAni.gameObject.SetActive( false );
			objectiveSprite.gameObject.SetActive( false );
		}
		UpdateCircle();
	}

	void UpdateAlpha()
	{
		float distOffscreen = GetDistOffscreen();
		const float maxDist = 750f;
		const float minClamp = 0.4f;
		// Alpha is the distance divided by 750, clamped to 0.4..1. At 150 offscreen it is 0.4, at
		// 600 it is 0.8, and at 750 or more the marker is opaque. A Lerp from 0 to 1 returns the
		// value as is.
		float val = distOffscreen / maxDist;
		val = Mathf.Clamp( val, minClamp, 1f );
		float inverseValue = Mathf.Lerp( 0, 1f, val );
		for( int i = 0; i < sprites.Length; i++ )
		{
			// Only alpha changes; each sprite keeps its own RGB.
			sprites[i].color = new Color( sprites[ i ].color.r, sprites[ i ].color.g, sprites[ i ].color.b, inverseValue );
		}
	}

	Vector3 GetPosition()
	{
		if( combatGroup != null && combatGroup.GetLeader() != null )
		{
			return combatGroup.GetLeader().transform.position;
		}
		else if( m_gameObject != null )
		{
			return m_gameObject.transform.position;
		}
		// With neither a leader nor an object, the world origin is used.
		return Vector3.zero;
	}

	void Update()
	{
		// The list is cleared each frame, so dead, inactive or removed members drop out at once.
		m_positions.Clear();
		if( combatGroup != null )
		{
			for( int i = 0; i < combatGroup.GetMembers().Count; i++ )
			{
				CombatEntity entity = combatGroup.GetMembers()[ i ];
				if( entity.IsAlive && entity.IsActive )
				{
					m_positions.Add( entity.transform.position );
				}
			}
		}
		if( m_gameObject != null )
		{
			m_positions.Add( m_gameObject.transform.position );
		}
	}

	public void SetPosition( float x, float extraZ, bool onTop )
	{
		float wz = GetPosition().z;
		if( onTop )
		{
			// This pins the marker inside the top edge. Camera z 0, size 500, circle height 100
			// and extraZ 0 give 500 - (50 + 150) = 300.
			wz = ( mainCam.transform.position.z + mainCam.orthographicSize ) - ( circleSprite.boundingRect.height / 2f + cTopMargin + extraZ );
		}
		else
		{
			// This mirrors the top case for the bottom edge. The same numbers give -500 + (50 +
			// 200) = -250.
			wz = ( mainCam.transform.position.z - mainCam.orthographicSize ) + ( circleSprite.boundingRect.height / 2f + cBottomMargin + extraZ );
		}

		transform.position = new Vector3( x, transform.position.y, wz );

		float angleTo = BaseCharacterController.GetAngleTo( new Vector3( transform.position.x, 0.0f, transform.position.z ), new Vector3( GetPosition().x, 0.0f, GetPosition().z ) );
		angleTo = 360f - angleTo;

		// Rotating by the difference from the current local z sets the arrow's z angle to angleTo
		// instead of adding to it.
		arrowTrans.Rotate( new Vector3( 0.0f, 0.0f, angleTo - arrowTrans.localEulerAngles.z ) );
		UpdateAlpha();
	}
}
