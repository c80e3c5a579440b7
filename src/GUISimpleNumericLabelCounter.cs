/*
 * Animates a numeric UILabel toward whatever value other code writes into it, counting step by
 * step over about m_timeToChange seconds and playing resource-specific sounds. Other code only
 * sets the label text. Update notices that the text no longer matches the last value it wrote,
 * puts the old value back, makes the written value the target and then ticks toward it each frame.
 * Initialise resets all values and picks the sound pair. OnEnable must have created the audio
 * source before Update runs, because Update uses it without a null check.
 */
using System;
using UnityEngine;

public class GUISimpleNumericLabelCounter : MonoBehaviour
{
	private UILabel m_targetLabel;
	private float m_currentValue;
	private float m_targetValue;
	private float m_expectedLiveValue;
	private float m_currentLiveValue;
	private int m_countingSpeed;
	public float m_timeToChange = 1.0f;

	AudioSource m_loopedAudioSource;
	enum CounterState
	{
		Nothing,
		TickingUp,
		TickingDown,
		Finished,
	}

	public Action OnCountFinished;

	ESFXEvent m_startSFX;
	ESFXEvent m_endSFX;
	bool m_countUp;
	public bool m_loopSoundFX = true;
	bool m_audiosourceFirstLoop =  true;
	bool mCounterHasFinish = false;

	void Awake()
	{
		m_targetLabel = GetComponent<UILabel>();

		// The text is split at 'k' or 'M', so "12k" parses as 12; if parsing fails, TryParse
		// leaves 0.
		string[] strings = m_targetLabel.text.Split('k', 'M');// remove any suffixes like k,M, they are just visual
		float.TryParse(strings[0], out m_currentLiveValue);
		m_expectedLiveValue = m_currentLiveValue;
	}

    void OnEnable()
    {
		if (m_loopedAudioSource == null)
		{
			// Each enabled counter owns its own instance of the sound prefab, and OnDisable
			// destroys it again.
			m_loopedAudioSource = ((GameObject)GameObject.Instantiate(MonoSingleton<SFXPlayer>.Instance.SoundPrefab)).GetComponent<AudioSource>();
		}
    }

    // Stops currently playing looping SFX if still playing and clears it.
    void OnDisable()
    {
		if (m_loopedAudioSource != null)
		{
			m_loopedAudioSource.Stop();
			GameObject.Destroy(m_loopedAudioSource.gameObject);
			m_loopedAudioSource = null;
		}
    }

	public void EndSFX()
	{
		// stop the sound and play the end sfx
		if (m_countUp)
		{
			// Only rising counts stop the loop here; resetting the first-loop flag lets the next
			// rise start its sound again.
			m_loopedAudioSource.Stop();
			m_loopedAudioSource.loop = false;
			m_audiosourceFirstLoop = true;
			SFXBankEntry currSFX = m_endSFX != ESFXEvent.None ? MonoSingleton<SFXPlayer>.Instance.GetSFX(m_endSFX) : null;
			if(currSFX != null)
			{
				m_loopedAudioSource.clip = currSFX.Clip;
				m_loopedAudioSource.volume = currSFX.Volume;
				m_loopedAudioSource.Play();
			}
		}
	}

	public void Initialise(int initValue, RewardType type, bool countUp)
	{
		// m_countUp is only set through this overload; the two-argument form keeps whatever value
		// it had, false by default.
		m_countUp = countUp;
		Initialise(initValue, type);
	}

	public void Initialise(int initValue, RewardType type)
	{
		// All four values are set equal, so the next Update sees no pending change and does not
		// count from the previous number.
		m_currentValue = initValue;
		m_currentLiveValue = initValue;
		m_targetValue = initValue;
		m_expectedLiveValue = initValue;

		if(m_targetLabel != null)
		{
			m_targetLabel.text = m_currentValue.ToString();
		}

		// Amber, Food, Silver, Wood and Special each get a count and a stop event. None and
		// unknown types get no events, and since Update checks the end event before playing, they
		// stay silent.
		switch(type)
		{
			case RewardType.Amber:
				m_startSFX = ESFXEvent.UIResourceAmberCountUp;
				m_endSFX = ESFXEvent.UIResourceAmberCountStop;
				break;
			case RewardType.Food:
				m_startSFX = ESFXEvent.UIResourceFoodCountUp;
				m_endSFX = ESFXEvent.UIResourceFoodCountStop;
				break;
			case RewardType.Silver:
				m_startSFX = ESFXEvent.UIResourceSilverCountUp;
				m_endSFX = ESFXEvent.UIResourceSilverCountStop;
				break;
			case RewardType.Wood:
				m_startSFX = ESFXEvent.UIResourceWoodCountUp;
				m_endSFX = ESFXEvent.UIResourceWoodCountStop;
				break;
			case RewardType.Special:
				m_startSFX = ESFXEvent.UIResourceXPCountUp;
				m_endSFX = ESFXEvent.UIResourceXPCountStop;
				break;
			case RewardType.None:
			default:
				m_startSFX = ESFXEvent.None;
				m_endSFX = ESFXEvent.None;
				break;
		}
	}
	
	private void Update ()
	{
		string[] strings = m_targetLabel.text.Split('k', 'M');// remove any suffixes like k,M, they are just visual
		float.TryParse(strings[0], out m_currentLiveValue);
		// check for external value change in labail itself
		if(m_currentLiveValue != m_expectedLiveValue)
		{
			m_targetLabel.text = m_expectedLiveValue.ToString();
			m_targetValue = m_currentLiveValue;
			// This is the units per second that close the gap in m_timeToChange seconds: from 100
			// to 400 with 1 second gives 300.
			m_countingSpeed = (int)(Mathf.Abs(m_currentValue-m_targetValue)/m_timeToChange);
			// A sound starts only for an increase, while nothing is playing and no sound has
			// started since the last EndSFX. Counters not counting up play the stop sound once,
			// without looping.
			if(!m_loopedAudioSource.isPlaying && m_audiosourceFirstLoop && m_currentLiveValue > m_expectedLiveValue)
			{
				SFXBankEntry currSFX = m_endSFX != ESFXEvent.None ? MonoSingleton<SFXPlayer>.Instance.GetSFX(m_countUp ? m_startSFX : m_endSFX) : null;
				if(currSFX != null)
				{
					m_loopedAudioSource.clip = currSFX.Clip;
					m_loopedAudioSource.volume = currSFX.Volume;
					m_loopedAudioSource.loop = m_countUp && m_loopSoundFX;
					m_loopedAudioSource.Play();
					m_audiosourceFirstLoop = false;
				}
			}
		}

		if(m_currentValue != m_targetValue)
		{
			// At 300 per second and a 0.016 s frame, (int)4.8 gives a step of 4. Steps below 1 are
			// raised to 1 so that small gaps still finish.
			int diff = (int)(m_countingSpeed * MonoSingleton<App>.Instance.GameTimer.GetDeltaTime());
			
			if(diff == 0)
			{
				diff = 1;
			}

			if(m_currentValue < m_targetValue)
			{
				m_currentValue = Mathf.Min(m_currentValue+diff,m_targetValue);
				if(m_currentValue == m_targetValue)
				{
					// Rising counts play the end sound; falling ones finish silently unless a
					// rising loop is still playing.
					EndSFX();

					mCounterHasFinish = true;
				}
			}
			else
			{
				m_currentValue = Mathf.Max(m_currentValue-diff,m_targetValue);
				if(m_currentValue == m_targetValue)
				{
					if(m_loopedAudioSource.loop)
					{
						EndSFX();
					}

					mCounterHasFinish = true;
				}
			}
			// Recording what was written keeps this text from being read as an external change on
			// the next frame.
			m_expectedLiveValue = m_currentValue;
			m_targetLabel.text = m_currentValue.ToString();

			if(mCounterHasFinish && OnCountFinished != null)
			{
				mCounterHasFinish = false;
				OnCountFinished();
			}
		}
	}
}
