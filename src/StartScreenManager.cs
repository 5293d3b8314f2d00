/*
 * Runs the apartment start scene. After a short delay, any button starts an intro that switches
 * cameras, hides the title and activates the walking character; Rewired input then drives
 * sleeping, waking and pausing. Update samples input and FixedUpdate acts on it. Waking unfreezes
 * the character and later shows the sleep prompt, and accepting the prompt puts the character back
 * in the hammock, frozen. The class also keeps power at its maximum, spawns the stage characters
 * and loads scene 1 for a new game.
 */
using System.Collections;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro; 

public class StartScreenManager : MonoBehaviour
{
	public int playerId = 0;
    public Player player;
    private GameSessionManager gsm;
    public Jukebox jukebox;
    public CinematicBars cB;
    public Animator loadingSplash;
    public CanvasGroup logo;
    /// <summary>
    /// Chosen by index in ActivateCamera: 0 is active on wake, and 1 is the hammock camera the
    /// intro switches to.
    /// </summary>
    public Cinemachine.CinemachineVirtualCamera[] cM;
    public GameObject lumietteGround;
    public GameObject lumietteHammock;
    public GameObject[] lumietteStgContainers;
    public Sprite lumietteSleepSprite;
    public Sprite lumietteAwakeSprite;
    public TextMeshProUGUI layerLabel;
    public string layerName = "How To Play";
    public GameObject tutorialBoss;
	public GameObject pausePrefab;
    [SerializeField]
    private GameObject spawnedPausePrefab;
    [SerializeField]
    private Cinemachine.CinemachineVirtualCamera activeCM;
    private bool playerStart;
	private bool playerAccept;
    private Vector2 moveVector;
	private bool playerPause;
	private bool loadGame;
    private bool ampleTime;
    public GameObject outer;
    public GameObject sleepInputPrompt;
    public GameObject groundConfiner;
    public GameObject tutorialConfiner;
    public GameObject clockLabel;
    private bool introTransitionActive;
    private bool menuStarted;
    private bool lumietteAwakeState;
    public GameObject spawnFx;
    private RigidbodyConstraints2D originalConstraints;
    public GameObject umbrellaInteractable;
    [SerializeField]
    private bool benOnly;
    float flightDeadZoneWidth = 0.1672082f;

    private void Awake()
    {
        player = ReInput.players.GetPlayer(playerId);
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
        // Stays set until TagInLumiette or ReadyLayerOne clears it.
        gsm.apartment = true;
        cB = GameObject.Find("CinematicBars").GetComponent<CinematicBars>();
        activeCM = cM[0];
        sleepInputPrompt.SetActive(false);
        tutorialConfiner.SetActive(false);
        // Kept so WakeNBake can restore the body's constraints after WeepNSleep freezes them.
        originalConstraints = lumietteGround.GetComponent<Rigidbody2D>().constraints;
    }

    private void Start()
    {
        layerLabel.text = layerName;
        jukebox.PlayBGM(0);
        lumietteGround.GetComponentInChildren<SpriteRenderer>().enabled = false;
        lumietteGround.SetActive(false);
        StartCoroutine("DelayedIrenicus");
        // Refills power to the maximum every 10 seconds, starting 5 seconds in.
        InvokeRepeating("MaxPow", 5f, 10f);
        CheckSceneCosmetics();
    }

    public void CheckSceneCosmetics()
    {
        if ( PlayerPrefs.HasKey("UmbrellaPurchased") )
        {
            umbrellaInteractable.SetActive(true);
        } else
        {
            umbrellaInteractable.SetActive(false);
        }
    }

    private IEnumerator DelayedIrenicus()
    {
        // No input is read until this delay has passed and ampleTime is set.
        yield return new WaitForSeconds(1.42f);
        gsm.ChangeStatInstant("pow", GameSessionManager.powMax);
        ampleTime = true;
    }

    private void MaxPow()
    {
        gsm.ChangeStatInstant("pow", GameSessionManager.powMax);
    }

    /// <summary>
    /// Cinemachine follows the highest-priority live camera, so the indexed one at 10 wins. An
    /// index outside the array leaves all cameras at 0.
    /// </summary>
    public void ActivateCamera(int index)
    {
        for (int i = 0; i < cM.Length; i++)
        {
            if ( i != index )
            {
                cM[i].Priority = 0;
            }
            else if ( i == index )
            {
                cM[i].Priority = 10;
            }
        }
    }

    private void Update()
    {
        // With benOnly set, no input is read and the intro never starts, though FixedUpdate still
        // runs ProcessInput on the state left over.
        if ( benOnly )
        {
            return;
        }
        // Presses are kept until the next FixedUpdate acts on them. None runs while time stands
        // still, so presses made then are not kept.
        if ( ampleTime )
        {
            // Assigned rather than OR-ed, so a start press counts only in the frame it happens.
            playerStart = player.GetAnyButtonDown();
            playerAccept |= player.GetButtonDown("Accept") && Time.timeScale > 0;
        }
        if ( playerStart )
        {
            // These flags stop a second press from starting the intro again during or after it.
            if ( !menuStarted && !introTransitionActive )
            {
                introTransitionActive = true;
                StartCoroutine("IntroTransition");
            }
        } 
        if ( menuStarted )
        {
            GetInput();
        }
    }

    private void FixedUpdate()
    {
        // Acts on the presses Update kept since the last step.
        ProcessInput();
    }

    private void GetInput()
    {
        // Move and Accept are sampled only while the ground sprite is active. Otherwise moveVector
        // keeps its last value.
        if ( lumietteGround.activeInHierarchy )
        {
            playerAccept |= player.GetButtonDown("Accept") && Time.timeScale > 0;
            moveVector.x = player.GetAxis("Move Horizontal");
            moveVector.y = player.GetAxis("Move Vertical");
        }
        playerPause |= player.GetButtonDown("UI Start") && Time.timeScale > 0;
    }

    private void ProcessInput()
    {
        // Waking needs the character asleep, the prompt hidden and a nonzero move. Since
        // moveVector keeps its last value, a stick still held when DelayedSleep ends wakes the
        // character again.
        if ( !lumietteAwakeState && !sleepInputPrompt.activeInHierarchy )
        {
            if ( moveVector.x != 0 || moveVector.y != 0 )
            {
                lumietteAwakeState = true;
                WakeNBake();
            }
        }
        if ( playerAccept && sleepInputPrompt.activeInHierarchy )
        {
            WeepNSleep();
        }
        if ( playerPause )
        {
            TogglePauseApartment();
        }
        // Each press is acted on once.
        playerAccept = false;
        playerPause = false;
    }

    void TogglePauseApartment()
    {
        // Each pause press adds another pause prefab under the object named Canvas.
        Transform c = GameObject.Find("Canvas").transform;
        Instantiate(pausePrefab, c);
    }

    public void WakeNBake()
    {
        // DelayedAwake shows the sleep prompt 0.88 s after waking unless OnTriggerExit2D stops it
        // first.
        StartCoroutine("DelayedAwake");
        lumietteHammock.GetComponent<SpriteRenderer>().sprite = lumietteAwakeSprite;
        lumietteHammock.GetComponentInChildren<ParticleSystem>().enableEmission = false;
        lumietteGround.GetComponentInChildren<SpriteRenderer>().enabled = true;
        lumietteGround.GetComponent<Rigidbody2D>().constraints = originalConstraints;
        clockLabel.SetActive(false);
    }

    public void WeepNSleep()
    {
        StartCoroutine("DelayedSleep");
        lumietteHammock.GetComponent<SpriteRenderer>().sprite = lumietteSleepSprite;
        lumietteHammock.GetComponentInChildren<ParticleSystem>().enableEmission = true;
        lumietteGround.GetComponentInChildren<SpriteRenderer>().enabled = false;
        // Freezing every constraint keeps the hidden character still while asleep.
        lumietteGround.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        clockLabel.SetActive(true);
    }

    private IEnumerator DelayedAwake()
    {
        yield return new WaitForSeconds(0.88f);
        sleepInputPrompt.SetActive(true);
    }

    private IEnumerator DelayedSleep()
    {
        yield return new WaitForSeconds(0.24f);
        // Cleared only here, so movement during these 0.24 s cannot wake the character.
        lumietteAwakeState = false;
        sleepInputPrompt.SetActive(false);
    }

    /// <summary>
    /// Hammock camera at once, outer hidden after 2.488 s, character active and input on 0.69 s
    /// later.
    /// </summary>
    private IEnumerator IntroTransition()
    {
        //Activate the hammock cam
        ActivateCamera(1);
        logo.alpha = 0f;
        logo.gameObject.SetActive(false);
        sleepInputPrompt.SetActive(false);
        yield return new WaitForSeconds(2.488f);
        ToggleOuter(false);
        yield return new WaitForSeconds(0.69f);
        lumietteGround.SetActive(true);
        menuStarted = true;
    }

    public void ToggleOuter(bool yesOrNo)
    {
        outer.SetActive(yesOrNo);
    }
	
	public void StartTutorial()
	{
		ActivateCamera(0);
        groundConfiner.SetActive(false);
    }
	
	public void TagInLumiette()
    {
        foreach ( GameObject lgo in lumietteStgContainers )
        {
            lgo.SetActive(true);
            // Every container goes 2.42 units above the ground character before that character is
            // hidden.
            Vector3 offset = new Vector3(0f, 2.42f, 0f);
            lgo.transform.position = lumietteGround.transform.position + offset;
        }
        lumietteGround.SetActive(false);
        Instantiate(spawnFx, lumietteStgContainers[0].transform);
        lumietteStgContainers[0].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        // The first container ends with only rotation frozen.
        lumietteStgContainers[0].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        System.GC.Collect();
        gsm.apartment = false;
    }

    public void StartNewGame(float delay)
    {
        ActivateCamera(0);
        loadGame = true;
        // The bars grow to 269 over 0.3 s while the loading splash plays; the scene loads after
        // delay seconds.
        cB.Show(269f, 0.3f);
        loadingSplash.SetBool("NowWaiting", true);
		StartCoroutine(ReadyLayerOne(delay));
    }

    private IEnumerator ReadyLayerOne(float delay)
    {
        yield return new WaitForSeconds(delay);
        gsm.apartment = false;
        SceneManager.LoadScene(1);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if ( other.CompareTag("MenuPlayer") && menuStarted )
        {
            float vX = other.gameObject.GetComponent<Rigidbody2D>().velocity.x;
            // The prompt opens only if the character enters moving faster than 0.1 horizontally.
            if ( Mathf.Abs(vX) > 0.1f )
            {
                sleepInputPrompt.SetActive(true);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if ( other.CompareTag("MenuPlayer") )
        {
            // Leaving also cancels a pending DelayedAwake so it cannot reopen the prompt.
            StopCoroutine("DelayedAwake");
            sleepInputPrompt.SetActive(false);
        }
    }
}
