// Stand-in for the OneSignal push SDK: Init keeps the handler, SendTag keeps the tags. Nothing is sent.
using System.Collections.Generic;

public static class OneSignal {
	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

	public static NotificationReceived handler;
	public static Dictionary<string, string> tags = new Dictionary<string, string>();

	public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate){
		handler = inNotificationDelegate;
	}

	public static void SendTag(string tagName, string tagValue){
		tags[tagName] = tagValue;
	}
}
