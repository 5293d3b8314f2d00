using UnityEngine;
using Rewired;

/// <summary>
/// Wardrobe: Accept while touching opens dialogue 13 once; walking away closes it and allows it
/// again.
/// </summary>
public class Wardrobe : MonoBehaviour
{
    public int playerId;
    public Player player;
    GameSessionManager gsm;
    public Animator closetAnim;
    public GameObject wardrobeInputPrompt;
    bool playerAccept;
    bool isTouching;

    bool gallowsActive;

    void Awake()
    {
        player = ReInput.players.GetPlayer(playerId);
        gsm = GameSessionManager.gameSessionManager;
        if(gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }

    void Update()
    {
        // Read in Update because GetButtonDown lasts only one frame; the press is kept until
        // FixedUpdate acts on it. None runs while time stands still, so a press then is not kept.
        playerAccept |= player.GetButtonDown("UI Accept") && Time.timeScale > 0;
    }

    void FixedUpdate()
    {
        // gallowsActive makes one press open a single dialogue until Quiet resets it.
        if(playerAccept && isTouching && !gallowsActive)
        {
            gallowsActive = true;
            Bellow();
        }
        playerAccept = false;
    }

    void Bellow()
    {
        gsm.SpawnDialogue();
        gsm.SetDialogue(13);
    }

    void Quiet()
    {
        // Walking away allows the dialogue again, also when it was already closed some other way.
        gallowsActive = false;
        if(!gsm.isDialogActive)
        {
            return;
        }
        gsm.DestroyDialogue(false);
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
            Quiet();
        }
    }
}
