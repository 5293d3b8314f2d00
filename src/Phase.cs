/*
 * Serializable, so Unity can edit and save it inside other components.
 */
using UnityEngine;

[System.Serializable]
public class Phase
{
    public string phaseName;
    public string playerPrefsName;
    public bool isTest;
    public int phaseHealth;
    public float timer;
}
