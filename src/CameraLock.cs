/*
 * Each late update, pins this object's Y position to zero.
 */
using UnityEngine;

public class CameraLock : MonoBehaviour
{
    void LateUpdate () {
        transform.position = new Vector3(transform.position.x, 0, transform.position.z);
    }
}
