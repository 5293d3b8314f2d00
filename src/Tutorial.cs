/*
 * Holds phase, enemy and spawn references and, on Awake, takes the static session manager or else
 * finds one by tag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Tutorial : MonoBehaviour
{
    public PhaseBehaviour pB;
    public EnemyBehaviour eB;
    public GameObject[] spawns;

    GameSessionManager gsm;

    void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }
}
