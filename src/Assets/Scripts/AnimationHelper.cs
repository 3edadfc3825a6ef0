/*
 * Gives parameterless hooks that each play one of two assigned UIPlayAnimation components, with
 * identical arguments.
 */
using UnityEngine;

public class AnimationHelper : MonoBehaviour
{
	public UIPlayAnimation forwardAnim;
  public UIPlayAnimation reverseAnim;

	public void PlayForward(){
		forwardAnim.Play(true, false); 
	}
  
  public void PlayReverse(){    
    reverseAnim.Play(true, false); 
  }
}
