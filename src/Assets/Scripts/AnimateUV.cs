using UnityEngine;

public class AnimateUV : MonoBehaviour
{
    public float scrollSpeed = 0.5f;

    void Update ()
    {
    }
}
