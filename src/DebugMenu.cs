/*
 * Builds the debug menu at startup from every DebugSection under this object, including inactive
 * ones. Each section gets a header under GeneratedMenu, chained to the previous header. Reflection
 * over the section's public fields then adds a slider, button or label row under the header's
 * FieldsParent for each recognised attribute whose field type matches. Rows stack downward through
 * currentOffsetY, and every row reports changes to the section's OnValueChanged. OnDebugClick
 * shows or hides the whole generated menu.
 */
using UnityEngine;
using System.Reflection;

public class DebugMenu : MonoBehaviour
{
	public Transform GeneratedMenu;
	public GameObject HeaderObject;
	public GameObject FieldSlider;
	public GameObject FieldButton;
	public GameObject FieldLabel;

	private DebugSection[] _sections;

	/// <summary>
	/// Gap after each section; DebugFieldHeader uses the same value to restack headers as sections
	/// fold.
	/// </summary>
	public static float sPreHeaderSpacing = 10.0f;
	/// <summary>
	/// Assigned in Awake, so other scripts can reach it from their Start.
	/// </summary>
	public static DebugMenu Instance;

	void Awake()
	{
		Instance = this;
	}
	
	// Use this for initialization
	void Start()
	{
		// Keeps the menu and its generated rows alive across scene loads.
		DontDestroyOnLoad(this);

		// The true argument includes sections on inactive objects.
		_sections = GetComponentsInChildren<DebugSection>(true);
		
		// Init position of first header.
		float currentOffsetY = GeneratedMenu.transform.position.y;
		DebugFieldHeader previousHeader = null;
		
		foreach (DebugSection item in _sections)
		{
			// Headers sit 10 units lower in z than the rows spawned beside them.
			GameObject headerGo = Instantiate(HeaderObject, new Vector3(GeneratedMenu.position.x, currentOffsetY, GeneratedMenu.position.z - 10), Quaternion.identity) as GameObject;
			headerGo.SetActive(true);
			headerGo.transform.parent = GeneratedMenu;
			DebugFieldHeader header = headerGo.GetComponent<DebugFieldHeader>();
			// Assigned after the header is positioned, because the setter records the offset from
			// the previous header's current position.
			header.PreviousHeader = previousHeader;
			header.LabelName.text = item.SectionName;
			// Every spawned element moves the cursor down by its Height plus 5 units.
			currentOffsetY -= header.Height + 5;

			// Inspect class to get all DebugFieldXXXAttribute
			FieldInfo[] fieldInfoArray = item.GetType().GetFields();
			foreach (FieldInfo fieldInfo in fieldInfoArray)
			{
				// A field carrying several recognised attributes gets one row per attribute.
				object[] attrArray = fieldInfo.GetCustomAttributes(true);
				foreach (object attr in attrArray)
				{
					if (attr is DebugFloatAttribute || attr is DebugIntAttribute || attr is DebugBoolAttribute)
					{
						GameObject sliderGo;
						DebugFieldSlider fieldSlider;
						// A type mismatch, such as DebugFloat on an int field, creates no row.
						if (attr is DebugFloatAttribute && fieldInfo.FieldType == typeof(float))
						{
							DebugFloatAttribute floatAttr = attr as DebugFloatAttribute;
							sliderGo = Instantiate(FieldSlider, new Vector3(GeneratedMenu.position.x, currentOffsetY, GeneratedMenu.position.z), Quaternion.identity) as GameObject;
							sliderGo.SetActive(true);
							sliderGo.transform.parent = header.FieldsParent.transform;
							fieldSlider = sliderGo.GetComponent<DebugFieldSlider>();
							// FieldInfo is set before FieldInstance because each setter redraws
							// and the base redraw reads the field name.
							fieldSlider.FieldInfo = fieldInfo;
							fieldSlider.FieldInstance = item;
							fieldSlider.MinValue = floatAttr.Min;
							fieldSlider.MaxValue = floatAttr.Max;
							fieldSlider.RoundValueToInt = false;
							fieldSlider.OnChangedCallback = item.OnValueChanged;
							currentOffsetY -= fieldSlider.Height + 5;
						}
						else if (attr is DebugIntAttribute && fieldInfo.FieldType == typeof(int))
						{
							DebugIntAttribute intAttr = attr as DebugIntAttribute;
							sliderGo = Instantiate(FieldSlider, new Vector3(GeneratedMenu.position.x, currentOffsetY, GeneratedMenu.position.z), Quaternion.identity) as GameObject;
							sliderGo.SetActive(true);
							sliderGo.transform.parent = header.FieldsParent.transform;
							fieldSlider = sliderGo.GetComponent<DebugFieldSlider>();
							fieldSlider.FieldInfo = fieldInfo;
							fieldSlider.FieldInstance = item;
							fieldSlider.MinValue = intAttr.Min;
							fieldSlider.MaxValue = intAttr.Max;
							// Rounding makes the slider snap to whole numbers between Min and Max.
							fieldSlider.RoundValueToInt = true;
							fieldSlider.OnChangedCallback = item.OnValueChanged;
							currentOffsetY -= fieldSlider.Height + 5;
						}
						else if (attr is DebugBoolAttribute && fieldInfo.FieldType == typeof(bool))
						{
							sliderGo = Instantiate(FieldSlider, new Vector3(GeneratedMenu.position.x, currentOffsetY, GeneratedMenu.position.z), Quaternion.identity) as GameObject;
							sliderGo.SetActive(true);
							sliderGo.transform.parent = header.FieldsParent.transform;
							fieldSlider = sliderGo.GetComponent<DebugFieldSlider>();
							fieldSlider.FieldInfo = fieldInfo;
							fieldSlider.FieldInstance = item;
							// Bools use a 0-1 range with rounding, so dragging past the middle
							// sets true.
							fieldSlider.MinValue = 0;
							fieldSlider.MaxValue = 1;
							fieldSlider.RoundValueToInt = true;
							fieldSlider.OnChangedCallback = item.OnValueChanged;
							currentOffsetY -= fieldSlider.Height + 5;
						}
					}
					else if (attr is DebugActionAttribute)
					{
						if (fieldInfo.FieldType == typeof(System.Action))
						{
							GameObject buttonGo = Instantiate(FieldButton, new Vector3(GeneratedMenu.position.x, currentOffsetY, GeneratedMenu.position.z), Quaternion.identity) as GameObject;
							buttonGo.SetActive(true);
							buttonGo.transform.parent = header.FieldsParent.transform;
							DebugFieldButton fieldButton = buttonGo.GetComponent<DebugFieldButton>();
							fieldButton.FieldInfo = fieldInfo;
							fieldButton.FieldInstance = item;
							// The delegate is read once here; assigning the field later does not
							// change what the button runs.
							fieldButton.ClickCallBack = fieldInfo.GetValue(item) as System.Action;
							fieldButton.OnChangedCallback = item.OnValueChanged;
							currentOffsetY -= fieldButton.Height + 5;
							
						}
					}
					else if (attr is DebugStringAttribute)
					{
						// The field type is not checked here; the label shows whatever ToString
						// returns.
						GameObject labelGo = Instantiate(FieldLabel, new Vector3(GeneratedMenu.position.x, currentOffsetY, GeneratedMenu.position.z), Quaternion.identity) as GameObject;
						labelGo.SetActive(true);
						labelGo.transform.parent = header.FieldsParent.transform;
						DebugFieldLabel fieldLabel = labelGo.GetComponent<DebugFieldLabel>();
						fieldLabel.FieldInfo = fieldInfo;
						fieldLabel.FieldInstance = item;
						fieldLabel.OnChangedCallback = item.OnValueChanged;
						currentOffsetY -= fieldLabel.Height + 5;
					}
				}
			}
			
			// Extra gap before the next header, matching the spacing DebugFieldHeader assumes when
			// restacking.
			currentOffsetY -= sPreHeaderSpacing;
			previousHeader = header;
		}
	}

	void OnDebugClick()
	{
		// Flips GeneratedMenu between shown and hidden.
		GeneratedMenu.gameObject.SetActive(!GeneratedMenu.gameObject.activeInHierarchy);
	}
}
