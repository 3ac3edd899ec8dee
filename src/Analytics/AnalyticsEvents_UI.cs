/*
 * Defines analytics events for in-app message trigger points and for screen and menu interactions.
 * Each event holds a single enum value from its constructor, naming either the trigger, the screen
 * being entered or which of its buttons was pressed.
 */
namespace Analytics {
	public class InAppMessageTrigger : IAnalyticsEvent {
		public enum Triggers {
			MapShown,
			LevelStart,
			LevelRestart,
			LevelQuit,
			LevelFailure,
			LevelRetried,
			LevelSuccess
		}
		
		public Triggers Trigger;
		
		public InAppMessageTrigger(Triggers trigger) {
			Trigger = trigger;
		}
	}

	public class MainScreenUIEvent : IAnalyticsEvent {
		/// <summary>
		/// Each menu event class nests its own Types enum, so values such as Enter are distinct per
		/// class.
		/// </summary>
		public enum Types {
			Enter,
			PlayButton,
			FBButton,
		}
		public Types Type;
		
		public MainScreenUIEvent (Types type) {
			Type = type;
		}
	}
	
	public class SettingsMenuUIEvent : IAnalyticsEvent {
		public enum Types {
			Enter,
			MusicButton,
			SoundButton,
			HelpButton,
			FBButton,
		}
		public Types Type;
		
		public SettingsMenuUIEvent (Types type) {
			Type = type;
		}
	}

	public class PauseMenuUIEvent : IAnalyticsEvent {
		public enum Types {
			Enter,
			MusicButton,
			SoundButton,
			HelpButton,
		}
		public Types Type;
		
		public PauseMenuUIEvent (Types type) {
			Type = type;
		}
	}

	public class NavigationMenuUIEvent : IAnalyticsEvent {
		public enum Types {
			Enter,
			AchievementsButton,
			HomeButton,
		}
		public Types Type;
		
		public NavigationMenuUIEvent (Types type) {
			Type = type;
		}
	}
}
