/*
 * Serializable wrapper holding an array of BasicAI components.
 */
using UnityEngine;

[System.Serializable]
public class BulletPatternList
{
    public BasicAI[] patterns;
}
