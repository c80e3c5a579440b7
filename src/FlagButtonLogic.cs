/*
 * Animates a retreat flag. Start plays the idle clip and polls the combat controller once a
 * second, caching its answer, and Update switches between the retreat and idle clips when that
 * answer changes. CreateParticle spawns a named effect beside the flag on the GUI layer.
 */
using UnityEngine;

public class FlagButtonLogic : MonoBehaviour
{
	private Animation m_animation;
	private bool shouldRetreat;

	private string retreatAniStr = "RetreatFlagAni";
	private string retreadIdleAniStr = "RetreatFlagDummyAni";

	public void Start()
	{
		m_animation = GetComponent<Animation>();
		m_animation.Play( retreadIdleAniStr );
		// InvokeRepeating finds the method by name, so this string must match CheckRetreat. The
		// first call comes after one second.
		InvokeRepeating( "CheckRetreat", 1.0f, 1.0f);
	}

	private void CheckRetreat()
	{
		shouldRetreat = CombatController.GetInstance().ShouldWarnToRetreat();
	}

	public void Update()
	{
		if( shouldRetreat && !m_animation.IsPlaying( retreatAniStr ) )
		{
			m_animation.Play( retreatAniStr );
		}
		else if( shouldRetreat == false && m_animation.IsPlaying( retreatAniStr ) )
		{
			m_animation.Stop();
			m_animation.Play( retreadIdleAniStr );
		}
	}

	public void CreateParticle( string name )
	{
		// A missing prefab leaves obj null, and then nothing is spawned.
		GameObject obj = Resources.Load("Effects/" + name) as GameObject;
		if (obj != null)
		{
			GameObject particleObj = GameObject.Instantiate(obj, transform.position, obj.transform.rotation) as GameObject;
			
			// force into a higher layer in gui for particles
			int layer = LayerMask.NameToLayer("GUI Layer");
			ParticleSystem[] particles = particleObj.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem particle in particles) particle.gameObject.layer = layer;
			particleObj.layer = layer;
			// The effect shares the flag's parent, and CheckParent is broadcast to the
			// grandparent's hierarchy. No receiver is required.
			particleObj.transform.parent = transform.parent;
			transform.parent.parent.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
		}
	}
}
