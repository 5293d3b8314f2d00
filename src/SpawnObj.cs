/*
 * Instantiates obj as a child on every enable, so each re-enable adds another copy.
 */
using UnityEngine;

public class SpawnObj : MonoBehaviour
{
    public GameObject obj;

    void OnEnable()
    {
        Object.Instantiate(obj, transform);
    }
}
