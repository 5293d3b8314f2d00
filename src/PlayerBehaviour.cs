using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ship's hitbox (tag "Player"). A hit takes a life, breaks the chain, clears the bullets
/// around the ship and leaves it invulnerable for invulnTime; the last life ends the run. Enemy
/// bullets that pass within grazeRadius and leave it without hitting count as grazes.
/// </summary>
public class PlayerBehaviour : MonoBehaviour
{
    public bool invuln;
    public float invulnTime = 2.42f;
    public int grazeCount;
    public float grazeRadius = 0.69f;
    /// <summary>
    /// The layers of the enemy bullets.
    /// </summary>
    public LayerMask grazeMask;
    /// <summary>
    /// A child PortableBulletCancel; re-enabling it clears the bullets around the ship.
    /// </summary>
    public GameObject deathCancel;
    private GameSessionManager gsm;
    private List<HurtToPlayer> nearBullets = new List<HurtToPlayer>();
    private Collider2D[] grazeHits = new Collider2D[64];

    void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }

    public void Respawn()
    {
        invuln = true;
        gsm.ChangeStat("lives", -1);
        if (ChainBehaviour.cB != null)
        {
            ChainBehaviour.SetChain(0);
        }
        if (deathCancel != null)
        {
            deathCancel.SetActive(false);
            deathCancel.SetActive(true);
        }
        if (gsm.currentLives <= 0)
        {
            gsm.WakeUp();
            return;
        }
        StopCoroutine("Invulnerable");
        StartCoroutine("Invulnerable");
    }

    IEnumerator Invulnerable()
    {
        invuln = true;
        yield return new WaitForSeconds(invulnTime);
        invuln = false;
    }

    void FixedUpdate()
    {
        // A bullet near last step, now out of the radius and still active (a hit deactivates it),
        // has grazed.
        List<HurtToPlayer> inside = new List<HurtToPlayer>();
        int hitAmount = Physics2D.OverlapCircleNonAlloc(transform.position, grazeRadius, grazeHits, grazeMask);
        for (int i = 0; i < hitAmount; i++)
        {
            HurtToPlayer h = grazeHits[i].GetComponent<HurtToPlayer>();
            if (h != null && h.isBullet)
            {
                inside.Add(h);
            }
        }
        foreach (HurtToPlayer h in nearBullets)
        {
            if (h != null && h.gameObject.activeInHierarchy && !inside.Contains(h))
            {
                grazeCount++;
            }
        }
        nearBullets = inside;
    }
}
