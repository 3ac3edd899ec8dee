using UnityEngine;

/// <summary>
/// Marks the build-number object that GameInitializer is given; nothing reads from it.
/// </summary>
public class P4ChangelistNumber : MonoBehaviour
{
}
