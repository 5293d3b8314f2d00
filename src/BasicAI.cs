using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fires a pattern prefab once or on repeat when enabled, with random jitter on the timing.
/// </summary>
public class BasicAI : MonoBehaviour
{
    public GameObject pattern;
    public Transform bulletSource;
    public bool repeat;
    public float start, delay;
    public float startRng, delayRng;
    // start and delay as set, so the jitter of one enable doesn't add up over the next ones.
    private float setStart, setDelay;
    public float lifeTime = 0.69f;
    private GameSessionManager gsm;

    //Stoppable
    public bool doesStop;
    public Mover mover;
    public float stopStart = 0.69f;
    public float stopStop = 0.69f;

    //Functions//////////////////////////////////////////////////////

    private void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;

        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
        setStart = start;
        setDelay = delay;
    }

    private void OnEnable()
    {

        //stoppable logic
        if (doesStop && mover != null)
        {
            StartCoroutine("ToggledIrenicus");
        }

        // Patterns don't fire while a bomb is active, except during a boss fight.
        if (!gsm.bombActive || gsm.isBossFightActive)
            ExecutePattern();
    }

    //stoppable mechanic: this is pulled from some weird shooting pattern from the FM
    private IEnumerator ToggledIrenicus()
    {
        yield return new WaitForSeconds(stopStart);
        mover.ToggleMotion();
        yield return new WaitForSeconds(stopStop);
        mover.ToggleMotion();
    }

    public void ExecutePattern()
    {
        //reference uses static values, i use delta modifiers for ushs
        start = setStart + Random.Range(-startRng, startRng);
        delay = setDelay + Random.Range(-delayRng, delayRng);

        if (pattern == null)
        {
            return;
        }

        if (repeat == true)
        {
            InvokeRepeating("ShootPattern", start, delay);
        }
        else
        {
            StartCoroutine("DefinedIrenicus");
        }

        if (bulletSource == null)
        {
            bulletSource = transform;
        }
    }

    private IEnumerator DefinedIrenicus()
    {
        yield return new WaitForSeconds(start);
        ShootPattern();
    }

    private void ShootPattern()
    {
        GameObject newWeapon = Instantiate(pattern, bulletSource);

        // Each spawned pattern is removed after lifeTime seconds.
        Destroy(newWeapon, lifeTime);
    }

    private void OnDisable()
    {
        // Stops the repeating shots while disabled. They restart on the next OnEnable.
        CancelInvoke();
    }
}
