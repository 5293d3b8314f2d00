/*
 * Starts the game from a telescope in the menu. Entering its trigger shows a start prompt; while
 * it shows, Cancel starts a new game at once and Accept runs the tutorial first. The Accept path
 * moves the camera, spawns the tutorial boss and, after 0.69 seconds, sets tutorialActive.
 * FixedUpdate turns that into the tutorial and, 14.88 seconds later, the new game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class Telescope : MonoBehaviour
{
    public int playerId;
    public Player player;
    public StartScreenManager ssm;
    public GameObject startInputPrompt;
    public GameObject tutorialInputPrompt;
    public GameObject transitionFlash;
    public Transform tutorialBossLoc;
    bool playerAccept;
    bool playerCancel;

    bool slowGameStart;
    public bool tutorialActive;

    void Awake()
    {
        player = ReInput.players.GetPlayer(playerId);
        startInputPrompt.SetActive(false);
    }

    void Update()
    {
        // Buttons are read only while the start prompt is shown. A press is kept until FixedUpdate
        // acts on it; none runs while time stands still, so a press then is not kept.
        if(startInputPrompt.activeInHierarchy)
        {
            playerAccept |= player.GetButtonDown("Accept") && Time.timeScale > 0;
            playerCancel |= player.GetButtonDown("Cancel") && Time.timeScale > 0;
        }
    }

    void FixedUpdate()
    {
        if(playerCancel)
        {
            // One press starts the game once.
            playerCancel = false;
            // A disabled collider fires no further trigger callbacks, so the prompt is not shown
            // again.
            GetComponent<Collider2D>().enabled = false;
            QuickStart();
        }

        // slowGameStart keeps a second Accept from starting the tutorial again.
        if(playerAccept && !slowGameStart)
        {
            playerAccept = false;
            GetComponent<Collider2D>().enabled = false;
            ssm.ActivateCamera(0);
            ssm.tutorialConfiner.SetActive(true);
            Instantiate(ssm.tutorialBoss,tutorialBossLoc);
            StartCoroutine(SlowStart());

        }
        else if(slowGameStart && tutorialActive)
        {
            // The tutorial period starts once.
            tutorialActive = false;
            ssm.StartTutorial();
            StartCoroutine(TutorialPeriod());
        }
    }

    IEnumerator TutorialPeriod()
    {
        if(tutorialInputPrompt!=null)
        {
            tutorialInputPrompt.SetActive(true);
        }
        // WaitForSeconds uses scaled time, so a pause stretches the tutorial period.
        yield return new WaitForSeconds(14.88f);
        Destroy(tutorialInputPrompt);
        tutorialInputPrompt = null;
        transitionFlash.SetActive(true);
        ssm.StartNewGame(4.2069f);
    }

    IEnumerator SlowStart()
    {
        // Set before the wait, so the trigger callbacks stop touching the prompt and FixedUpdate
        // takes the else-if path once tutorialActive turns true.
        slowGameStart = true;
        startInputPrompt.SetActive(false);
        yield return new WaitForSeconds(0.69f);
        tutorialActive = true;
    }

    void QuickStart()
    {
        startInputPrompt.SetActive(false);
        transitionFlash.SetActive(true);
        ssm.StartNewGame(4.2069f);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Once the tutorial path has begun, walking in or out no longer shows or hides the prompt.
        if(other.CompareTag("MenuPlayer") && !slowGameStart)
        {
            startInputPrompt.SetActive(true);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if(other.CompareTag("MenuPlayer")&& !slowGameStart)
        {
            startInputPrompt.SetActive(false);
        }
    }
}
