/*
 * Builds and manages modal popups: static Show methods instantiate a prefab that carries this
 * component, fill its labels and optional content object, wire confirm and cancel callbacks, then
 * register it through AddActivePopup. Only one popup is visible at a time. Registering a new one
 * hides the current one and pushes it onto a static stack, and Close, via ClosePopup, pops and
 * re-shows the previous one. Opening may pause the game timer or Unity time once the open
 * animation ends, and Close undoes that pause. Button presses route through Cancel and Confirm,
 * where a set callback takes over from the default Close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConfirmPopup : MonoBehaviour {
    [SerializeField]
    public GameObject defaultContent;
    /// <summary>
    /// Prefab cloned by ShowGoldExchangePopup and parented under the content anchor.
    /// </summary>
    [SerializeField]
    public GameObject goldExchangeContent;
    /// <summary>
    /// Prefab cloned by ShowBuildersBusyPopup and parented under the content anchor.
    /// </summary>
    [SerializeField]
    public GameObject buildersBusyContent;
    /// <summary>
    /// Prefab cloned by ShowLoadingPopup and parented under the content anchor.
    /// </summary>
    [SerializeField]
    public GameObject loadingContent;

    /// <summary>
    /// Parent for the content object: SetContent places children here and ClearContent destroys
    /// every child of it.
    /// </summary>
    [SerializeField]
    private Transform m_contentAnchor;
    [SerializeField]
    protected UILabel m_text;
    [SerializeField]
    protected UILabel m_title;
    [SerializeField]
    protected GameObject m_buttonCancel;
    [SerializeField]
    protected GameObject m_buttonGO;
    [SerializeField]
    protected UILabel m_buttonLbl;
    [SerializeField]
    protected UILabel m_buttonCancelLbl;
    [SerializeField]
    protected UISlicedSprite m_buttonBG;
    [SerializeField]
    protected GameObject m_backBackground;
    [SerializeField]
    protected GameObject m_loadingAnim;
    [SerializeField]
    protected GameObject m_frame;

    public bool ShowFrame {
        get {
            return m_frame.activeSelf;
        }
        set {
            m_frame.SetActive(value);
        }
    }

    public GameObject ButtonCancel {
        get {
            return m_buttonCancel;
        }
    }

    public string ButtonCancelText {
        get {
            return m_buttonCancelLbl.text;
        }
        set {
            m_buttonCancelLbl.text = value;
        }
    }

    public GameObject ButtonConfirm {
        get {
            return m_buttonGO;
        }
    }

    public string ButtonConfirmText {
        get {
            return m_buttonLbl.text;
        }
        set {
            m_buttonLbl.text = value;
        }
    }

    public UILabel Message {
        get {
            return m_text;
        }
    }

    public UILabel Title {
        get {
            return m_title;
        }
    }

    /// <summary>
    /// With no loading animation assigned, this reads false and setting it does nothing. While it
    /// is true, CancelBtnPressed ignores presses.
    /// </summary>
    public bool LoadingAnimActive {
        get {
            return m_loadingAnim != null && m_loadingAnim.activeSelf;
        }
        set {
            if (m_loadingAnim != null) {
                m_loadingAnim.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Set only by ShowBuildersBusyPopup, to the content component of its cloned builders-busy
    /// prefab.
    /// </summary>
    public BuildersBusyPopupContent buildersBusyContentInstance;



    /// <summary>
    /// Popups hidden by a newer one, with the most recent on top. ClosePopup re-shows the top entry
    /// when the active popup closes.
    /// </summary>
    private static Stack<ConfirmPopup> s_openedPopups = new Stack<ConfirmPopup>();
    public static float kHurryVerticalOffsetForBuilding = 200f;
    /// <summary>
    /// When set, Confirm and Cancel call these instead of closing, so a callback that wants the
    /// popup gone must call Close itself.
    /// </summary>
    public Action<ConfirmPopup> OnConfirm;
    public Action<ConfirmPopup> OnCancel;
    /// <summary>
    /// Copied in Setup. OnOpenAnimationFinished uses them to pause and Close uses them to undo the
    /// pause.
    /// </summary>
    private bool m_pauseOnOpen;
    private bool m_useUnityScale;

    /// <summary>
    /// The visible popup; it is not on the stack while it is active.
    /// </summary>
    private static ConfirmPopup sActivePopup;


    private static int p = 0;
	#region offline
    /// <summary>
    /// Hides the current active popup and pushes it before making the new one active. The counter
    /// value becomes the GameObject name, so the first popup registered is named 0 and the next 1.
    /// </summary>
    private static void AddActivePopup(ConfirmPopup popup) {

		if (sActivePopup != null)
		{
			sActivePopup.gameObject.SetActive(false);
			s_openedPopups.Push(sActivePopup);
		}

		GameObject popupObj = popup.gameObject;
		popupObj.name = (p++).ToString();
		sActivePopup = popup;
	}
	#endregion
    public static ConfirmPopup ShowDefaultPopup(String buttonText, String title, String text, Action<ConfirmPopup> onOk = null,
                                                Action<ConfirmPopup> onCancel = null, bool pauseOnOpen = true,
                                                bool grayoutBackground = true, bool useUnityScale = false) {
        // Uses the two-button prefab; the one-button variant below differs only in the prefab it
        // passes.
        return ShowDefaultPopup(GUIMenuDatabase.Instance.PanelConfirmTwoButtonPopupPrefab, buttonText, title, text,
                                onOk, onCancel, pauseOnOpen, grayoutBackground, useUnityScale);
    }

    public static ConfirmPopup ShowDefaultOneButtonPopup(String buttonText, String title, String text,
                                                         Action<ConfirmPopup> onOk = null, Action<ConfirmPopup> onCancel = null,
                                                         bool pauseOnOpen = true, bool grayoutBackground = true, bool useUnityScale = false) {
        return ShowDefaultPopup(GUIMenuDatabase.Instance.PanelConfirmOneButtonPopupPrefab, buttonText, title, text, onOk,
                                onCancel, pauseOnOpen, grayoutBackground, useUnityScale);
    }

    /// <summary>
    /// ClearContent first removes any content left in the prefab, Setup then fills the labels and
    /// pause flags, and the background is enabled afterwards because Awake switched it off.
    /// </summary>
    public static ConfirmPopup ShowDefaultPopup(GameObject popupPrefab, String buttonText, String title, String text,
                                                Action<ConfirmPopup> onOk, Action<ConfirmPopup> onCancel,
                                                bool pauseOnOpen, bool grayoutBackground, bool useUnityScale) {
        GameObject popupObj = Instantiate(popupPrefab) as GameObject;
        ConfirmPopup popup = popupObj.GetComponent<ConfirmPopup>();
        popup.ClearContent();
        popup.Setup(buttonText, title, text, pauseOnOpen, useUnityScale);
        popup.EnableBackground(grayoutBackground);
        // Outside the scene named Tree, the popup's own UIPanel component is removed after
        // instantiation.
        if (Application.loadedLevelName != "Tree") {
            Destroy(popupObj.GetComponent<UIPanel>());
        }

        // Compares the raw title rather than a localised one, so only the exact string Quit
        // relabels the cancel button.
        if ("Quit".Equals(title)) {
            popup.ButtonCancelText = StringLocalisation.Localise("STRING_NO");
        }
        popup.OnCancel = onCancel;
        popup.OnConfirm = onOk;
        AddActivePopup(popup);
        return popup;
    }



    public static ConfirmPopup ActivePopup {
        get {
            return sActivePopup;
        }
    }

    /// <summary>
    /// Reads false when no popup is active. Setting requires an active popup.
    /// </summary>
    public static bool EnableActivePopup {
        get {
            return sActivePopup != null && sActivePopup.gameObject.activeSelf;
        }
        set {
            sActivePopup.gameObject.SetActive(value);
        }
    }


    /// <summary>
    /// Runs during Instantiate, before any Show method's setup, so every popup starts under the
    /// center anchor at unit scale with its background hidden. Callers turn the background on with
    /// EnableBackground.
    /// </summary>
    private void Awake() {
        transform.parent = MenuManager.Instance.theCenterAnchor;
        transform.localScale = Vector3.one;
        EnableBackground(false);
    }



    /// <summary>
    /// Delays the pause until the open animation clip has played; with no animation component the
    /// delay is zero.
    /// </summary>
    private void Start() {
        Invoke("OnOpenAnimationFinished", animation != null ? animation.clip.length : 0f);
        MonoSingleton<SFXPlayer>.Instance.PlaySFX(ESFXEvent.UIDialogOpen);
    }

    public void ShowOKButton(bool enable) {
        ShowOKButton(enable, null);
    }

    /// <summary>
    /// Overwrites OnConfirm even when disabling, so ShowOKButton(false) also drops any confirm
    /// callback. Enabling the button switches the loading animation off, which allows cancel
    /// presses again.
    /// </summary>
    public void ShowOKButton(bool enable, Action<ConfirmPopup> onClick) {
        OnConfirm = onClick;
        m_buttonGO.SetActive(enable);
        if (enable) {
            LoadingAnimActive = false;
        }
    }

    public void ShowCancelButton(bool enable) {
        ShowCancelButton(enable, string.Empty, null);
    }

    /// <summary>
    /// Always overwrites OnCancel and the label, so any cancel callback has to be assigned after
    /// calling this.
    /// </summary>
    public void ShowCancelButton(bool enable, string text, Action<ConfirmPopup> onClick) {
        OnCancel = onClick;
        if (m_buttonCancelLbl != null) {
            m_buttonCancelLbl.text = text;
        }
        m_buttonCancel.SetActive(enable);
    }

    public void EnableBackground(bool enable) {
        m_backBackground.SetActive(enable);
    }

    /// <summary>
    /// When useUnityScale is set, Unity time is cut to 1e-09; otherwise the game's own timer is
    /// paused. Close restores whichever was used.
    /// </summary>
    private void OnOpenAnimationFinished() {
        if (m_pauseOnOpen) {
            if (m_useUnityScale) {
                Time.timeScale = 1e-09f;
            } else {
                MonoSingleton<App>.Instance.GameTimer.Pause(true);
            }
        }
    }

    /// <summary>
    /// ClearContent must run before the new object is reparented, or the new content would be
    /// destroyed along with the anchor's other children. Position and scale are reset so the
    /// content sits at the anchor's origin.
    /// </summary>
    public void SetContent(GameObject content) {
        ClearContent();
        content.transform.parent = m_contentAnchor;
        content.transform.localPosition = Vector3.zero;
        content.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Cancelling the pending invoke stops a popup closed mid-animation from pausing afterwards.
    /// The unpause still runs whenever pauseOnOpen was set. ClosePopup then restores the previous
    /// popup before this object is destroyed.
    /// </summary>
    public void Close() {
        CancelInvoke("OnOpenAnimationFinished");
        if (m_pauseOnOpen) {
            if (m_useUnityScale) {
                Time.timeScale = 1f;
            } else {
                MonoSingleton<App>.Instance.GameTimer.Pause(false);
            }
        }
        MonoSingleton<SFXPlayer>.Instance.PlaySFX(ESFXEvent.UIDialogClose);
        ClearContent();
        ClosePopup(this);
        Destroy(gameObject);
    }

    /// <summary>
    /// A set OnCancel takes over fully; without one the popup just closes.
    /// </summary>
    public void Cancel() {
        if (OnCancel != null) {
            OnCancel.Invoke(this);
        } else {
            Close();
        }
    }

    private void Confirm() {
        if (OnConfirm != null) {
            OnConfirm.Invoke(this);
        } else {
            Close();
        }
    }



    /// <summary>
    /// Cancel presses are ignored while the loading animation shows, as it does in the reconnection
    /// popup.
    /// </summary>
    public void CancelBtnPressed() {
        if (!LoadingAnimActive) {
            Cancel();
        }
    }



    /// <summary>
    /// Destroy is deferred to the end of the frame, so the children still exist right after this
    /// returns.
    /// </summary>
    public void ClearContent() {
        if (m_contentAnchor != null) {
            foreach (Transform child in m_contentAnchor) {
                Destroy(child.gameObject);
            }
        }
    }


    /// <summary>
    /// The text label is switched on only for non-empty text, but its text is always assigned. An
    /// empty title leaves the title label as the prefab had it.
    /// </summary>
    public void Setup(String buttonText, String title, String text, bool pauseOnOpen, bool useUnityScale) {
        m_useUnityScale = useUnityScale;
        m_pauseOnOpen = pauseOnOpen;
        if (!String.IsNullOrEmpty(text)) {
            m_text.gameObject.SetActive(true);
        }
        m_buttonLbl.text = buttonText;
        m_text.text = text;
        if (!String.IsNullOrEmpty(title)) {
            m_title.gameObject.SetActive(true);
            m_title.text = title;
        }
    }

    /// <summary>
    /// Swaps the two buttons' local positions, so calling it twice restores the original layout.
    /// </summary>
    public void SwapButtonPositions() {
        Vector3 tempPos = ButtonCancel.transform.localPosition;
        ButtonCancel.transform.localPosition = ButtonConfirm.transform.localPosition;
        ButtonConfirm.transform.localPosition = tempPos;
    }





    /// <summary>
    /// A popup that is not the active one is only taken off the stack; otherwise this restores
    /// whatever popup is on top of the stack, or clears the active popup when the stack is empty.
    /// </summary>
    public static void ClosePopup(ConfirmPopup popup) {
        // Rebuilds the stack without the closed popup. ToArray lists the top first, so pushing
        // from the end keeps the order. For example, with stack C,B,A and B closing, the array is
        // [C,B,A]; A is pushed, then C, leaving C on top of A. The active popup stays as it is.
        if (popup != null && popup != sActivePopup) {
            ConfirmPopup[] popups = s_openedPopups.ToArray();
            s_openedPopups.Clear();
            for (int i = popups.Length - 1; i >= 0; i--) {
                if (popups[i] != popup) {
                    s_openedPopups.Push(popups[i]);
                }
            }
            return;
        }

        // Reset to a previous popup which was shown
        if (s_openedPopups.Count > 0) {
            // enable the previous popup.
            sActivePopup = s_openedPopups.Pop();
            sActivePopup.gameObject.SetActive(true);
        } else {
            sActivePopup = null;
        }
    }
    public static ConfirmPopup ShowGoldExchangePopup(int missingSilver, int missingWood, int missingStone,
                                                     int requiredGold, Action<ConfirmPopup> confirmCallback,
                                                     Action<ConfirmPopup> cancelCallback = null) {

		// If the visible popup already holds gold-exchange content, that popup is returned
		// unchanged, keeping its old amounts and callbacks.
		if ((ActivePopup != null) && (ActivePopup.GetComponentInChildren<GoldExchangePopupContent>() != null)) {
			return ActivePopup;
		}

		GameObject popupObj = Instantiate(GUIMenuDatabase.Instance.PanelConfirmOneButtonPopupPrefab) as GameObject;
		ConfirmPopup popup = popupObj.GetComponent<ConfirmPopup>();
		popup.ClearContent();
		popup.EnableBackground(true);

		// A specific title key is used only when exactly one resource is missing. For example,
		// wood 30 alone gives STRING_NEED_WOOD, while wood 30 and stone 5 give
		// STRING_NEED_RESOURCES, as do all zeros.
		string missingTextKey = "STRING_NEED_RESOURCES";
		if(missingSilver > 0 && missingWood == 0 && missingStone == 0) {
			missingTextKey = "STRING_NEED_SILVER";
		}
		else if(missingWood > 0 && missingSilver == 0 && missingStone == 0) {
			missingTextKey = "STRING_NEED_WOOD";
		}
		else if(missingStone > 0 && missingSilver == 0 && missingWood == 0) {
			missingTextKey = "STRING_NEED_STONE";
		}

		// The localised missing-resource message becomes the title, the body text is null, and the
		// popup does not pause.
		popup.Setup(StringLocalisation.Localise("STRING_BUYBUTTON"), StringLocalisation.Localise(missingTextKey), null, false, false);
		
		GameObject contentObj = Instantiate(popup.goldExchangeContent) as GameObject;
		GoldExchangePopupContent content = contentObj.GetComponent<GoldExchangePopupContent>();
		content.Setup(missingSilver, missingWood, missingStone, requiredGold);

		popup.OnConfirm = confirmCallback;
		popup.SetContent(contentObj);
		// Cancel runs the caller's callback with this popup, then closes it and unfreezes the menu
		// manager.
		popup.OnCancel = delegate (ConfirmPopup ConfirmPopup) {
			if (cancelCallback != null) {
				cancelCallback(popup);
			}
			popup.Close();
			MenuManager.Instance.UnFreeze();
		};
        
        AddActivePopup(popup);
        return popup;
    }

    public static ConfirmPopup ShowBuildersBusyPopup(Building hurryBuilding, Action<ConfirmPopup> confirmCallback,
                                                     string title) {
        return ShowBuildersBusyPopup(hurryBuilding, confirmCallback, null, title, null);
    }

    public static ConfirmPopup ShowBuildersBusyPopup(Building hurryBuilding, Action<ConfirmPopup> confirmCallback,
                                                     Action<ConfirmPopup> onCancelCallback, string title, string text) {
        GameObject popupObj = Instantiate(GUIMenuDatabase.Instance.PanelConfirmOneButtonPopupPrefab) as GameObject;
        ConfirmPopup popup = popupObj.GetComponent<ConfirmPopup>();
        popup.ClearContent();
        popup.LoadingAnimActive = false;
        popup.EnableBackground(true);
        // The title goes to the popup, while text is passed only to the content, not to the
        // popup's body label.
        popup.Setup(StringLocalisation.Localise("STRING_GUI_RADIAL_HURRY"), title, null, false, false);
        GameObject contentObj = Instantiate(popup.buildersBusyContent) as GameObject;
        BuildersBusyPopupContent content = contentObj.GetComponent<BuildersBusyPopupContent>();
        content.Setup(popup, hurryBuilding, text);

        popup.SetContent(contentObj);
		popup.buildersBusyContentInstance = contentObj.GetComponent<BuildersBusyPopupContent>();
        popup.OnConfirm = confirmCallback;
        // A caller's cancel callback replaces the default close-and-unfreeze, so it must close the
        // popup itself.
        if (onCancelCallback == null) {
            popup.OnCancel = delegate(ConfirmPopup ConfirmPopup) {
                popup.Close();
                MenuManager.Instance.UnFreeze();
            };
        } else {
            popup.OnCancel = onCancelCallback;
        }
        AddActivePopup(popup);
        return popup;
    }

    /// <summary>
    /// Unlike the other builders, this does not clear prefab content. Hiding both buttons also
    /// clears OnConfirm and OnCancel, and the active loading animation makes CancelBtnPressed do
    /// nothing while the popup shows.
    /// </summary>
    public static ConfirmPopup ShowReconnectionPopup() {
        GameObject popupObj = Instantiate(GUIMenuDatabase.Instance.ConnectionPopupPrefab) as GameObject;
        ConfirmPopup popup = popupObj.GetComponent<ConfirmPopup>();
        popup.EnableBackground(true);
        popup.ShowOKButton(false);
        popup.ShowCancelButton(false);
        popup.LoadingAnimActive = true;
        // Passing true for both flags pauses through Unity time scale once the open animation
        // ends.
        popup.Setup(StringLocalisation.Localise("STRING_CONNECTION_RETRY"), null,
                    StringLocalisation.Localise("STRING_CONNECTION_RECONNECTING"), true, true);
        popup.transform.localPosition = new Vector3(0, 0, -420);
        AddActivePopup(popup);
        return popup;
    }

    public static ConfirmPopup ShowLoadingPopup(string title, string body, Action<ConfirmPopup> cancelCallback) {
		GameObject popupObj = Instantiate(GUIMenuDatabase.Instance.PanelConfirmOneButtonPopupPrefab) as GameObject;
		ConfirmPopup popup = popupObj.GetComponent<ConfirmPopup>();
		popup.ClearContent();
		popup.ShowOKButton(false);
		popup.ShowCancelButton(false);
		popup.EnableBackground(true);
		popup.LoadingAnimActive = false;
		popup.Setup(null, title, null, false, false);
		GameObject contentObj = Instantiate(popup.loadingContent) as GameObject;
		LoadingPopupContent content = contentObj.GetComponent<LoadingPopupContent>();
		// The body text goes to the content label, with the sprite named Character.
		content.Setup(body, "Character");

		popup.SetContent(contentObj);
		// Must follow ShowCancelButton(false), which clears OnCancel.
		popup.OnCancel = cancelCallback;
		AddActivePopup(popup);
		return popup;
	}
    /// <summary>
    /// The prefab carries both this component and the offer view. There is no Setup call, so the
    /// labels and pause flags stay at the prefab's values, and the background stays off.
    /// </summary>
    public static ConfirmPopup ShowSpecialOfferPopup(String specialOfferID,List<EquipmentItem> items)
    {
		GameObject popupObj = Instantiate(GUIMenuDatabase.Instance.PopupSpecialOfferPrefab) as GameObject;
		ConfirmPopup popup = popupObj.GetComponent<ConfirmPopup>();	
        popup.EnableBackground(false);

		SpecialOfferPopup offerPopup = popupObj.GetComponent<SpecialOfferPopup>();
		offerPopup.SetSpecialOffer(specialOfferID,items);
			
		AddActivePopup(popup);

		return popup;
	}

    public static ConfirmPopup ShowReminderPopup<T>(String dataFile, GameObject prefab) where T : ReminderPanel {
        // Reads the reward quantity from the named data file before instantiating.
        RateMeData data = MonoSingleton<App>.Instance.GameDB.QueryRateMeData(dataFile);

        GameObject obj = Instantiate(prefab) as GameObject;
        obj.transform.parent = MenuManager.Instance.theCenterAnchor;
        obj.transform.localScale = Vector3.one;
        // T selects which ReminderPanel component is fetched; the panel then wires the popup's
        // callbacks.
        ReminderPanel panel = (ReminderPanel)obj.GetComponent<T>();
        panel.SetRewardQuantity(data.RewardQuantity);
        ConfirmPopup popup = obj.GetComponent<ConfirmPopup>();
        popup.EnableBackground(true);
        panel.SetPopupCallbacks(popup);
        AddActivePopup(popup);

        return popup;
    }

	public static ConfirmPopup ShowSpendingTipsOffer(SpendingTipsData data, Action<ConfirmPopup> confirmCB, Action<ConfirmPopup> cancelTipCB) {

		// The content component lives on the popup object itself. The callbacks are assigned
		// directly, with no Setup or ClearContent call.
		GameObject popupObj = Instantiate(GUIMenuDatabase.Instance.SpendingTipsPrefab) as GameObject;
		ConfirmPopup popup = popupObj.GetComponent<ConfirmPopup>();		
		SpendingTipsPanelContent content = popupObj.GetComponent<SpendingTipsPanelContent>();
		content.SetData(data);
        popup.OnConfirm = confirmCB;
        popup.OnCancel = cancelTipCB;

		AddActivePopup(popup);
		return popup;
	}
}
