// Stand-in for NGUI's input side (UI library for Unity): UICamera and the components that react to its
// events (UIButtonMessage, UIButtonScale, UIForwardEvents, UICheckbox, UISlider, UIPopupList) and
// UISpriteAnimation. No device input exists here: an event reaches a component when something sends
// it the event message (OnClick, OnPress, OnDrag, ...), e.g. through UICamera.Notify, and the component
// then does what NGUI does with it (send its function by SendMessage, forward the event, toggle, ...).
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	/// <summary>State of the touch or mouse button that caused the current event.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	/// <summary>The touch of the event being processed.</summary>
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	/// <summary>Receives the events that hit no widget.</summary>
	public static GameObject fallThrough;

	/// <summary>Receives a copy of every event.</summary>
	public static GameObject genericEventHandler;

	public static Vector2 lastTouchPosition = Vector2.zero;

	public LayerMask eventReceiverMask = -1;
	public float touchDragThreshold = 40f;
	public float touchClickThreshold = 40f;

	/// <summary>Sends an event to the object (or to fallThrough when none), and a copy to genericEventHandler.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null)
		{
			go = fallThrough;
		}
		if (go != null)
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
		if (genericEventHandler != null && genericEventHandler != go)
		{
			genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	/// <summary>Receiver of the message; the button's own object when none is set.</summary>
	public GameObject target { get; set; }
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
		{
			Send();
		}
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
		{
			Send();
		}
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			Send();
		}
	}

	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick)
		{
			Send();
		}
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName))
		{
			return;
		}
		GameObject receiver = target != null ? target : gameObject;

		if (includeChildren)
		{
			Transform[] transforms = receiver.GetComponentsInChildren<Transform>();
			for (int i = 0; i < transforms.Length; ++i)
			{
				transforms[i].gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget { get; set; }
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;

	private Vector3 mScale;
	private bool mStarted = false;
	private bool mHighlighted = false;

	void Start()
	{
		if (!mStarted)
		{
			mStarted = true;
			if (tweenTarget == null)
			{
				tweenTarget = transform;
			}
			mScale = tweenTarget.localScale;
		}
	}

	void OnDisable()
	{
		if (mStarted && tweenTarget != null)
		{
			TweenScale tc = tweenTarget.GetComponent<TweenScale>();
			if (tc != null)
			{
				tc.scale = mScale;
				tc.enabled = false;
			}
		}
	}

	void OnPress(bool isPressed)
	{
		if (enabled)
		{
			if (!mStarted)
			{
				Start();
			}
			TweenScale.Begin(tweenTarget.gameObject, duration, isPressed ? Vector3.Scale(mScale, pressed) :
				(mHighlighted ? Vector3.Scale(mScale, hover) : mScale));
		}
	}

	void OnHover(bool isOver)
	{
		if (enabled)
		{
			if (!mStarted)
			{
				Start();
			}
			TweenScale.Begin(tweenTarget.gameObject, duration, isOver ? Vector3.Scale(mScale, hover) : mScale);
			mHighlighted = isOver;
		}
	}
}

public class UIForwardEvents : MonoBehaviour
{
	public GameObject target { get; set; }
	public bool onHover = false;
	public bool onPress = false;
	public bool onClick = false;
	public bool onDoubleClick = false;
	public bool onSelect = false;
	public bool onDrag = false;
	public bool onDrop = false;
	public bool onInput = false;
	public bool onSubmit = false;

	void OnHover(bool isOver)
	{
		if (onHover && target != null)
		{
			target.SendMessage("OnHover", isOver, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnPress(bool pressed)
	{
		if (onPress && target != null)
		{
			target.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnClick()
	{
		if (onClick && target != null)
		{
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDoubleClick()
	{
		if (onDoubleClick && target != null)
		{
			target.SendMessage("OnDoubleClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnSelect(bool selected)
	{
		if (onSelect && target != null)
		{
			target.SendMessage("OnSelect", selected, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (onDrag && target != null)
		{
			target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDrop(GameObject go)
	{
		if (onDrop && target != null)
		{
			target.SendMessage("OnDrop", go, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnInput(string text)
	{
		if (onInput && target != null)
		{
			target.SendMessage("OnInput", text, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnSubmit()
	{
		if (onSubmit && target != null)
		{
			target.SendMessage("OnSubmit", SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	/// <summary>The checkbox whose state is changing, while its receivers are told.</summary>
	public static UICheckbox current;

	public UISprite checkSprite;
	public bool startsChecked = true;
	/// <summary>Checkboxes under the same root form a radio group: checking one unchecks the others.</summary>
	public Transform radioButtonRoot { get; set; }
	public bool optionCanBeNone = false;
	/// <summary>Receiver of functionName; the checkbox's own object when none is set.</summary>
	public GameObject eventReceiver { get; set; }
	public string functionName = "OnActivate";
	public OnStateChange onStateChange;

	private bool mChecked = true;
	private bool mStarted = false;

	public bool isChecked
	{
		get { return mChecked; }
		set { Set(value); }
	}

	void Awake()
	{
		mChecked = startsChecked;
		if (checkSprite != null)
		{
			checkSprite.alpha = mChecked ? 1f : 0f;
		}
	}

	void Start()
	{
		// The starting state may have been set after Awake.
		mChecked = startsChecked;
		if (checkSprite != null)
		{
			checkSprite.alpha = mChecked ? 1f : 0f;
		}
		mStarted = true;
	}

	void OnClick()
	{
		if (enabled)
		{
			isChecked = !isChecked;
		}
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			// Before Start the state is only taken as the starting state; nobody is told.
			mChecked = state;
			startsChecked = state;
			if (checkSprite != null)
			{
				checkSprite.alpha = state ? 1f : 0f;
			}
			return;
		}
		if (mChecked == state)
		{
			return;
		}
		// A checked radio button stays checked unless the group may have none checked.
		if (!state && radioButtonRoot != null && !optionCanBeNone)
		{
			return;
		}

		if (state && radioButtonRoot != null)
		{
			UICheckbox[] group = radioButtonRoot.GetComponentsInChildren<UICheckbox>(true);
			for (int i = 0; i < group.Length; ++i)
			{
				UICheckbox cb = group[i];
				if (cb != this && cb.radioButtonRoot == radioButtonRoot && cb.mChecked)
				{
					cb.mChecked = false;
					cb.Notify();
				}
			}
		}

		mChecked = state;
		Notify();
	}

	void Notify()
	{
		if (checkSprite != null)
		{
			// The check sprite's alpha jumps straight to 0 or 1 here, where NGUI fades it in or
			// out with a short alpha tween unless an instant change is asked for.
			checkSprite.alpha = mChecked ? 1f : 0f;
		}

		UICheckbox previous = current;
		current = this;
		if (onStateChange != null)
		{
			onStateChange(mChecked);
		}
		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName))
		{
			receiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
		current = previous;
	}
}

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	public Transform foreground;
	public Direction direction = Direction.Horizontal;
	public GameObject eventReceiver { get; set; }
	public string functionName = "OnSliderChange";
	public OnValueChange onValueChange;
	public int numberOfSteps = 0;

	[SerializeField] private float rawValue = 1f;

	public float sliderValue
	{
		get
		{
			float val = rawValue;
			if (numberOfSteps > 1)
			{
				val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
			}
			return val;
		}
		set
		{
			float before = sliderValue;
			// Only the stored value changes here. Unlike NGUI, whose slider resizes its foreground
			// (or the foreground's filled sprite) to match the new value, this stub never touches
			// foreground, and it reacts to no press or drag either.
			rawValue = Mathf.Clamp01(value);
			float after = sliderValue;
			if (before != after)
			{
				if (onValueChange != null)
				{
					onValueChange(after);
				}
				if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				{
					eventReceiver.SendMessage(functionName, after, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}

public class UIPopupList : MonoBehaviour
{
	public UILabel textLabel;
	public List<string> items = new List<string>();
	public GameObject eventReceiver { get; set; }
	public string functionName = "OnSelectionChange";

	[SerializeField] private string mSelectedItem;

	/// <summary>
	/// The selection changes only when code sets it. This stub has no OnClick, so unlike NGUI no
	/// list of the items pops up when the control is clicked.
	/// </summary>
	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem != value)
			{
				mSelectedItem = value;
				if (textLabel != null)
				{
					textLabel.text = value;
				}
				if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				{
					eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] private int mFPS = 30;
	[SerializeField] private string mPrefix = "";
	[SerializeField] private bool mLoop = true;

	public int framesPerSecond
	{
		get { return mFPS; }
		set { mFPS = value; }
	}

	public string namePrefix
	{
		get { return mPrefix; }
		set { mPrefix = value; }
	}

	public bool loop
	{
		get { return mLoop; }
		set { mLoop = value; }
	}

	public bool isPlaying { get { return enabled; } }

	/// <summary>
	/// Empty here, so nothing is set back to the first frame, whereas NGUI's Reset restarts the
	/// animation from frame 0. This stub also has no Update, so unlike NGUI it never steps the
	/// sprite through the frames named by the prefix at framesPerSecond.
	/// </summary>
	public void Reset() { }
}
