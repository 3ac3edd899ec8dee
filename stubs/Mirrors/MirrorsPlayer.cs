// Stands in for the game-server client's player data and requests (MirrorsPlayer). With no server,
// no response ever fills them.
using System.Collections.Generic;

namespace MirrorsPlayer
{
	public class Player
	{
		public string Id;
		public string Name;
		public string AvatarImageUrl;
		public bool IsDefaultPlayer;
		public bool IsOnlinePlayer;
	}

	public class Friend : Player
	{
		public State State;

		public State GetState()
		{
			return State;
		}
	}

	public class FriendsList
	{
		public List<Friend> Result = new List<Friend>();
	}

	public class State
	{
		public string Name;
		public int Version;
		public Dictionary<string, object> Data = new Dictionary<string, object>();

		public static State FromJson(string json)
		{
			return MirrorsJson.DeserializeObject<State>(json);
		}

		public override string ToString()
		{
			return MirrorsJson.SerializeObject(this);
		}
	}

	public class LeaderboardEntry
	{
		public Player Player;
		public int Rank;
		public int Value;
	}

	public class Leaderboard
	{
		public List<LeaderboardEntry> Items = new List<LeaderboardEntry>();
		public LeaderboardEntry PlayerScore;
	}

	public class Subscriber
	{
	}

	public class PushdPayload
	{
		public string Msg;
	}

	public class PushDirectNotification
	{
		public PushdPayload Payload;
		public List<string> FriendsList;
	}

	public class OAuthRequest : MirrorsRequest<OAuthRequest>
	{
	}

	public class AddNewFriendRequest : MirrorsRequest<AddNewFriendRequest>
	{
	}

	public class GetFriendsRequest : MirrorsRequest<GetFriendsRequest>
	{
	}

	public class PostMassScoreRequest : MirrorsRequest<PostMassScoreRequest>
	{
	}

	public class FetchLeaderboardRequest : MirrorsRequest<FetchLeaderboardRequest>
	{
		public string LeaderboardName;
		public Leaderboard ResponseLeaderboard;
	}

	public class RegisterSubscriberRequest : MirrorsRequest<RegisterSubscriberRequest>
	{
		public Subscriber ResponseSubscriber;
	}

	public class SubscribeToEventRequest : MirrorsRequest<SubscribeToEventRequest>
	{
	}

	public class PushEventRequest : MirrorsRequest<PushEventRequest>
	{
	}

	public class PushDirectNotifRequest : MirrorsRequest<PushDirectNotifRequest>
	{
	}

	public class RevisionCheckRequest : MirrorsRequest<RevisionCheckRequest>
	{
		public RevisionCheck ResponseRevisionStatus;
	}
}
