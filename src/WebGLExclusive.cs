/*
 * Deactivates its own GameObject as soon as it wakes, along with its children.
 */
using UnityEngine;

public class WebGLExclusive : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }
}
