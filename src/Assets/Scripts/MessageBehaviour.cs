/*
 * Holds one tutorial message. The body slides in and out through HUDController's tweens, and the
 * optional arrow slides in only the first time OnMessageShown runs.
 */
using UnityEngine;

public class MessageBehaviour : MonoBehaviour {

	public GameObject messageBody;
	public GameObject messageArrow;
	public bool messageShown;

	public void ShowTutorialMessage ()
	{
		HUDController.instance.PlayForwardTweenOf(messageBody);
	}

	public void HideTutorialMessage ()
	{
		HUDController.instance.PlayReverseTweenOf(messageBody);

		if (messageArrow != null) NGUITools.SetActive(messageArrow, false);
	}

	public void OnMessageShown ()
	{
		// messageShown latches to true, so any later calls leave the arrow alone.
		if (!messageShown && messageArrow != null)
			HUDController.instance.PlayForwardTweenOf(messageArrow);

		messageShown = true;
	}
}
