using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the camera. ShakeCamera offsets the camera around where it stood when the shake began,
/// then puts it back there exactly.
/// </summary>
public class CameraShake : MonoBehaviour
{
    private static CameraShake cS;
    private Vector3 originalPos;
    private bool isShaking;

    void Awake()
    {
        cS = this;
    }

    /// <summary>
    /// For duration seconds each axis swings within ±power at speed cycles a second, fading out
    /// linearly. A new shake while one runs starts again from the original place.
    /// </summary>
    public static void ShakeCamera(float power, float duration, float speed)
    {
        if (cS == null || !cS.gameObject.activeInHierarchy)
        {
            return;
        }
        cS.StopAllCoroutines();
        if (cS.isShaking)
        {
            cS.transform.position = cS.originalPos;
        }
        cS.StartCoroutine(cS.Shake(power, duration, speed));
    }

    IEnumerator Shake(float power, float duration, float speed)
    {
        isShaking = true;
        originalPos = transform.position;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            float a = elapsed * speed * 2f * Mathf.PI;
            float strength = power * (1f - elapsed / duration);
            transform.position = originalPos + new Vector3(Mathf.Sin(a), Mathf.Sin(2f * a), 0f) * strength;
            yield return null;
            elapsed += Time.deltaTime;
        }
        transform.position = originalPos;
        isShaking = false;
    }
}
