/*
 * Plays direction-aware sprite animations for an animal character and keeps them in step with the
 * base class's Unity animation. Each request becomes a clip name of the form
 * animationBaseName_Generic_animation_direction. That name is looked up on a reference
 * exSpriteAnimation taken from the skeleton database. A clip the sprite lacks is copied over from
 * the reference before it plays. A west-facing request with no west clip reuses the east clip on a
 * horizontally flipped sprite, and any other missing clip falls back to Idle. The last full clip
 * name and direction are stored, so later finish, IsPlaying and replay checks compare against
 * them.
 */
using UnityEngine;

public class AnimalController : BaseCharacterController
{
    [SerializeField]
    private exSpriteAnimation m_spriteAnim;

    [SerializeField]
    private exSprite m_sprite;

    /// <summary>
    /// Source of every clip and clip length on the database skeleton, set in Awake and replaced by
    /// SetSkeletonName. Every play, duration and HasAnimation call reads it.
    /// </summary>
    private exSpriteAnimation m_refSpriteAnimation;

    /// <summary>
    /// Full directional clip name last handed to PlaySpriteAni. HasAnimationFinished and IsPlaying
    /// test the sprite against this name, not against the base name.
    /// </summary>
    private string playingAnimFullSpriteName = string.Empty;

    /// <summary>
    /// Starts as INVALID so it differs from any real direction until a play or duration query
    /// records one.
    /// </summary>
    private OscarCardinal playingAnimDir = OscarCardinal.INVALID;
    
    public override void Awake()
    {
        base.Awake();

        // Loads the default animal skeleton entry so a reference exists even if SetSkeletonName is
        // never called.
        CombatSkeletonData data = CombatSkeletonDB.Instance.GetSkeletonData("SkeletonAnimal");
        m_refSpriteAnimation = data.skeletonAnim.GetComponent<exSpriteAnimation>();   
    }
 
    public override void SetSkeletonName(string name)
    {
        base.SetSkeletonName(name);

        // The reference is swapped only while the App singleton exists; otherwise the one loaded
        // in Awake stays in use.
        if (MonoSingleton<App>.Instance != null)
        {
            m_refSpriteAnimation = CombatSkeletonDB.Instance.GetSkeletonData(name).skeletonAnim.GetComponent<exSpriteAnimation>();
        }
    }

    public override void Initialise(bool forCombat)
    {
        base.Initialise(forCombat);
        // Starts in Idle, which builds the clip name from the current facing like every other
        // play.
        PlayAnimation("Idle");

        // The material is read from the sprite's atlas here; the canopy material is set up only
        // for combat.
        m_defaultMaterial = m_sprite.atlas.material;

        if (forCombat)
        {
            SetupCanopyMaterial();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_refSpriteAnimation = null;
    }

    /// <summary>
    /// Both branches use speed 1.0. Only the Unity animation side receives the speed; the sprite
    /// path ignores it.
    /// </summary>
    public override void PlayAnimation(string animation)
    {
        if (animation.Contains("Charge"))
        {
            PlayAnimation( animation, 1.0f);
        }
        else
        {
            PlayAnimation(animation, 1.0f);
        }
    }

    // Plays a special animation (if it is available, otherwise plays the specific animation)
    public override void PlayAnimation(string animation, float speed)
    {
        // Play the skinning animations.
        PlayUnityAnimation(animation, speed);

        // Play the sprite animations.
        PlaySpriteAnimation(animation);
    }

    // Pause Animation
    public override void PauseAnimation(bool pause)
    {
        // Sprite and Unity animation are paused or resumed together, so both layers stay on the
        // same frame timing.
        if (pause)
        {
            m_spriteAnim.Pause();
        }
        else
        {
            m_spriteAnim.Resume();
        }

        PauseUnityAnimation(pause);
    }

    /// <summary>
    /// Plays Animation if it is different from the animation current animation
    /// </summary>
    /// <param name="animation">Animation.</param>
    public override void PlayAnimationWithCheck(string animation)
    {
        // Make sure we don't repeatedly play the same animation
        if (playingAnimBaseName != animation ||
            GetCardinalDirection() != playingAnimDir)
        {
            // Replays only when the base name or the facing has changed. This lets a turn mid-walk
            // switch to the clip for the new direction without restarting the same one every
            // frame.
            PlayAnimation(animation, 1.0f);
        }
    }

    public override bool HasAnimationFinished()
    {
        // Defaults to finished, so a character with no sprite animation never blocks anything that
        // waits for the end of an animation.
        bool finished = true;


        if (m_spriteAnim != null)
        {
            // Compares against the full directional name, so a clip that is still playing after a
            // turn still counts as unfinished.
            if (m_spriteAnim.IsPlaying(playingAnimFullSpriteName))
            {
                finished = false;
            }
        }

        return finished;
    }

    public override float GetAnimationDuration(string animation)
    {
        float duration = 0.0f;

        // get the current {NORTH, EAST, SOUTH, WEST}
        int currentDir = (int)GetCardinalDirection();
        // A duration query also records the facing, which changes what PlayAnimationWithCheck
        // compares against next.
        playingAnimDir = (OscarCardinal)currentDir;

        string direction = CombatSkeletonDB.s_directionStrings[currentDir];

        // Example: base "Wolf" and animation "Run" give "Wolf_Generic_Run_" followed by the
        // direction string for the current facing.
        string spriteAnimationName = this.animationBaseName + "_" + "Generic" + "_" + animation + "_" + direction;

        // Only the exact directional clip is checked. The west-to-east and Idle fallbacks of
        // PlaySpriteAnimation are not applied, so the result is 0.0 when that clip is absent.
        exSpriteAnimState spriteState = m_refSpriteAnimation.GetAnimation(spriteAnimationName);

        if (spriteState != null)
        {
            duration = spriteState.length;
		}

        return duration;
    }

    public override void StopAnimation()
    {
        if (m_spriteAnim != null)
        {
            m_spriteAnim.Stop();
        }
    }

    

    private void PlaySpriteAni(exSpriteAnimation part, string animation, bool randomiseStartFrame)
    {
        // The clip comes from the reference animation and is added to the target part only when
        // the part does not already have it, so repeated plays reuse the first copy.
        exSpriteAnimState state = m_refSpriteAnimation.GetAnimation(animation);
        if (state != null)
        {
            exSpriteAnimState stateOnSkeleton = part.GetAnimation(animation);
            if (stateOnSkeleton == null)
            {
                stateOnSkeleton = part.AddAnimation(state.clip);
            }
        }

        // The start frame is drawn from the reference clip's frame count with the maximum
        // excluded. Example: an 8-frame clip starts on a frame from 0 to 7.
        int startFrame = randomiseStartFrame ? FGRandom.GetRandomIntExcludingMax(0, state.clip.frameInfos.Count) : 0;

        part.Play(animation, startFrame);
        // Recorded after Play so that finish and IsPlaying checks follow this exact clip.
        playingAnimFullSpriteName = animation;
    }

    public void PlaySpriteAnimation(string animation)
    {
        // Only the Walk, Run and Flee loops begin on a random frame; every other animation starts
        // at frame 0.
        bool randomiseStartFrame = (animation == "Walk" || animation == "Run" || animation == "Flee");


        // Stored before the null check below, so IsPlaying and PlayAnimationWithCheck see the
        // request even when no sprite animation exists.
        playingAnimBaseName = animation;
        string idleAnim = "Idle";
        // get the current {NORTH, EAST, SOUTH, WEST}
        int currentDir = (int)GetCardinalDirection();
        playingAnimDir = (OscarCardinal)currentDir;

        string direction = CombatSkeletonDB.s_directionStrings[currentDir];

        string clipName = this.animationBaseName + "_" + "Generic" + "_" + animation + "_" + direction;
        string IdleClipName = this.animationBaseName + "_" + "Generic" + "_" + idleAnim + "_" + direction;


        // The direction has already been recorded at this point, even when this early return skips
        // playback.
        if (m_spriteAnim == null)
        {
            return;
        }


        // An animation counts as special here when the reference holds a clip for exactly this
        // animation and direction.
        bool isAnimationSpecial = m_refSpriteAnimation.GetAnimation(clipName) != null;

        if (isAnimationSpecial)
        {            
            // Clears a flip left by an earlier west fallback when the character faces east with
            // its own clip. Other directions keep their flip state.
            if( m_sprite.isHFlipped && currentDir == (int)OscarCardinal.E )
                m_sprite.HFlip();
            PlaySpriteAni(m_spriteAnim, clipName, randomiseStartFrame);
        }
        else if (currentDir == (int)OscarCardinal.W)
        {
            if (!m_sprite.isHFlipped)
                m_sprite.HFlip();

            string flippedClipName = this.animationBaseName + "_" + "Generic" + "_" + animation + "_" + CombatSkeletonDB.s_directionStrings[(int)OscarCardinal.E];
            string flippedIdleClipName = this.animationBaseName + "_" + "Generic" + "_" + idleAnim + "_" + CombatSkeletonDB.s_directionStrings[(int)OscarCardinal.E];
  

            bool isFlippedAnimationSpecial = m_refSpriteAnimation.GetAnimation(flippedClipName) != null;

            if (isFlippedAnimationSpecial)
            {
                PlaySpriteAni(m_spriteAnim, flippedClipName, randomiseStartFrame);
            }
            else
            {
                PlaySpriteAni(m_spriteAnim, flippedIdleClipName, randomiseStartFrame);
            }
        }
        else
        {
            // Any direction other than west without its own clip falls back to Idle in that
            // direction, with the flip left unchanged.
            PlaySpriteAni(m_spriteAnim, IdleClipName, randomiseStartFrame);
        }
    }

    public override void Update()
    {
        base.Update();
    }

    //The next two functions are identical to sprite funcs.
    public override bool IsPlaying(string animation)
    {
        // True only when the requested base name is the one last played and its full directional
        // clip is still running.
        return (m_spriteAnim != null) && (animation == playingAnimBaseName) && m_spriteAnim.IsPlaying(playingAnimFullSpriteName);
    }

    public override void FadeOut(float fadeLevel, bool fadeShadow)
    {
        base.FadeOut(fadeLevel, fadeShadow);

        // Keeps RGB and sets alpha to fadeLevel. The Color flag marks the sprite so the new colour
        // is applied.
        m_sprite.color = new Color(m_sprite.color.r, m_sprite.color.g, m_sprite.color.b, fadeLevel);
        m_sprite.updateFlags |= exSprite.UpdateFlags.Color;
    }

    public override void ClearTint()
    {
        // Resets RGB to white but keeps alpha, so a fade already applied is kept.
        m_sprite.color = new Color(1,1,1, m_sprite.color.a);
    }

    public override void SetTint(Color color)
    {
        // Replaces alpha as well as RGB.
        m_sprite.color = color;
        m_sprite.updateFlags |= exSprite.UpdateFlags.Color;
    }

    public override bool HasAnimation(string animation)
    {
        // get the current {NORTH, EAST, SOUTH, WEST}
        int currentDir = (int)GetCardinalDirection();

        string direction = CombatSkeletonDB.s_directionStrings[currentDir];
        // Only the clip for the current direction is checked; the flipped east clip and Idle
        // fallbacks do not count.
        string skeletonAnimName = this.animationBaseName + "_" + "Generic" + "_" + animation + "_" + direction;

        exSpriteAnimState spriteState = m_refSpriteAnimation.GetAnimation(skeletonAnimName);


        return spriteState != null;
    }
}
