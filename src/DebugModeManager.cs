/*
 * Maps F1–F4 to test actions: toggling a dialogue, spawning enemies and a boss, and restarting. It
 * also starts a random music track and keeps power refilled. Each frame, GetInput reads the
 * buttons and then ProcessInput acts on them, so flags read in one frame are handled in that same
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class DebugModeManager : MonoBehaviour
{
    public int playerId;
    public Player player;

    private bool f1Pressed;
    private bool f2Pressed;
    private bool f3Pressed;
    private bool f4Pressed;
    private bool dialogueDebugToggled;

    private bool isBossSpawned;
    private float timeStamp;
    public float fadeTime = 0.3f;
    public float spawnCooldown = 1.42f;

    private GameSessionManager gsm;
    public GameObject boss;
    public Transform bossSpawnLoc;
    public Transform mookSpawnLoc;
    public GameObject[] mookSpawners;

    public GameObject debugDialogue;
    public Transform dialogueCanvas;
    public Jukebox jukebox;

    void Awake () {
        // Reads input from the Rewired player at index playerId; the same player object is polled
        // in GetInput.
        player = ReInput.players.GetPlayer(playerId);
        isBossSpawned = false;
        gsm = GameSessionManager.gameSessionManager;

        if (gsm == null) {
            // Fallback when the static instance is not set, which depends on an object tagged
            // GameSessionManager being present.
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }

    void Start () {
        StartCoroutine("JonIrenicus");
        // First call after 2 seconds, then every 10 seconds, setting pow to powMax.
        InvokeRepeating("MaxPow", 2f, 10f); //resets power regularly for easier testing
    }

    void MaxPow () {
        gsm.ChangeStatInstant("pow", GameSessionManager.powMax);
    }

    IEnumerator JonIrenicus () {
        // Waits 0.1 s before picking a random index in 0..bgm.Length-1.
        yield return new WaitForSeconds(0.1f);

        int rng = UnityEngine.Random.Range(0, jukebox.bgm.Length);

        jukebox.PlayBGM(rng);
    } 

    void Update()
    {
        GetInput();
        ProcessInput();
    }

    void GetInput()   
    {
        // GetButtonDown is only true on the frame the button goes down, so holding a key fires
        // each action once.
        f1Pressed = player.GetButtonDown("F1");
        f2Pressed = player.GetButtonDown("F2");
        f3Pressed = player.GetButtonDown("F3");
        f4Pressed = player.GetButtonDown("F4");
    }

    void ProcessInput()
    {
        //Toggles the dialogue prompt (mainly for when you put in a new message while the game is running)
        if (f1Pressed) {
            // Alternates on each F1 press: spawn and show entry 0, then destroy on the next press.
            if(!dialogueDebugToggled) {
                gsm.SpawnDialogue();
                gsm.SetDialogue(0);
                dialogueDebugToggled = true;
            } else {
                gsm.DestroyDialogue(false);
                dialogueDebugToggled = false;
            }
        }

        //Spawns enemies //so you can't spam the function, there is a cooldown
        if (f2Pressed) {
            // Example: with a press at Time.time 5, timeStamp becomes 6.42, and presses before
            // then are ignored.
            if(timeStamp <= Time.time) {
                timeStamp = Time.time + spawnCooldown;
                int rng =  UnityEngine.Random.Range(0, mookSpawners.Length);

                Instantiate(mookSpawners[rng], mookSpawnLoc);
            }
        }

        //Spawns boss
        if (!isBossSpawned) {
            if (f3Pressed) {
                isBossSpawned = true;

                Instantiate(boss, bossSpawnLoc);    
            }
        }

        //Restarts game
        if (f4Pressed) {
            System.GC.Collect();
            gsm.RestartGame();
        }
    }
}
