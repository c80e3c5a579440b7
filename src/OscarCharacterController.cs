/*
 * Drives a layered sprite character whose body parts are separate child bones, each with its own
 * exSpriteAnimation and exSprite. SetupSkeleton, called from Initialise, must run first to find
 * the bones and fill the per-part arrays indexed by BodyPart. Customisation calls then store a
 * variant string per part, and PlaySpriteAnimation asks CombatSkeletonDB for a clip name for each
 * part, direction and variant, copying clips on demand from a reference controller's parts. Parts
 * with no variant are disabled, and west-facing animations can fall back to mirrored east ones.
 * Tint, fade and a random leaf or wood disguise all act on the same part arrays.
 */
#define ASSERTS_ON
using System;
using System.Linq;
using UnityEngine;

public class OscarCharacterController : BaseCharacterController
{
	private Transform m_limbs;
	private Transform m_body;
	private Transform m_clothes;
	private Transform m_pouch;
	private Transform m_armour;
	private Transform m_face;
	private Transform m_hair;
	private Transform m_weapon;
	private Transform m_shield;

    /// <summary>
    /// Animation on the optional Disguise child of the limbs bone; it stays null when the skeleton
    /// has none.
    /// </summary>
    private exSpriteAnimation disguise;

    protected DisguiseType currentDisguise;


	public override bool IsDisguised()
	{
		return currentDisguise != DisguiseType.NONE;
	}

	/// <summary>
	/// Variant name chosen for each body part, indexed by BodyPart; a null or empty entry makes
	/// DisableUnusedLimbs switch that part off.
	/// </summary>
	private string[] customStrings = new string[(int)BodyPart.END];
	private Color customSkinTint = Color.white;

	/// <summary>
	/// Variants restored by ResetCustomisations, in the same order as bodyPartStrings; the empty
	/// entries leave those parts disabled.
	/// </summary>
	private static string[] bodyPartDefaults = { string.Empty, string.Empty, "Generic", "Generic", "Generic", "Generic", "Generic", string.Empty, string.Empty };

	/// <summary>
	/// Sprite-sheet prefix for each part. Both weapon slots and the armour slot share the Weapon
	/// prefix, while bodyBoneStrings gives the child transform names searched in SetupSkeleton.
	/// </summary>
	private static string[] bodyPartStrings = { "Weapon", "Weapon", "Limbs", "Hair", "Face", "Clothes", "Body", "Weapon", "Armour" };
	private static string[] bodyBoneStrings = { "Weapon", "Shield", "Limbs", "Hair", "Face", "Clothes", "Body", "Pouch", "Armour" };

	/// <summary>
	/// Disguise clip names; disguiseMin and disguiseMax give the index range passed to
	/// FGRandom.GetRandomInt for each DisguiseType value.
	/// </summary>
	private static string[] disguiseStrings = { "hideleaves1", "hideleaves2", "hideleaves3", "hidewood1", "hidewood2", "hidewood3" };

	private static int[] disguiseMin = { 0, 0, 3 };
	private static int[] disguiseMax = { 0, 2, 5 };

	/// <summary>
	/// Per-part components filled by AssignBodyPart; the weapon slots stay null when their bone is
	/// not found.
	/// </summary>
	private exSpriteAnimation[] animParts = new exSpriteAnimation[(int)BodyPart.END];

	private exSprite[] spriteParts = new exSprite[(int)BodyPart.END];

	/// <summary>
	/// Cached prefix_variant_ strings, so Limbs with variant Generic gives Limbs_Generic_; every
	/// setter here updates them together with customStrings.
	/// </summary>
	private string[] m_bodyPartStrings = new string[(int)BodyPart.END];

	/// <summary>
	/// Set by Start; PlayAnimation drives sprite parts only while this is still false.
	/// </summary>
	private bool m_started = false;
	/// <summary>
	/// Controller whose sprite parts hold the source clips. It is this instance by default, or the
	/// skeleton database's prefab controller once SetSkeletonName runs while an App instance
	/// exists.
	/// </summary>
	private OscarCharacterController m_refController;

	private string m_animationToPlay;

	public override void Awake()
	{
		base.Awake();

		m_refController = this;
	}

	protected override void OnDestroy()
	{
		m_refController = null;
		base.OnDestroy();
	}

	public override void Initialise( bool forCombat )
	{
		base.Initialise(forCombat);

		// The skeleton must be set up first, because ApplySkinTint reads the limbs, body and face
		// sprites it assigns.
		SetupSkeleton();
		ApplySkinTint ();

		if ( forCombat )
		{
			SetupCanopyMaterial();
		}
		else
		{
			// Outside combat the Rigidbody component is removed from this object.
			if (rigidbody != null)
				GameObject.Destroy(rigidbody);
		}


	}

	public void Start()
	{
		m_started = true;

		if ( m_animationToPlay != null )
		{
			PlayAnimation( m_animationToPlay );
		}
	}
	
	/// <summary>
	/// Caches both components of a bone in the slot for ePart; either one can be null if the bone
	/// lacks it.
	/// </summary>
	private void AssignBodyPart(Transform part, BodyPart ePart) 
	{
		animParts[(int)ePart] = part.GetComponent<exSpriteAnimation>();
		spriteParts[(int)ePart] = part.GetComponent<exSprite>();
	}

	public exSpriteAnimation GetSpriteAnimationPart(BodyPart ePart)
	{
		return animParts[(int)ePart];
	}

	public override void SetSkeletonName(string name)
	{
		base.SetSkeletonName(name);

		if(MonoSingleton<App>.Instance != null)
		{
			CombatSkeletonData skelData = CombatSkeletonDB.Instance.GetSkeletonData(this.skeletonName);
			// TryPlayAni then looks up clips on the database prefab's controller rather than on
			// this instance.
			m_refController = skelData.skeletonAnim.GetComponent<OscarCharacterController>();
		}
	}

	public override Transform GetBodyPart(BodyPart bodyPart)
	{
		switch (bodyPart) {
			case BodyPart.Armour:
				return m_armour;
			case BodyPart.Body:
				return m_body;
			case BodyPart.Clothes:
				return m_clothes;
			case BodyPart.Face:
				return m_face;
			case BodyPart.Hair:
				return m_hair;
			case BodyPart.Limbs:
				return m_limbs;
			case BodyPart.Pouch:
				return m_pouch;
			case BodyPart.PrimaryWeapon:
				return m_weapon;
			case BodyPart.SecondaryWeapon:
				return m_shield;
		}

		return base.GetBodyPart (bodyPart);
	}

	/// <summary>
	/// Walks a fixed hierarchy: Limbs under this transform; Body under Limbs; Clothes, Pouch, Face
	/// and Arm under Body; Armour under Clothes; Hair under Face. Every non-weapon bone must exist,
	/// because the code calls into each one it finds.
	/// </summary>
	public void SetupSkeleton()
	{
		// body
		m_limbs = transform.Find(bodyBoneStrings[(int)BodyPart.Limbs]);
		AssignBodyPart(m_limbs, BodyPart.Limbs);


        // The disguise sprite stays hidden until ActivateDisguise runs.
        Transform disguisePart = m_limbs.transform.Find("Disguise");
        if (disguisePart != null)
        {
            disguise = disguisePart.GetComponent<exSpriteAnimation>();
            disguise.gameObject.SetActive(false);
        }


		m_body = m_limbs.Find(bodyBoneStrings[(int)BodyPart.Body]);
		AssignBodyPart(m_body, BodyPart.Body);

		m_clothes = m_body.Find(bodyBoneStrings[(int)BodyPart.Clothes]);
		AssignBodyPart(m_clothes, BodyPart.Clothes);

		m_pouch = m_body.Find(bodyBoneStrings[(int)BodyPart.Pouch]);
		AssignBodyPart(m_pouch, BodyPart.Pouch);

		m_armour = m_clothes.Find(bodyBoneStrings[(int)BodyPart.Armour]);
		AssignBodyPart(m_armour, BodyPart.Armour);

		m_face = m_body.Find(bodyBoneStrings[(int)BodyPart.Face]);
		AssignBodyPart(m_face, BodyPart.Face);

		m_hair = m_face.Find(bodyBoneStrings[(int)BodyPart.Hair]);
		AssignBodyPart(m_hair, BodyPart.Hair);

		// Arm must exist under Body; only the weapon bones under it are optional.
		Transform arm = m_body.Find("Arm");
		
		// primary weapon
		m_weapon = arm.Find(bodyBoneStrings[(int)BodyPart.PrimaryWeapon]);
		
		if(m_weapon != null)
		{
			AssignBodyPart(m_weapon, BodyPart.PrimaryWeapon);
		}

		// bothWeaponsOnSameArm decides whether the Shield bone sits under Arm or under a separate
		// ShieldArm bone under Body.
		if (bothWeaponsOnSameArm)
		{
			// secondary weapon
			m_shield = arm.Find(bodyBoneStrings[(int)BodyPart.SecondaryWeapon]);
			
			if(m_shield != null)
			{
				AssignBodyPart(m_shield, BodyPart.SecondaryWeapon);
			}
		}
		else
		{
			// secondary weapon
			Transform ShieldArm = m_body.Find("ShieldArm");
			if(ShieldArm != null)
			{
				m_shield = ShieldArm.Find(bodyBoneStrings[(int)BodyPart.SecondaryWeapon]);
				
				if(m_shield != null)
				{
					AssignBodyPart(m_shield, BodyPart.SecondaryWeapon);
				}
			}
		}

		// Enables or disables each part according to the variants set so far.
		DisableUnusedLimbs();
	}


    public void ActivateDisguise(DisguiseType type)
    {
        disguise.gameObject.SetActive(true);
        currentDisguise = type;

        // A type with index 2 draws from the range 3 to 5, which covers the hidewood clips.
        int index = FGRandom.GetRandomInt(disguiseMin[(int)type], disguiseMax[(int)type]);

        string animation = disguiseStrings[index];

        disguise.Play(animation);

    }

    /// <summary>
    /// Acts only while disguised. It spawns an effect chosen by disguise kind (LEAVES or any
    /// other), then stops and hides the disguise and resets the state.
    /// </summary>
    public void DeactivateDisguise()
    {
        if (currentDisguise != DisguiseType.NONE)
        {
            string particleType = string.Empty;

            if (currentDisguise == DisguiseType.LEAVES)
                particleType = "MiracleEffect_0";
            else
                particleType = "MiracleEffect_1";

            m_combatEntity.CreateParticleOnCharacterAttach(particleType);

            disguise.Stop();
            disguise.gameObject.SetActive(false);
            currentDisguise = DisguiseType.NONE;
        }
    }

    public DisguiseType GetCurrentDisguise()
    {
        return currentDisguise;
    }


	/// <summary>
	/// strs may hold at most BodyPart.END entries; parts beyond its length keep their current
	/// variant.
	/// </summary>
	public void CloneCustomStrings(string[] strs)
	{
		for(int i = 0; i < strs.Length; i++)
		{
			customStrings[i] = strs[i];
			m_bodyPartStrings[i] = bodyPartStrings[i] + "_" + customStrings[i] + "_";
		}
	}

	/// <summary>
	/// Returns the live array, so any change the caller makes affects this controller.
	/// </summary>
	public string[] GetCustomStrings()
	{
		return customStrings;
	}

	public void ResetCustomisations()
	{
		for(int i = 0; i < (int)BodyPart.END; i++)
		{
			customStrings[i] = bodyPartDefaults[i];
			m_bodyPartStrings[i] = bodyPartStrings[i] + "_" + customStrings[i] + "_";
		}
	}

	public string GetCustomisation(BodyPart part)
	{
		return customStrings[(int)part];
	}

	/// <summary>
	/// Applies each part's variant from the instance, then the skin tone. The new tint only reaches
	/// the sprites at the next ApplySkinTint, which runs via SetTint, ClearTint or Initialise.
	/// </summary>
	public override void SetCustomisation(CharacterCustomisationInstance customisation)
	{
		for (int i = 0; i < (int)BodyPart.END; i++)
		{
			SetCustomisation((BodyPart)i, customisation.GetBodyPart( (BodyPart) i ));
		}

		SetSkinTone(customisation.GetSkinToneName());
	}

    /// <summary>
    /// Two-handed swords fill both weapon slots with L and R halves, so base Sword gives SwordL and
    /// SwordR. Other items set only the primary slot, and non-equippable items change nothing.
    /// </summary>
    public override void SetPrimaryCustomisation(EquipmentItem item)
    {
        if (item.IsEquippable)
        {
            if (item.type == EItemType.TwoHandedSword)
            {
                SetCustomisation(BodyPart.PrimaryWeapon, item.animationBase + "L");
                SetCustomisation(BodyPart.SecondaryWeapon, item.animationBase + "R");
            }
            else
            {
                SetCustomisation(BodyPart.PrimaryWeapon, item.animationBase);
            }
        }
    }

    /// <summary>
    /// Routes the item to Armour, then Pouch, then SecondaryWeapon in that priority; null or
    /// non-equippable items are ignored.
    /// </summary>
    public override void SetSecondaryCustomisation(EquipmentItem item)
    {
        if (item != null && item.IsEquippable)
        {
            SetCustomisation(item.IsArmor ? BodyPart.Armour : item.IsPouch ? BodyPart.Pouch : BodyPart.SecondaryWeapon, item.animationBase);
        }
    }

	public void SetSkinTone( string skinTone )
	{
		customSkinTint = MonoSingleton<App>.Instance.CharacterManager.GetToneColourFromString(skinTone);
	}

	/// <summary>
	/// Stores the variant without touching the components; call DisableUnusedLimbs to show or hide
	/// the part.
	/// </summary>
	public override void SetCustomisation(BodyPart part, string newStr)
	{
		customStrings[(int)part] = newStr;
		m_bodyPartStrings[(int)part] = bodyPartStrings[(int)part] + "_" + customStrings[(int)part] + "_";
	}

	/// <summary>
	/// Parts with a null or empty variant have both components disabled and the rest are enabled;
	/// missing components are skipped.
	/// </summary>
	public void DisableUnusedLimbs()
	{
		for(int i = 0; i < (int)BodyPart.END; i++)
		{
			if (customStrings[i] == null || customStrings[i] == string.Empty)
			{
				if (animParts[i] != null)
				{
					animParts[i].enabled = false;
				}
				if (spriteParts[i] != null)
				{
					spriteParts[i].enabled = false;
				}
			}
			else
			{
				if (animParts[i] != null)
				{
					animParts[i].enabled = true;
				}
				if (spriteParts[i] != null)
				{
					spriteParts[i].enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Skips the restart when the same base animation is already the current one.
	/// </summary>
	public override void PlayAnimationWithCheck( string animation )
	{
		if ( playingAnimBaseName != animation )
		{
			PlayAnimation(animation);
		}
	}

	/// <summary>
	/// Pauses or resumes the Unity animation and each part's sprite animation; any part that has a
	/// sprite must also have an animation component here.
	/// </summary>
	public override void PauseAnimation( bool pause )
	{
		PauseUnityAnimation(pause);

        for (int i = 0; i < (int)BodyPart.END; i++)
        {
            if (spriteParts[i] != null)
            {
                 if (pause)
                     animParts[i].Pause();
                 else
                     animParts[i].Resume();
            }
        }
	}

	public override void ShowBodyPart(BodyPart bodyPart, bool show)
	{
		// Toggles only the renderer and leaves the part's components enabled.
		spriteParts[(int)bodyPart].renderer.enabled = show;
	}

	
	public override void PlayAnimation( string animation )
	{
		PlayAnimation(animation, 1f);
	}

	/// <summary>
	/// Always starts the Unity clip, but drives the sprite parts only before Start has run.
	/// </summary>
	public override void PlayAnimation( string animName, float speed )
	{
		PlayUnityAnimation(animName, speed);

		if( m_started == false )
		{
			PlaySpriteAnimation(animName);
		}
	}

	public override float GetAnimationDuration( string animName )
	{
		return GetUnityAnimationDuration( animName );
	}

	public override void StopAnimation()
	{
		if (animation)
		{
			animation.Stop();
		}
	}

	public string GetPlayingAnimationName()
	{
		return playingAnimBaseName;
	}

	/*	57 - Control On Idle */

	public void RefreshAnimation()
	{
		// Restarts the current base animation by stopping the Unity animation first.
		if (playingAnimBaseName != null)
		{
			if (animation != null)
			{
				animation.Stop();
			}
			
			PlayAnimation(playingAnimBaseName);
		}
	}

	public override bool HasAnimationFinished()
	{
		// Reports finished when the current animation is not playing; otherwise it checks whether
		// its state has reached normalized time 1 or beyond.
		if ( IsPlaying( playingAnimBaseName ) )
		{
			AnimationState state = animation[playingAnimFullName];
			
			return ( state.normalizedTime >= 1.0f );
		}

		return true;
	}

	public override bool HasAnimation( string animation )
	{
		// A clip counts as present only when its duration is positive, so a zero-length clip reads
		// as missing.
		return GetAnimationDuration( animation ) > 0.0f;
	}

	/*	END Control On Idle */
	public bool IsPlayingContains(string containsString)
	{
		// True when any playing state's name contains the substring; for example, Attack would
		// match a state named Attack_E.
		if(animation.isPlaying)
		{
			foreach (AnimationState state in animation)
			{
				if (animation.IsPlaying(state.name) && state.name.Contains(containsString))
				{
					return true;
				}
			}
		}
		
		return false;
	}

	//Tree disguises.
	public void CreateParticleOnCharacterInTree(string name)
	{
		ParticlesManager.Instance.AddTreeEffect(name, transform.position, gameObject);
	}

	/// <summary>
	/// Tints every present part and marks its vertex colours for update, then multiplies the skin
	/// tint over the limbs, body and face.
	/// </summary>
	public override void SetTint(Color color)
	{
		for(int i = 0; i < (int)BodyPart.END; i++)
		{
			if (spriteParts[i] != null)
			{
				spriteParts[i].color = color;
				spriteParts[i].updateFlags |= exPlane.UpdateFlags.Color; // update vertices colors
			}
		}

		ApplySkinTint ();
	}
	
	public override void ClearTint()
	{
		for(int i = 0; i < (int)BodyPart.END; i++)
		{
			if (spriteParts[i] != null)
			{
				// Resets the colour to white but keeps the current alpha, so a fade survives.
				spriteParts[i].color = new Color(1.0f, 1.0f, 1.0f, spriteParts[i].color.a);
				spriteParts[i].updateFlags |= exPlane.UpdateFlags.Color; // update vertices colors
			}
		}
		
		ApplySkinTint();
	}

	/// <summary>
	/// Multiplies rather than replaces, so calling it twice without resetting the colours applies
	/// the tone twice. A white sprite times a tone of (0.8, 0.6, 0.5, 1) becomes that tone. The
	/// limbs, body and face sprites must exist.
	/// </summary>
	private void ApplySkinTint()
	{
		BodyPart[] toTintBodyParts = {BodyPart.Limbs, BodyPart.Body, BodyPart.Face};
        
		foreach(BodyPart part in toTintBodyParts)
		{	
			exSprite spr = spriteParts[(int)part];
			
			spr.color = spr.color * customSkinTint;
		}
	}

	public override void FadeOut(float fadeLevel, bool fadeShadow)
	{
		base.FadeOut( fadeLevel, fadeShadow );
		
		for(int i = 0; i < (int)BodyPart.END; i++)
		{
			if (spriteParts[i] != null)
			{
				// Keeps RGB and sets only the alpha to fadeLevel.
				spriteParts[i].color = new Color(spriteParts[i].color.r, spriteParts[i].color.g, spriteParts[i].color.b, fadeLevel);
			}
		}
	}

	/// <summary>
	/// Gets the clip name for this part, variant, animation and direction from the skeleton
	/// database and finds that clip on the reference controller's same part. It adds the clip to
	/// this part's animation if absent, then sets its speed and plays it. Returns false when either
	/// lookup fails.
	/// </summary>
	private bool TryPlayAni(BodyPart ePart, exSpriteAnimation anim, string animBase, string bodyPartName, string animationName, OscarCardinal animDir, float speed)
	{
		string aniName = CombatSkeletonDB.Instance.GetSkeletonAnimName(GetSkeletonName(), bodyPartName, animBase, animationName, animDir);
		
		if(aniName == null)
		{
			return false;
		}
		
		exSpriteAnimState state = m_refController.GetSpriteAnimationPart(ePart).GetAnimation(aniName);
		
		if (state != null)
		{	
			// State added on demand?
			if (anim.GetAnimation(aniName) == null)
			{
				// The returned state belongs to this part, so the speed below is set on the copy
				// and not on the reference's state.
				state = anim.AddAnimation(state.clip);
			}
			
			state.speed = speed;
			anim.Play(aniName, 0);
			
			return true;
		}
		
		return false;
	}
	
	public void PlaySpriteAnimation(string animation)
	{
		PlaySpriteAnimation( animation, 1f );
	}

	public void PlayWeaponSpriteAnimation(string animation)
	{
		int which = 0;
		// Plays only on slot 0, the primary weapon, using the same direction choice as attack
		// animations.
		TryPlayAni((BodyPart)which, animParts[which], customStrings[which], bodyPartStrings[which], animation, GetCardinalDirection(true), 1.0f);
	}
	
	void LateUpdate()
	{
	}
	
	public void PlaySpriteAnimation( string animation, float speed )
	{
		// Nothing plays while the facing direction is invalid, and the current name is left
		// unchanged.
		if (dir == OscarDirection.INVALID)
			return;
		
		bool isAttack = animation.Contains("Attack");
		OscarCardinal cardinal = GetCardinalDirection(isAttack);

		// Each active part with a non-null variant tries, in order: the animation in the current
		// direction; for west, the east version mirrored; otherwise Idle in the same direction, or
		// Idle facing south mirrored when facing west.
		for(int i = 0; i < (int)BodyPart.END; i++)
		{
			if (animParts[i] != null && animParts[i].gameObject.activeSelf && customStrings[i] != null)
			{
				bool handled = false, flip = false;
				
				// first try to play desired animation
				if (TryPlayAni((BodyPart)i, animParts[i], customStrings[i], bodyPartStrings[i], animation, cardinal, speed))
				{
					handled = true;
				}
				else
				{
					// no matter what a west facing flip will often do (special for west facing)
					if (cardinal == OscarCardinal.W && TryPlayAni((BodyPart)i, animParts[i], customStrings[i], bodyPartStrings[i], animation, OscarCardinal.E, speed))
					{
						handled = true;
						flip = true;
					}
				}
				
				if (!handled)
				{			
					// now check to see if back animation fails because bone body part doesn't have that animation in spritesheet
					TryPlayAni((BodyPart)i, animParts[i], customStrings[i], bodyPartStrings[i], "Idle", (cardinal == OscarCardinal.W? OscarCardinal.S : cardinal), speed);
					if (cardinal == OscarCardinal.W)
					{
						flip = true;
					}
				}

				// HFlip is called only when the current flip state differs from the wanted one.
				if (spriteParts[i].isHFlipped != flip)
					spriteParts[i].HFlip();

			}
		}

		// Records the base name even when some parts fell back to Idle, so PlayAnimationWithCheck
		// treats it as already playing.
		playingAnimBaseName = animation;
	}
	
	public override bool IsPlaying( string animName )
	{
		// Both the base name and the full Unity clip name must match.
		return (animation != null && animName == playingAnimBaseName && animation.IsPlaying( playingAnimFullName ));
	}

	public bool IsBodyPartActive( BodyPart part )
	{
		return spriteParts[(int)part].gameObject.activeSelf;
	}
	
	public void DisactivateBodyPart( BodyPart part )
	{
		// Deactivates the whole part object, which also makes PlaySpriteAnimation skip that part.
		spriteParts[(int)part].gameObject.SetActive(false);
	}


    private static Material s_overlayMaterial = null;
}
