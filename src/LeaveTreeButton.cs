/*
 * Drives the button that leaves the tree scene and three mission tabs, one per dynamic mission
 * slot, each showing that slot's reward name, reward icon and a difficulty-coloured background.
 * Awake parks every tab's animation on its last frame and caches the icon scale. Init then runs on
 * the first tree-entered event, reads the current missions and subscribes to mission spawn,
 * activation and expiry events, which OnDestroy unsubscribes. Every refresh ends in the
 * seven-argument UpdateMissionInfo, which plays a tab's clip forward to show it and calls
 * MissionTimeFlashing to hide it. Blink and BlinkTask pulse a tab and its icon with tweens,
 * tracked in a list that OnDisable clears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaveTreeButton : MonoBehaviour
{
	[SerializeField]
	private GameObject easyMissionTab;

	[SerializeField]
	private GameObject mediumMissionTab;

	[SerializeField]
	private GameObject hardMissionTab;

	[SerializeField]
	private UISlicedSprite slot1MissionIcon;

	[SerializeField]
	private UISlicedSprite slot2MissionIcon;

	[SerializeField]
	private UISlicedSprite slot3MissionIcon;

	[SerializeField]
	private UILabel slot1TimeValue;

	[SerializeField]
	private UILabel slot2TimeValue;

	[SerializeField]
	private UILabel slot3TimeValue;

	[SerializeField]
	private UISlicedSprite slot1BgSprite;

	[SerializeField]
	private UISlicedSprite slot2BgSprite;

	[SerializeField]
	private UISlicedSprite slot3BgSprite;

	[SerializeField]
	private WantedLevelBar m_wantedBar;

	[SerializeField]
	private UILabel buttonLabel;

	/// <summary>
	/// Tabs that currently have a BlinkTask running. Blink checks this list so it never starts a
	/// second coroutine for the same tab, and BlinkTask removes its tab when it ends.
	/// </summary>
	private List<GameObject> mBlinkingElements;

	/// <summary>
	/// Scale taken from the first slot's icon in Awake. It is put back on every slot icon whenever
	/// a mission is shown and after each blink pulse, so the tweens cannot build up scale over
	/// time.
	/// </summary>
	private Vector3 backupScale;

	/// <summary>
	/// Name of the easy tab's default clip. The same name indexes the medium and hard tabs'
	/// animations, so all three tabs must have a clip state under this name.
	/// </summary>
	private string m_tabAnimName;

	private Mission m_slot1Mission;

	private Mission m_slot2Mission;

	private Mission m_slot3Mission;

	private void Awake()
	{
		this.backupScale = slot1MissionIcon.transform.localScale;
		this.m_tabAnimName = easyMissionTab.animation.clip.name;
		// Setting each clip's time to its length places every tab on the clip's final frame before
		// anything has played.
		easyMissionTab.animation[this.m_tabAnimName].time = easyMissionTab.animation[this.m_tabAnimName].length;
		mediumMissionTab.animation[this.m_tabAnimName].time = mediumMissionTab.animation[this.m_tabAnimName].length;
		hardMissionTab.animation[this.m_tabAnimName].time = hardMissionTab.animation[this.m_tabAnimName].length;
		if (SocialManager.Instance.IsSpectatorMode)
		{
			buttonLabel.text = StringLocalisation.Localise("STRING_BACK");
		}
	}

	private void Start()
	{
		// Init waits for the tree-entered event, so mission data is read only once the tree has
		// been entered.
		TreeState.OnTreeEntered += Init;
	}

	private void Init()
	{
		// Init unsubscribes itself first, so it runs once per component even if the tree is
		// entered again.
		TreeState.OnTreeEntered -= Init;
		this.m_slot1Mission = App.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.One);
		this.m_slot2Mission = App.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.Two);
		this.m_slot3Mission = App.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.Three);
		this.UpdateMissionInfo(easyMissionTab, slot1TimeValue, slot1BgSprite, slot1MissionIcon, MissionSlot.One, this.m_slot1Mission);
		this.UpdateMissionInfo(mediumMissionTab, slot2TimeValue, slot2BgSprite, slot2MissionIcon, MissionSlot.Two, this.m_slot2Mission);
		this.UpdateMissionInfo(hardMissionTab, slot3TimeValue, slot3BgSprite, slot3MissionIcon, MissionSlot.Three, this.m_slot3Mission);
		MissionManager.OnMissionSpawned += OnMissionSpawned;
		MissionManager.OnMissionActivated += OnMissionActivated;
		MissionManager.OnMissionTimeExpired += OnMissionTimeExpired;
		// The wanted bar is shown only when the wanted level system is enabled and the player is
		// not spectating.
		m_wantedBar.gameObject.SetActive(App.Instance.MissionManager.WantedLevelSystem.IsEnabled && !SocialManager.Instance.IsSpectatorMode);
	}

	private void OnDestroy()
	{
		MissionManager.OnMissionSpawned -= OnMissionSpawned;
		MissionManager.OnMissionActivated -= OnMissionActivated;
		MissionManager.OnMissionTimeExpired -= OnMissionTimeExpired;
	}

	public void GotoMap()
	{
		App.Instance.LRPlayer.NoteReadyToLeaveTree(true);
	}

	private void OnMissionSpawned(Mission m, MissionSlot slot)
	{
		// A spawned mission only fills its tab if it is already active. Otherwise the slot is
		// cleared until activation.
		this.UpdateMissionInfo(m, slot, m.IsActive);
	}

	private void OnMissionActivated(Mission m, MissionSlot slot)
	{
		this.UpdateMissionInfo(m, slot, true);
	}

	private void OnMissionTimeExpired(Mission m, MissionSlot slot)
	{
		this.UpdateMissionInfo(m, slot, false);
	}

	/// <summary>
	/// Activity is decided from the slot's remaining time. For example, 0.5 minutes left counts as
	/// active, while 0 or a negative value counts as inactive.
	/// </summary>
	private void UpdateMissionInfo(Mission m, MissionSlot slot)
	{
		double totalMinutes = App.Instance.MissionManager.GetTimeLeftForCurrentMission(slot).TotalMinutes;
		this.UpdateMissionInfo(m, slot, totalMinutes > 0.0);
	}

	private void UpdateMissionInfo(Mission m, MissionSlot slot, bool active)
	{
		// The slot field holds the mission only while it is active. An inactive update stores
		// null, and the display overload then blanks the label.
		switch (slot)
		{
		case MissionSlot.One:
			this.m_slot1Mission = ((!active) ? null : m);
			this.UpdateMissionInfo(easyMissionTab, slot1TimeValue, slot1BgSprite, slot1MissionIcon, MissionSlot.One, this.m_slot1Mission, active);
			break;
		case MissionSlot.Two:
			this.m_slot2Mission = ((!active) ? null : m);
			this.UpdateMissionInfo(mediumMissionTab, slot2TimeValue, slot2BgSprite, slot2MissionIcon, MissionSlot.Two, this.m_slot2Mission, active);
			break;
		case MissionSlot.Three:
			this.m_slot3Mission = ((!active) ? null : m);
			this.UpdateMissionInfo(hardMissionTab, slot3TimeValue, slot3BgSprite, slot3MissionIcon, MissionSlot.Three, this.m_slot3Mission, active);
			break;
		}
	}

	private void UpdateMissionInfo(GameObject tab, UILabel timeLeftLbl, UISlicedSprite BgSprite, UISlicedSprite icon, MissionSlot slot, Mission m)
	{
		double totalMinutes = App.Instance.MissionManager.GetTimeLeftForCurrentMission(slot).TotalMinutes;
		this.UpdateMissionInfo(tab, timeLeftLbl, BgSprite, icon, slot, m, totalMinutes > 0.0);
	}

	private void UpdateMissionInfo(GameObject tab, UILabel timeLeftLbl, UISlicedSprite BgSprite, UISlicedSprite icon, MissionSlot slot, Mission m, bool active)
	{
		if (m != null)
		{
			timeLeftLbl.text = StringLocalisation.Localise(m.Reward.RewardName);
			icon.spriteName = m.Reward.GetRewardIconName();
			icon.transform.localScale = this.backupScale;
		}
		else
		{
			timeLeftLbl.text = string.Empty;
		}
		// With active true, m is read for its difficulty, so an active update needs a mission. The
		// background colour is set from that difficulty: green for Easy, yellow for Medium, red
		// for Hard.
		if (active)
		{
			tab.SetActive(active);
			switch (m.DifficultyLevel)
			{
			case DifficultyLevel.Easy:
				BgSprite.color = App.Instance.ArtDB.Colours.MissionGreen;
				break;
			case DifficultyLevel.Medium:
				BgSprite.color = App.Instance.ArtDB.Colours.MissionYellow;
				break;
			case DifficultyLevel.Hard:
				BgSprite.color = App.Instance.ArtDB.Colours.MissionRed;
				break;
			}
			// A negative clip speed means the tab's clip is running backwards, so the pending hide
			// is cancelled before the clip restarts forward.
			if (tab.animation[this.m_tabAnimName].speed < 0f)
			{
				tab.GetComponent<MissionTimeFlashing>().CancelHide();
			}
			// The clip restarts only when it is idle or running backwards, so a tab that is
			// already showing is not rewound on every event. A negative speed is made positive
			// (for example -1 becomes 1), and the clip plays again from time 0.
			if (!tab.animation.isPlaying || tab.animation[this.m_tabAnimName].speed < 0f)
			{
				tab.animation[this.m_tabAnimName].speed = ((!(tab.animation[this.m_tabAnimName].speed < 0f)) ? tab.animation[this.m_tabAnimName].speed : (-tab.animation[this.m_tabAnimName].speed));
				tab.animation[this.m_tabAnimName].time = 0f;
				tab.animation.Play();
				icon.enabled = true;
				tab.GetComponent<MissionTimeFlashing>().Reset((float)App.Instance.MissionManager.GetTimeLeftForCurrentMission(slot).TotalSeconds);
			}
			// Flash timing is refreshed with the remaining seconds on every active update, even
			// when the clip was not restarted.
			tab.GetComponent<MissionTimeFlashing>().UpdateFlashTime((float)App.Instance.MissionManager.GetTimeLeftForCurrentMission(slot).TotalSeconds);
		}
		else if (tab.animation[this.m_tabAnimName].speed > 0f)
		{
			tab.GetComponent<MissionTimeFlashing>().Hide();
		}
	}

	private void OnDisable()
	{
		if (this.mBlinkingElements != null)
		{
			this.mBlinkingElements.Clear();
		}
	}

	/// <summary>
	/// A blink starts only when the remaining time is above 0 and below 1.5 minutes, and the tab is
	/// not already blinking. For example, 1.2 minutes blinks, but 1.5 or 0 does not.
	/// </summary>
	private void Blink(GameObject tabGO, UISlicedSprite icon, double minutes)
	{
		if (minutes < 1.5 && minutes > 0.0 && !this.mBlinkingElements.Contains(tabGO))
		{
			StartCoroutine(this.BlinkTask(tabGO, icon.gameObject));
			this.mBlinkingElements.Add(tabGO);
		}
	}

	private IEnumerator BlinkTask(GameObject tabGO, GameObject icon)
	{
		// The fade targets a child named TimerBG when one exists, and otherwise the tab itself.
		GameObject bg = ((!(tabGO.transform.FindChild("TimerBG") != null)) ? tabGO.transform : tabGO.transform.FindChild("TimerBG")).gameObject;
		// Each cycle runs until the background leaves the hierarchy. It shrinks the icon to 0.8 of
		// its scale and fades the background to alpha 0.4 over 0.2 s, then grows the icon by 1.2
		// and restores full alpha over a 0.4 s wait. At the end of the cycle the icon is reset to
		// the cached scale.
		while (bg.activeInHierarchy)
		{
			TweenScale.Begin(icon, 0.2f, icon.transform.localScale * 0.8f);
			TweenAlpha.Begin(bg, 0.2f, 0.4f);
			yield return new WaitForSeconds(0.2f);
			TweenScale.Begin(icon, 0.2f, icon.transform.localScale * 1.2f);
			TweenAlpha.Begin(bg, 0.2f, 1f);
			yield return new WaitForSeconds(0.4f);
			icon.transform.localScale = this.backupScale;
		}
		this.mBlinkingElements.Remove(tabGO);
	}
}
