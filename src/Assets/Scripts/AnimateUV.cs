/*
 * Scrolls the renderer's main texture sideways, with the offset growing as elapsed time times
 * scrollSpeed.
 */
using UnityEngine;

public class AnimateUV : MonoBehaviour
{
    public float scrollSpeed = 0.5f;

    void Update ()
    {
        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(Time.time * scrollSpeed, 0);
    }
}
