using UnityEngine;

// Abstract
public abstract class BaseEffect
{
	protected GameObject   mEffectObject;
	public float		   mTimeToDie;
	GameObject			   mAttachedTo;
	public float		   m_lifeTime;

	public BaseEffect(string name, Vector3 pos, GameObject attachTo, bool behind, float scale) : 
		this((GameObject)Resources.Load("Effects/" + name), pos, attachTo, behind, scale, true){}

	public BaseEffect(GameObject prefab, Vector3 pos, GameObject attachTo, bool behind, float scale, bool isPrefab)
	{
		if (null != prefab)
		{
			// Create our effect
			if (isPrefab)
				mEffectObject = (GameObject)GameObject.Instantiate(prefab, pos, prefab.transform.rotation);
			else
			{
				mEffectObject = prefab;
				mEffectObject.transform.position = pos;
			}
			mEffectObject.transform.localScale = new Vector3(scale, scale, scale);

			// Find the longest particle effect and use it for our life time
			m_lifeTime = 0f;
			ParticleSystem[] systems = mEffectObject.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < systems.Length; i++)
			{
				// Lifetime is the longest startDelay plus duration over all systems. For example,
				// systems of 0.5+2 and 0+3 give 3 seconds.
				m_lifeTime = Mathf.Max(m_lifeTime, systems[i].startDelay + systems[i].duration);

				// If we have a looping particle system then we need to kill it off manually, indicated by a 0.0f lifetime
				if (systems[i].loop)
				{
					// A single looping system sets lifetime to 0, so mTimeToDie stays 0 and
					// Process never reports the effect as finished.
					m_lifeTime = 0.0f;
                    break;
				}
			}

			// Set the layer to be that of the sprite client
			int layer = GetLayer(behind);
			if (layer != -1)
			{
				ParticleSystem[] particleSystems = mEffectObject.GetComponentsInChildren<ParticleSystem>();
				foreach(ParticleSystem s in particleSystems)
					s.gameObject.layer = layer;
				mEffectObject.layer = layer;
			}

			// Now set the life time if we have one
			if(m_lifeTime > 0.0f)
				mTimeToDie = Time.time + m_lifeTime;

			// Remember who we attached to
			if (null != attachTo)
				mAttachedTo = attachTo;

			// Find the master FX folder to parent things to
			if (null == s_root)
			{
				// The shared "Effects" root is found or created once and then reused by every
				// effect.
				s_root = GameObject.Find("Effects");
				if (!s_root)
					s_root = new GameObject("Effects");
			}

			// And parent our effect object
			if (null != attachTo)
			{
				mEffectObject.transform.parent = attachTo.transform;
				// Keep the effect at world pos, whatever the parent's scale or rotation.
				mEffectObject.transform.position = pos;
			}
			else
				mEffectObject.transform.parent = s_root.transform;
		}//end if(null != prefab)
	}

	protected abstract int GetLayer(bool behind);

	public GameObject GameObject
	{
		get { return mEffectObject; }
	}

	public virtual void Restart()
	{
		mTimeToDie = m_lifeTime > 0.0f ? Time.time+m_lifeTime : 0.0f;
	}

	public virtual void Destroy()
	{
		GameObject.Destroy(mEffectObject);
		mEffectObject = null;
		mAttachedTo = null;
	}

	// Destroy without actually destroying the game object.  This assumes that the caller will
	// handle the already-existing or future destruction of the game object that was assigned to this
	// class during construction.
	public void Recycle()
	{
		mEffectObject = null;
		mAttachedTo = null;
	}

	public void DestroyWhenFinished()
	{
		float longestDelay = 0f;
		ParticleSystem[] systems = mEffectObject.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < systems.Length; i++)
		{
			systems[i].loop = false;
			if (systems[i].isPlaying)
			{
				// Only systems still playing set the delay. Looping is turned off so each system
				// ends after its current cycle; with nothing playing the object is destroyed at
				// once.
				longestDelay = Mathf.Max(longestDelay, systems[i].duration - systems[i].time);
			}
		}
		GameObject.Destroy(mEffectObject, longestDelay);
		mEffectObject = null;
		mAttachedTo = null;
	}

	public bool Process()
	{
		// A time to die of 0 means the effect has no fixed end and must be destroyed by the
		// caller.
		if (mTimeToDie>0f && Time.time >=mTimeToDie)
			return true;
		return false;
	}

	public GameObject GetAttachedTo()
	{
		return mAttachedTo;
	}

	static GameObject s_root = null;
}
