// Stands in for the game centre / play games service's data asset (the game's achievement and
// leaderboard setup); the stand-in reads nothing from it.
using UnityEngine;

public class GamePlatformServicesData : ScriptableObject
{
}
