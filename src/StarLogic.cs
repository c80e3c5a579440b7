/*
 * Drives a star indicator's animations and collider from a SpecialPower's state. UpdateByState,
 * given the power and whether its owner is alive, picks a StarState; SetState then enables the
 * collider only while FLOATING and plays the matching clip. CreateParticle spawns a GUI-layer
 * effect beside the star.
 */
using UnityEngine;

public class StarLogic : MonoBehaviour 
{
	private StarState state;
	private bool useAniPlayed = false;

	// Use this for initialization
	public void Start () {
		this.state = StarState.NONE;
		
		BoxCollider collider = (BoxCollider)gameObject.GetComponent<BoxCollider> ();
		// The collider stays off until the star floats.
		collider.enabled = false;
	}
	
	public bool IsInactive() 
	{
		return this.state == StarState.NONE;
	}
	
	public void PlayAnimation( string name, bool reverse )
	{
		Animation amination = (Animation)gameObject.GetComponent<Animation>();
		
		AnimationState animationState = amination [name];
		
		if (reverse) {
			// Negative speed plays the clip backwards.
			animationState.speed = -1f;
		} else {
			animationState.speed = 1f;
		}
		amination.Play( name );
	}
	
	public void SetState( StarState newState )
	{
		// Clip and collider change only on a real state change; the state is assigned either way.
		if( newState != this.state)
		{
			BoxCollider collider = (BoxCollider)gameObject.GetComponent<BoxCollider> ();
			collider.enabled = (newState == StarState.FLOATING);
			
			switch (newState) {
				case StarState.FLOATING:
					this.PlayAnimation( "StarFloating_00", false );
					break;
				case StarState.RISING:
					this.PlayAnimation("StarRise_00", false );
					break;
				case StarState.USING:
					this.useAniPlayed = false;
					this.PlayAnimation( "StarUsing_00", false);
					break;
			case StarState.NONE:
				// NONE plays the rise clip backwards.
				this.PlayAnimation("StarRise_00", true );
					break;
			}
		}
		
		this.state = newState;
	}

	public void UpdateByState( SpecialPower sp, bool alive )
	{
		// Checked in priority order: dead, active, finished, then ready; ready while already
		// FLOATING leaves the state unchanged.
		if( !alive )
		{
			this.SetState( StarState.NONE );
		}
		else if( sp.IsActive)
		{
			this.SetState( StarState.USING );
		}
		else if( sp.IsFinished )
		{
			this.SetState( StarState.NONE );
		}
		else if( sp.IsReady && this.state != StarState.FLOATING)
		{
			this.SetState( StarState.RISING );
		}
		
		// we have ready to use special
		switch (this.state) {
			case StarState.RISING:
				Animation amination = (Animation)gameObject.GetComponent<Animation>();
				// Rising becomes FLOATING once the rise clip stops.
				if( !amination.IsPlaying( "StarRise_00" ) )
				{
					this.SetState( StarState.FLOATING );
				}
				break;
			case StarState.USING:
				Animation ani = (Animation)gameObject.GetComponent<Animation>();
				// After the using clip ends, the rise clip plays backwards once, guarded by
				// useAniPlayed.
				if (!this.useAniPlayed && !ani.IsPlaying ("StarUsing_00")) {
					useAniPlayed = true;
					this.PlayAnimation("StarRise_00", true );
				}
				break;
		}
	}
	
	public void CreateParticle(string name)
	{
		// Loaded from the Effects resources folder; nothing happens if it is missing.
		GameObject particle = (GameObject)Resources.Load ("Effects/" + name) as GameObject;
		
		if (particle != (GameObject)null) {
			GameObject nextParticle = (GameObject)GameObject.Instantiate(particle,transform.position, particle.transform.rotation);
			int nLayerGUI = LayerMask.NameToLayer("GUI Layer");
			foreach(ParticleSystem p in nextParticle.GetComponentsInChildren<ParticleSystem>())
				p.gameObject.layer = nLayerGUI;
			
			nextParticle.layer = nLayerGUI;
			nextParticle.transform.parent = transform.parent;
			
			// The clone is moved to the GUI layer and parented to the star's parent, then
			// CheckParent is broadcast from the grandparent.
			transform.parent.parent.BroadcastMessage("CheckParent",SendMessageOptions.DontRequireReceiver);
		}
	}
}
