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
        // Read in Update because GetButtonDown lasts only one frame; FixedUpdate acts on it.
        playerAccept = player.GetButtonDown("UI Accept");
    }

    void FixedUpdate()
    {
        // gallowsActive makes one press open a single dialogue until Quiet resets it.
        if(playerAccept && isTouching && !gallowsActive)
        {
            gallowsActive = true;
            Bellow();
        }
    }

    void Bellow()
    {
        gsm.SpawnDialogue();
        gsm.SetDialogue(13);
    }

    void Quiet()
    {
        // If no dialogue is open, gallowsActive stays true, so the wardrobe cannot open dialogue
        // again.
        if(!gsm.isDialogActive)
        {
            return;
        }
        gallowsActive = false;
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
