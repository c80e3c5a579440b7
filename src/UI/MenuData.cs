using UnityEngine;

/// <summary>
/// What a menu is opened with: its description, the object it shows (building, character...),
/// the title lines, the portrait and where the camera centres.
/// </summary>
public class MenuData
{
	public GUIMenuDescription MenuDesc;
	public object DataObject;
	public GameObject TriggerGameObject;

	public string Title = string.Empty;
	public Color? TitleColor;
	public bool EnableTitleTween;
	public string Subtitle = string.Empty;
	public Color? SubtitleColor;
	public bool EnableSubtitleTween;

	public string Desc = string.Empty;
	public string Portrait = string.Empty;

	/// <summary>
	/// The point the menu's background lines up with; null shows the menu without centring the
	/// camera.
	/// </summary>
	public Transform MainAnchorPoint;
	public Transform MenuCenterAnchor;
	public float DelayOnShow;
}
