/*
 * Makes the player press one radial menu button, chosen by index. When the radial menu opens, the
 * action disables all other radials, routes button presses here, highlights the button and lets an
 * optional callback alter it. The button is held at z -1 on each update and again after the menu's
 * displayed event. A press clears the references and completes; subclasses can override the press
 * handler.
 */
using System;
using UnityEngine;
namespace Tutorial{
public class TutorialActionSelectRadial : TutorialAction {
    private int m_radialButtonIndex;
    protected RadialMenu m_radialMenu;
    private GameObject m_radialButton;
    private Action<RadialButton> m_modifyRadialButton;

    public TutorialActionSelectRadial(int radialIndex, Action<RadialButton> modButton)
      : this(radialIndex) {
      m_modifyRadialButton = modButton;
    }

    public TutorialActionSelectRadial(int radialIndex) {
        m_radialButtonIndex = radialIndex;
    }

    public override void OnMenuOpen(EntityMenu menu) {
        if (menu.m_menuId == MenuManager.eMenus.eRadialMenu) {
            m_radialMenu = menu as RadialMenu;
            // Repeated in OnRadialMenuDisplayed once the menu has finished showing.
            m_radialMenu.DisableRadialsExcept(m_radialButtonIndex);
            m_radialMenu.SetButtonEventCallback(OnMenuRadialButtonPressed);
            m_radialMenu.OnRadialMenuDisplayed += OnRadialMenuDisplayed;
            m_radialButton = m_radialMenu.GetRadialButton(m_radialButtonIndex);
            MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(m_radialButton, Vector3.zero, Vector3.up * 80f);
            if(m_modifyRadialButton != null) {
              m_modifyRadialButton(m_radialButton.GetComponent<RadialButton>());
            }
            
        }
        base.OnMenuOpen(menu);
    }

    public override void Cancel() {
        MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
        MenuManager.Instance.Exit();
    }

    public override void OnUpdate() {
        base.OnUpdate();

        if (m_radialButton != null) {
            m_radialButton.transform.localPosition = new Vector3(m_radialButton.transform.localPosition.x, m_radialButton.transform.localPosition.y, -1f);
        }
    }

    private void OnRadialMenuDisplayed() {
        m_radialMenu.OnRadialMenuDisplayed -= OnRadialMenuDisplayed;
        m_radialButton.transform.localPosition = new Vector3(m_radialButton.transform.localPosition.x, m_radialButton.transform.localPosition.y, -1f);
        m_radialMenu.DisableRadialsExcept(m_radialButtonIndex);
    }

    /// <summary>
    /// Receives the pressed function's name through the menu's button callback; this base version
    /// ignores the name.
    /// </summary>
    protected virtual void OnMenuRadialButtonPressed(string functionName) {
        Clear();
        CompleteAction();
    }

    /// <summary>
    /// Must only run after OnMenuOpen has set m_radialMenu; otherwise the first line throws.
    /// </summary>
    protected void Clear() {
        m_radialMenu.SetButtonEventCallback(null);
        m_radialMenu = null;
        m_radialButton = null;
        m_modifyRadialButton = null;
    }
}
}
