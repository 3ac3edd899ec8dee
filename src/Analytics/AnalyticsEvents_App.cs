/*
 * Defines analytics event types for app launch, social and game platform logins, and logout. Most
 * carry no data, while the friend count and unlocked achievement count events each keep one
 * integer given to their constructor.
 */
namespace Analytics {
	public class AppLaunch : IAnalyticsEvent {}

	public class FacebookLoginStartedEvent : IAnalyticsEvent {}

	public class FacebookLoginCompletedEvent : IAnalyticsEvent {}

	public class FacebookLogoutCompletedEvent : IAnalyticsEvent {}

	public class FacebookFriendCountUpdatedEvent : IAnalyticsEvent {
		public int FriendCount;

		public FacebookFriendCountUpdatedEvent(int friendCount) {
			FriendCount = friendCount;
		}
	}

	public class GamePlatformLoginCompletedEvent : IAnalyticsEvent {}

	public class AchievementUnlockedCountUpdatedEvent : IAnalyticsEvent {
		public int AchievementCount;

		public AchievementUnlockedCountUpdatedEvent(int achievementCount) {
			AchievementCount = achievementCount;
		}
	}
}
