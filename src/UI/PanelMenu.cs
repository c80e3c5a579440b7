using System;
using UnityEngine;

/// <summary>
/// Menu showing one PanelContent. The content is named by the menu's description (its main or,
/// for a secondary menu, its secondary content name) or fixed by the menu itself. Contents live
/// under MenuManager.MenuPanelContainer under that name and are reused by later openings; a
/// missing one is made from the description's prefab or loaded from Resources "Menus/Panels/".
/// </summary>
public class PanelMenu : EntityMenu
{
	public const string PanelResourcesFolder = "Menus/Panels/";

	/// <summary>
	/// Called when the content object has been made or taken up again for this menu, before it is
	/// loaded.
	/// </summary>
	public Action<PanelContent> onPanelContentCreated;

	/// <summary>
	/// Called once the content has been loaded with the menu's data.
	/// </summary>
	public Action<PanelContent> onPanelContentLoaded;

	[SerializeField]
	private string m_panelContentName = string.Empty;

	/// <summary>
	/// Shows m_panelContentName whatever the description names.
	/// </summary>
	[SerializeField]
	private bool m_forcePanelContent;

	[SerializeField]
	private bool m_useSecondaryPanelContent;

	private PanelContent m_content;
	private bool m_contentOpened;
	private bool m_showAnimationFinished;

	public PanelContent Content
	{
		get { return m_content; }
	}

	public override bool ExitOnBack
	{
		get { return m_content != null && m_content.ExitOnBack; }
	}

	public override void LoadMenu()
	{
		bool created;
		m_content = FindOrCreateContent(out created);

		m_content.AttachToMenu(this);
		m_content.gameObject.SetActive(true);

		if (onPanelContentCreated != null)
		{
			onPanelContentCreated(m_content);
		}

		m_menu.InfoPanel.SetCancelHandler(m_content.gameObject, "Back");
		m_menu.InfoPanel.CancelButton.SetActive(true);

		// The info panel holds the description's content (the info box of the building or
		// villager the menu is about) from the start, as it did under the radial menu: a panel may
		// keep it and fill it as its items are selected (the academy's), or put its own in its
		// place. Other menus (the craft panel on a trading post's order) fill it themselves.
		if (mData.MenuDesc != null && (mData.DataObject is Building || mData.DataObject is Character))
		{
			CreateMainInfoPanelContent();
		}

		bool showDefaultInfo = m_content.MenuLoaded();

		if (onPanelContentLoaded != null)
		{
			onPanelContentLoaded(m_content);
		}

		if (showDefaultInfo)
		{
			CreateMainInfoPanelContent();
		}

		Show();
	}

	private string GetContentName()
	{
		GUIMenuDescription desc = mData.MenuDesc;

		if (!m_forcePanelContent && desc != null)
		{
			string descContent = m_useSecondaryPanelContent ? desc.m_secondaryPanelContentName : desc.m_mainPanelContentName;

			if (!string.IsNullOrEmpty(descContent))
			{
				return descContent;
			}
		}

		return m_panelContentName;
	}

	private PanelContent FindOrCreateContent(out bool created)
	{
		string contentName = GetContentName();
		Transform container = MenuManager.Instance.MenuPanelContainer;
		Transform existing = container.Find(contentName);

		created = false;

		if (existing != null)
		{
			return existing.GetComponent<PanelContent>();
		}

		GameObject prefab = null;
		GUIMenuDescription desc = mData.MenuDesc;

		if (!m_forcePanelContent && !m_useSecondaryPanelContent && desc != null && desc.m_mainPanelContentName == contentName)
		{
			prefab = desc.mainPanelContentPrefab;
		}

		if (prefab == null)
		{
			prefab = Resources.Load(PanelResourcesFolder + contentName) as GameObject;
		}

		GameObject go = Instantiate(prefab) as GameObject;
		go.name = contentName;
		go.transform.parent = container;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		created = true;

		return go.GetComponent<PanelContent>();
	}

	protected override float ShowAnimation()
	{
		return PlayOnInfoBoxShownAnim(m_content.TitleAnim);
	}

	protected override float HideAnimation()
	{
		return PlayOnInfoBoxHideAnim(m_content.TitleAnim);
	}

	protected override void OnShowContent()
	{
		m_contentOpened = false;
		m_content.MenuOpened();
		m_contentOpened = true;

		if (m_showAnimationFinished)
		{
			m_content.OnPanelAnimationShowFinish();
		}
	}

	protected override void OnShowAnimationFinished()
	{
		// With no show animation this runs before OnShowContent; the content hears of it only
		// after it has been opened.
		m_showAnimationFinished = true;

		if (m_contentOpened)
		{
			m_content.OnPanelAnimationShowFinish();
		}
	}

	public override void OnResume()
	{
		base.OnResume();

		m_content.gameObject.SetActive(true);
		m_menu.InfoPanel.SetCancelHandler(m_content.gameObject, "Back");
		m_content.MenuResumed();

		m_showAnimationFinished = false;
		Show();
	}

	public override float OnStop()
	{
		if (m_content.MenuClosed())
		{
			m_menu.InfoPanel.Hide();
		}

		m_content.gameObject.SetActive(false);
		m_showAnimationFinished = false;

		return base.OnStop();
	}

	public override void OnExit()
	{
		m_content.MenuExit();
		m_content.gameObject.SetActive(false);

		m_menu.InfoPanel.CancelButton.SetActive(false);

		base.OnExit();
	}
}
