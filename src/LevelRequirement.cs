/*
 * Met when the player's stored star rating for this level, looked up by the level's name, is at
 * least MinimalStarRating.
 */
using UnityEngine;

[System.Serializable]
public class LevelRequirement : RequirementBase {
	public Level Level;
	public int MinimalStarRating = 1;

	public override bool IsMet() {
		return HomePlayerProfile.Progression.GetLevelStarRating(Level.name) >= MinimalStarRating;
	}
}
