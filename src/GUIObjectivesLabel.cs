/*
 * Shows the current objective title and its step as two labels that slide and fade when their text
 * changes. ObjectiveManager events feed UpdateObjectiveLabel, which stores pending text. It then
 * either swaps the text in at once or plays a pulse first and afterwards calls
 * StartObjectiveLabelTween. A changed label tweens out, and OnObjectiveTweenOutFinished brings it
 * back in with the new text. While the object is inactive, animations and the full-screen
 * completion banner are recorded as pending and replayed in OnEnable. Initialise must be called to
 * subscribe to the events.
 */
using UnityEngine;
using System;

public class GUIObjectivesLabel : MonoBehaviour
{
	public Action<int> OnUpdateRewardIndicator;

	[SerializeField]
	private GameObject m_objective;

	[SerializeField]
	private GameObject m_subObjective;

	[SerializeField]
	private UILabel m_subObjectiveDash;

	[SerializeField]
	private TweenPosition m_tweenPosition;

	[SerializeField]
	private ParticleSystem m_newEffect;

	[SerializeField]
	private ParticleSystem m_completeEffect;

	[SerializeField]
	private GameObject m_completeFullScreenPrefab;

	private GameObject m_completeFullScreen;

	/// <summary>
	/// Set when text changed while the object was inactive, or when it was disabled mid-change;
	/// OnEnable then plays the pulse and the swap.
	/// </summary>
	private bool m_pendingObjectiveAnim;

	/// <summary>
	/// Set when the completion banner was due or still showing as the object went inactive, so
	/// OnEnable can recreate it.
	/// </summary>
	private bool m_pendingObjectiveFullScreen;

	/// <summary>
	/// Fades the label widgets alongside the slide. Its Start and End also tell DisplayObjectives
	/// which direction was last requested.
	/// </summary>
	private LinearTween m_objectiveAlphaTween = new LinearTween();

	/// <summary>
	/// Text waiting for StartObjectiveLabelTween to swap it in; OnDisable treats a non-empty value
	/// as an unfinished change.
	/// </summary>
	private string m_pendingObjectiveText = string.Empty;

	private string m_pendingSubObjectiveText = string.Empty;

	private string m_objectiveText = string.Empty;

	private string m_subObjectiveText = string.Empty;

	/// <summary>
	/// UpdateObjectiveLabel does nothing while this is false, so the order in which
	/// ShowObjectiveLabels changes it matters.
	/// </summary>
	private bool m_isDisplayingObjectiveText = false;

	private void OnDestroy()
	{
		ObjectiveManager.OnObjectiveCompleted -= OnObjectiveCompleted;
		ObjectiveManager.CurrentObjectiveChanged -= UpdateObjectiveLabel;
		ObjectiveManager.OnProgressChanged -= UpdateStepProgress;

		DestroyObjectiveFullScreenEffect();

		// Cancels any pending pulses, label swaps and banner teardown that were scheduled with
		// Invoke.
		base.CancelInvoke();
	}

	private void OnEnable()
	{
		if(m_pendingObjectiveAnim)
		{
			// The swap is delayed by the pulse clip's length, so the text changes after the pulse
			// ends.
			AnimationState objComplete = m_subObjective.animation["ObjectivePulsing"];
			base.Invoke("StartObjectiveLabelTween", objComplete.length);
			m_subObjective.animation.Play("ObjectivePulsing");
			
			m_pendingObjectiveAnim = false;
		}

		if(m_pendingObjectiveFullScreen)
		{
			CreateObjectiveFullScreenEffect();
		}
	}

	private void OnDisable()
	{
		// The banner is destroyed on disable, so remember whether one was showing in order to
		// rebuild it.
		m_pendingObjectiveFullScreen = m_completeFullScreen != null;

		m_pendingObjectiveAnim = m_pendingObjectiveText != string.Empty;

		base.CancelInvoke();

		DestroyObjectiveFullScreenEffect();
	}

	private void LateUpdate()
	{
		// The fade runs only while both label objects are active.
		if(MonoSingleton<App>.Instance != null && m_objectiveAlphaTween.IsTweening && m_objective.activeInHierarchy && m_subObjective.activeInHierarchy)
		{
			float alpha = 0.0f;
			m_objectiveAlphaTween.Update(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime(), out alpha);

			TweenColor[] colours = m_tweenPosition.GetComponentsInChildren<TweenColor>();
			foreach(TweenColor tween in colours)
			{
				UIWidget w = tween.GetComponentInChildren<UIWidget>();
				
				// Scales each widget's colour-tween alpha by the fade. For example, a tween alpha
				// of 0.8 halfway through the fade (0.5) gives 0.4.
				w.alpha = Color.Lerp(tween.from, tween.to, tween.tweenFactor).a * alpha;
			}
		}
	}

	public void Initialise()
	{
		ObjectiveManager.OnObjectiveCompleted += OnObjectiveCompleted;
		ObjectiveManager.CurrentObjectiveChanged += UpdateObjectiveLabel;
		ObjectiveManager.OnProgressChanged += UpdateStepProgress;

		if(MonoSingleton<App>.Instance.ObjectiveManager.ObjectivesActive)
		{
			Objective objective = MonoSingleton<App>.Instance.ObjectiveManager.CurrentObjective;
			
			if(objective != null && !objective.IsComplete)
			{
				//SKIP anim
				UpdateObjectiveLabel(objective, true);
			}

			// A nonzero count of rewards to collect marks the labels as displayed, which decides
			// whether a later ShowObjectiveLabels call counts as a change.
			m_isDisplayingObjectiveText = MonoSingleton<App>.Instance.ObjectiveManager.GetNumberOfRewardsToCollect() != 0;
		}
	}

	/// <summary>
	/// Outside a fade, the slide's y decides: a show needs y above 0 and a hide needs y below 100.
	/// During a fade, its direction decides instead, so a hide during a fade-in reverses it while a
	/// repeated show is ignored.
	/// </summary>
	public void DisplayObjectives(bool visible)
	{
		if(m_tweenPosition != null)
		{
			//Play the sliding tween unless it is currently playing in the opposite direction or has already completed
			if((visible && ((m_tweenPosition.position.y > 0.0f && !m_objectiveAlphaTween.IsTweening) || (m_objectiveAlphaTween.End < m_objectiveAlphaTween.Start))) ||
			    (!visible && ((m_tweenPosition.position.y < 100.0f && !m_objectiveAlphaTween.IsTweening) || (m_objectiveAlphaTween.End > m_objectiveAlphaTween.Start))))
			{
				m_tweenPosition.Play(visible);

				// The alpha fade starts in the same direction as the slide.
				m_objectiveAlphaTween.Begin(visible ? 0.0f : 1.0f, visible ? 1.0f : 0.0f, 0.3f);
			}
		}
	}

	public void ShowObjectiveLabels(bool show)
	{
		bool changed = show != m_isDisplayingObjectiveText;

		if(changed && show) //Wants to show labels and currently not
		{
			// Set before the update, because UpdateObjectiveLabel ignores calls while this flag is
			// false.
			m_isDisplayingObjectiveText = show;

			UpdateObjectiveLabel(MonoSingleton<App>.Instance.ObjectiveManager.CurrentObjective, true);
		}
		else if(changed && !show) //Wants to remove labels
		{
			bool hasRewardsToCollect = !MonoSingleton<App>.Instance.ObjectiveManager.HasCollectedRewards(1); //0 is complete all objectives at start up
			
			if(hasRewardsToCollect)
			{
				//Show collect message instead
				UpdateObjectiveLabel(StringLocalisation.Localise("STRING_OBJECTIVE_COLLECT_TITLE"), StringLocalisation.Localise("STRING_OBJECTIVE_COLLECT_STEP"), true);
			}
			else
			{
				//Remove completely
				UpdateObjectiveLabel(string.Empty, string.Empty, true);
			}
			
			// Cleared only after the collect message call, since clearing it first would make that
			// call return early.
			m_isDisplayingObjectiveText = show;
		}
	}

	public void StopLoopingPulsingAnimation()
	{
		base.CancelInvoke("DoPlayPulsingAnimation");
	}

	public void PlayLoopingPulsingAnimation()
	{
		base.CancelInvoke("DoPlayPulsingAnimation");
		// Pulses at once and then every 3 seconds until StopLoopingPulsingAnimation; cancelling
		// first keeps repeats from stacking.
		base.InvokeRepeating("DoPlayPulsingAnimation", 0.0f, 3.0f);
	}

	public void DoPlayPulsingAnimation()
	{
		m_subObjective.animation.Play("ObjectivePulsing");
	}

	/// <summary>
	/// Plays the completion burst and banner, then switches the labels: zero uncollected rewards
	/// brings back objective text, and any other count shows the collect message.
	/// </summary>
	private void OnObjectiveCompleted(Objective objective, int numUncollectedRewards)
	{
		if(m_completeEffect != null)
		{
			m_completeEffect.Play();
		}
		
		// An inactive object can't show the banner now, so OnEnable creates it later.
		if(!gameObject.activeInHierarchy)
		{
			m_pendingObjectiveFullScreen = true;
		}
		else
		{
			CreateObjectiveFullScreenEffect();
		}

		//Show rewards
		ShowObjectiveLabels(numUncollectedRewards == 0);
	}

	private void CreateObjectiveFullScreenEffect()
	{
		// Only one banner exists at a time, and it removes itself after its animation clip's
		// length through Invoke.
		if(m_completeFullScreen == null)
		{
			m_completeFullScreen = Instantiate(m_completeFullScreenPrefab) as GameObject;
			m_completeFullScreen.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_OBJECTIVE_COMPLETE");
			m_completeFullScreen.transform.parent = MenuManager.Instance.theCenterAnchor;
			
			UnityEngine.Animation objComplete = m_completeFullScreen.GetComponentInChildren<UnityEngine.Animation>();
			base.Invoke("DestroyObjectiveFullScreenEffect", objComplete.clip.length);
		}
	}

	private void DestroyObjectiveFullScreenEffect()
	{
		if(m_completeFullScreen != null)
		{
			Destroy(m_completeFullScreen);
		}

		m_completeFullScreen = null;
	}

	private void UpdateStepProgress(string description)
	{
		// Also stored, so that a later swap compares the new step text against this one.
		m_subObjectiveText = description;
		
		m_subObjective.GetComponentInChildren<UILabel>().text = m_subObjectiveText;
	}

	private void UpdateObjectiveLabel(Objective objective)
	{
		UpdateObjectiveLabel(objective, false);
	}

	private void UpdateObjectiveLabel(Objective objective, bool skipAnim)
	{
		if(objective != null)
		{
			UpdateObjectiveLabel(objective.Name, objective.CurrentStep.Description, skipAnim);
		}
		else
		{
			UpdateObjectiveLabel(string.Empty, string.Empty, skipAnim);
		}
	}

	private void UpdateObjectiveLabel(string title, string subTitle, bool skipAnim)
	{	
		// Ignored while labels are hidden or objectives are off, and any pending text is left as
		// it was.
		if(!m_isDisplayingObjectiveText || !MonoSingleton<App>.Instance.ObjectiveManager.ObjectivesActive)
		{
			return;
		}

		m_pendingObjectiveText = title;
		m_pendingSubObjectiveText = subTitle;

		if(!gameObject.activeInHierarchy) //Delay animation until active
		{
			m_pendingObjectiveAnim = true;
			return;
		}

		// Animates only when a title is already shown; a first display or a skipped animation
		// swaps the text immediately.
		if(!skipAnim && m_objectiveText != string.Empty)
		{
			//Animate off - delay if already doing something
			if(!IsInvoking("StartObjectiveLabelTween"))
			{
				AnimationState objComplete = m_subObjective.animation["ObjectivePulsing"];
				base.Invoke("StartObjectiveLabelTween", objComplete.length);
				m_subObjective.animation.Play("ObjectivePulsing");
			}
		}
		else
		{
			StartObjectiveLabelTween();
		}
	}

	private void StartObjectiveLabelTween()
	{
		// The old values are kept to detect which of the two labels actually changed.
		string oldObjText = m_objectiveText;
		string oldSubObjText = m_subObjectiveText;

		m_objectiveText = m_pendingObjectiveText;
		m_subObjectiveText = m_pendingSubObjectiveText;

		m_pendingObjectiveText = string.Empty;
		m_pendingSubObjectiveText = string.Empty;

		// The dash before the step shows only when there is step text.
		m_subObjectiveDash.text = m_subObjectiveText != string.Empty ? "-" : string.Empty;

		if(!m_objective.activeInHierarchy)
		{
			//Create and tween in
			m_objective.SetActive(true);
			TweenObjectiveLabel(m_objective, true, m_objectiveText, null);

			if(m_newEffect != null)
			{
				m_newEffect.Play();
			}
		}
		else if(oldObjText != m_objectiveText)
		{
			//Animate off and replace label object text when done.
			TweenObjectiveLabel(m_objective, false, null, OnObjectiveTweenOutFinished);

			if(m_newEffect != null)
			{
				m_newEffect.Play();
			}
		}

		if(!m_subObjective.activeInHierarchy)
		{
			//Create and tween in
			m_subObjective.SetActive(true);
			// The step label slides in 0.3 seconds after the title.
			base.Invoke("TweenSubobjectiveIn", 0.3f);
		}
		else if(oldSubObjText != m_subObjectiveText)
		{
			//Animate off and replace label object text when done.
			TweenObjectiveLabel(m_subObjective, false, null, OnObjectiveTweenOutFinished);
		}
	}

	/// <summary>
	/// Plays both tweens forward to bring the label in, or in reverse to send it out. A given text
	/// replaces the text of the label found in the children, and a given callback is attached to
	/// the position tween.
	/// </summary>
	private void TweenObjectiveLabel(GameObject objectiveObject, bool forward, string text, UITweener.OnFinished finishedCbFn)
	{
		TweenColor colourTween = objectiveObject.GetComponent<TweenColor>();
		TweenPosition posTween = objectiveObject.GetComponent<TweenPosition>();
		colourTween.Play(forward);
		posTween.Play(forward);
		
		if(text != null)
		{
			UILabel label = objectiveObject.GetComponentInChildren<UILabel>();
			
			if(label)
			{
				label.text = text;
			}
		}

		if(finishedCbFn != null)
		{
			// The callback stays attached until OnObjectiveTweenOutFinished removes it, so it runs
			// once per tween-out.
			posTween.onFinished += finishedCbFn;
		}
	}

	private void TweenSubobjectiveIn()
	{
		TweenObjectiveLabel(m_subObjective, true, m_subObjectiveText, null);
	}

	private void OnObjectiveTweenOutFinished(UITweener tweener)
	{
		// Detached first so the forward play that follows doesn't call it again when that play
		// finishes.
		tweener.onFinished -= OnObjectiveTweenOutFinished;

		// The title tweens straight back in with the stored new text.
		if(tweener.gameObject == m_objective)
		{
			TweenObjectiveLabel(tweener.gameObject, true, m_objectiveText, null);
		}
		else
		{
			//Give it a small delay before animating in
			base.Invoke("TweenSubobjectiveIn", 0.3f);
		}
	}
}
