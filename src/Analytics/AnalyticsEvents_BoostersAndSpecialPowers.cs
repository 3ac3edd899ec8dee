/*
 * Defines analytics events for booster and power-up use inside a level, which inherit the level
 * from LevelEvent, and for progression gates being reached or unlocked. Each event carries the
 * identifiers passed to its constructor.
 */
using Chuzzle.Integration.Common;

namespace Analytics {
	public class BoosterUsedEvent : LevelEvent {
		public string BoosterId;
		
		public BoosterUsedEvent(Level level, string boosterId) : base(level) {
			BoosterId = boosterId;
		}
	}

	public class PowerUpUsedEvent : LevelEvent {
		public string PowerUpId;
		
		public PowerUpUsedEvent(Level level, string powerUpId) : base(level) {
			PowerUpId = powerUpId;
		}
	}

	public class GateReached : IAnalyticsEvent {
		public string GateId;

		public GateReached (string gateId) {
			GateId = gateId;
		}
	}

	public class GateUnlocked : IAnalyticsEvent {
		/// <summary>
		/// Way the gate was opened.
		/// </summary>
		public enum Vias {
			PayingFee,
			FriendsHelp,
			PlayingLevels
		}

		public string GateId;
		public Vias Via;

		public GateUnlocked (string gateId, Vias via) {
			GateId = gateId;
			Via = via;
		}
	}
}
