/*
 * Drives a character built from up to two sprite parts, playing the matching directional clip on
 * every part for each named animation request. Awake finds the parts, Initialise builds each
 * part's clip base name, and PlaySpriteAnimation records the requested name and facing that
 * PlayAnimationWithCheck and IsPlaying compare against. Tint and fade calls reach every part's
 * sprite.
 */
using UnityEngine;

public class ObstacleController : BaseCharacterController
{
	private const int cMaxParts = 2;

	private exSpriteAnimation[] animPart = new exSpriteAnimation[2];

	private exSprite[] spritePart = new exSprite[2];

	private string[] baseNames = new string[2];

	private OscarCardinal playingAnimDir = OscarCardinal.INVALID;

	public override void Awake ()
	{
		base.Awake ();

		animPart[0] = m_limbsRoot.GetComponent<exSpriteAnimation> ();
		spritePart[0] = m_limbsRoot.GetComponent<exSprite> ();
		baseNames[0] = this.animationBaseName;
		
		// Only the first part's renderer is registered, so base-class renderer work sees that part
		// alone.
		m_renderers = new Renderer[]  { spritePart[0].renderer };

		// Extra parts are optional children named after the root, so a root named Limbs gives
		// Limbs_Part2, with clips under the base name plus Part2; absent parts stay null and every
		// loop skips them.
		for (int i = 1; i < cMaxParts; ++i) {
			string objectname = m_limbsRoot.name + "_Part" + (i + 1);
			Transform o = transform.FindChild (objectname);
			if (o != null) {
				animPart[i] = o.gameObject.GetComponent<exSpriteAnimation> ();
				spritePart[i] = o.gameObject.GetComponent<exSprite> ();
				baseNames[i] = this.animationBaseName + "Part" + (i+1);
			}
		}
	}

	public override void SetSkeletonName (string name)
	{
		base.SetSkeletonName (name);
	}

	public override void Initialise (bool forCombat)
	{
		base.Initialise (forCombat);

		if (forCombat) {
			baseNames [0] = this.animationBaseName;
			for (int i = 1; i < cMaxParts; ++i) {
				baseNames [i] = this.animationBaseName + "Part" + (i + 1);
			}

			PlaySpriteAnimation ("Idle");

			// The default material is read from the first renderer before SetupCanopyMaterial
			// runs.
			m_defaultMaterial = m_renderers[0].sharedMaterial;

			SetupCanopyMaterial ();
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void PlayAnimation (string animation)
	{
		PlayAnimation(animation, 1f);
	}
	
	public override void PlayAnimation (string animation, float speed)
	{
		PlaySpriteAnimation(animation);
	}
	
	public override void PauseAnimation(bool pause)
	{
		foreach (exSpriteAnimation ani in animPart)
		{
			if (ani == null)
			{
				continue;
			}
			if (pause)
			{
				ani.Pause();
			}
			else
			{
				ani.Resume();
			}
		}
	}

	public override void PlayAnimationWithCheck (string animation)
	{
		// Replays only when the name or the current facing differs from what was last played, so
		// calling it every frame does not restart the clip.
		if ((playingAnimBaseName != animation) || (GetCardinalDirection(false) != playingAnimDir))
		{
			PlayAnimation(animation, 1f);
		}
	}

	public override bool HasAnimationFinished ()
	{
		foreach (exSpriteAnimation ani in animPart)
		{
			if (ani != null && ani.IsPlaying(string.Empty))
			{
				return false;
			}
		}

		return true;
	}

	public override void StopAnimation ()
	{
		foreach (exSpriteAnimation ani in animPart)
		{
			if (ani != null)
			{
				ani.Stop();	
			}
		}

		// Clearing the recorded name makes IsPlaying return false and lets PlayAnimationWithCheck
		// restart any animation.
		playingAnimBaseName = string.Empty;
	}

	private void PlaySpriteAni(exSpriteAnimation part, exSpriteAnimClip clip)
	{
		AddAnimation (part, clip);
		part.Play (clip.name);
	}

	/// <summary>
	/// Keeps each part's clip list to the clip being played: a sole clip equal to newclip is left
	/// alone, a sole different clip is swapped out, and with zero or several clips newclip is just
	/// added.
	/// </summary>
	private void AddAnimation (exSpriteAnimation part, exSpriteAnimClip newclip)
	{
		if (part.animations.Count == 1) {
			if (part.animations [0] == newclip) {
				return;
			}
		}
		
		if (part.animations.Count == 1) {
			part.RemoveAnimation (part.animations [0]);
		}
		
		part.AddAnimation (newclip);
	}

	/// <summary>
	/// Tries the clip for the current facing first; if it is missing while facing west, the sprite
	/// is flipped and the east clip, or else east Idle, is used; other facings fall back to their
	/// own Idle. Only the first part passes playFallback, so a second part with no match keeps its
	/// clip.
	/// </summary>
	private void PlaySpriteAnimation(exSpriteAnimation anim, exSprite sprite, string baseName, string animation, bool playFallback)
	{
		string fallbackAnimation = "Idle";
		
		int dir = (int) GetCardinalDirection(false);
		playingAnimDir = (OscarCardinal) dir;
		string dirStr = CombatSkeletonDB.s_directionStrings [dir];
		
		exSpriteAnimClip anim_clip = MonoSingleton<CombatLoader>.Instance.GetAnimation(baseName, animation, dirStr);
		exSpriteAnimClip fallback_clip = playFallback ? MonoSingleton<CombatLoader>.Instance.GetAnimation(baseName, fallbackAnimation, dirStr) : null;
		
		if (anim_clip != null)
		{
			if (sprite.isHFlipped && dir == (int) OscarCardinal.E) {
				sprite.HFlip();		// make sure anim_clip is playing unflipped
			}
			PlaySpriteAni(anim, anim_clip);
		}
		else if (dir == (int) OscarCardinal.W)
		{
			// flip the sprite and use the mirrored animation
			if (!sprite.isHFlipped) {
				sprite.HFlip ();
			}
			
			dirStr = CombatSkeletonDB.s_directionStrings [(int) OscarCardinal.E];
			
			exSpriteAnimClip anim_clip2 = MonoSingleton<CombatLoader>.Instance.GetAnimation(baseName, animation, dirStr);
			exSpriteAnimClip fallback_clip2 = playFallback ? MonoSingleton<CombatLoader>.Instance.GetAnimation(baseName, fallbackAnimation, dirStr) : null;
			
			if (anim_clip2 != null) {
				PlaySpriteAni(anim, anim_clip2);
			}
			else if (fallback_clip2 != null) {
				PlaySpriteAni(anim, fallback_clip2);
			}
		}
		else if (fallback_clip != null)
		{
			PlaySpriteAni(anim, fallback_clip);
		}
	}

	public void PlaySpriteAnimation(string animation)
	{
		playingAnimBaseName = animation;
		
		for (int i = 0; i < cMaxParts; ++i)
		{
			if (animPart[i] != null)
			{
				PlaySpriteAnimation(animPart[i], spritePart[i], baseNames[i], animation, i == 0);
			}
		}
	}
	
	public override void Update ()
	{
		base.Update ();
	}
	
	public override bool IsPlaying (string animation)
	{
		return ((animation == playingAnimBaseName) && !HasAnimationFinished ());
	}

	public override void FadeOut(float fadeLevel, bool fadeShadow)
	{
		base.FadeOut(fadeLevel, fadeShadow);

		foreach (exSprite sprite in spritePart)
		{
			if (sprite != null)
			{
				// Only alpha changes; the Color flag makes the sprite rebuild its colour.
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, fadeLevel);
				sprite.updateFlags |= exPlane.UpdateFlags.Color;
			}
		}
	}
	
	public override void ClearTint()
    {
        foreach (exSprite sprite in spritePart)
        {
            if (sprite != null) {
                sprite.color = new Color(1, 1, 1, sprite.color.a);
                sprite.updateFlags |= exPlane.UpdateFlags.Color;
            }
        }
    }
	
    public override void SetTint(Color color)
    {
        foreach (exSprite sprite in spritePart)
        {
            if (sprite != null) {
    			// Replaces the whole colour including alpha, so it overrides a level set by
    			// FadeOut.
    			sprite.color = color;
				sprite.updateFlags |= exPlane.UpdateFlags.Color;
			}
        }
    }

	public override bool HasAnimation (string animation)
	{		
		// Looks up only the first part's base name at the current facing, without the west-to-east
		// mirroring PlaySpriteAnimation uses.
		int dir = (int) GetCardinalDirection(false);
		string dirStr = CombatSkeletonDB.s_directionStrings[dir];
		exSpriteAnimClip clip = MonoSingleton<CombatLoader>.Instance.GetAnimation(animationBaseName, animation, dirStr);
		return (clip != null);
	}
}
