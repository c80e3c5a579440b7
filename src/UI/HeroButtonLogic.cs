using UnityEngine;

/// <summary>
/// A hero's button on the combat HUD: its portrait, selected frame and disabled or missing look.
/// Taps and swipes over it go to the HUD's ProcessHeroButtonInput with the hero's index.
/// </summary>
public class HeroButtonLogic : MonoBehaviour
{
	[SerializeField]
	private UISprite m_portrait;

	[SerializeField]
	private GameObject m_selectedFrame;

	[SerializeField]
	private GameObject m_disabledOverlay;

	[SerializeField]
	private GameObject m_deadIcon;

	[SerializeField]
	private GameObject m_missingOverlay;

	private GameObject m_hud;
	private bool m_enabled = true;

	public CombatEntity Hero { get; private set; }

	public int HeroIndex { get; private set; }

	public bool IsSelected { get; private set; }

	public void Init(GameObject hud, int heroIndex, string characterPortrait, CombatEntity hero)
	{
		m_hud = hud;
		HeroIndex = heroIndex;
		Hero = hero;

		m_portrait.spriteName = characterPortrait;
		m_missingOverlay.SetActive(false);
		EnableHero();
		Select(false);
	}

	/// <summary>
	/// An empty slot: no hero and no input.
	/// </summary>
	public void SetAsMissing(int heroIndex)
	{
		HeroIndex = heroIndex;
		Hero = null;

		m_missingOverlay.SetActive(true);
		m_portrait.enabled = false;
		m_enabled = false;
		Select(false);
	}

	public void ClearHero()
	{
		Hero = null;
		Select(false);
		DisableHero(true);
	}

	/// <summary>
	/// dead shows the dead icon over the greyed button.
	/// </summary>
	public void DisableHero(bool dead)
	{
		m_enabled = false;
		m_disabledOverlay.SetActive(true);
		m_deadIcon.SetActive(dead);
		Select(false);
	}

	public void EnableHero()
	{
		m_enabled = true;
		m_disabledOverlay.SetActive(false);
		m_deadIcon.SetActive(false);
	}

	public void Select(bool select)
	{
		IsSelected = select;
		m_selectedFrame.SetActive(select);
	}

	private void SendInput(HeroButtonTrigger trigger)
	{
		if (!m_enabled || m_hud == null)
		{
			return;
		}

		HeroButtonInputArgs args = new HeroButtonInputArgs();
		args.heroIndex = HeroIndex;
		args.trigger = trigger;
		m_hud.SendMessage("ProcessHeroButtonInput", args);
	}

	void OnClick()
	{
		SendInput(HeroButtonTrigger.OnClick);
	}

	void OnPress(bool pressed)
	{
		SendInput(pressed ? HeroButtonTrigger.OnFingerPress : HeroButtonTrigger.OnFingerRelease);
	}

	void OnDragOver(GameObject draggedObject)
	{
		SendInput(HeroButtonTrigger.OnFingerOver);
	}
}
