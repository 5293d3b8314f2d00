/*
 * Runs a timed wave fight: Start sets up three repeating spawners, and each spawn becomes a child
 * of this object. One spawner launches staggered groups through a coroutine. DealDamage passes
 * damage on to the enemy's health. Disabling the object cancels the schedules and calls the
 * session manager's SuperNuke.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CurfewEnforcers : MonoBehaviour
{
    public PhaseBehaviour pB;
    public EnemyBehaviour eB;
    public GameObject[] spawns;
    GameSessionManager gsm;

    public GameObject stageBgmReward;

    void Awake()
    {
        // Uses the static session manager if it is set, or else finds one by tag; OnDisable needs
        // gsm to be found.
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }

    void Start()
    {
        if (stageBgmReward != null)
        {
            Instantiate(stageBgmReward);
        }
        // Ship one spawns at once and ship two 8.8 s later, both every 12.69 s; groups start at
        // 1.42 s and then every 4.2 s.
        InvokeRepeating("SpawnEmbiggenedShipOne", 0f, 12.69f);
        InvokeRepeating("SpawnEmbiggenedShipTwo", 8.8f, 12.69f);
        InvokeRepeating("SpawnRandomParamooks", 1.42f, 4.2f);
    }
    void OnDisable()
    {
        CancelInvoke();
        gsm.SuperNuke();
    }

    void SpawnEmbiggenedShipOne()
    {
        GameObject spawn = Instantiate(spawns[0], transform.position, Quaternion.identity);
        spawn.transform.SetParent(transform);
    }

    void SpawnEmbiggenedShipTwo()
    {
        GameObject spawn = Instantiate(spawns[1], transform.position, Quaternion.identity);
        spawn.transform.SetParent(transform);
    }

    void SpawnRandomParamooks()
    {
        // Range with ints leaves out the top value, giving 0, 1 or 2; each picks an order of
        // spawns 2, 3 and 4, so spawns needs at least five entries.
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                StartCoroutine(StaggerParamooks(2, 4, 3));
                break;
            case 1:
                StartCoroutine(StaggerParamooks(4, 3, 2));
                break;
            case 2:
                StartCoroutine(StaggerParamooks(3, 2, 4));
                break;
            default:
                StartCoroutine(StaggerParamooks(2, 3, 4));
                break;
        }
    }

    /// <summary>
    /// Spawns three entries 2.42 s apart, 4.84 s in all, so with a 4.2 s repeat a new group starts
    /// before the last one ends.
    /// </summary>
    IEnumerator StaggerParamooks(int first, int second, int third)
    {
        GameObject firstSpawn = Instantiate(spawns[first], transform);
        firstSpawn.transform.SetParent(transform);
        yield return new WaitForSeconds(2.42f);
        GameObject secondSpawn = Instantiate(spawns[second], transform);
        secondSpawn.transform.SetParent(transform);
        yield return new WaitForSeconds(2.42f);
        GameObject thirdSpawn = Instantiate(spawns[third], transform);
        thirdSpawn.transform.SetParent(transform);
    }

    public void DealDamage(int value)
    {
        eB.ChangeHealth(value);
    }
}
