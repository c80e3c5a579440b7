using UnityEngine;
using System;
using exUI;

// This class is for all character related logic, specifically with regards to appearance.

// For animation purposes in each state I need to know the following
// - current facing direction
// - valid walk animations in all directions
// - valid idle animations in all directions

public abstract class BaseCharacterController : MonoBehaviour
{
	public Action<string> OnAnimationChanged;
	
	public GameObject healthChangePrefab;
	public bool bothWeaponsOnSameArm;
	
	protected string playingAnimFullName;
	/// <summary>
	/// Holds the name asked for, such as Walk, while playingAnimFullName holds the clip actually
	/// found.
	/// </summary>
	string m_playingAnimBaseName;	// on unity animations, this is the "core name" without dir and the trailing _ (ie Walk instead of Walk_6)
	protected string playingAnimBaseName
	{
		get { return m_playingAnimBaseName; }
		// Every set fires OnAnimationChanged, even when the name has not changed.
		set
		{
			m_playingAnimBaseName = value;
			if (OnAnimationChanged != null)
			{
				OnAnimationChanged(value);
			}
		}
	}
	
	protected OscarDirection dir;
	
	protected ShadowStatus shadowStatus;
	
	protected exSprite shadowSprite;
	
	protected exSpriteAnimation shadowAni;
	
	protected Transform shadowTransform;
	
	protected exSprite healthBarFill;
	
	[SerializeField] protected GameObject healthPanel;
	
	/// <summary>
	/// Fraction of full health: with 0.25, the bar shows by itself once health falls below a
	/// quarter.
	/// </summary>
	public float alwaysShowHealthUnder = 0.25f; // under 25%
	bool allowAlwaysShowHealthBarWhenCritical = true;
	public float showHealthWhenHurtFor = 5.0f; // seconds
	public float damageFlashTime = 0.3f;
	public Color damageFlashColour = new Color(1.0f, 0.3f, 0.3f, 1.0f);
	public Color healFlashColour = new Color(0.0f, 1.0f, 0.3f, 1.0f);
	
	protected float damageFlashTimer;
	
	CharacterCurrentData mHealthProvider;
	
    protected Material m_overlayMaterial;
    [SerializeField]
    protected Material m_defaultMaterial;
    [SerializeField]
    protected Material m_defaultHPMaterial;
    [SerializeField]
    protected GameObject m_limbsRoot;
    [SerializeField]
    protected Shader m_overlayShader;
    
	[SerializeField]
	protected Shader m_hpOverlayShader;
	
	[SerializeField]
	GameObject m_enemyHealthBarBG;
	[SerializeField]
	GameObject m_defaultHealthBarBG;
	
	public GameObject LimbsRoot
	{
		get { return m_limbsRoot; }
	}

	Material m_hpOverlayMaterial;

    protected Renderer[] m_renderers;
    protected Renderer[] m_hpRenderers;

    protected CombatEntity m_combatEntity;

	public string animationBaseName = "Generic";
	/// <summary>
	/// Degrees in the range 0 to 360; 180 matches the S bucket in GetCompassDirection.
	/// </summary>
	protected float dirAngle = 180.0f;
	
	protected string skeletonName = string.Empty;
	
	GameObject m_popNumberDummy;
	
	/// <summary>
	/// Indexed by the ShadowStatus value, so the enum order and this array must stay in step.
	/// </summary>
	protected static string[] shadowStrings = new string[] {"Shadow_00", "Shadow_01", "Shadow_02", "Shadow_03", "Shadow_04"}; 
	
	public virtual bool IsDisguised()
	{
		return false;
	}
	
	/// <summary>
	/// Throws if the prefab has no "Shadow" child with an exSprite, because shadowSprite is then
	/// null.
	/// </summary>
	public bool ShowShadow
	{
		get
		{
			return shadowSprite.enabled;
		}
		set
		{
			shadowSprite.enabled = value;
		}
	}
	
	public virtual void Awake() 
	{
		// Automatic health bar updates are on by default; subclasses that drive the bar themselves
		// must set this again after base.Awake.
		ManualHealthBarUpdate = false;
		
		shadowTransform = transform.Find("Shadow");
		if(shadowTransform != null)
		{
			shadowSprite = shadowTransform.gameObject.GetComponent<exSprite>();
			shadowAni = shadowTransform.gameObject.GetComponent<exSpriteAnimation>();
		}
		
		if (healthPanel != null)
		{
			Transform healthBarFillTransform = healthPanel.transform.Find("HealthBarFill"); 
			if (healthBarFillTransform != null)
			{
				healthBarFill = healthBarFillTransform.GetComponent<exSprite>();
				
				if (healthBarFill != null && App.Instance != null)
				{
					SetHealthBarColor(App.Instance.ArtDB.Colours.CharacterFullHealth);
				}
			}
		}
		
        m_combatEntity = gameObject.GetComponent<CombatEntity>();
        if (m_limbsRoot != null)
        {
            //If no sub meshes, assume the limbsRoot is the mesh and use itself
            if (m_limbsRoot == gameObject)
            {
                // Uses the root's own renderer when the limbs root is this same object.
                m_renderers = new Renderer[] { m_limbsRoot.renderer };
            }
            else
            {
                m_renderers = m_limbsRoot.GetComponentsInChildren<Renderer>();
            }

            if (healthPanel != null)
            {
                // NOTE - This is a deliberate hack. We want to cache the available healthbar materials so that we can apply/remove overlays
                // correctly. The healthbar will be disabled when spawned in the scene, so we have to enable it to get its renderers.
                bool startActive = healthPanel.activeSelf;

                // Renderers on inactive objects are not returned, so the panel is switched on for
                // the search and then put back as it was.
                healthPanel.SetActive(true);
                m_hpRenderers = healthPanel.GetComponentsInChildren<Renderer>();
                healthPanel.SetActive(startActive);
            }
        }

        // GameSessionOptions is checked for null here, but App.Instance itself is not, unlike the
        // check earlier in this method.
        if (App.Instance.GameSessionOptions != null &&
            !App.Instance.GameSessionOptions.EffectsActive)
        {
            HideHealthBar();
        }
	}
	
	public virtual void Initialise(bool forCombat)
	{
        // Only enemies get the enemy background, and non-player units start with the bar hidden.
        // Both background objects must be assigned whenever the default one is.
        if (forCombat && m_combatEntity != null)
        {
            if (!m_combatEntity.IsPlayerControllable)
            {
                if (m_combatEntity.Alliance == CombatAlliance.Enemy &&
                    m_defaultHealthBarBG != null)
                {
                    m_defaultHealthBarBG.SetActive(false);
                    m_enemyHealthBarBG.SetActive(true);
                }

                HideHealthBar();
            }
            else if (m_combatEntity.Alliance != CombatAlliance.Enemy &&
                     m_defaultHealthBarBG != null)
            {
                m_enemyHealthBarBG.SetActive(false);
                m_defaultHealthBarBG.SetActive(true);
            }
        }
	}
	
	public virtual void SetCustomisation(BodyPart part, string newStr)
	{
	}
	
	public virtual void SetCustomisation(CharacterCustomisationInstance customisation)
	{
	}
	
	public virtual void SetPrimaryCustomisation(EquipmentItem item)
	{
	}
	
	public virtual void SetSecondaryCustomisation(EquipmentItem item)
	{
	}
	
	/// <summary>
	/// Materials come from the CombatController, so avatars with the same colour can share one
	/// material.
	/// </summary>
	protected virtual Material GetOverlayMaterial(Color color)
	{
        return CombatController.GetInstance().GetOverlayMaterial(m_defaultMaterial, color);
	}

    protected virtual Material GetHPOverlayMaterial()
    {
        return CombatController.GetInstance().UnitHPOverlayMaterial;
    }
    
    /// <summary>
    /// Picks the see-through colour in priority order: player, then ally, then destroyable object,
    /// then anything else. Run this before any overlay trigger fires, or the renderers get a null
    /// material.
    /// </summary>
    public void SetupCanopyMaterial()
    {
        if (m_overlayShader == null || m_defaultMaterial == null)
        {
            return;
        }

        CombatEntity entity = GetComponent<CombatEntity>();
        if (entity == null)
        {
            return;
        }

        m_hpOverlayMaterial = GetHPOverlayMaterial();

        Color color;

        if (entity.IsPlayerControllable)
        {
            color = App.Instance.GameDB.Combat.CanopyPlayerColour;
        }
        else if (entity.IsPlayerAlly)
        {
            color = App.Instance.GameDB.Combat.CanopyFriendlyColour;
        }
        else if (entity.EntityType == CombatEntityType.DestroyableObject)
        {
            color = App.Instance.GameDB.Combat.CanopyObjectsColour;
        }
        else //Enemy and other
        {
            color = App.Instance.GameDB.Combat.CanopyEnemyColour;
        }

        m_overlayMaterial = GetOverlayMaterial(color);
    }

    protected virtual void  OnDestroy()
    {
        m_combatEntity = null;
    }
	
	/// <summary>
	/// Counts how many overlay triggers currently overlap, so one that ends while another still
	/// covers the character does not bring back the normal material.
	/// </summary>
	int overlays;
    public void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.CompareTag("Overlay"))
        {
            // The overlay is applied only when going from 0 to 1 overlays, and only on layer 20.
            // Exit has no layer check, so the defaults are put back whatever the layer.
            if ((++overlays) == 1 && gameObject.layer == 20 && m_limbsRoot != null && m_defaultMaterial != null)
            {
                //Set it on every canopy mesh
                for (int idx = 0; idx < m_renderers.Length; ++idx)
                {
                    m_renderers[idx].sharedMaterial = m_overlayMaterial;
                }

                // m_hpRenderers is only filled when healthPanel was assigned in Awake; without it
                // this loop throws.
                for (int idx = 0; idx < m_hpRenderers.Length; ++idx)
                {
                    m_hpRenderers[idx].sharedMaterial = m_hpOverlayMaterial;
                }
            }
        }
    }

    public void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.CompareTag("Overlay"))
        {
            if ((--overlays) == 0 && m_limbsRoot != null && m_defaultMaterial != null)
            {
                //Set it on every canopy mesh
                for (int idx = 0; idx < m_renderers.Length; ++idx)
                {
                    m_renderers[idx].sharedMaterial = m_defaultMaterial;
                }

                for (int idx = 0; idx < m_hpRenderers.Length; ++idx)
                {
                    m_hpRenderers[idx].sharedMaterial = m_defaultHPMaterial;
                }
            }
        }
    }
	
	public void SetHealthBarColor(Color color)
	{
		this.healthBarFill.color = color;
	}
	
	public virtual void SetSkeletonName(string name)
	{
		skeletonName = name;
	}
	
	public string GetSkeletonName()
	{
		return skeletonName;
	}

	public virtual Transform GetBodyPart(BodyPart bodyPart)
	{
		return gameObject.transform;
	}
	
	public Vector3 GetShadowPosition()
	{
		if(shadowTransform != null)
		{
			// Moves 30 units along -z from the shadow.
			return new Vector3(shadowTransform.position.x, shadowTransform.position.y, shadowTransform.position.z - 30);
		}
		
		return transform.position;
	}
	
	public void SetShadowStatus(ShadowStatus status)
	{
		if(shadowAni != null)
		{
			shadowStatus = status;
			shadowAni.Play(shadowStrings[(int)status]);
			
			// so we only play it once           
			if(status == ShadowStatus.SELECTED || status == ShadowStatus.VILLAGER_SELECTED)
			{
				if(shadowAni.animation != null)
				{
					shadowAni.animation.Play();
				}
			}
		}
	}
	
	public OscarDirection GetDirection()
	{
		return dir;
	}
	
	public Vector3 GetDirectionVector()
	{
		Vector3 forward = new Vector3(0, 0, 1);
		// Each OscarDirection step is 45 degrees of yaw around world up, so value 2 gives (1,0,0).
		Quaternion q = Quaternion.AngleAxis(((int)dir) * 45.0f, Vector3.up);
		return q * forward;
	}
	
	public void OverrideDirection(OscarDirection _dir)
	{
		dir = _dir;
		// Keeps dirAngle in step with dir, since the IsFacing checks read the angle rather than
		// the enum.
		dirAngle = (int)_dir * 45;
	}
	
	/// <summary>
	/// Gets the angle between two points in local space
	/// </summary>
	/// <returns>The degrees between the angles [0-360].</returns>
	/// <param name="fromPos">From position.</param>
	/// <param name="toPos">To position.</param>
	public static float GetAngleTo(Vector3 fromPos, Vector3 toPos)
	{
		// this is all expecting an isometric view
		Vector2 normalisedDiff = new Vector2(toPos.x, toPos.z) - new Vector2(fromPos.x, fromPos.z);
		normalisedDiff.Normalize();
		
		float newAngle = 0.0f;
			
		// parametric variables generated from solving the system of equations (vector forward = new Vector3(0, 0, 1);)
		float parameterTheta = Mathf.Acos(normalisedDiff.x);
		
		// Calculate angle based on parameters we've generated
		float degree = 57.29578f * parameterTheta; // 180/pi
		// Acos gives 0 to 180 degrees only, so the sign of the z difference chooses the half. For
		// example (1,0) gives 90, (0,1) gives 0 and (0,-1) gives 180.
		if(normalisedDiff.y < 0.0f)
		{
			newAngle = 90.0f + degree;
		}
		else
		{
			newAngle = 90.0f - degree;
			
			if(newAngle < 0.0f)
			{
				newAngle += 360.0f;
			}
		}
			
		return newAngle;
	}
	
	private float GetAngleDiff(float a1, float a2)
	{
		float diff = Mathf.Abs( a1 - a2 ) % 360.0f;
		if (diff > 180.0f)
			diff = 360.0f - diff;
		return diff;
	}
	
	public bool IsLookingTowards(Vector3 pos, float fovAngle)
	{
		float diff = BaseCharacterController.GetAngleTo(transform.position, pos);
		
		// Shortest angular distance, in the range 0 to 180, between the facing and the target
		// bearing.
		float angle = GetAngleDiff (dirAngle, diff);
		
		return ( angle <= fovAngle );
	}
	
	/// <summary>
	/// Rotates the facing of the character towards the given compass direction
	/// </summary>
	/// <returns><c>true</c>, if the direction changed.</returns>
	/// <param name="dir">Direction to look towards.</param>
	public bool LookTowards(OscarDirection dir)
	{
		Vector3 toPos = transform.position;
		// Only N, S, E and W move the target. Any other value leaves the target at the character's
		// own position, and normalising a zero vector then gives angle 90.
		switch( dir )
		{
		case OscarDirection.N : toPos = transform.position + new Vector3( 0, 0, 1 ); break;
		case OscarDirection.S : toPos = transform.position + new Vector3( 0, 0, -1 ); break;
		case OscarDirection.E : toPos = transform.position + new Vector3( 1, 0, 0 ); break;
		case OscarDirection.W : toPos = transform.position + new Vector3( -1, 0, 0 ); break;
		}
			
		return LookAt( toPos );
	}
	
	public bool LookAt(Vector3 to)
	{	
		dirAngle = BaseCharacterController.GetAngleTo( transform.position, to );
		
		OscarDirection newDir = GetCompassDirection(dirAngle);
		
		if(newDir != dir)
		{
			dir = newDir;
			return true;
		}	
		
		return false;
	}
	
	public bool LookAway(Vector3 from)
	{
		dirAngle = BaseCharacterController.GetAngleTo( from, transform.position );
		
		OscarDirection newDir = GetCompassDirection(dirAngle);
		
		if(newDir != dir)
		{
			dir = newDir;
			return true;
		}	
		
		return false;
	}
	
	/// <summary>
	/// Flops the direction between Y (out of page) and N/S towards vDirection in TREE SPACE i.e negate out y,
	/// </summary>
	/// <returns><c>true</c>, if the direction ends up different from before <c>false</c> otherwise.</returns>
	/// <param name="vDirection">direction in TREE SPACE</param>
	public bool LookInDirection_TreeSpace(Vector3 vDirection)
	{
		OscarDirection oldDir = dir;
		//             ->
		// |            \   1 / z -axis shallow region
		// |             \-------
		// |     \  2   / \  0 
		// |      \    /   \   \   <-- point (x, 0/z, y)   (0 = char pos)
		// |       \  /     \
		// |        \/       \
		// |--------------------->
		// |		  \     3 / z -axis shallow region
		// |          \ 4  / \  6
		// |           \  /   \
		// |            \/     \
		// V
		if (vDirection.z <= -0.70710677f || vDirection.z > 0.70710677f)	// cos(pi/4), the negative bound included to make up for fp error (if not, characters get stuck in region 3 or 1a and never bounce out)
		{
			LookNorthOrSouth_TreeSpace(vDirection.z);
		}
		else
		{
			// In the shallow band the facing is worked out from x and the tree-space y, using the
			// same formula as GetAngleTo.
			vDirection.z = 0;
			// disregard y component to simplify maths
            Vector3 normalisedDiff = Vector3.Normalize(vDirection);
			
			// Work out theta from angle on the x axis - note that some unity axes are negated
			// (0/360) = right, (90) = down, (180) = left, (270) = up
			float degree = 57.29578f * Mathf.Acos(normalisedDiff.x); // 180/pi
			dirAngle = 0.0f;
			if (normalisedDiff.y < 0.0f)
			{
				dirAngle = 90.0f + degree;
			}
			else
			{
				dirAngle = 90.0f - degree;
				if (dirAngle < 0.0f)
				{
					dirAngle += 360.0f;
				}
			}
			
			dir = GetCompassDirection(dirAngle);		
		}
		
		bool changed = dir != oldDir;
		return changed;
	}
	
	/// <summary>
	/// Makes the direction N or S depending on strictly sign of angle diff
	/// assumes that "N" is the direction out of bottom right screen corner.
	/// </summary>
	/// <param name="fZ">angle difference component.</param>
	void LookNorthOrSouth_TreeSpace(float fZ)
	{
		if (fZ < 0)
		{
			dir = OscarDirection.S;
			dirAngle = 180;
		}
		else
		{
			dir = OscarDirection.N;
			dirAngle = 0;
		}
	}
	
	OscarDirection GetCompassDirection(float fAngle)
	{
		// Rounds to the nearest 45-degree bucket and wraps with & 7. For example 350 gives
		// (372.5/45)=8, and 8 & 7 = 0. 200 gives 4.
		int cDirection = (int)((fAngle + 22.5f) * (1.0f / 45.0f)) & 7;
		
		// not sure why unity is treating down as 0 and going 
		// counter-clockwise as it leads to some strange logic above when playing directional animations 
		// i would have expected this to be the exact opposite
		
		return (OscarDirection)cDirection;
	}
	
	public bool IsFacingDiagonally()
	{
		return
			dir == OscarDirection.NE ||
			dir == OscarDirection.NW ||
			dir == OscarDirection.SE ||
			dir == OscarDirection.SW;
	}
	
	// more intuitive functions using angles instead of 8 dirs - we were always entangling logic at a higher level to go into 45 degree buckets to determin this anyway
	// so i've moved it down here
	public bool IsFacingRight()
	{
		return (dirAngle > 67.5f && dirAngle < 112.5f);
	}
	public bool IsFacingLeft()
	{
		return (dirAngle > 247.5f && dirAngle < 292.5f);		
	}
	/// <summary>
	/// Up covers the 225-degree arc from 247.5 through 0 to 112.5, so both the left and right
	/// sectors count as up too. Down is the rest.
	/// </summary>
	public bool IsFacingUp()
	{
		return (dirAngle >= 247.5f || dirAngle <= 112.5f);		
	}
	public bool IsFacingDown()
	{
		return !IsFacingUp();		
	}
	
    /// <summary>
    /// Checks E and W first, so the arcs that overlap go to them. Wide mode uses narrow 45-degree E
    /// and W sectors; the other mode uses 90-degree ones.
    /// </summary>
    protected OscarCardinal GetCardinalDirection(bool wideAngle = false)
    {
        if (wideAngle)
        {
            if (dirAngle > 67.5f && dirAngle < 112.5f)
            {
                return OscarCardinal.E;
            }
            if (dirAngle > 247.5f && dirAngle < 292.5f)
            {
                return OscarCardinal.W;
            }
            if (dirAngle >= 247.5f || dirAngle <= 112.5f)
            {
                return OscarCardinal.N;
            }
            else
            {
                return OscarCardinal.S;
            }
        }
        else
        {
            if (dirAngle > 45.0f && dirAngle < 135.0f)
            {
                return OscarCardinal.E;
            }
            if (dirAngle > 225.0f && dirAngle < 315.0f)
            {
                return OscarCardinal.W;
            }
            if (dirAngle >= 270.0f || dirAngle <= 90.0f)
            {
                return OscarCardinal.N;
            }
            else
            {
                return OscarCardinal.S;
            }
        }
    }

    public virtual void FadeOut(float fadeLevel, bool fadeShadow = true)
    {
		if(fadeShadow && shadowSprite != null)
		{
			// Only alpha changes; the shadow's RGB is kept.
			shadowSprite.color = new Color (shadowSprite.color.r, shadowSprite.color.g, shadowSprite.color.b, fadeLevel);
		}
    }

    public virtual void ShowBodyPart(BodyPart bodyPart, bool show)
    {
    }
    
    public abstract void SetTint(Color color);
    public abstract void ClearTint();
	
	public virtual float GetAnimationDuration(string animation)
	{
		return 0.0f;
	}
	
	public void StartHealthChangeEffect(int change, bool damage, bool critical)
    {
        if (!App.Instance.GameSessionOptions.EffectsActive)
            return;

        // The tint set here is cleared by Update after damageFlashTime seconds. A new hit restarts
        // the timer.
        damageFlashTimer = damageFlashTime;
		
		// set tint, therefore the avatar handles resetting it and the next update also changing it if we are getting healed (clobbers damage colour otherwise!)
		if (damage)
		{
			SetTint(damageFlashColour);
			ShowHealthBar(showHealthWhenHurtFor);
		}
		else
		{
			SetTint(healFlashColour);
		}
        
        SpawnPopNumberParticles(change, damage, critical, false);
    }

    public void ShowTreeHealthEffect(int value)
    {
        if (!App.Instance.GameSessionOptions.EffectsActive)
            return;

        damageFlashTimer = damageFlashTime;

        SetTint(healFlashColour);

        GameObject popFX = FxManager.Instance.CreateCollectPopFx(CollectFxType.CharacterFeed, value);
        popFX.transform.position = transform.position - Vector3.up * 50.0f + -Vector3.forward * 100.0f;
    }

    public void SpawnPopNumberParticles(int change, bool damage, bool critical, bool isXP)
    {
        if (!App.Instance.GameSessionOptions.EffectsActive)
            return;

        GameObject popNumberDummy = CombatController.GetInstance().GetAvailablePopNumberObject();
        if (popNumberDummy != null)
        {
            GameObject particleUI = new GameObject("dummy");
            
            // GetInstance was already dereferenced on the line above, so this is only false if the
            // method returns null.
            bool inCombat = CombatController.GetInstance() != null;
            
            float spawnOffsetX = inCombat? 20.0f : 0.0f;
            
            // In combat the number is raised 100 units, pulled 50 toward the camera, spread up to
            // ±20 on x, and tilted 90 degrees on x.
            particleUI.transform.position = transform.position + new Vector3(FGRandom.GetRandomFloat(-spawnOffsetX, spawnOffsetX), (inCombat)? 100.0f : 0.0f, (inCombat)? -50.0f : 0.0f);
            particleUI.transform.localRotation = Quaternion.Euler(new Vector3((inCombat)? 90.0f : 0.0f, 0.0f, 0.0f));
            particleUI.transform.parent = popNumberDummy.transform.parent;
            
            popNumberDummy.layer = gameObject.layer;
            
            HealthChangeEffect healthEffect = popNumberDummy.GetComponent<HealthChangeEffect>();
            // The pooled object is moved under a fresh holder object that carries the spawn
            // position, then zeroed locally so it sits exactly there.
            healthEffect.transform.parent = particleUI.transform;
            popNumberDummy.transform.localPosition = Vector3.zero;
            popNumberDummy.transform.localRotation = Quaternion.identity;
            // Damage is passed as negative. Needs a CombatEntity on this object.
            healthEffect.Init(damage ? -change : change, inCombat, critical, isXP, gameObject.GetComponent<CombatEntity>().Alliance == CombatAlliance.Ally);
            
            if(!inCombat)
            {
                MonoSingleton<SFXPlayer>.Instance.PlaySFX("QuietPop3D", gameObject.transform.position);
            }
        }
    }
	
    public virtual void Update()
    {
		if(damageFlashTimer > 0.0f)
		{
			// when its back, clear tint so next update can change colour if needed
			damageFlashTimer -= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			if(damageFlashTimer <= 0.0f)
			{
				ClearTint();
			}
		}
		
		if (App.Instance.GameSessionOptions != null &&
			App.Instance.GameSessionOptions.EffectsActive)
        {
        	UpdateHealthBar();	
        }		
    }
	
	public void SetHealthProvider(CharacterCurrentData charData)
	{
		mHealthProvider = charData;
	}
	
	public void ShowHealthBar()
	{
		allowAlwaysShowHealthBarWhenCritical = true;
		ShowHealthBar(0);
	}
	
	public void ShowHealthBar(float time)
	{
		allowAlwaysShowHealthBarWhenCritical = true;
		ShowHealthBar(true, time);
	}
	
	public void ShowHealthBar(bool show, bool allowShowIfHealthCritical)
	{
		allowAlwaysShowHealthBarWhenCritical = allowShowIfHealthCritical;
		ShowHealthBar(show, 0);
	}
	
	public void HideHealthBar()
	{
		allowAlwaysShowHealthBarWhenCritical = true;
		HideHealthBar(0);
	}
	
	public void HideHealthBar(float time)
	{
		allowAlwaysShowHealthBarWhenCritical = true;
		ShowHealthBar(false, time);
	}
	
	public bool HideHealthBarWhenDead { get; set; }
	
	public bool ManualHealthBarUpdate { get; set; }
	
	bool mDisplayHealthBarAfterDelay;
	float mDelay;
	float mDelayStartTime;
	
	public void ShowHealthBar(bool show, float time = 0)
	{
		if (healthPanel == null)
        {
            return;
        }
		
		healthPanel.gameObject.SetActive (show);
		
		// A positive time starts a timer. When it runs out, UpdateHealthBar sets the panel to the
		// opposite of show, but only for non-player units.
		if (time > 0.0f)
		{
			mDisplayHealthBarAfterDelay = !show;
			mDelayStartTime = Time.time;
			mDelay = time;
		}
	}
    
	public void UpdateHealthBar(float value)
	{
		healthBarFill.scale = new Vector2 (value, 1);
	}
	
	public void UpdateHealthBar()
	{
		// the first two clauses just protect from edge cases, this is expected to be running every frame
		// if we want to turn the healthbar on/off and not hide it then we should use manual control
		
		if (!ManualHealthBarUpdate && mHealthProvider != null && healthBarFill != null && healthPanel != null)
		{
			float normalisedHealth = mHealthProvider.NormalisedHealth;
			
			// update the health image if we have one
			healthBarFill.scale = new Vector2(normalisedHealth, 1);
			
			// if we're dead, we *should* definitely hide the healthbar
			if (normalisedHealth <= 0 && HideHealthBarWhenDead)
			{
				// Needs m_combatEntity; dead player-controlled units keep their bar.
				if (!m_combatEntity.IsPlayerControllable)
				{
					HideHealthBar();
				}
			}
			// if we're showing it for a specified amount of time, count time down and then hide it
			else if (mDelayStartTime != 0.0f)
			{
				if ((Time.time - mDelayStartTime) > mDelay)
				{
					if (!m_combatEntity.IsPlayerControllable)
					{
						healthPanel.gameObject.SetActive(mDisplayHealthBarAfterDelay);
					}
					// Clearing the start time to zero is what ends the timer, which is why the
					// else-if checks it against zero.
					mDelayStartTime = mDelay = 0.0f;
				}
			}
			// if this thing is unset we turn the healthbar on when it is critical (default)
			else if (allowAlwaysShowHealthBarWhenCritical && normalisedHealth < alwaysShowHealthUnder)
			{
				ShowHealthBar();
			}
		}
	}
	
	AnimationClip FindBestClassAnimation(string animName)
	{
		AnimationClip clip = FindBestDirectionalAnimation(animName, animationBaseName);
		if(clip == null)
		{
			// Falls back to the "Generic" set of clips when this class has no matching clip.
			if(animationBaseName != "Generic")
			{
				clip = FindBestDirectionalAnimation(animName, "Generic");
			}
		}
		return clip;
	}
	
	protected void PlayUnityAnimation(string animName, float speed)
	{
		AnimationClip clip = FindBestClassAnimation(animName);
		if (clip != null)
		{
			string playedAnim = clip.name;
			animation.Play( playedAnim );
			playingAnimBaseName = animName;
			playingAnimFullName = playedAnim;
			AnimationState axis = animation[playedAnim];
			axis.speed = speed;
		}
	}
	
	protected float GetUnityAnimationDuration(string animName)
	{
		AnimationClip clip = FindBestClassAnimation(animName);
		if (clip != null)
		{   
			AnimationState state = animation[clip.name];
			return state.length;
		}
		return 0.0f;
	}

	protected AnimationClip GetAnimationClip(string animName, string animBase, int dir)
	{
		// Clip names follow the pattern Anim_Base_Dir, such as Walk_Generic_6.
		return animation.GetClip(string.Format("{0}_{1}_{2}", animName, animBase, dir));
	}

	/// <summary>
	/// Tries the exact diagonal first, then a side clip (6 is left, 2 is right), then up or down (0
	/// or 4), falling back to the other one if missing.
	/// </summary>
	protected AnimationClip FindBestDirectionalAnimation(string animName, string animBase)
	{
		AnimationClip clip = null;
		if (IsFacingDiagonally())
		{
			clip = GetAnimationClip(animName, animBase, (int)dir);
		}
		if (clip == null)
		{
			AnimationClip clipA = GetAnimationClip(animName, animBase, 6), clipB = GetAnimationClip(animName, animBase, 2);
			
			if (IsFacingLeft())
			{
				// Facing left uses clip 6 if present, otherwise the right-facing clip 2.
				if (clipA != null)
					clip = clipA;
				else if (clipB != null)
					clip = clipB;
			}
			else if (IsFacingRight())
			{
				clip = clipB;
			}
		}
		if (clip == null)
		{
			AnimationClip clipA = GetAnimationClip(animName, animBase, 0), clipB = GetAnimationClip(animName, animBase, 4);
			
			if (IsFacingUp())
			{
				clip = clipA ?? clipB;
			}
			else
			{
				clip = clipB ?? clipA;
			}
		}
		return clip;
	}

	protected void PauseUnityAnimation(bool pause)
	{
		if (animation.isPlaying)
		{
			// Speed 1 on resume, so a speed set by PlayUnityAnimation is not restored.
			animation[playingAnimFullName].speed = pause ? 0.0f : 1.0f;
		}
	}
	
	public abstract void PlayAnimation(string animation, float speed);
	public abstract void PlayAnimation(string animation);
    public abstract void PauseAnimation(bool pause);
    public abstract void PlayAnimationWithCheck(string animation);
    public abstract bool HasAnimationFinished();
	public abstract void StopAnimation();
	public abstract bool IsPlaying(string animation);
	public abstract bool HasAnimation(string animation);
}
