using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

#if UNITY_EDITOR
[CustomEditor(typeof(CameraLimits))]
public class CameraLimitsEditor : Editor {
	public override void OnInspectorGUI(){
		DrawDefaultInspector ();
	}
}
#endif

public class CameraLimits : MonoBehaviour {
	
	public enum cameraLimitStates { limits, withoutLimits };
	
	public bool showLimits;
	public bool edit;
	public cameraLimitStates limitsState;
	public static CameraLimits instance;
	public float offset = 0.1f;
	public float gizmoSize = 0.5f;
	
	void Awake(){
		instance = this;
	}
	
	void Update(){
	}
}
