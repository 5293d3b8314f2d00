/*
 * Lets the menu player stand at a jukebox and press UI Accept to play a random unlocked track;
 * further presses are ignored for 8.8 seconds after each pick. The list of unlocked tracks is
 * built once in Start from PlayerPrefs flags, and the trigger callbacks set isTouching and show
 * the prompt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using TMPro;

public class JukeboxMenu : MonoBehaviour
{
    public int playerId;
    public Player player;
    GameSessionManager gsm;
    public Animator closetAnim;
    public GameObject wardrobeInputPrompt;
    public Jukebox jb;
    bool playerAccept;
    bool isTouching;
    bool cyclingTrack;
    int lastTrack;

    [SerializeField]
    List<int> unlockedSongs = new List<int>();

    void Awake()
    {
        player = ReInput.players.GetPlayer(playerId);
        gsm = GameSessionManager.gameSessionManager;
        if(gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }

    void Start()
    {
        UnlockSongs();
    }

    void Update()
    {
        // Read in Update because GetButtonDown lasts only one frame; the press is kept until
        // FixedUpdate acts on it. None runs while time stands still, so a press then is not kept.
        playerAccept |= player.GetButtonDown("UI Accept") && Time.timeScale > 0;
    }

    void FixedUpdate()
    {
        if(playerAccept && isTouching && !cyclingTrack)
        {
            if(unlockedSongs.Count <= 0)
            {
                Debug.Log("No songs unlocked.");
                return;
            }
            // cyclingTrack blocks new picks until PlayRandomSong clears it 8.8 seconds later.
            cyclingTrack = true;
            StartCoroutine(PlayRandomSong());
        }
        // Clearing here drops a press made while not touching or during the lock-out, so it is not
        // replayed later.
        playerAccept = false;
    }

    void UnlockSongs()
    {
        // Track 0 is flagged just before the check, so it is always in the list.
        PlayerPrefs.SetInt("Track0Unlocked",1);

        if(PlayerPrefs.GetInt("Track0Unlocked") == 1)
        {
            unlockedSongs.Add(0);
            Debug.Log(jb.bgmTitles[0] + " unlocked.");
        }

        // The order of the checks sets the list order (0, then 7, then 5), so positions in
        // unlockedSongs differ from track numbers.
        if(PlayerPrefs.GetInt("Track7Unlocked") == 1)
        {
            unlockedSongs.Add(7);
            Debug.Log(jb.bgmTitles[7] + " unlocked.");
        }

        if(PlayerPrefs.GetInt("Track5Unlocked") == 1)
        {
            unlockedSongs.Add(5);
            Debug.Log(jb.bgmTitles[5] + " unlocked.");
        }
    }
    
    IEnumerator PlayRandomSong()
    {   
        int rng = UnityEngine.Random.Range(0,unlockedSongs.Count);
        // lastTrack holds a position in unlockedSongs, not a track number; rerolling avoids
        // repeating the last position when there are two or more tracks.
        while(unlockedSongs.Count>1 && lastTrack == rng)
        {
            rng = UnityEngine.Random.Range(0,unlockedSongs.Count);
        }
        lastTrack = rng;
        jb.PlayBGM(unlockedSongs[rng]);
        yield return new WaitForSeconds(8.8f);
        cyclingTrack = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("MenuPlayer"))
        {
            if(closetAnim!=null)
            {
                closetAnim.SetBool("isTouching",true);
            }
            wardrobeInputPrompt.SetActive(true);
            isTouching = true;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if(other.CompareTag("MenuPlayer"))
        {
            if(closetAnim!=null)
            {
                closetAnim.SetBool("isTouching",false);
            }
            wardrobeInputPrompt.SetActive(false);
            isTouching = false;
        }
    }
}
