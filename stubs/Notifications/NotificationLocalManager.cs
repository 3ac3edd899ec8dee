// Stands in for the device's local notifications: nothing is shown; the texts set and the
// notifications scheduled are kept in Scheduled; a cancelled one moves from it to Cancelled.
using System.Collections.Generic;
using UnityEngine;

public class NotificationLocalManager : MonoBehaviour
{
	public class Notification
	{
		public string Id;
		public string Title;
		public string Body;
		public int DelaySeconds;
	}

	private static NotificationLocalManager sInstance;

	public static NotificationLocalManager Instance
	{
		get { return sInstance; }
	}

	public readonly List<Notification> Scheduled = new List<Notification>();
	public readonly List<Notification> Cancelled = new List<Notification>();
	private Dictionary<string, string[]> _texts = new Dictionary<string, string[]>();

	void Awake()
	{
		sInstance = this;
	}

	public void LocalizeNotificationText(string id, string title, string body)
	{
		_texts[id] = new string[] { title, body };
	}

	public void UpdateNotification(string id, int delaySeconds)
	{
		CancelNotification(id);
		Notification notification = new Notification();
		notification.Id = id;
		notification.DelaySeconds = delaySeconds;
		string[] texts;
		if (_texts.TryGetValue(id, out texts))
		{
			notification.Title = texts[0];
			notification.Body = texts[1];
		}
		Scheduled.Add(notification);
		Debug.Log("Notifications: " + id + " scheduled in " + delaySeconds + " s");
	}

	public void CancelNotification(string id)
	{
		Cancelled.AddRange(Scheduled.FindAll(n => n.Id == id));
		Scheduled.RemoveAll(n => n.Id == id);
	}
}
