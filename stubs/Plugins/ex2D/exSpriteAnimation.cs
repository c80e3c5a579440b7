// Stand-in for ex2D's sprite animation (2D sprite library for Unity): exSpriteAnimClip, exSpriteAnimState,
// exSpriteAnimation. Clips are held by name; a played clip advances with Time.deltaTime * speed, shows
// its current frame on the exSprite of the same object, and a clip that does not loop ends after its length.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A sprite animation: frames of an atlas over time.</summary>
public class exSpriteAnimClip : ScriptableObject
{
	public enum StopAction
	{
		DoNothing,
		DefaultAnim,
		Hide,
		Destroy,
	}

	[Serializable]
	public class FrameInfo
	{
		public float length = 0f;
		public exAtlas atlas;
		public int index = -1;
	}

	public WrapMode wrapMode = WrapMode.Once;
	public StopAction stopAction = StopAction.DoNothing;
	public float speed = 1f;
	public List<FrameInfo> frameInfos = new List<FrameInfo>();

	[SerializeField] private float length_ = 0f;

	/// <summary>Length in seconds: the set length, else the sum of the frames' lengths.</summary>
	public float length
	{
		get
		{
			if (length_ > 0f)
			{
				return length_;
			}
			float total = 0f;
			for (int i = 0; i < frameInfos.Count; ++i)
			{
				total += frameInfos[i].length;
			}
			return total;
		}
		set { length_ = value; }
	}
}

/// <summary>Play state of one clip on one exSpriteAnimation.</summary>
public class exSpriteAnimState
{
	public string name;
	public exSpriteAnimClip clip;
	public WrapMode wrapMode;
	public float length;
	public float speed = 1f;
	public float time = 0f;

	public exSpriteAnimState(exSpriteAnimClip animClip)
	{
		clip = animClip;
		name = animClip.name;
		wrapMode = animClip.wrapMode;
		length = animClip.length;
		speed = animClip.speed;
	}

	public float normalizedTime
	{
		get { return length > 0f ? time / length : 1f; }
		set { time = value * length; }
	}

	/// <summary>Index of the frame shown at the current time.</summary>
	public int frame
	{
		get
		{
			List<exSpriteAnimClip.FrameInfo> frames = clip.frameInfos;
			if (frames.Count == 0)
			{
				return -1;
			}
			float t = time;
			if (wrapMode == WrapMode.Loop && length > 0f)
			{
				t = Mathf.Repeat(t, length);
			}
			float total = 0f;
			for (int i = 0; i < frames.Count; ++i)
			{
				total += frames[i].length;
				if (t < total)
				{
					return i;
				}
			}
			return frames.Count - 1;
		}
	}

	/// <summary>Start time of the given frame.</summary>
	public float FrameTime(int frameIndex)
	{
		float total = 0f;
		List<exSpriteAnimClip.FrameInfo> frames = clip.frameInfos;
		for (int i = 0; i < frameIndex && i < frames.Count; ++i)
		{
			total += frames[i].length;
		}
		return total;
	}
}

[RequireComponent(typeof(exSprite))]
public class exSpriteAnimation : MonoBehaviour
{
	public exSpriteAnimClip defaultAnimation;
	public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();
	public bool playAutomatically = false;

	private Dictionary<string, exSpriteAnimState> mStates;
	private exSpriteAnimState mCurrent;
	private bool mPlaying = false;
	private bool mPaused = false;

	private Dictionary<string, exSpriteAnimState> States
	{
		get
		{
			if (mStates == null)
			{
				mStates = new Dictionary<string, exSpriteAnimState>();
				if (defaultAnimation != null && !animations.Contains(defaultAnimation))
				{
					animations.Add(defaultAnimation);
				}
				for (int i = 0; i < animations.Count; ++i)
				{
					if (animations[i] != null)
					{
						mStates[animations[i].name] = new exSpriteAnimState(animations[i]);
					}
				}
			}
			return mStates;
		}
	}

	void Start()
	{
		if (playAutomatically && defaultAnimation != null)
		{
			Play(defaultAnimation.name, 0);
		}
	}

	void Update()
	{
		if (!mPlaying || mPaused || mCurrent == null)
		{
			return;
		}
		mCurrent.time += Time.deltaTime * mCurrent.speed;

		if (mCurrent.wrapMode == WrapMode.Loop)
		{
			ShowFrame(mCurrent);
		}
		else if (mCurrent.wrapMode == WrapMode.PingPong && mCurrent.length > 0f)
		{
			ShowFrame(mCurrent);
		}
		else if (mCurrent.time >= mCurrent.length)
		{
			// A clip that does not loop ends after its length, on its last frame.
			mCurrent.time = mCurrent.length;
			ShowFrame(mCurrent);
			exSpriteAnimState ended = mCurrent;
			mPlaying = false;
			mCurrent = null;
			OnClipEnded(ended);
		}
		else
		{
			ShowFrame(mCurrent);
		}
	}

	private void OnClipEnded(exSpriteAnimState ended)
	{
		switch (ended.clip.stopAction)
		{
			case exSpriteAnimClip.StopAction.DefaultAnim:
				PlayDefault();
				break;
			case exSpriteAnimClip.StopAction.Hide:
				exSprite sprite = GetComponent<exSprite>();
				if (sprite != null)
				{
					sprite.enabled = false;
				}
				break;
			case exSpriteAnimClip.StopAction.Destroy:
				Destroy(gameObject);
				break;
		}
	}

	private void ShowFrame(exSpriteAnimState state)
	{
		int frame = state.frame;
		if (frame < 0)
		{
			return;
		}
		exSpriteAnimClip.FrameInfo fi = state.clip.frameInfos[frame];
		exSprite sprite = GetComponent<exSprite>();
		if (sprite != null && (sprite.atlas != fi.atlas || sprite.index != fi.index))
		{
			sprite.SetSprite(fi.atlas, fi.index);
		}
	}

	/// <summary>Adds the clip (when missing) and returns its state.</summary>
	public exSpriteAnimState AddAnimation(exSpriteAnimClip clip)
	{
		if (!animations.Contains(clip))
		{
			animations.Add(clip);
		}
		exSpriteAnimState state = new exSpriteAnimState(clip);
		States[clip.name] = state;
		return state;
	}

	public void RemoveAnimation(exSpriteAnimClip clip)
	{
		animations.Remove(clip);
		exSpriteAnimState state;
		if (clip != null && States.TryGetValue(clip.name, out state) && state.clip == clip)
		{
			if (mCurrent == state)
			{
				Stop();
			}
			States.Remove(clip.name);
		}
	}

	/// <summary>The state of the clip of that name, null when there is none.</summary>
	public exSpriteAnimState GetAnimation(string name)
	{
		exSpriteAnimState state;
		if (name != null && States.TryGetValue(name, out state))
		{
			return state;
		}
		return null;
	}

	/// <summary>The state of the clip being played, null when none is.</summary>
	public exSpriteAnimState GetCurrentAnimation()
	{
		return mCurrent;
	}

	/// <summary>Plays the current clip again from its start, else the default clip.</summary>
	public void Play()
	{
		if (mCurrent != null)
		{
			Play(mCurrent.name, 0);
		}
		else
		{
			PlayDefault();
		}
	}

	public void Play(string name)
	{
		Play(name, 0);
	}

	/// <summary>Plays the clip of that name from the given frame.</summary>
	public void Play(string name, int frame)
	{
		exSpriteAnimState state = GetAnimation(name);
		if (state == null)
		{
			return;
		}
		mCurrent = state;
		mCurrent.time = state.FrameTime(frame);
		mPlaying = true;
		mPaused = false;
		ShowFrame(mCurrent);
	}

	public void PlayDefault()
	{
		if (defaultAnimation != null)
		{
			Play(defaultAnimation.name, 0);
		}
	}

	public void Stop()
	{
		if (mCurrent != null)
		{
			mCurrent.time = 0f;
		}
		mCurrent = null;
		mPlaying = false;
		mPaused = false;
	}

	public void Pause()
	{
		mPaused = true;
	}

	public void Resume()
	{
		mPaused = false;
	}

	/// <summary>True while a clip plays (the clip of that name, when a name is given).</summary>
	public bool IsPlaying(string name = "")
	{
		return enabled && mPlaying && mCurrent != null && (string.IsNullOrEmpty(name) || mCurrent.name == name);
	}

	/// <summary>Shows the given frame of the clip of that name without playing it.</summary>
	public void SetFrame(string name, int index)
	{
		exSpriteAnimState state = GetAnimation(name);
		if (state == null)
		{
			return;
		}
		state.time = state.FrameTime(index);
		ShowFrame(state);
	}
}
