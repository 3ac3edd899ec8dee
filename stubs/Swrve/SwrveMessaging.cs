// Stands in for the Swrve SDK's in-app message and push types. No message or notification ever
// comes, so the listeners and the animator are kept but never called.
using System.Collections.Generic;
using UnityEngine;

namespace Swrve
{
	public interface ISwrvePushNotificationListener
	{
		void OnNotificationReceived(Dictionary<string, object> notificationJson);
		void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson);
	}
}

namespace Swrve.Messaging
{
	public interface ISwrveMessageListener
	{
		void OnShow(SwrveMessageFormat format);
		void OnShowing(SwrveMessageFormat format);
		void OnDismiss(SwrveMessageFormat format);
	}

	public interface ISwrveCustomButtonListener
	{
		void OnAction(string customAction);
	}

	public interface ISwrveMessageAnimator
	{
		void InitMessage(SwrveMessageFormat format);
		void AnimateMessage(SwrveMessageFormat format);
		bool IsMessageDismissed(SwrveMessageFormat format);
		void AnimateButton(SwrveButton button);
		void AnimateButtonPressed(SwrveButton button);
	}

	public struct Point
	{
		public int X;
		public int Y;

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	public class SwrveMessage
	{
		public float BackgroundAlpha = 1f;
		public float AnimationScale = 1f;
	}

	public class SwrveButton
	{
		public string Action;
	}

	public class SwrveMessageFormat
	{
		public SwrveMessage Message = new SwrveMessage();
		public List<SwrveButton> Buttons = new List<SwrveButton>();
		public bool Closing;

		// Sets where the background and close button start; nothing is drawn.
		public void Init(Point backgroundPosition, Point closeButtonPosition)
		{
		}

		public void Dismiss()
		{
			Closing = true;
		}
	}

	public static class SwrveMessageRenderer
	{
		public static ISwrveMessageAnimator Animator;
	}

	public static class SwrveLogger
	{
		public static void Error(string message)
		{
			Debug.LogError("Swrve: " + message);
		}
	}
}
