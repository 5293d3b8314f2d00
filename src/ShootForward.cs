/*
 * Moves a player bullet along its local up axis. On touching an Enemy, it calls
 * ChainBehaviour.ChangeChain(0.1f), spawns its pooled hit effect and removes itself.
 */
using UnityEngine;

public class ShootForward : MonoBehaviour
{
    public float bulletSpeed  = 30f;
    public bool isPooled = true;
    public string hitFx;
    public bool isBomb;
    public int shotPower = 1;
    public Rigidbody2D rb;
    public Transform hitFxLoc;
    
    void Update()
    {
        if(!isBomb)
        {
            // Scaled by deltaTime, so the speed is bulletSpeed units per second at any frame rate;
            // bombs do not move.
            transform.position += transform.up * bulletSpeed * Time.deltaTime;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("Enemy"))
        {
            Hit();
        }
    }

    void Hit()
    {
        ChainBehaviour.ChangeChain(0.1f);
        if(hitFx!=string.Empty)
        {
            if(hitFxLoc!=null)
            {
                ObjectPooler.oP.SpawnFromPool(hitFx,hitFxLoc.position,hitFxLoc.rotation);
            }
            else
            {
                ObjectPooler.oP.SpawnFromPool(hitFx,transform.position,transform.rotation);
            }
        }   
        if(isPooled)
        {
            // Pooled bullets are only deactivated, so the pool can reuse them.
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
