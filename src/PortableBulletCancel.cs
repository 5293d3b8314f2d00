/*
 * Performs a bullet cancel around this object's position each time it is enabled. A second cancel
 * follows after delayedStart seconds when delayedCancel is set.
 */
using System.Collections;
using UnityEngine;
using System; 

/*
Used for making the "bang" effect, giving the player a chance to dodge them.
*/

public class PortableBulletCancel : MonoBehaviour
{
    private GameSessionManager gsm;
    public float cancelRadius = 4.2f; 
    public float delayedStart = 0.33f;
    public bool init;
    public bool playerDeath;
    public bool delayedCancel;

    void Awake () {
        gsm = GameSessionManager.gameSessionManager;

        if (gsm == null) {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }
    
    void OnEnable () {
        // The method names are passed as strings, so renaming the coroutines breaks these calls
        // silently.
        StartCoroutine("DelayedIrenicus");
        if (delayedCancel) {
            StartCoroutine("DelayedIrenicusTwo");
        }
    }

    IEnumerator DelayedIrenicus () {
        yield return new WaitForEndOfFrame();
        // On the first enable it only sets init, so the camera shake happens on later enables
        // only.
        if (init) { 
            CameraShake.ShakeCamera(0.69f, 12.69f, 0.88f);
        } else {
            init = true;
        }

        // Runs on both the first and later enables, after the end-of-frame wait.
        gsm.BulletCancel(cancelRadius, this.transform.position, false, playerDeath);
        System.GC.Collect();
    }

    IEnumerator DelayedIrenicusTwo () {
        yield return new WaitForSeconds(delayedStart);
        // Uses the position after the delay, not the position at enable time.
        gsm.BulletCancel(cancelRadius, this.transform.position, false, playerDeath);
        System.GC.Collect();
    }
}
