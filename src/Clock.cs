/*
 * Shows local time as HH:mm:ss on each physics step, and forces a garbage collection 0.1488
 * seconds after Awake and then every 420 seconds.
 */
using System;
using TMPro;
using UnityEngine;

public class Clock : MonoBehaviour
{
    public TextMeshPro clockText;  

    void Awake()
    {
        InvokeRepeating("GarbageCollect",0.1488f,420f);
    }

    void GarbageCollect()
    {
        GC.Collect();
    }

    void FixedUpdate()
    {
        DateTime dateTime = DateTime.Now;
        clockText.text = dateTime.ToString("HH:mm:ss");
    }
}
