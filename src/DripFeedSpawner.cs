/*
 * Activates the spawns one at a time in array order, starting after dripStart and spaced by
 * dripInterval; the tick after the last one cancels the repeat.
 */
using UnityEngine;

public class DripFeedSpawner : MonoBehaviour
{
    public GameObject[] spawns;
    public float dripStart;
    public float dripInterval = 0.42f;
    int count;

    void Awake()
    {
        InvokeRepeating("DripDripDrip", dripStart, dripInterval);
    }

    void DripDripDrip()
    {
        if(count < spawns.Length)
        {
            spawns[count].SetActive(true);
            count ++;
        }
        else
        {
            CancelInvoke();
        }
    }
}
