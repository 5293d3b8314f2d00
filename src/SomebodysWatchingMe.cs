/*
 * Logs this object's name when it is destroyed.
 */
using UnityEngine;

public class SomebodysWatchingMe : MonoBehaviour
{
    void OnDestroy()
    {
        Debug.LogFormat("Somebody's watching name: {0}", name);
    }
}
