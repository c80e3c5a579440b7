using UnityEngine;

//-----------------------------------------------------------------------
//	TriggerContext
//	Mostly just a purpose-built dataholder class.  Basically wraps up a 
//	bunch of data that Paths can provide to triggers without allowing
//	access to the entirety of the navigation parent object.
//-----------------------------------------------------------------------
public class TriggerContext
{
	public TriggerContext(GameObject obj, HumanAvatar avatar, Character character, bool bReversed, Building provider, NavigationPath navpath)
	{
		TraversingObject = obj;
		TraversingAvatar = avatar;
		TraversingCharacter = character;
		Reversed = bReversed;
		Provider = provider;
		NavPath = navpath;
	}

	public GameObject		TraversingObject;
	public HumanAvatar		TraversingAvatar;
	public Character		TraversingCharacter;
	public bool				Reversed;
	public Building			Provider;			// The building (provides a wealth of info for just about anything)
	public NavigationPath	NavPath;			// The associated nav path, since a provider can have multiple ones
}

//-----------------------------------------------------------------------
//	PathTrigger - A Monobehavior-based class for triggering events as
//	a character/avatar follows a NavigationPath.  They are defined within
//	the context of a nav path in the location editor, which then instantiates
//	in the world, hooking up things like references to objects, params like
//	which facing, etc.  PathTriggerEditor is largely responsible for
//	This capability.  See that file for details on how position in a
//	nav path is determined
//-----------------------------------------------------------------------
public abstract class PathTrigger : MonoBehaviour
{
	// Do whatever it is that the trigger event is supposed to do
	protected abstract void TriggerForwardEvent(TriggerContext context);
	/// <summary>
	/// Which handler runs depends only on context.Reversed; each subclass picks its own setting for
	/// each direction.
	/// </summary>
	protected abstract void TriggerReverseEvent(TriggerContext context);

	public void TriggerEvent(TriggerContext context)
	{
		if (context.Reversed)
		{
			TriggerReverseEvent(context);
		}
		else
		{
			TriggerForwardEvent(context);
		}
	}
}








//-----------------------------------------------------------------------
//	PathTriggerAudio - Starts or stops an audioloop relative to where in the path
//	that we are.  This calss wraps up the spatial element of the original
//	PathAudioTrigger
//-----------------------------------------------------------------------
public class PathTriggerAudio : PathTrigger
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	protected override void TriggerForwardEvent(TriggerContext context)
	{
	}
 
	protected override void TriggerReverseEvent(TriggerContext context)
	{
	}
}


//-----------------------------------------------------------------------
//	PathTriggerBuildingAnim - Plays an animation on the provider building,
//	based on where we are in the path.
//-----------------------------------------------------------------------
public abstract class PathTriggerBuildingAnim : PathTrigger
{
	[System.Serializable]
	public class BuildingAnim
	{
		public string ObjectName;
		public exSpriteAnimClip OptionalAnimClip;

		/// <summary>
		/// An empty or null object name means nothing plays for that direction.
		/// </summary>
		public bool HasData()
		{
			return (null != ObjectName && string.Empty != ObjectName);
		}
	}
	
	public BuildingAnim ForwardAnim;
	public BuildingAnim ReverseAnim;

	// Use this for initialization
	void Start () {}
	
	protected override void TriggerForwardEvent(TriggerContext context)
	{
		if (ForwardAnim.HasData())
		{
			TriggerAnim(context, ForwardAnim);
		}
	}

	protected override void TriggerReverseEvent(TriggerContext context)
	{
		if (ReverseAnim.HasData())
		{
			TriggerAnim(context, ReverseAnim);
		}
	}

	protected abstract void TriggerAnim(TriggerContext context, BuildingAnim animspec);
}










//-----------------------------------------------------------------------
//	PathTriggerBuildingVisit - Triggers whether current character does
//	or does not appear on the provider building on its current navpath.
//	Basically just wraps up the spatial element of the old navpath=-based
//	visit trigger
//-----------------------------------------------------------------------
public class PathTriggerBuildingVisit : PathTrigger
{
	/// <summary>
	/// None means the trigger does nothing in that direction.
	/// </summary>
	public enum VisitTrigger
	{
		None = 0,
		Enter,
		Leave,
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	protected override void TriggerForwardEvent(TriggerContext context)
	{
		if (VisitTrigger.None != ForwardTrigger)
		{
			TriggerVisit(context, ForwardTrigger);
		}
	}
 
	protected override void TriggerReverseEvent(TriggerContext context)
	{
		if (VisitTrigger.None != ReverseTrigger)
		{
			TriggerVisit(context, ReverseTrigger);
		}
	}

	private void TriggerVisit(TriggerContext context, VisitTrigger trigger)
	{
		Building provider = context.Provider;
		if (null != provider)
		{
			// Enter adds the character as a visitor of the provider and Leave removes it; with no
			// provider nothing happens.
			provider.AdjustVisitors(context.TraversingCharacter, (VisitTrigger.Enter == trigger));
		}
	}
	
	public VisitTrigger ForwardTrigger;
	public VisitTrigger ReverseTrigger;
}


//-----------------------------------------------------------------------
//	PathTriggerCharacterAction - script queues action to owning character
//-----------------------------------------------------------------------
public class PathTriggerCharacterAction : PathTrigger
{
	// Use this for initialization
	void Start ()
	{
	}
	
	protected override void TriggerForwardEvent(TriggerContext context)
	{
		if (ActionType.None != ForwardAction)
		{
			TriggerAction(context, ForwardAction);
		}
	}
 
	protected override void TriggerReverseEvent(TriggerContext context)
	{
		if (ActionType.None != ReverseAction)
		{
			TriggerAction(context, ReverseAction);
		}
	}

	private void TriggerAction(TriggerContext context, ActionType action)
	{
		// The navigation path decides if actions may be queued; when it says no, the action is
		// dropped and not deferred.
		if (context.NavPath.IsActionTriggerAllowed())
		{
			context.TraversingCharacter.QueueAction(action);
		}
	}
	
	public ActionType ForwardAction;
	public ActionType ReverseAction;
}








//-----------------------------------------------------------------------
//	PathTriggerFacing - changes facing of native character avatar
//-----------------------------------------------------------------------
public class PathTriggerFacing : PathTrigger
{
	protected override void TriggerForwardEvent(TriggerContext context)
	{
		if (Avatar.Facing.None != ForwardFacing)
		{
			TriggerFacing(context, ForwardFacing);
		}
	}
 
	protected override void TriggerReverseEvent(TriggerContext context)
	{
		if (Avatar.Facing.None != ReverseFacing)
		{
			TriggerFacing(context, ReverseFacing);
		}
	}

	private void TriggerFacing(TriggerContext context, Avatar.Facing facing)
	{
		// Assumes the context carries an avatar; no null check is made.
		context.TraversingAvatar.ForceFacing(facing);
	}
	
	public Avatar.Facing ForwardFacing;
	public Avatar.Facing ReverseFacing;
}







//-----------------------------------------------------------------------
//	PathTriggerIncidentalBuildingAnim - Plays an animation on the provider building,
//	based on where we are in the path, without requiring the character to
//	be on the owning navpath.  Wraps up the spatial element of the old
//	navpath-based animation restore trigger
//-----------------------------------------------------------------------
public class PathTriggerIncidentalBuildingAnim : PathTriggerBuildingAnim
{
	protected override void TriggerAnim(TriggerContext context, BuildingAnim animspec)
	{
		Building provider = context.Provider;
		if (null != provider)
		{
			// Plays on the provider whichever path the character is on, unlike the reserved form,
			// which passes the nav path along.
			provider.PlayIncidentalPathAnim(animspec.ObjectName, animspec.OptionalAnimClip);
		}
	}
}





//-----------------------------------------------------------------------
//	PathTriggerLocomotion - Does what the name says
//-----------------------------------------------------------------
//	NOTE:
//	I didn't get to fully testing this because all the ground speed overrides
//	interfered with the visible gag-like effect.  These should work, I jsut didn't
//	have time to see if it was worth using.  Something like this is fine,
//	but I don't know if we need all the flexibilty here...
//-----------------------------------------------------------------------
public class PathTriggerLocomotion : PathTrigger
{
	protected override void TriggerForwardEvent(TriggerContext context)
	{
		if (LocomotionType.None != ForwardLocomotion)
		{
			TriggerLocomotion(context, ForwardLocomotion);
		}
	}

	protected override void TriggerReverseEvent(TriggerContext context)
	{
		if (LocomotionType.None != ReverseLocomotion)
		{
			TriggerLocomotion(context, ReverseLocomotion);
		}
	}

	private void TriggerLocomotion(TriggerContext context, LocomotionType locomotion)
	{
		// The change stays set after the trigger; nothing here puts the old locomotion back.
		context.TraversingCharacter.SetLocomotion(locomotion);
	}
	
	public LocomotionType ForwardLocomotion;
	public LocomotionType ReverseLocomotion;
}
		
	




//-----------------------------------------------------------------------
//	PathTriggerReservedBuildingAnim - Plays an animation on the provider building,
//	based on where we are in the path, but only if the character is on
//	the path we're checking.  Basically wraps up the old navpath-based
//	anim restore trigger (sort of), with the benefit that the spatial element
//	can be anywhere regardless of segmented path definition
//-----------------------------------------------------
public class PathTriggerReservedBuildingAnim : PathTriggerBuildingAnim
{
	protected override void TriggerAnim(TriggerContext context, BuildingAnim animspec)
	{
		Building provider = context.Provider;
		if (null != provider)
		{
			// The nav path is passed so the building can limit the anim to characters on that
			// path.
			provider.PlayPlannedPathAnim(context.NavPath, animspec.ObjectName, animspec.OptionalAnimClip);
		}
	}
}




//-----------------------------------------------------------------------
//	PathTriggerTeleport - script requests a jaunt jump to next segment
//-----------------------------------------------------------------------
public class PathTriggerTeleport : PathTrigger
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	protected override void TriggerForwardEvent(TriggerContext context)
	{
		if (ForwardTrigger)
		{
			// Both directions jump one segment ahead along the nav path; only the flag for the
			// current direction controls whether the jump happens.
			TriggerTeleport(context, 1);
		}
	}
 
	protected override void TriggerReverseEvent(TriggerContext context)
	{
		if (ReverseTrigger)
		{
			TriggerTeleport(context, 1);
		}
	}

	private void TriggerTeleport(TriggerContext context, int jauntsteps)
	{
		context.NavPath.SetupJaunt(jauntsteps);
	}

	public bool ForwardTrigger;
	public bool ReverseTrigger;
}
