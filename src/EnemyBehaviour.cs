/*
 * Holds an enemy's health and handles hits, the hit flash, death effects, score, drops and the
 * timed stopping of its mover. Awake resets health, turns the hitbox off for a moment, and
 * resolves the session manager and sprites. The object pooler is resolved one frame later by
 * VerifyObjPool, and both Death and Dropping spawn from it. OnEnable and OnDisable keep
 * gsm.spawnedEnemies in step with the enemies that are active. Player bullets lower health through
 * ChangeHealth, which passes bosses to BossBehaviour and sends other enemies to Death, while
 * isAlive keeps an enemy with several colliders from dying twice.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

// This script has every targetable enemy's data, like default HP and where to hide/deactivate when defeated
public class EnemyBehaviour : MonoBehaviour
{
    public int currentHealth;
    public int defaultHealth = 69;
    public GameObject enemyParentObject;
    public GameObject deathFx;
    public GameObject deathFxNonPooled;
    public string[] drops;
    public float dropSpawnRange = .69f;
    private ObjectPooler objectPooler;
    public BossBehaviour bossB;
    public Mover mover;
    public bool doesStop;
    public float stopRepeatTime;
    public float stopBegin;
    public bool isAlive = true; //Assures stuff doesn't happen twice with multiple collider merge
    private GameSessionManager gsm;
    public BasicAI[] bulletPatterns;
    public SpriteRenderer[] sprites;
    public float flashCooldown = .1f;
    private float timeStamp;
    private Shader shaderGUItext;
    private Shader shaderSpritesDefault;
    
    public int score = 1000;
    public PhaseBehaviour pB;
    private Collider2D hitbox;
    public float antiSpawnCamp = .69f;
    public GameObject spawnOfMook;

    private void Awake()
    {
        hitbox = GetComponent<Collider2D>();
        // While hitbox exists, it stays off for antiSpawnCamp seconds so a freshly spawned enemy
        // can't be hit at once.
        StartCoroutine("Invuln");
        currentHealth = defaultHealth;
        isAlive = true;
        if (enemyParentObject == null)
        {
            // With no parent object assigned, the enemy must have a parent, because this object is
            // what Death destroys.
            enemyParentObject = transform.parent.gameObject;
        }
        StartCoroutine("VerifyObjPool");

        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }

        if (sprites.Length == 0)
        {
            // Gathers renderers from the parent's whole hierarchy so every part of the enemy
            // flashes together.
            sprites = transform.parent.GetComponentsInChildren<SpriteRenderer>();
        }

        // Both shaders are looked up once here so Flash can swap between them.
        shaderGUItext=Shader.Find("GUI/Text Shader");
        shaderSpritesDefault=Shader.Find("Sprites/Default");
        
        if (bulletPatterns.Length == 0)
        {
            //The value here indicates how many bullet patterns an enemy can have, adjust based on amount of enemies
            bulletPatterns = new BasicAI[69];
        }
    }

    private IEnumerator Invuln()
    {
        if (hitbox != null)
        {
            hitbox.enabled = false;
            yield return new WaitForSeconds(antiSpawnCamp);
            hitbox.enabled = true;
        }
        yield return new WaitForFixedUpdate();
    }

    private void OnEnable()
    {
        // OnEnable runs after Awake, so gsm is already resolved; OnDisable removes this same
        // entry.
        gsm.spawnedEnemies.Add(this);
        ActivateMover();
    }
    public void ActivateMover()
    {
        // Bosses are skipped, and a mover whose doesStop is false keeps running without pauses.
        if (mover != null && bossB == null)
        {
            if (!doesStop)
            {
                return;
            }
            //Toggles mover motion repeatedly, starting after stopBegin and repeating every stopRepeatTime
            else
            {
                InvokeRepeating("CallToggleMotion", stopBegin, stopRepeatTime);
            }
        }
    }
    public void ToggleBullets(bool shootThatStoner) //Toggles bullet patterns on or off
    {
        // Null slots are skipped; the array Awake creates holds only nulls until entries are
        // filled in.
        foreach (BasicAI b in bulletPatterns)
        {
            if (b != null)
            {
                b.enabled = shootThatStoner;
            }
        }
    }
    private void CallToggleMotion()
    {
        mover.ToggleMotion();
    }

    private IEnumerator VerifyObjPool()
    {
        // objectPooler stays null until the end of the first frame, and Death and Dropping rely on
        // it being set.
        yield return new WaitForEndOfFrame();
        objectPooler = ObjectPooler.oP;
        if (objectPooler == null)
        {
            objectPooler = GameObject.FindWithTag("ObjectPooler").GetComponent<ObjectPooler>();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("PlayerBullet"))
        {
            ShootForward shot = other.GetComponent<ShootForward>();
            // Every object tagged PlayerBullet must carry ShootForward, and its shotPower is taken
            // off the health.
            ChangeHealth(shot.shotPower);
            if (pB != null)
            {
                // Every hit counts toward the phase's shotBonus, including hits that don't flash.
                pB.shotBonus++;
            }
            // The flash is throttled: with flashCooldown 0.1, hits at 1.00 s and 1.05 s give one
            // flash, and a hit at 1.10 s or later flashes again.
            if (timeStamp <= Time.time)
            {
                timeStamp = Time.time + flashCooldown;
                StartCoroutine("Flash");
            }
        }
    }
    public IEnumerator Flash()
    {
        foreach (SpriteRenderer s in sprites)
        {
            // The GUI text shader draws the sprite's shape in the flat colour, so the enemy shows
            // as a white silhouette.
            s.material.shader = shaderGUItext;
            s.color = Color.white;
        }
        // The default shader comes back after one frame, so the flash lasts a single rendered
        // frame.
        yield return new WaitForEndOfFrame();
        foreach (SpriteRenderer s in sprites)
        {
            s.material.shader = shaderSpritesDefault;
            s.color = Color.white;
        }
    }

    public void ChangeHealth(int value)
    {
        if (isAlive==false) //For multi-collider enemy parts
        {
            return;
        }
        currentHealth -= value;
        // The boss slider is updated before the death check, so it also shows the final drop to
        // zero.
        if (bossB != null)
        {
            bossB.UpdateHPSlider();
        }
        if (currentHealth <= 0)
        {
            // Clamped so overkill doesn't go negative: 5 HP hit for 8 ends at 0.
            currentHealth = 0;
            if (bossB != null)
            {
                bossB.Death();
                // A boss's isAlive stays true while the fight flag is set, so later hits reach
                // bossB.Death again.
                if (gsm.isBossFightActive == false)
                {
                    isAlive = false;
                }
            }
            else
            {
                Death();
                isAlive = false;
            }
        }
    }

    private void OnDisable()
    {
        gsm.spawnedEnemies.Remove(this);
    }

    public void Death()
    {
        // Each kill adds one to the chain before any effect or score is handled.
        ChainBehaviour.ChangeChain(1);
        if (deathFx != null)
        {
            //This is according to the Object Pooler
            GameObject firework=objectPooler.SpawnFromPool(deathFx.name, transform.position, transform.rotation);
            // Unparented so the effect isn't destroyed along with the enemy.
            firework.transform.parent = null;
        }
        if (deathFxNonPooled != null)
        {
            GameObject fireworkNP=Instantiate(deathFxNonPooled, transform.position, Quaternion.identity);
            fireworkNP.transform.parent = null;
        }
        gsm.ChangeStat("score", score); //Improve score for destroying enemy
        
        //Individual enemy drops (2)
        if (drops.Length > 0)
        {
            for (int i = 0; i < drops.Length; i++)
            {
                // Picks a random point in a square of ±dropSpawnRange around the enemy; at (2, 3)
                // with 0.69, x falls in [1.31, 2.69] and y in [2.31, 3.69], with z always 0.
                Vector3 dropPos = new Vector3(Random.Range(transform.position.x - dropSpawnRange, transform.position.x+dropSpawnRange),
                    Random.Range(transform.position.y - dropSpawnRange, transform.position.y+dropSpawnRange), 0);
                GameObject drop=objectPooler.SpawnFromPool(drops[i], transform.position, Quaternion.identity);
                // localPosition takes a world-space point here, so it matches the world position
                // only when the drop has no parent.
                drop.transform.localPosition = dropPos;
                //For points after spawning power-up (3)
                GameObject scorePopUp=objectPooler.SpawnFromPool("Score Popup", dropPos, Quaternion.identity);
                TextMeshPro tMP = scorePopUp.GetComponentInChildren<TextMeshPro>();
                // Each drop gets its own popup showing the enemy's score; two drops with score
                // 1000 show "+1000" twice, while ChangeStat above adds the score once.
                tMP.SetText("+" + score);
            }
        }

        //Spawn a mook on death
        if (spawnOfMook != null)
        {
            GameObject myMook=Instantiate(spawnOfMook, transform.position, transform.rotation);
            myMook.transform.SetParent(null);
        }
        //Destroys whatever associated game object was parented to enemy
        if (bossB)
        {
            // A boss is not destroyed here; its phase's PostFight takes over instead.
            bossB.pB.PostFight();
        }
        else
        {
            // Removes the whole enemy, including all parts parented to it, 0.1 s later.
            Destroy(enemyParentObject, .1f);
        }
    }
    //For when not dying fighting phase ends
    public void Dropping()
    { //Individual enemy drops (2)
        // Same scatter and popups as in Death, but with no score, chain, effects or destruction.
        if (drops.Length > 0)
        {
            for (int i = 0; i < drops.Length; i++)
            {
                Vector3 dropPos = new Vector3(Random.Range(transform.position.x - dropSpawnRange, transform.position.x+dropSpawnRange),
                    Random.Range(transform.position.y - dropSpawnRange, transform.position.y+dropSpawnRange), 0);
                GameObject drop=objectPooler.SpawnFromPool(drops[i], transform.position, Quaternion.identity);
                drop.transform.localPosition = dropPos;
                //For points after spawning power-up (3)
                GameObject scorePopUp=objectPooler.SpawnFromPool("Score Popup", dropPos, Quaternion.identity);
                TextMeshPro tMP = scorePopUp.GetComponentInChildren<TextMeshPro>();
                tMP.SetText("+" + score);
            }
        }
    }
}
