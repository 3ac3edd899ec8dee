/*
 * Shows the current level number using the localized "HUD_Level" format string when it starts.
 */
using UnityEngine;

public class LevelName : MonoBehaviour 
{
    private void Start()
    {
        tk2dTextMesh text = GetComponent<tk2dTextMesh>();
        text.text = string.Format(SellariaLocalization.Instance.GetValue("HUD_Level"), LevelManager.Instance.Level.LevelNumber);
    }
}
