/*
 * Drives an info panel: SetInfo stores string ids, localises them into the header and text labels
 * and may swap the icon sprite. Show, Hide and Toggle switch the panel's GameObject on and off,
 * and PlayShowAnimation and PlayHideAnimation run one clip forward or backward. mShowState starts
 * Hidden in Awake and stops either animation from replaying while the panel is already in that
 * state. Show reads the stored header id, so the header's visibility reflects the most recent
 * SetInfo call.
 */
using UnityEngine;

public class InfoContent : MonoBehaviour
{
    public UILabel headerText;
    public UILabel infoText;
    public UILabel infoText2;
    public UISprite infoIcon;

    /// <summary>
    /// These hold the raw ids, not the localised text. Content, Content2 and IsSet read them.
    /// </summary>
    private string mText = null;
    private string mText2 = null;
    private string mHeaderText = null;

    protected ShowState mShowState;
    protected enum ShowState { Showing, Hidden };

    // Properties
    public string Content
    { get { return mText; } }
    public string Content2
    { get { return mText2; } }

    void Awake()
    {
        mShowState = ShowState.Hidden;
    }

    public virtual void PlayShowAnimation()
    {
        if (animation == null || animation.GetClipCount() == 0 || mShowState == ShowState.Showing)
            return;

        animation["InfoPanelShow"].speed = 1.5f;
        animation["InfoPanelShow"].time = 0.0f;
        animation.Play("InfoPanelShow");
        mShowState = ShowState.Showing;
    }

    public virtual void PlayHideAnimation()
    {
        if (animation == null || animation.GetClipCount() == 0 || mShowState == ShowState.Hidden)
            return;

        // A negative speed with time set to the clip length plays the show clip in reverse, so
        // hiding mirrors showing at the same 1.5x rate.
        animation["InfoPanelShow"].speed = -1.5f;
        animation["InfoPanelShow"].time = animation["InfoPanelShow"].length;
        animation.Play("InfoPanelShow");
        mShowState = ShowState.Hidden;
    }

    /// <summary>
    /// Set info and optional icon. <param name="iconName">Should be passed as string.Empty if not used</param>
    /// </summary>
    public void SetInfo(string header, string text, string text2, string iconName)
    {
        mHeaderText = header;

        // A null header leaves the label's text unchanged, and Show then deactivates the label.
        if (mHeaderText != null)
        {
            headerText.text = StringLocalisation.Localise(mHeaderText);
            headerText.gameObject.SetActive(true);
        }

        // Set the icon if we have one
        if ((infoIcon != null) && (iconName != string.Empty))
        {
            infoIcon.spriteName = iconName;
        }

        SetInfo(text);
        SetInfo2(text2);
    }

    public void SetInfo(string textId)
    {
        mText = textId;

        if (mText != null)
        {
            infoText.text = StringLocalisation.Localise(mText);
        }
    }

    public void SetInfo2(string text2Id)
    {
        // Without a second label, the id is not stored, so Content2 keeps its earlier value.
        if (infoText2 == null)
            return;

        mText2 = text2Id;

        if (mText2 != null)
        {
            infoText2.text = StringLocalisation.Localise(mText2);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        headerText.gameObject.SetActive(mHeaderText != null);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Toggles the visibility of the panel.
    /// </summary>
    /// <returns>Returns whether the panel is visible.</returns>
    public bool Toggle()
    {
        if (this.gameObject.activeSelf)
        {
            Hide();
        }
        else
        {
            Show();
        }
        // activeSelf ignores the parents' state, so this returns true even when a parent object is
        // inactive.
        return this.gameObject.activeSelf;
    }

    /// <summary>
    /// Check whether the tooltip is displaying info
    /// </summary>
    public bool IsSet()
    {
        return (mText != null) && (mText != string.Empty);
    }
}
