/*
 * Shows the end-of-combat result screen as a timed reveal of completed areas, collected resources,
 * experience and the mission reward. Setup copies the outcome and combat stats into fields and
 * hides every section. Update then opens the areas section and starts a coroutine chain. Counting
 * labels report back through OnCounterFinished, which lowers mfinishCounter and starts the next
 * stage chosen by mCurrentPanelState; a stage with nothing to count moves on by itself.
 * SkipAnimations jumps straight to the done state and writes every final value, and Share and
 * Dismiss act on the finished screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Actions;

public class CombatResultPanel : MonoBehaviour {

	[SerializeField] private UILabel m_title;

	[SerializeField] private UILabel    m_completedAreasLbl = null;

	[SerializeField] private UILabel    m_collectedSilverLbl = null;
	[SerializeField] private UILabel    m_collectedAmberLbl = null;
	[SerializeField] private UILabel    m_collectedWeaponsLbl = null;
	[SerializeField] private UILabel    m_collectedFoodLbl = null;

	/// <summary>
	/// Experience rows shown only when the reward level is Quest; Setup toggles their parent
	/// objects.
	/// </summary>
	[SerializeField] private UILabel    m_acquiredXPLbl;
	[SerializeField] private UILabel    m_bonusXPLbl;

	/// <summary>
	/// Experience and bonus rows used for non-quest missions, the counterpart of the quest pair
	/// above.
	/// </summary>
	[SerializeField] private UILabel    m_dynamicXPLbl;
	[SerializeField] private UILabel    m_dynamicbonusXPLbl;
	[SerializeField] private UILabel    m_dynamicbonusFameLbl;

	/// <summary>
	/// Active only when the mission was lost.
	/// </summary>
	[SerializeField] private GameObject m_FAIL = null;

	[SerializeField] private UISprite   m_rewardIcon;
	[SerializeField] private UILabel    m_rewardAmountLbl;

	[SerializeField] private GameObject m_areasPanel;
	[SerializeField] private GameObject m_collectedPanel;
	[SerializeField] private GameObject m_rewardsPanel;

	[SerializeField] private GameObject m_fireworks;

	/// <summary>
	/// At the end exactly one close button is active: this one together with the share button, or
	/// the centre one on its own.
	/// </summary>
	[SerializeField] private GameObject m_buttonClose;
	[SerializeField] private GameObject m_buttonCloseCentre;

	[SerializeField] private GameObject m_fameBadge;

	[SerializeField] private GameObject m_facebookShareButton;

	/// <summary>
	/// Seconds between reaching the done state and showing the close buttons.
	/// </summary>
	private float mConfimButtonShowDelay = 1;

	// completition stats
	private int mNumTotalAreas = 0;
	private int mNumAreasCompleted = 0;

	private int mTotalSilverCollected = 0;
	private int mTotalAmberCollected = 0;
	private int mTotalFoodCollected = 0;
	private int mTotalWoodCollected = 0;
	private int mTotalWeaponsCollected = 0;

	private int mTotalExpAcquired = 0;
	private int mBonusExpAcquired = 0;
	private int mBonusFameAcquired = 0;

	/// <summary>
	/// Current stage of the reveal; once it is done, Update, OnCounterFinished and the stage
	/// coroutines stop advancing.
	/// </summary>
	private PanelState mCurrentPanelState = PanelState.none;

	// 0-1 acquired rewards
	private MissionReward   mMissionReward;

	// 0-1 win or lose
	private bool        mSucceded = false;

	// 0-1 time spacing between panels and elements to count
	private int         mfinishCounter = 0;

	// 0-1 delay to show panels and let the user see the counting transition ani
	private float       mSequenceDelay = 0f;
	/// <summary>
	/// Both delays stay 0 in this class, so stages wait only for the frames WaitForSeconds and
	/// delayCountingSequence yield.
	/// </summary>
	private float       mCountingDelay = 0f;

	/// <summary>
	/// Must run before each showing. Clearing m_skipped lets this result be skipped once, and
	/// deactivating m_areasPanel is what makes Update start a fresh sequence on the next frame.
	/// </summary>
	public void Setup(bool win, MissionReward reward) {

		m_skipped = false;

		CombatController controller = CombatController.GetInstance();

		mNumTotalAreas = controller.MissionPages;
		// Quest missions count pages reached, one fewer on a loss: page index 3 gives 3 on a win,
		// 2 on a loss. Other missions count a single area, 1 on a win and 0 on a loss.
		mNumAreasCompleted = controller.CurrentMission.GetMission().IsQuestMission ? 
			controller.CurrentMissionPageIndex - (win ? 0 : 1) : 
			(win ? 1 : 0);

		mTotalSilverCollected = controller.CombatStats.GetStat(CombatStatType.SILVEREARNED);
		mTotalAmberCollected = controller.CombatStats.GetStat(CombatStatType.GOLDEARNED);
		mBonusFameAcquired = controller.CombatStats.GetStat(CombatStatType.FAMEBONUS);
		mBonusExpAcquired = controller.CombatStats.GetStat(CombatStatType.XPBONUS);
		// XP gained includes the bonus, so the bonus is taken out to count it separately: 120
		// gained with 20 bonus shows 100 here and 20 on the bonus label.
		mTotalExpAcquired = controller.CombatStats.GetStat(CombatStatType.XPGAINED) - mBonusExpAcquired;
		mTotalFoodCollected = controller.CombatStats.GetStat(CombatStatType.FOOD_FOUND);
		mTotalWoodCollected = controller.CombatStats.GetStat(CombatStatType.WOOD_FOUND);
		mTotalWeaponsCollected = controller.CombatStats.GetStat(CombatStatType.WEAPONS_FOUND);
		

		m_FAIL.SetActive(!win);

		m_rewardAmountLbl.gameObject.SetActive(false);

		// Resetting to none, with the areas panel hidden below, lets Update restart the sequence
		// even after a previous run reached done.
		mCurrentPanelState = PanelState.none;

		m_areasPanel.SetActive(false);
		m_collectedPanel.SetActive(false);
		m_rewardsPanel.SetActive(false);
		m_fireworks.SetActive(false);
		m_buttonClose.SetActive(false);
		m_buttonCloseCentre.SetActive(false);
		m_facebookShareButton.SetActive(false);

		mMissionReward = reward;
		mSucceded = win;

		// Quest missions use the acquired and bonus XP rows; other missions use the dynamic XP
		// row.
		bool isquestMission = reward.level == DifficultyLevel.Quest;
		m_bonusXPLbl.transform.parent.gameObject.SetActive(isquestMission);
		m_acquiredXPLbl.transform.parent.gameObject.SetActive(isquestMission);
		m_dynamicXPLbl.transform.parent.gameObject.SetActive(!isquestMission);


		m_title.gameObject.SetActive (true);

		// The title picks one of four strings from the win flag and the quest level.
		if(win) {
			m_title.text = isquestMission ? "STRING_QUEST_COMPLETE" : "STRING_MISSION_COMPLETE";
		} else {
			m_title.text = isquestMission ? "STRING_QUEST_FAILED" : "STRING_MISSION_FAILED";
		}
	}

	/// <summary>
	/// Starts the reveal whenever the areas section is inactive and the state is not done.
	/// Activating the section first keeps this from firing again on later frames.
	/// </summary>
	void Update() {
		if(!m_areasPanel.activeSelf && mCurrentPanelState != PanelState.done) {
			m_areasPanel.SetActive(true);
			m_completedAreasLbl.text = mNumAreasCompleted + "/" + mNumTotalAreas;

			StartCoroutine("startCountingSequence");
		}
	}

	/// <summary>
	/// First stage: after the sequence delay it shows the collected resources and either waits for
	/// their counters or moves straight on to experience.
	/// </summary>
	IEnumerator startCountingSequence () {

		yield return StartCoroutine("delayCountingSequence");

		mCurrentPanelState = PanelState.collectPanel;

		// 	preset to counter start
		mfinishCounter = 0;
		// One pending counter for each nonzero resource, and OnCounterFinished moves on when this
		// reaches zero. Wood has no label or counter listener, so it adds no pending count.
		if (mTotalSilverCollected > 0) {
			mfinishCounter++;
		}
		
		if (mTotalAmberCollected > 0) {
			mfinishCounter++;
		}
		
		if (mTotalWeaponsCollected > 0) {
			mfinishCounter++;
		}
		
		if (mTotalFoodCollected > 0) {
			mfinishCounter++;
		}
		
		m_collectedPanel.SetActive(true);

		// The collected panel is already visible here, so this wait sets how long its values sit
		// before the counts are written.
		yield return new WaitForSeconds(mCountingDelay);

		// inicialize numbers txt		
		m_collectedSilverLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(0, RewardType.None);
		m_collectedAmberLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(0, RewardType.None);
		m_collectedWeaponsLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(0, RewardType.None);
		m_collectedFoodLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(0, RewardType.None);
		
		// connect delegates
		m_collectedSilverLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished -= OnCounterFinished;
		m_collectedAmberLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished -= OnCounterFinished;
		m_collectedWeaponsLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished -= OnCounterFinished;
		m_collectedFoodLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished -= OnCounterFinished;
		m_collectedSilverLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished += OnCounterFinished;
		m_collectedAmberLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished += OnCounterFinished;
		m_collectedWeaponsLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished += OnCounterFinished;
		m_collectedFoodLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished += OnCounterFinished;
		
		// assign texts
		m_collectedSilverLbl.text = mTotalSilverCollected.ToString();
		m_collectedAmberLbl.text = mTotalAmberCollected.ToString();
		m_collectedWeaponsLbl.text = mTotalWeaponsCollected.ToString();
		m_collectedFoodLbl.text = mTotalFoodCollected.ToString();
		
		// no counting needed, omit and go to next sequence
		if (mfinishCounter == 0) {
			yield return StartCoroutine("delayCountingSequence");
			StartCoroutine("OnCollectedPanelCountersFinished");
		}

	}

	/// <summary>
	/// Waits the sequence delay and then one more frame, and is yielded on to space stages apart.
	/// </summary>
	IEnumerator delayCountingSequence () {
		yield return new WaitForSeconds(mSequenceDelay);
		yield return null;
	}

	/// <summary>
	/// Second stage: experience. The done check stops it from running once SkipAnimations or the
	/// last stage has taken over.
	/// </summary>
	IEnumerator OnCollectedPanelCountersFinished() {

		if (mCurrentPanelState != PanelState.done) {

			mCurrentPanelState = PanelState.experiencePanel;
			
			yield return new WaitForSeconds(mCountingDelay);
		
			bool quest = mMissionReward.level == DifficultyLevel.Quest;
			
			if (quest) {
				// inicialize numbers txt
				m_bonusXPLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(mBonusExpAcquired, RewardType.Special);
			
				// Removing the handler before adding it keeps a single subscription when Setup and
				// the sequence run again on the same labels.
				m_acquiredXPLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(0, RewardType.Special, true);

				// connect delegates
				m_acquiredXPLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished -= OnCounterFinished;
				m_acquiredXPLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished += OnCounterFinished;
			
				// assign texts
				m_acquiredXPLbl.text = mTotalExpAcquired.ToString();
			} else {
				// inicialize numbers txt
				m_dynamicXPLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(0, RewardType.Special, true);
				
				// connect delegates
				m_dynamicXPLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished -= OnCounterFinished;
				m_dynamicXPLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished += OnCounterFinished;
				
				// assign texts
				m_dynamicXPLbl.text = mTotalExpAcquired.ToString();
				m_dynamicbonusXPLbl.text = mBonusExpAcquired.ToString();
			}
		
			// 	preset to counter start
			mfinishCounter = 0;
		
			if (mTotalExpAcquired > 0) {
				mfinishCounter++;
			}
		
			// no counting needed, omit and go to next sequence
			if (mfinishCounter == 0) {
				yield return StartCoroutine("delayCountingSequence");
				StartCoroutine("OnExperiencePanelCounterFinished");
			}
		}
		
		yield return null;
	}

	/// <summary>
	/// Third stage: shows the reward and always advances by itself after the sequence delay; no
	/// counter listener is attached here, so the count of 0 is never used.
	/// </summary>
	IEnumerator OnExperiencePanelCounterFinished() {

		if (mCurrentPanelState != PanelState.done) {

			mCurrentPanelState = PanelState.rewardsPanel;

			mfinishCounter = 0;

			m_rewardsPanel.SetActive(true);

			// The reward icon name is looked up only outside the level launcher.
			if (!MonoSingleton<App>.Instance.InLevelLauncher) {
				m_rewardIcon.spriteName = mMissionReward.GetRewardIconName();
			}
		
			yield return new WaitForSeconds(mCountingDelay);
		
			// The amount label shows only when the rewards manager says this reward's quantity
			// should be displayed.
			bool rewardAmountActive = MonoSingleton<App>.Instance.MissionRewardsManager.DisplayRewardQuantity(mMissionReward);
			m_rewardAmountLbl.gameObject.SetActive(rewardAmountActive);
			if (rewardAmountActive) {

				// inicialize numbers txt		
				m_rewardAmountLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(mMissionReward.amount, RewardType.None);
			
				// assign texts
				m_rewardAmountLbl.text = mMissionReward.amount.ToString();
			}

			yield return StartCoroutine("delayCountingSequence");
			StartCoroutine("OnRewardsPanelCounterFinished");
		
			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// Final stage: setting done makes any later counter callback or stage coroutine do nothing.
	/// </summary>
	IEnumerator OnRewardsPanelCounterFinished() {
		m_fameBadge.SetActive(mBonusFameAcquired > 0);
		m_dynamicbonusFameLbl.text = "+" + mBonusFameAcquired.ToString();
		mCurrentPanelState = PanelState.done;
		
		// Fireworks only on a win.
		m_fireworks.SetActive(mSucceded);

		yield return new WaitForSeconds(mConfimButtonShowDelay);

		bool isQuestMission = mMissionReward.level == DifficultyLevel.Quest;
		// The share button appears only for a won quest mission whose current quest mission ID is
		// above 9; otherwise only the centre close button shows.
		bool showShare = isQuestMission && mSucceded && MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID > 9;

		m_buttonClose.SetActive(showShare);
		m_buttonCloseCentre.SetActive(!showShare);
		m_facebookShareButton.SetActive(showShare);
		yield return null;
	}

	/// <summary>
	/// Called by each counting label when its count ends. When the pending count falls to zero or
	/// below it starts the stage after the current one: with silver 5, amber 0, weapons 2 and food
	/// 0 the count starts at 2 and the second callback moves on to experience.
	/// </summary>
	void OnCounterFinished() {

		if (mCurrentPanelState != PanelState.done) {

			mfinishCounter--;

			if (mfinishCounter <= 0) {
				switch (mCurrentPanelState) {

				case PanelState.collectPanel:
					StartCoroutine("OnCollectedPanelCountersFinished");
					break;

				case PanelState.experiencePanel:
					StartCoroutine("OnExperiencePanelCounterFinished");
					break;

				case PanelState.rewardsPanel:
					StartCoroutine("OnRewardsPanelCounterFinished");
					break;
				}
			}
		}
	}

	/// <summary>
	/// Cleared by Setup, so each showing can be skipped only once.
	/// </summary>
	bool m_skipped = false;
	/// <summary>
	/// Ends the reveal at once. Stopping the string-started coroutines halts the chain, and done
	/// together with int.MaxValue as the pending count keeps any late OnCounterFinished call from
	/// starting a stage.
	/// </summary>
	void SkipAnimations () {
		if (!m_skipped) {
			m_skipped = true;
			
			StopCoroutine("startCountingSequence");
			StopCoroutine("OnCollectedPanelCountersFinished");
			StopCoroutine("OnExperiencePanelCounterFinished");
			StopCoroutine("OnRewardsPanelCounterFinished");
			PlayerHUD.Instance.HideCombatBanner();
			mCurrentPanelState = PanelState.done;
			mfinishCounter = int.MaxValue;
			
			m_collectedPanel.SetActive(true);

			// Handlers are removed before the counters are set to their final values, so finishing
			// them here cannot call back into the sequence.
			m_collectedSilverLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished -= OnCounterFinished;
			m_collectedAmberLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished -= OnCounterFinished;
			m_collectedWeaponsLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished -= OnCounterFinished;
			m_collectedFoodLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished -= OnCounterFinished;
			
			// Each counter is initialised straight to its final total and EndSFX is called on it.
			m_collectedSilverLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(mTotalSilverCollected, RewardType.None);
			m_collectedAmberLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(mTotalAmberCollected, RewardType.None);
			m_collectedWeaponsLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(mTotalWeaponsCollected, RewardType.None);
			m_collectedFoodLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(mTotalFoodCollected, RewardType.None);
			
			m_collectedSilverLbl.GetComponent<GUISimpleNumericLabelCounter>().EndSFX();
			m_collectedAmberLbl.GetComponent<GUISimpleNumericLabelCounter>().EndSFX();
			m_collectedWeaponsLbl.GetComponent<GUISimpleNumericLabelCounter>().EndSFX();
			m_collectedFoodLbl.GetComponent<GUISimpleNumericLabelCounter>().EndSFX();
			
			bool isquestMission = mMissionReward.level == DifficultyLevel.Quest;
			if (isquestMission) {

				m_acquiredXPLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished -= OnCounterFinished;
				m_acquiredXPLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(mTotalExpAcquired, RewardType.Special);
				m_acquiredXPLbl.GetComponent<GUISimpleNumericLabelCounter>().EndSFX();
				m_bonusXPLbl.text = mBonusExpAcquired.ToString();
			} else {
				m_dynamicXPLbl.GetComponent<GUISimpleNumericLabelCounter>().OnCountFinished -= OnCounterFinished;
				m_dynamicXPLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(mTotalExpAcquired, RewardType.Special);
				m_dynamicXPLbl.GetComponent<GUISimpleNumericLabelCounter>().EndSFX();
				m_dynamicbonusXPLbl.text = mBonusExpAcquired.ToString();
				// The fame badge and fame text are set in this non-quest branch only.
				m_fameBadge.SetActive(mBonusFameAcquired > 0);
				m_dynamicbonusFameLbl.text = "+" +  mBonusFameAcquired.ToString();
			}
			
			m_rewardsPanel.SetActive(true);
			m_rewardIcon.spriteName = mMissionReward.GetRewardIconName();

			bool rewardAmountActive = MonoSingleton<App>.Instance.MissionRewardsManager.DisplayRewardQuantity(mMissionReward);
			m_rewardAmountLbl.gameObject.SetActive(rewardAmountActive);
			if (rewardAmountActive) {
				m_rewardAmountLbl.GetComponent<GUISimpleNumericLabelCounter>().Initialise(mMissionReward.amount, RewardType.None);
				m_rewardAmountLbl.GetComponent<GUISimpleNumericLabelCounter>().EndSFX();
				m_rewardAmountLbl.text = mMissionReward.amount.ToString();
			}
			
			m_fireworks.SetActive(mSucceded);
	
			bool isQuestMission = mMissionReward.level == DifficultyLevel.Quest;
			// Same close and share button choice as OnRewardsPanelCounterFinished.
			bool showShare = isQuestMission && mSucceded && MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID > 9;

			m_buttonClose.SetActive(showShare);
			m_buttonCloseCentre.SetActive(!showShare);
			m_facebookShareButton.SetActive(showShare);
		}
	}

	/// <summary>
	/// Builds a feed message from the last started mission and the reward type, then opens the
	/// social feed dialog with it.
	/// </summary>
	void Share() {

		Mission m = MonoSingleton<App>.Instance.MissionManager.LastStartedMission;

		string reward;
		switch(mMissionReward.type) {
		case RewardType.Acorn:
			reward = StringLocalisation.Localise("STRING_SHARE_REWARD_ACORN");
			break;
		case RewardType.Amber: 
			reward = StringLocalisation.Localise("STRING_SHARE_REWARD_AMBER");
			break;
		case RewardType.Silver: 
			reward = StringLocalisation.Localise("STRING_SHARE_REWARD_SILVER");
			break;
		// Refugee rewards: the Trader ID has its own string; otherwise the temporary refugee
		// decides between hero, rescued hero (already housed) and villager. A null refugee leaves
		// the reward empty.
		case RewardType.Refugee:

			reward = string.Empty;

			if (mMissionReward.rewardID == "Trader") {
				reward = StringLocalisation.Localise("STRING_SHARE_REWARD_TRADER");
			} else {
				Character c = MonoSingleton<App>.Instance.MissionRewardsManager.RewardTempRefugee;
				if (c != null) {
					if (c.IsHero()) {
						reward = StringLocalisation.Localise(c.HasBeenHoused ? "STRING_SHARE_REWARD_HERO_RESCUE" : "STRING_SHARE_REWARD_HERO");
					} else {
						reward = StringLocalisation.Localise("STRING_SHARE_REWARD_VILLAGER");
					}
				}
			}

			break;
		case RewardType.Weapon:
			reward = StringLocalisation.Localise("STRING_SHARE_REWARD_WEAPON");
			break;
		case RewardType.Blueprint:
			reward = StringLocalisation.Localise("STRING_SHARE_REWARD_BLUEPRINT");
			break;
		case RewardType.SpecialPower:
			reward = StringLocalisation.Localise("STRING_SHARE_REWARD_SPECIAL_MOVE");
			break;
		default:
			reward = string.Empty;
			break;
		}

		string msg;
		// With a reward text the post is formatted with the localised mission name first and the
		// reward second; an empty reward uses the generic post, which has no mission name.
		if (!string.IsNullOrEmpty(reward)) {
			msg = string.Format(
				StringLocalisation.Localise("STRING_SHARE_POST"), 
				StringLocalisation.Localise(m.MissionName), 
				reward
			);
		} else {
			msg = StringLocalisation.Localise("STRING_SHARE_POST_GENERIC");
		}

		SocialManager.Instance.FeedDialog(msg);
	}

	/// <summary>
	/// Closes the screen. Outside the level launcher it counts this mission toward the ad interval,
	/// may show an end-of-mission ad, then hides the screen and sends combat back to the tree;
	/// inside the launcher it returns to the connection screen.
	/// </summary>
	void Dismiss() {
		MonoSingleton<SFXPlayer>.Instance.StopSFX();
		if (!MonoSingleton<App>.Instance.InLevelLauncher) {


			MonoSingleton<App>.Instance.LRPlayer.NumMissionsSinceAdShown++;
			// Ads are considered only for players who have not spent money, and the game database
			// decides from the active quest number and the missions since the last ad.
			if (!MonoSingleton<App>.Instance.LRPlayer.Currencies.HasSpentMoney &&
				MonoSingleton<App>.Instance.GameDB.ShoudDisplayAd(MonoSingleton<App>.Instance.MissionManager.GetActiveQuestNumber(),MonoSingleton<App>.Instance.LRPlayer.NumMissionsSinceAdShown))
			{
				AdStatus status = AdNetworks.Instance.ShowAd(AdLocation.endMission);
				// The interval restarts from zero whenever an ad was attempted, whether or not it
				// was shown.
				if (status != AdStatus.notAttempted)
				{
					MonoSingleton<App>.Instance.LRPlayer.NumMissionsSinceAdShown = 0;	
				}
			}

			PlayerHUD.Instance.HideCombatBanner();
			this.gameObject.SetActive(false);
			CombatController.GetInstance().SetNextStage(BattleStage.BACKTOTREE);
		} else {
			MonoSingleton<App>.Instance.GoBackToConnectionScreen();
		}
	}
	/// <summary>
	/// Stages in the order they run; done is terminal until Setup resets to none.
	/// </summary>
	private enum PanelState {
		none,
		collectPanel,
		experiencePanel,
		rewardsPanel,
		done
	}
}
