/*
 * Shows the fame level label and progress fill, and animates gains with a linear tween. The player
 * raises OnFameGained, which sets up the tween. Update advances the tween each frame. When a level
 * is crossed, Update fills the bar to full once for each level in between, then tweens up to the
 * new progress. The label text also serves as the level currently shown, so it must always hold an
 * integer. A reversed instance draws the inverse fill and never subscribes to gains.
 */
using UnityEngine;

public class GUIFameProgress : MonoBehaviour
{
	[SerializeField]
	private UILabel m_levelLabel;

	[SerializeField]
	private UISprite m_progressFill;

	/// <summary>
	/// When true the fill shows one minus progress, so a progress of 0.25 draws 0.75.
	/// </summary>
	[SerializeField]
	private bool m_reverseFilling = false;

	[SerializeField]
	private GameObject m_fameGainFxPrefab;

	private GameObject m_fameGainFx;

	[SerializeField]
	private GameObject m_fameGainParticlePrefab;

	private GameObject m_fameGainParticle;

	[SerializeField]
	private float m_animSpeed = 1.0f;

	private LinearTween m_fillTween = new LinearTween();

	/// <summary>
	/// Target level of a level-up animation still in progress; 0 means no level-up is pending.
	/// </summary>
	private int m_pendingNewLevel = 0;

	private float m_pendingLevelProgress = 0.0f;

	/// <summary>
	/// Must be called before gains are animated, because subscribing happens here and not in Awake.
	/// </summary>
	public void Initialise()
	{
		if(!m_reverseFilling)
		{
			LRPlayer.OnFameGained += OnFameGained;
		}

		RefreshFameLabel();
	}

	public void RefreshFameLabel()
	{
		m_levelLabel.text = MonoSingleton<App>.Instance.LRPlayer.FameLevel.ToString();
		m_progressFill.fillAmount = m_reverseFilling ? 1.0f - MonoSingleton<App>.Instance.LRPlayer.FameProgress : MonoSingleton<App>.Instance.LRPlayer.FameProgress;
	}

	private void OnDestroy()
	{
		LRPlayer.OnFameGained -= OnFameGained;
	}

	private void Update()
	{
		if(m_fillTween.IsTweening)
		{
			float tweenProgress = 0.0f;
			if(m_fillTween.Update(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime(), out tweenProgress))
			{
				//Level up tween complete
				if(m_pendingNewLevel != 0)
				{
					// The shown level plus one. For example, with label 3 and pending level 5 this
					// gives 4, so the bar refills from empty at level 4 before level 5 is reached.
					int nextLevel = int.Parse(m_levelLabel.text) + 1;
					tweenProgress = m_pendingLevelProgress;

					if(nextLevel < m_pendingNewLevel)
					{
						//Do another anim for the next level
						m_levelLabel.text = nextLevel.ToString();
						m_fillTween.Begin(0.0f, 1.0f, m_animSpeed);
					}
					else
					{
						//End level up anim
						m_levelLabel.text = m_pendingNewLevel.ToString();

						//Start level progress tween on new level
						if(m_pendingLevelProgress > float.Epsilon)
						{
							// The duration argument scales with the distance to cover, so a fill
							// to 0.4 with m_animSpeed 2 gets 0.8.
							m_fillTween.Begin(0.0f, m_pendingLevelProgress, m_pendingLevelProgress * m_animSpeed);
						}

						m_pendingNewLevel = 0;
						m_pendingLevelProgress = 0.0f;
					}
				}
			}

			m_progressFill.fillAmount = m_reverseFilling ? 1.0f - tweenProgress : tweenProgress;
		}
		else if(m_fameGainFx != null)
		{
			//Delete the fx if not used
			Destroy(m_fameGainFx);
		}
	}

	private void OnFameGained(int level, float levelProgress, Transform instigatorTransform)
	{
		if(level != int.Parse(m_levelLabel.text))
		{
			//Do the animation to the end first before moving onto the next level
			m_pendingNewLevel = level;
			m_pendingLevelProgress = levelProgress;
			// First finish the current level's bar. For example, from a fill of 0.7 with speed 1
			// the tween gets 0.3 to reach full.
			m_fillTween.Begin(m_progressFill.fillAmount, 1.0f, (1.0f - m_progressFill.fillAmount) * m_animSpeed);
		}
		else
		{
			//Animate to the new progress
			float progress = Mathf.Abs(levelProgress - m_progressFill.fillAmount);

			// A zero-length tween is skipped when the progress hasn't visibly changed.
			if(!Mathf.Approximately(progress, 0.0f))
			{
				m_fillTween.Begin(m_progressFill.fillAmount, levelProgress, (progress) * m_animSpeed);
			}
		}

		// Only one gain effect exists at a time, and Update destroys it once the fill tween stops.
		if(m_fameGainFx == null && m_fameGainFxPrefab != null)
		{
			m_fameGainFx = Instantiate(m_fameGainFxPrefab, transform.position, transform.rotation) as GameObject;
			m_fameGainFx.transform.parent = this.transform;
			m_fameGainFx.transform.localPosition = Vector3.back * 5.0f;
		}

		if(m_fameGainParticlePrefab != null && instigatorTransform != null)
		{
			GameObject gainGo = Instantiate(m_fameGainParticlePrefab) as GameObject;

			// The particle starts at the instigator's position mapped into UI space, then
			// FameGainedEffect flies it to this widget.
			Vector3 startPt = MenuManager.Instance.WorldToUIPoint(instigatorTransform.position);
			gainGo.transform.position = startPt;

			// It is re-parented after its world position is set, so the local z can then be forced
			// to -1 without shifting it in x or y.
			gainGo.transform.parent = MenuManager.Instance.theCenterAnchor;
			Vector3 localPos = gainGo.transform.localPosition;
			localPos.z = -1.0f;
			gainGo.transform.localPosition = localPos;

			gainGo.GetComponent<FameGainedEffect>().SetEndPosition(this.transform.position);
		}
	}
}
