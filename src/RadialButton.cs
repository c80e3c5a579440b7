/*
 * Sets up one button of a radial menu: its icon, its label, the message target and function for it
 * and for every child UIButtonMessage, its notification badges and its highlight. GrayOut dims the
 * button and shows a reason. Setup always starts by undoing any earlier gray-out, so a reused
 * button begins enabled. Cost details appear through the optional RadialButtonExtraContent child.
 */
using UnityEngine;

public class RadialButton : MonoBehaviour
{
	public UISprite actionIcon;
	public UISprite coinIcon;
	public UISprite extraInfobackgroundSprite;
	public UISprite backgroundSprite;

	public UISprite grayOverlay;
	public UISprite extraContentGrayOverlay;

	public UILabel actionText;
	public UILabel disabledText;
	
	public RadialButtonExtraContent extraContent;

	public GameObject notificationGO;
	public GameObject secondaryNotificationGO;
	public UILabel notificationLabel;
	public UILabel secondaryNotificationLabel;

	public GameObject highlightGO;

	public void Setup(string actionName, string iconName, GameObject actionTarget, string actionFunctionName, string notificationContent, bool showHighlight)
	{
		// Passes an empty secondary notification, which hides that badge.
		Setup(actionName, iconName, actionTarget, actionFunctionName, notificationContent,string.Empty, showHighlight);
	}

	public void Setup(string actionName, string iconName, GameObject actionTarget, string actionFunctionName, string notificationContent, string secondaryNotificationContent, bool showHighlight)
	{
		DoGrayOut(false);

		actionIcon.spriteName = iconName;
		actionText.text = actionName;

		UIButtonMessage btnmsg= GetComponent<UIButtonMessage>();
		btnmsg.target = actionTarget;
		btnmsg.functionName = actionFunctionName;
	
		//Set all internal message targets too.
		UIButtonMessage[] innerBtnMsgs = GetComponentsInChildren<UIButtonMessage>(true);
		foreach (UIButtonMessage i in innerBtnMsgs)
		{
			i.target = actionTarget;
			i.functionName =actionFunctionName;
		}

		if(extraContent != null)
		{
			// Requires extraContentGrayOverlay to be set whenever extraContent is; the overlay
			// stays hidden on an enabled button.
			extraContent.gameObject.SetActive(true);
			extraContentGrayOverlay.gameObject.SetActive(false);
		}

		if (notificationGO != null)
		{
			// An empty key hides the badge, though the label is still localised from it.
			notificationGO.SetActive(notificationContent != string.Empty);
			notificationLabel.text = StringLocalisation.Localise(notificationContent);
		}

		if (secondaryNotificationGO != null)
		{
			secondaryNotificationGO.SetActive(secondaryNotificationContent != string.Empty);
			secondaryNotificationLabel.text = StringLocalisation.Localise(secondaryNotificationContent);
		}

		if(highlightGO != null)
		{
			highlightGO.SetActive(showHighlight);	
		}
	}

	public void GrayOut(string message)
	{
		DoGrayOut(true);

		disabledText.text = message;
	}

	private void DoGrayOut(bool grayout)
	{
		// The gray-out alpha is 101/255, about 0.4, while 1.0 restores full opacity.
		float newAlpha = grayout ? 101.0f/255.0f : 1.0f;

		grayOverlay.gameObject.SetActive(grayout);

		if(extraContent != null)
		{
			// Extra content is shown when grayed out and hidden otherwise, and Setup re-shows it
			// after calling this.
			extraContent.gameObject.SetActive(grayout);
			extraContentGrayOverlay.gameObject.SetActive(grayout);
		}

		disabledText.gameObject.SetActive(grayout);

		backgroundSprite.alpha = newAlpha;
		extraInfobackgroundSprite.alpha = newAlpha;
		coinIcon.alpha = newAlpha;
		actionIcon.alpha = newAlpha;

	}

	public void ActivateExtraContent(ButtonExtraData data)
	{
		// Requires extraContent to be assigned.
		extraContent.Setup(data);
	}

	public void DeactivateExtraContent()
	{
		extraContent.gameObject.SetActive(false);
		extraContentGrayOverlay.gameObject.SetActive(false);
	}

	public void OnRadialReady()
	{
		// The menu state is changed only when it isn't already Active.
		if (MenuManager.Instance.MenuState != GameConsts.MenuStates.Active)
		{
			MenuManager.Instance.MenuState = GameConsts.MenuStates.Active;
		}
	}
}
