// Stands in for 2D Toolkit's UI input (tk2dUIItem, tk2dUIManager) and its item controls (tk2dUIBaseItemControl,
// tk2dUIToggleButton, tk2dUIProgressBar). No touches are read: the host clicks an item with SimulateClick, which
// raises its events and sends its messages to its target as a touch would.
using System;
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager _instance;

	public bool InputEnabled = true;

	// The scene's manager, made on first use when the scene has none.
	public static tk2dUIManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType<tk2dUIManager>();
			if (_instance == null)
				_instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
			return _instance;
		}
	}
}

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnUpMethodName = "";
	public string SendMessageOnClickMethodName = "";
	public string SendMessageOnReleaseMethodName = "";

	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action OnRelease;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnUpUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;
	public event Action<tk2dUIItem> OnReleaseUIItem;

	// A press and release on the item, for the host: down, up, click, release, each event then its message.
	// Returns false (and does nothing) when the item is disabled or inactive, or UI input is off.
	public bool SimulateClick()
	{
		if (!enabled || !gameObject.activeInHierarchy || !tk2dUIManager.Instance.InputEnabled)
			return false;
		Raise(OnDown, OnDownUIItem, SendMessageOnDownMethodName);
		Raise(OnUp, OnUpUIItem, SendMessageOnUpMethodName);
		Raise(OnClick, OnClickUIItem, SendMessageOnClickMethodName);
		Raise(OnRelease, OnReleaseUIItem, SendMessageOnReleaseMethodName);
		return true;
	}

	void Raise(Action action, Action<tk2dUIItem> itemAction, string methodName)
	{
		if (action != null)
			action();
		if (itemAction != null)
			itemAction(this);
		tk2dUIBaseItemControl.DoSendMessage(sendMessageTarget, methodName, this);
	}
}

public class tk2dUIBaseItemControl : MonoBehaviour
{
	public tk2dUIItem uiItem;

	public static void DoSendMessage(GameObject target, string methodName, object param)
	{
		if (target != null && !string.IsNullOrEmpty(methodName))
			target.SendMessage(methodName, param, SendMessageOptions.RequireReceiver);
	}
}

public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
	public GameObject sendMessageTarget;
	public string SendMessageOnToggleMethodName = "";
	[SerializeField] bool isOn = true;

	public event Action<tk2dUIToggleButton> OnToggle;

	public bool IsOn { get { return isOn; } set { isOn = value; } }

	void OnEnable()
	{
		if (uiItem)
			uiItem.OnClick += ButtonToggle;
	}

	void OnDisable()
	{
		if (uiItem)
			uiItem.OnClick -= ButtonToggle;
	}

	void ButtonToggle()
	{
		isOn = !isOn;
		if (OnToggle != null)
			OnToggle(this);
		DoSendMessage(sendMessageTarget, SendMessageOnToggleMethodName, this);
	}
}

public class tk2dUIProgressBar : tk2dUIBaseItemControl
{
	[SerializeField] float percent = 0f;

	public float Value { get { return percent; } set { percent = Mathf.Clamp01(value); } }
}
