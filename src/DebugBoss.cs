/*
 * Drives a two-phase boss: every fixed step it checks the fight and phase state and starts the
 * current phase's scripted coroutine by name. Each script lerps the boss between set nodes and
 * fires pattern prefabs. The phases share the aiActive and isMoving flags, so one run of a phase
 * script and one move go ahead at a time. When the phase id first reaches 1, patterns are cleared,
 * all coroutines stop, and the boss returns to where it spawned. Pausing the fight or the phase
 * stops both scripts and clears patterns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugBoss : MonoBehaviour
{
    Jukebox jb;
    public int songIndex;
    public Transform objToMove;
    public PhaseBehaviour pB;
    /// <summary>
    /// Captured in Awake before any Move; phase two begins by moving back here.
    /// </summary>
    Vector3 spawnPos;
    public PatternList patterns;
    /// <summary>
    /// PhaseOne reads six nodes (0 to 5) and PhaseTwo reads four (0 to 3).
    /// </summary>
    public Transform[] phaseOneNodes;
    public Transform[] phaseTwoNodes;

    int movementNodeIndex;
    /// <summary>
    /// Set while a Move runs; any Move started in the meantime ends at once without moving.
    /// </summary>
    bool isMoving;

    /// <summary>
    /// aiActive stays true while a phase script runs, so the copy started on each fixed step exits
    /// at once; secondPhaseStarted makes the phase-two reset happen only once.
    /// </summary>
    bool aiActive;
    bool secondPhaseStarted;

    GameSessionManager gsm;

    void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
        spawnPos = transform.position;
        // Finds the jukebox by object name, because Start needs it to play songIndex.
        jb = GameObject.Find("Jukebox").GetComponent<Jukebox>();
    }

    void Start()
    {
        jb.PlayBGM(songIndex);
    }

    IEnumerator Move(Vector3 startPos, Vector3 targetPos, float duration)
    {
        if (isMoving)
        {
            yield break;
        }
        isMoving = true;
        float counter = 0;
        while (counter < duration)
        {
            counter += Time.deltaTime;
            // Lerp clamps the fraction to 1, so the last step lands on targetPos; for example,
            // with duration 1.69 and counter 0.845 the object is halfway.
            objToMove.position = Vector3.Lerp(startPos, targetPos, (counter) / duration);
            yield return new WaitForFixedUpdate();
        }
        isMoving = false;
    }

    void ShootTheBullet(GameObject pattern, Transform bulletSource)
    {
        // After the boss's true death no more patterns are spawned, even from a phase script that
        // is still running.
        if (pB.bossB.trueDeath == true)
        {
            return;
        }

        // The pattern is made a child of bulletSource.
        Instantiate(pattern, bulletSource);
    }

    void FixedUpdate()
    {
        // On the first fixed step with phase id 1, patterns are cleared and PhaseOne and its moves
        // are stopped. isMoving and aiActive are reset by hand because stopped coroutines never
        // reach the lines that clear them.
        if (secondPhaseStarted == false && pB.currentPId == 1)
        {
            gsm.DestroyPatterns(true);
            secondPhaseStarted = true;
            StopAllCoroutines();
            isMoving = false;
            aiActive = false;
            StartCoroutine(Move(transform.position, spawnPos, 0.42f));
        }

        // The phases were started by name, so they are stopped by name; aiActive is cleared so
        // the phase starts afresh when it is active again.
        if (gsm.isBossFightActive == false || pB.phaseActive == false)
        {
            StopCoroutine("PhaseOne");
            StopCoroutine("PhaseTwo");
            aiActive = false;
            gsm.DestroyPatterns(true);
            return;
        }

        // Runs on every fixed step; the aiActive check at the top of each phase makes repeated
        // starts exit, so the script loops by starting again once it clears aiActive.
        switch (pB.currentPId)
        {
            //Phase One
            case 0:
                StartCoroutine("PhaseOne");
                break;
            //Phase Two
            case 1:
                StartCoroutine("PhaseTwo");
                break;
            default:
                Debug.Log("If you're reading this, hopefully the fight is over or you fucked up");
                break;
        }
    }

    IEnumerator PhaseOne()
    {
        if (aiActive)
        {
            yield break;
        }
        aiActive = true;
        // Cleared so that the first Move is not dropped by a flag left over from a stopped
        // coroutine.
        isMoving = false;
        StartCoroutine(Move(transform.position, phaseOneNodes[0].position, 1.69f));
        yield return new WaitForSeconds(1.69f);
        ShootTheBullet(patterns.Pattern[0].patternPrefab, patterns.Pattern[0].bulletSource);
        ShootTheBullet(patterns.Pattern[1].patternPrefab, patterns.Pattern[1].bulletSource);
        StartCoroutine(Move(transform.position, phaseOneNodes[1].position, 1.69f));
        yield return new WaitForSeconds(1.69f);
        ShootTheBullet(patterns.Pattern[0].patternPrefab, patterns.Pattern[0].bulletSource);
        ShootTheBullet(patterns.Pattern[1].patternPrefab, patterns.Pattern[1].bulletSource);
        // The waits before the next move add up to 0.42 + 0.24 + 0.69 + 2.24 + 1 = 4.59 s, which
        // is longer than this 3.69 s move.
        StartCoroutine(Move(transform.position, phaseOneNodes[2].position, 3.69f));
        yield return new WaitForSeconds(0.42f);
        ShootTheBullet(patterns.Pattern[2].patternPrefab, patterns.Pattern[2].bulletSource);
        yield return new WaitForSeconds(0.24f);
        ShootTheBullet(patterns.Pattern[2].patternPrefab, patterns.Pattern[2].bulletSource);
        ShootTheBullet(patterns.Pattern[2].patternPrefab, patterns.Pattern[2].bulletSource);
        yield return new WaitForSeconds(0.69f);
        ShootTheBullet(patterns.Pattern[2].patternPrefab, patterns.Pattern[2].bulletSource);
        yield return new WaitForSeconds(2.24f);
        ShootTheBullet(patterns.Pattern[0].patternPrefab, patterns.Pattern[0].bulletSource);
        ShootTheBullet(patterns.Pattern[1].patternPrefab, patterns.Pattern[1].bulletSource);
        ShootTheBullet(patterns.Pattern[2].patternPrefab, patterns.Pattern[2].bulletSource);
        yield return new WaitForSeconds(1f);
        ShootTheBullet(patterns.Pattern[0].patternPrefab, patterns.Pattern[0].bulletSource);
        ShootTheBullet(patterns.Pattern[1].patternPrefab, patterns.Pattern[1].bulletSource);
        StartCoroutine(Move(transform.position, phaseOneNodes[3].position, 1.69f));
        yield return new WaitForSeconds(1.69f);
        ShootTheBullet(patterns.Pattern[0].patternPrefab, patterns.Pattern[0].bulletSource);
        ShootTheBullet(patterns.Pattern[1].patternPrefab, patterns.Pattern[1].bulletSource);
        StartCoroutine(Move(transform.position, phaseOneNodes[4].position, 1.69f));
        yield return new WaitForSeconds(1.69f);
        ShootTheBullet(patterns.Pattern[0].patternPrefab, patterns.Pattern[0].bulletSource);
        ShootTheBullet(patterns.Pattern[1].patternPrefab, patterns.Pattern[1].bulletSource);
        StartCoroutine(Move(transform.position, phaseOneNodes[5].position, 3.69f));
        yield return new WaitForSeconds(0.42f);
        ShootTheBullet(patterns.Pattern[2].patternPrefab, patterns.Pattern[2].bulletSource);
        yield return new WaitForSeconds(0.24f);
        ShootTheBullet(patterns.Pattern[2].patternPrefab, patterns.Pattern[2].bulletSource);
        ShootTheBullet(patterns.Pattern[2].patternPrefab, patterns.Pattern[2].bulletSource);
        yield return new WaitForSeconds(2.24f);
        ShootTheBullet(patterns.Pattern[0].patternPrefab, patterns.Pattern[0].bulletSource);
        ShootTheBullet(patterns.Pattern[1].patternPrefab, patterns.Pattern[1].bulletSource);
        ShootTheBullet(patterns.Pattern[2].patternPrefab, patterns.Pattern[2].bulletSource);
        yield return new WaitForSeconds(1f);
        ShootTheBullet(patterns.Pattern[0].patternPrefab, patterns.Pattern[0].bulletSource);
        ShootTheBullet(patterns.Pattern[1].patternPrefab, patterns.Pattern[1].bulletSource);
        yield return new WaitForSeconds(0.24f);
        ShootTheBullet(patterns.Pattern[2].patternPrefab, patterns.Pattern[2].bulletSource);
        ShootTheBullet(patterns.Pattern[2].patternPrefab, patterns.Pattern[2].bulletSource);
        yield return new WaitForSeconds(0.42f);
        ShootTheBullet(patterns.Pattern[2].patternPrefab, patterns.Pattern[2].bulletSource);
        // Cleared last, so the next fixed step restarts the phase from node 0.
        aiActive = false;
    }

    IEnumerator PhaseTwo()
    {
        if (aiActive)
        {
            yield break;
        }
        aiActive = true;
        isMoving = false;
        ShootTheBullet(patterns.Pattern[3].patternPrefab, patterns.Pattern[3].bulletSource);
        StartCoroutine(Move(transform.position, phaseTwoNodes[0].position, 0.88f));
        yield return new WaitForSeconds(0.88f);
        // Its waits before the next move add up to 3.69 s, so this move takes no longer.
        StartCoroutine(Move(transform.position, phaseTwoNodes[1].position, 3.69f));
        yield return new WaitForSeconds(2.69f);
        ShootTheBullet(patterns.Pattern[3].patternPrefab, patterns.Pattern[3].bulletSource);
        ShootTheBullet(patterns.Pattern[4].patternPrefab, patterns.Pattern[4].bulletSource);
        yield return new WaitForSeconds(1f);
        StartCoroutine(Move(transform.position, phaseTwoNodes[2].position, 0.88f));
        yield return new WaitForSeconds(0.88f);
        // This 4.2 s move has 2.69 + 3.69 = 6.38 s of waits after it before the script ends.
        StartCoroutine(Move(transform.position, phaseTwoNodes[3].position, 4.20f));
        yield return new WaitForSeconds(2.69f);
        ShootTheBullet(patterns.Pattern[3].patternPrefab, patterns.Pattern[3].bulletSource);
        yield return new WaitForSeconds(3.69f);
        ShootTheBullet(patterns.Pattern[4].patternPrefab, patterns.Pattern[4].bulletSource);
        aiActive = false;
    }
}
