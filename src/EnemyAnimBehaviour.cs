/*
 * Runs an enemy's timed attack animation, a single slide toward a point, and its left-right facing
 * toward the player. Start begins the Move coroutine once and schedules TriggerAnim to repeat.
 * FixedUpdate reads the session manager's bombActive flag to suspend that schedule, and flips the
 * sprite whenever the tracked player crosses to the other side. ShootTheBullet spawns the bullet
 * pattern whenever something calls it, and the isMoving flag keeps two Move runs from overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnemyAnimBehaviour : MonoBehaviour
{
    public Animator anim;
    public SpriteRenderer sR;
    private Transform target;

    //the transform values on where enemy is gonna move
    public Transform moveTarget;
    public Transform objToMove;
    public bool repeatAnim;
    public GameObject bulletPattern;
    public Transform bulletSource;
    private GameSessionManager gsm;
    private bool isFacingRight = true;
    public float animStart = .69f;
    public float animInterval = 1.42f;
    private bool allowShot = true;
    public float moveInterval = .69f;
    public bool trackHorizontally;
    private bool isMoving;
    public bool isGrounded;

    void Awake()
    {
        // Falls back to a tag search when the static instance isn't set yet; FixedUpdate reads gsm
        // on every step, so it has to be resolved here.
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }

    private void Start()
    {
        if (trackHorizontally)
        {
            // target is set only when trackHorizontally is on; otherwise the facing check in
            // FixedUpdate never runs.
            target = GameObject.FindWithTag("Player").transform;
        }

        MoveThatBody();
        ShootThatStoner();
    }

    private void MoveThatBody()
    {
        if (moveTarget != null && objToMove != null)
        {
            // moveTarget's position is captured now, so the slide doesn't follow moveTarget if it
            // moves later.
            StartCoroutine(Move(transform.position, moveTarget.position, moveInterval));
        }
    }

    private void ShootThatStoner()
    {
        //invokes TriggerAnim
        if (repeatAnim)
        {
            // The first trigger comes after animStart seconds and then one every animInterval
            // seconds; with the defaults that is 0.69 s, 2.11 s, 3.53 s and so on.
            InvokeRepeating("TriggerAnim", animStart, animInterval);
        }
    }

    private IEnumerator DelayedIrenicus()
    {
        yield return new WaitForSeconds(2.69f);
        ShootThatStoner();
    }
    
    void FixedUpdate()
    {
        // While a bomb is active, the repeating attack is cancelled; DelayedIrenicus, started
        // afresh each step, restarts it once, 2.69 s after the bomb's last step.
        if (repeatAnim && gsm.bombActive)
        {
            CancelInvoke();
            StopCoroutine("DelayedIrenicus");
            StartCoroutine("DelayedIrenicus");
        }
        if (target != null)
        {
            // Facing right flips once the enemy is right of the player; facing left flips back at
            // equal or smaller x, so an equal x ends facing right.
            if (isFacingRight)
            {
                if (transform.position.x > target.position.x)
                {
                    FlipSprite();
                }
            }

            if (!isFacingRight)
            {
                if (transform.position.x <= target.position.x)
                {
                    FlipSprite();
                }
            }
        }
    }
    private void FlipSprite()
    {
        isFacingRight = !isFacingRight;
        // Negating the x scale mirrors the sprite; y and z are set to 1 on every flip.
        transform.localScale = new Vector3(transform.localScale.x * -1, 1, 1);
    }
    public void TriggerAnim()
    {
        anim.SetTrigger("mookAttack");
    }

    public void ShootTheBullet()
    {
        // The pattern is created as a child of bulletSource, so it moves with that transform
        // afterwards.
        Instantiate(bulletPattern, bulletSource);
    }

    private void OnDisable()
    {
        // Only Start and DelayedIrenicus schedule TriggerAnim, so enabling the object again does
        // not restart the attack.
        CancelInvoke();
    }

    private IEnumerator Move(Vector3 startPos, Vector3 targetPos, float duration)
    {
        // A second call during a slide ends at once instead of driving objToMove from two
        // coroutines.
        if (isMoving)
        {
            yield break;
        }

        isMoving = true;
        if (anim != null)
        {
            anim.SetBool("isMoving", isMoving);
        }

        float counter = 0;
        // counter / duration rises from 0 toward 1; duration 0.69 with 0.02 s steps takes about 35
        // steps, and Lerp clamps the final overshoot to the target.
        while (counter < duration)
        {
            //if isGrounded is true, mook won't clip through the sky and float mid-thin air
            if (isGrounded)
            {
                counter += Time.deltaTime;
                // When grounded, only x is interpolated and y and z keep their current values.
                objToMove.position = Vector3.Lerp(new Vector3(startPos.x, transform.position.y, transform.position.z),
                    new Vector3(targetPos.x, transform.position.y, transform.position.z), counter / duration);
                yield return new WaitForFixedUpdate();
            }
            else
            {
                counter += Time.deltaTime;
                objToMove.position = Vector3.Lerp(startPos, targetPos, counter / duration);
                yield return new WaitForFixedUpdate();
            }
        }
        isMoving = false;
        if (anim != null)
        {
            anim.SetBool("isMoving", isMoving);
        }
    }
}
