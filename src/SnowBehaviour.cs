/*
 * Raises snow emission to 169 in November, December and January by local month; other months keep
 * the inspector value.
 */
using System;
using UnityEngine;

public class SnowBehaviour : MonoBehaviour
{
    public ParticleSystem snow;
    void Awake()
    {
        string currentMonth = DateTime.Now.ToString("MM");
        Debug.Log(currentMonth);
        if(currentMonth=="11" || currentMonth=="12" || currentMonth=="01")
        {
            snow.emissionRate = 169;
            Debug.Log("Happy Holidays");
        }
    }
}
