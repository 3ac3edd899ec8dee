/*
 * Defines analytics events for a level's life cycle, from loading and starting through restart,
 * quit, continue, retry, completion and failure. Each derives from LevelEvent, which keeps the
 * level passed to its constructor.
 */
namespace Analytics {
	public abstract class LevelEvent : IAnalyticsEvent {
		public Level Level;

		public LevelEvent(Level level) {
			Level = level;
		}
	}

	public class LevelLoadedEvent : LevelEvent {
		public float LoadingTime;

		public LevelLoadedEvent(Level level, float loadingTime) : base (level) {
			LoadingTime = loadingTime;
		}
	}

	public class LevelStartedEvent : LevelEvent {
		/// <summary>
		/// FirstPlay is not a constructor argument; it stays false unless set after construction.
		/// </summary>
		public bool FirstPlay = false;

		public LevelStartedEvent(Level level) : base (level) {}
	}

	public class LevelRestartedEvent : LevelEvent {
		public LevelRestartedEvent(Level level) : base (level) {}
	}

	public class LevelQuitEvent : LevelEvent {
		public LevelQuitEvent(Level level) : base (level) {}
	}

	public class LevelCompletedEvent : LevelEvent {		
		public float RestrictionLeftRatio = 0;

		public LevelCompletedEvent(Level level) : base (level) {}
	}
	
	public class LevelFailedEvent : LevelEvent {
		/// <summary>
		/// Both ratios start at zero and are set by assignment after the event is built.
		/// </summary>
		public float RestrictionLeftRatio = 0;
		public float CompletionRatio;

		public LevelFailedEvent(Level level) : base (level) {}
	}

	public class LevelContinueEvent : LevelEvent {
		public LevelContinueEvent(Level level) : base (level) {}
	}

	public class LevelRetriedEvent : LevelEvent {
		public LevelRetriedEvent(Level level) : base (level) {}
	}
}
