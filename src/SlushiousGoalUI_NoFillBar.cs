/*
 * Matches the same slush object-delivery goals as SlushiousGoalUI, but only when isForTopHUDUI is
 * false. A call that uses the default therefore never selects it.
 */
using UnityEngine;

public class SlushiousGoalUI_NoFillBar : SlushiousGoalUI {
	public override bool IsForGoal(GoalBase goalBase, bool isForTopHUDUI = true) {
		ClearObstacles g = goalBase as ClearObstacles;
		if(g == null) {
			return false;
		}
		return g.Obstacle == ClearObstacles.ObstacleType.ObjectDelivery &&
			(g.ObjectDeliveryIcon == ClearObstacles.ObjectDeliveryIcons.GreenSlush || g.ObjectDeliveryIcon == ClearObstacles.ObjectDeliveryIcons.OrangeSlush || g.ObjectDeliveryIcon == ClearObstacles.ObjectDeliveryIcons.PurpleSlush) && 		
			!isForTopHUDUI;
	}
}
