/*
 * Keeps the active effects in a singleton component. Each frame, Update runs Process on every
 * effect, then destroys and drops those whose Process returns true. Effects can also be destroyed
 * one at a time, or by the GameObject they are attached to.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticlesManager : MonoBehaviour {
	
	private List<BaseEffect> effects = new List<BaseEffect>();

	//Instance
	private static ParticlesManager mInstance = null;
	public static ParticlesManager Instance
    {
        get {
			// On first access with no instance, creates a host GameObject; adding the component
			// runs Awake, which assigns the same instance.
			if (mInstance == null) {
				GameObject m_go = new GameObject ();
				mInstance = m_go.AddComponent<ParticlesManager>();
				m_go.name = "ParticlesManager";
			}
			return mInstance;
		}
    }

	// Use this for initialization
	void Awake () {
		mInstance = this;
	}

	void OnDestroy() {
		mInstance = null;
	}

	public TreeEffect AddTreeEffect(string name, Vector3 pos, GameObject attachTo)
	{
		TreeEffect fx = new TreeEffect(name, pos, attachTo);
		if (fx != null) {
			effects.Add (fx);
		}
		return fx;
	}
	
	public void Process()
	{
		// Walks backwards so RemoveAt does not shift entries that have not been visited yet.
		for ( int i=effects.Count-1; i>=0; --i ) {
			if ( effects[i].Process () == true ){
				effects[i].Destroy();
				effects.RemoveAt(i);
			}
		}
	}

	public void DestroyEffectsAttachedTo( GameObject obj )
	{
		// Collects matches first, because removing from effects inside the foreach would throw.
		List <BaseEffect> destroyList = new List<BaseEffect> () ;
		foreach( BaseEffect fx in effects ){
			if( fx.GetAttachedTo() == obj ){
				destroyList.Add( fx ) ;
			}
		}
		
		foreach( BaseEffect fx in destroyList ){
			fx.Destroy() ;
			effects.Remove( fx ) ;
		}
	}

	public void DestroyEffect(BaseEffect effect)
	{
		effects.Remove(effect) ;
		effect.Destroy() ;
	}
	
	void Update()
	{
			Process ();
	}
}
