/*
 * Fades a canvas group to targetOpacity while a Player-tagged collider is inside this trigger, and
 * restores it on exit.
 */
using UnityEngine;

public class OverlapFade : MonoBehaviour
{
    public CanvasGroup canvasToFade;
    float originalOpacity;
    public float targetOpacity = 0.1f;

    private void Awake()
    {
        // Read only once here, so later changes to the canvas alpha are lost on exit.
        originalOpacity = canvasToFade.alpha;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            ToggleFade(targetOpacity);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            ToggleFade(originalOpacity);
        }
    }

    public void ToggleFade(float newAlpha)
    {
        canvasToFade.alpha = newAlpha;
    }
    
}
