/*
 * Initialises the OneSignal push service and registers HandleNotification. The static instance is
 * assigned in Start, so it stays null until this object has started.
 */
using System.Collections.Generic;
using UnityEngine;

public class OneSignalController : MonoBehaviour {

	public static OneSignalController instance; 

	void Start ()
	{
		instance = this;

		OneSignal.Init("YOUR_ONESIGNAL_APP_ID", 
		               "YOUR_GOOGLE_PROJECT_NUMBER", 
		               new OneSignal.NotificationReceived(HandleNotification));
	}

	private static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive) {

	}
}
