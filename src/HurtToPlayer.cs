/*
 * Makes an object deadly to the player. On contact it respawns the player unless the player is
 * invulnerable, and a bullet then deactivates. A bullet that is disabled below a set height leaves
 * a pooled puff. Any object that starts while a bomb is active removes itself at once.
 */
using UnityEngine;

public class HurtToPlayer : MonoBehaviour
{
    public bool isBullet;
    private GameSessionManager gsm;

    void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }
    void Start()
    {
        // Checked only once at Start, so objects already active when a bomb begins aren't removed
        // here.
        if (gsm.bombActive)
        {
            Destroy(this.gameObject);
        }
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            PlayerBehaviour pB = other.GetComponent<PlayerBehaviour>();
            if (pB.invuln)
            {
                return;
            }

            pB.Respawn();

            if (isBullet==true)
            {
                // Deactivating rather than destroying lets a pooled bullet be reused, and it sets
                // off the puff in OnDisable.
                gameObject.SetActive(false);
            }
        }
        
    }

    private void OnDisable()
    {
        if (isBullet)
        {
            // No puff is spawned when the bullet is disabled at y 10 or above.
            if (transform.position.y < 10)
            {
                ObjectPooler.oP.SpawnFromPool("POCPoof", transform.position, Quaternion.identity);
            }
        }
    }
}
