// Stand-in for NGUI: labels, sprites, tweens, button messages and NGUITools. Nothing is drawn; the
// tweens move their value from `from` to `to` in real time, then disable and call onFinished.
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text;
}

public class UISprite : MonoBehaviour {
	float mFillAmount = 1;

	public float fillAmount {
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp(value, 0, 1); }
	}
}

public class UIPlayAnimation : MonoBehaviour {
	// NGUI plays an Animation clip here; there are no clips to play.
	public void Play(bool forward, bool onlyIfDifferent){}
}

public class UIButtonMessage : MonoBehaviour {
	public GameObject target;
	public string functionName;

	void OnClick(){
		target.SendMessage(functionName);
	}
}

public static class NGUITools {
	public static void SetActive(GameObject go, bool state){
		go.SetActive(state);
	}
}

public abstract class UITweener : MonoBehaviour {
	public float duration = 0.3f;
	public System.Action onFinished;
	float factor;
	int direction;

	// Played, and played forward last: the host counts such an object as shown.
	public bool playedForward { get { return direction > 0; } }

	public void Play(){ Play(true); }

	public void PlayReverse(){ Play(false); }

	void Play(bool forward){
		direction = forward ? 1 : -1;
		enabled = true;
	}

	public void ResetToBeginning(){
		factor = direction < 0 ? 1 : 0;
		Sample(factor);
	}

	void Update(){
		if(direction == 0) return;
		factor = Mathf.Clamp(factor + direction * (duration > 0 ? Time.unscaledDeltaTime / duration : 1), 0, 1);
		Sample(factor);
		if(factor == (direction > 0 ? 1 : 0)){
			enabled = false;
			if(onFinished != null) onFinished();
		}
	}

	protected abstract void Sample(float f);
}

public class TweenPosition : UITweener {
	public Vector3 from, to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void Sample(float f){ value = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one, to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void Sample(float f){ value = Vector3.Lerp(from, to, f); }
}

public class TweenAlpha : UITweener {
	public float from, to = 1, value;

	protected override void Sample(float f){ value = Mathf.Lerp(from, to, f); }
}
