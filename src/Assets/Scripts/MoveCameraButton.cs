/*
 * Forwards an NGUI press and release to the camera's left or right handler, depending on side.
 */
using UnityEngine;

public class MoveCameraButton : MonoBehaviour {

	public SmoothCamera.MovingSide side;
	
	void OnPress (bool pressed)
	{
		if (side == SmoothCamera.MovingSide.Left)
			SmoothCamera.instance.OnPressLeft(pressed);
		else 
			SmoothCamera.instance.OnPressRight(pressed);
	}
}
