/*
 * Removes objects that touch or leave this trigger, deactivating them rather than destroying them.
 * Entering handles player bullets, bullet-type hurt objects, and items. Leaving handles only
 * player bullets and items, which catches any that got past the enter check.
 */
using UnityEngine;

public class DespawnerBehaviour : MonoBehaviour
{
    private GameSessionManager gsm;
    public bool killItems = true;

    void Start () {
        // Same lookup as elsewhere: the static instance first, then an object tagged
        // GameSessionManager.
        gsm = GameSessionManager.gameSessionManager;

        if (gsm == null) {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }

    void OnTriggerEnter2D(Collider2D other) {

        switch (other.tag) {
            case "PlayerBullet":
                other.gameObject.SetActive(false);
                break;

            case "Hurt":
                HurtToPlayer htp = other.GetComponent<HurtToPlayer>();
                // Hurt objects are only removed when their HurtToPlayer marks them as bullets.
                if (htp != null && htp.isBullet) other.gameObject.SetActive(false);
                break;

            case "Item":
                // When killItems is false, items pass through untouched and stay in the session's
                // list.
                if (!killItems) return;

                ItemMovement im = other.GetComponent<ItemMovement>();
                if (im != null) {
                    // Removed from gsm.spawnedItems before deactivation, so the session no longer
                    // tracks it.
                    gsm.spawnedItems.Remove(im);
                    other.gameObject.SetActive(false);
                }
                break;

            default:
                break;
        }
    }

    void OnTriggerExit2D(Collider2D other) { //fail safe for escaping items
        switch (other.tag) {
            case "PlayerBullet":
                other.gameObject.SetActive(false);
                break;

            case "Item":
                if (!killItems) return;

                ItemMovement im = other.GetComponent<ItemMovement>();
                if (im != null) {
                    gsm.spawnedItems.Remove(im);
                    other.gameObject.SetActive(false);
                }
                break;

            default:
                break;
        }
    }
}
