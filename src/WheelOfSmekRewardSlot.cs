using UnityEngine;

/// <summary>
/// One reward slot around the Wheel of Smek. Its icon stays hidden until the wheel reveals the
/// rewards; while spinning, the slot under the pointer shows its lit icon.
/// </summary>
public class WheelOfSmekRewardSlot : MonoBehaviour
{
	public tk2dSprite Icon;

	public string IconOn;
	public string IconOff;

	private bool _selected;

	public bool Selected
	{
		get { return _selected; }
		set
		{
			_selected = value;
			Icon.SetSprite(_selected ? IconOn : IconOff);
		}
	}

	private void Awake()
	{
		Icon.gameObject.SetActive(false);
	}

	public void Reveal()
	{
		Icon.gameObject.SetActive(true);
		Selected = false;
	}

	public void Hide()
	{
		Icon.gameObject.SetActive(false);
	}
}
