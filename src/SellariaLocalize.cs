using UnityEngine;

/// <summary>
/// Puts the text of Key, in the current language, into the text mesh of its object.
/// </summary>
public class SellariaLocalize : MonoBehaviour
{
	public string Key;

	private void Start()
	{
		Localize();
	}

	public void Localize()
	{
		tk2dTextMesh textMesh = GetComponent<tk2dTextMesh>();
		if (textMesh != null && SellariaLocalization.IsValid())
		{
			textMesh.text = SellariaLocalization.Instance.GetValue(Key);
			textMesh.Commit();
		}
	}
}
