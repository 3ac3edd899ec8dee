using UnityEngine;

/// <summary>
/// Bootstrap scene that loads "Main" immediately.
/// </summary>
public class GameSceneLoader : MonoBehaviour
{
	// Use this for initialization
    void Awake()
    {
        Application.LoadLevel("Main");
    }
}
