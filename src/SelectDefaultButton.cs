/*
 * Each time the object is enabled, waits for the next physics step and then selects the default
 * button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectDefaultButton : MonoBehaviour
{
    public Button defaultButton;

    private void OnEnable()
    {
        StartCoroutine("DelayedIrenicus");
    }

    private IEnumerator DelayedIrenicus()
    {
        yield return new WaitForFixedUpdate();
        defaultButton.Select();
    }
}
