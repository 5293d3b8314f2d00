using UnityEngine;

/// <summary>
/// A bullet pattern prefab and where it is fired from. Serializable so patterns can be edited as
/// fields in the Inspector.
/// </summary>
[System.Serializable]
public class Pattern
{
    public GameObject patternPrefab;
    public Transform bulletSource;
}
