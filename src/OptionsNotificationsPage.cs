/*
 * Binds the notification options page to the notification manager and broadcasts changes through
 * three static actions. Start reads each type's current state into its NotificationCheckBox. Each
 * box calls back into Notify when the player toggles it. The sound and resource-craft checkboxes
 * forward their changes straight to their own actions. OnDestroy undoes each subscription Start
 * makes, so the two must stay paired.
 */
using UnityEngine;
using System;

public class OptionsNotificationsPage : MonoBehaviour
{
	[SerializeField]
	private UILabel m_enableAllLabel;
	[SerializeField]
	private UICheckbox m_enableSound;
	[SerializeField]
	private UICheckbox m_enableCraftNotifications;
	[SerializeField]
	private NotificationCheckBox[] m_checkBoxes;
	
	public static Action<NotificationType, bool> OnToggleNotification;
	public static Action<bool> OnToggleNotificationSound;
	public static Action<bool> OnToggleNotificationResourceCraft;
	
	void Start()
	{
		for(int i = 0; i < m_checkBoxes.Length; i++)
		{
			bool enabled = App.Instance.NotificationManager.IsNotificationActive(m_checkBoxes[i].Type);
			
			m_checkBoxes[i].Setup(enabled, Notify);
		}
		
		// Resource-craft notifications count as on when any one of the three crafted types is
		// active, so one active type is enough to check the box.
		bool resNotificationsEnabled = App.Instance.NotificationManager.IsNotificationActive(NotificationType.WoodCrafted) ||
			App.Instance.NotificationManager.IsNotificationActive(NotificationType.StoneCrafted) ||
			App.Instance.NotificationManager.IsNotificationActive(NotificationType.FoodCrafted);
		
		if(resNotificationsEnabled)
		{
			// The action fires with true before the handler is subscribed below, so listeners get
			// the initial state from here rather than from the checkbox.
			if(OnToggleNotificationResourceCraft != null)
			{
				OnToggleNotificationResourceCraft(true);
			}
		}
		
		// The state is assigned before subscribing, so this initial value does not reach
		// ToggleResourceCraft; the sound checkbox follows the same order.
		m_enableCraftNotifications.isChecked = resNotificationsEnabled;
		m_enableCraftNotifications.onStateChange += ToggleResourceCraft;
			
		m_enableSound.isChecked = App.Instance.NotificationManager.SoundEnabled;
		m_enableSound.onStateChange += ToggleSound;
	}
	
	void OnDestroy()
	{
		for(int i = 0; i < m_checkBoxes.Length; i++)
		{
			m_checkBoxes[i].Cleanup();
		}
		
		m_enableSound.onStateChange -= ToggleSound;
		m_enableCraftNotifications.onStateChange -= ToggleResourceCraft;
	}
	
	void Notify(NotificationType type, bool enabled)
	{
		if(OnToggleNotification != null)
		{
			OnToggleNotification(type, enabled);
		}
		
		bool allEnabled = AllEnabled();
		
		// The label names what toggling all would do: with every box checked it shows the off
		// text, otherwise the on text.
		m_enableAllLabel.text = allEnabled ? StringLocalisation.Localise("STRING_NOTIFICATIONS_OFF") : StringLocalisation.Localise("STRING_NOTIFICATIONS_ON");
	}
	
	void ToggleAll()
	{
		bool allEnabled = AllEnabled();
		
		for(int i = 0; i < m_checkBoxes.Length; i++)
		{
			// If every box is checked, all get unchecked; if any one is unchecked, all get
			// checked, so a mixed set ends fully on.
			m_checkBoxes[i].isChecked = !allEnabled;
		}
	}
	
	bool AllEnabled()
	{
		foreach(NotificationCheckBox checkBox in m_checkBoxes)
		{
			if(!checkBox.isChecked)
			{
				return false;
			}
		}
		
		return true;
	}
	
	void ToggleSound(bool isChecked)
	{
		if(OnToggleNotificationSound != null)
		{
			OnToggleNotificationSound(isChecked);
		}
	}
	
	void ToggleResourceCraft(bool isChecked)
	{
		if(OnToggleNotificationResourceCraft != null)
		{
			OnToggleNotificationResourceCraft(isChecked);
		}
	}
}

[System.Serializable]
internal class NotificationCheckBox
{
	[SerializeField]
	private NotificationType m_type;
	[SerializeField]
	private string m_text;
	[SerializeField]
	private UILabel m_label;
	[SerializeField]
	private UICheckbox m_check;
	
	private Action<NotificationType, bool> m_notifyFn;
	
	public NotificationType Type
	{
		get {return m_type;}
	}
	
	public bool isChecked
	{
		get { return m_check.isChecked;}
		set { m_check.isChecked = value;}
	}
	
	public void Setup(bool defaultState, Action<NotificationType, bool> cbFn)
	{
		m_label.text = StringLocalisation.Localise(m_text);
		m_notifyFn = cbFn;
		// Setting the state before subscribing keeps the initial value from reaching the notify
		// callback.
		m_check.isChecked = defaultState;
		m_check.onStateChange += OnChecked;
	}
	
	public void Cleanup()
	{
		m_notifyFn = null;
		m_check.onStateChange -= OnChecked;
	}
	
	void OnChecked(bool isChecked)
	{
		// A box whose type is NumTypes never forwards its changes.
		if(m_type != NotificationType.NumTypes)
		{
			if(m_notifyFn != null)
			{
				m_notifyFn(m_type, isChecked);
			}
		}
	}
}
