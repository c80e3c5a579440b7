using UnityEngine;
using System;
using exUI;

/// <summary>
/// An entity in the game that has both a model & a physical appearance in the world.  
/// Note that a single model can have multiple avatars representing it, particularly in the
/// case of NPCs that use Holsters to swap their weapons. In this case, a single entity model
/// spawns two avatars, one containing the weapons holstered in the Primary holster, the other
/// containing the weapons holstered in the Secondary holster.
/// </summary>
public class Avatar
{
    protected Character Char
    {
        get;
        set;
    }

    public enum Facing
    {
        None,
        Up,
        Right,
        /// <summary>
        /// Up, Right, Down and Left are the four screen directions; Auto and None are not real
        /// directions and lie outside that set.
        /// </summary>
        Down,
        Left,
        Auto,
    }

    /// <summary>
    /// The character model is kept for subclasses; the controller starts null until a subclass
    /// assigns one.
    /// </summary>
    public Avatar(Character c)
    {
        Char = c;
    }

    protected Avatar.Facing m_ForcedFacing;
    protected BaseCharacterController m_Controller;

    public BaseCharacterController Controller
    {
        get { return m_Controller; }
    }

    public Avatar.Facing ForcedFacing
    {
        get { return m_ForcedFacing; }
    }

    /// <summary>
    /// Destroys the whole controller GameObject, not just the component, and nulls the field so a
    /// second call does nothing.
    /// </summary>
    public void Cleanup()
    {
        if (m_Controller != null)
        {
            UnityEngine.Object.Destroy(m_Controller.gameObject);
            m_Controller = null;
        }
    }

    /// <summary>
    /// Assumes a controller exists; calling this before one is assigned or after Cleanup throws.
    /// </summary>
    public virtual void PlayAnimation(string strAnim)
    {
        Controller.PlayAnimation(strAnim);
    }

    /// <summary>
    /// The movement, pathing and facing members below are hooks that do nothing here, so avatars
    /// with no world movement can use the base as is.
    /// </summary>
    public virtual void ClearDestination()
    {
    }

    public virtual void ClearPathing()
    {
    }

    public virtual bool IsCurrentlyPathingWithin(Building provider)
    {
        return false;
    }

    public virtual Building GetCurrentBuilding()
    {
        return null;
    }

    public virtual bool IsCurrentlyPathingTo(Building provider)
    {
        return false;
    }

    public virtual bool HasReachedDestination()
    {
        return false;
    }

    public virtual void UpdateMovement()
    {
    }

    public virtual void FaceCamera()
    {
    }

    public virtual void ForceFacing(Facing facing)
    {
    }

    public virtual void SetLocomotion( LocomotionType locomotion )
    { }

    public virtual void RestartAnimIfFinished()
    { }

    /// <summary>
    /// Returns false in the base, meaning no action animation was played.
    /// </summary>
    public virtual bool PlayActionAnimation(ActionType action)
    {
        return false;
    }

    public virtual bool PlayActionAnimation(ActionType action, string sfx)
    {
        return false;
    }

    public virtual void StopActionAnimation()
    { }

    public virtual void CancelActionAnimation()
    { }

    public virtual void CachePlayingAnimationAndDirection()
    { }

    public virtual void ReplayCachedAnimation()
    { }

    public virtual void ReplayCachedAnimationAndDirection()
    { }

    public virtual void PlayDebugMarkerParticleEffect()
    { }

    public virtual void OnBuildingReplaceEnd(Building building)
    { }

    public virtual void OnBuildingReplaceBegin(Building building)
    { }

    public virtual void DestroyAttachedParticles()
    { }

    public virtual void SetDestination_BuildingSiteChoice(Building buildingsite)
    { }

    public virtual void SetCurrentPathLocation_NoJourney(Building destnode, PathLocation destloc)
    { }

    public virtual void SetDestination_NodeLocation(Building destnode, PathLocation destloc)
    { }

    public virtual Building GetDefaultPathable()
    { return null; }

    public virtual void SetDestination_RoamingInPathable()
    { }

    public virtual void SetDestination_RoamingInPathable(Building node)
    { }

    public virtual void SetDestination_RoamingInLocale()
    { }

    public virtual void SetDestination_RoamingInLocale(Building startnode)
    { }

    public virtual void SetDestination_RoamingAroundTree()
    { }

    public virtual void SetDestination_RoamingAroundTree(Building startnode)
    { }
}
