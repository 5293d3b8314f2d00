/*
 * Runs an in-menu terminal. When the menu player enters its trigger, it shows a prompt and
 * monitor; a UI Accept press then opens the world-space canvas, and leaving closes every panel and
 * any open dialogue. Public methods bound to UI controls change settings held in PlayerPrefs or on
 * the GameSessionManager, then call RetrieveSettings to redraw the labels. gsm must be found in
 * Awake before Start runs, since RetrieveSettings reads gsm.vibratingAllowed.
 */
using System;
using UnityEngine;
using Rewired;
using TMPro;

public class Computer : MonoBehaviour
{

    public int playerId;
    public Player player;
    public Animator closetAnim;
    public GameObject wardrobeInputPrompt;
    GameSessionManager gsm;
    bool isTouching;
    bool canvasActive;
    public GameObject inGameMonitor;
    public GameObject worldspaceCanvas;
    public GameObject unlockablesUI;
    public GameObject settingsUI;
    int lastTip;

    //UI stuff
    [SerializeField]
    int playerPrefsGraphicsQuality;
    bool playerPrefsVibration = true;

    public TMPro.TextMeshProUGUI graphicsQuality;
    public TMPro.TextMeshProUGUI fullscreenToggle;
    public TMPro.TextMeshProUGUI vibrationToggle;
    public TMPro.TextMeshProUGUI creditBalance;
    [SerializeField]
    long currentMoney;

    public int[] tipsDialogue = new int[0];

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
        // Labels are filled first, then every panel is hidden, so the terminal starts closed.
        RetrieveSettings();
        worldspaceCanvas.SetActive(false);
        unlockablesUI.SetActive(false);
        settingsUI.SetActive(false);
    }

    void Update()
    {
        // Opens only on a fresh press while touching; canvasActive then stays true until the
        // player leaves.
        if(isTouching && !canvasActive && player.GetButtonDown("UI Accept"))
        {
            canvasActive = true;
        }
    }

    void FixedUpdate()
    {
        if(canvasActive)
        {
            wardrobeInputPrompt.SetActive(false);
            worldspaceCanvas.SetActive(true);
        }
    }

    public void SpawnRandomTip()
    {
        int rng = UnityEngine.Random.Range(0,tipsDialogue.Length);
        // Rerolls until the index differs from the last tip, so with two or more tips the same one
        // never shows twice in a row; with one tip it is reused.
        while(tipsDialogue.Length>1 && rng==lastTip)
        {
            rng = UnityEngine.Random.Range(0,tipsDialogue.Length);
        }
        lastTip = rng;
        // The dialogue box is spawned before its content is set.
        gsm.SpawnDialogue();
        gsm.SetDialogue(tipsDialogue[rng]);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("MenuPlayer"))
        {
            isTouching = true;
            closetAnim.SetBool("isTouching",true);
            wardrobeInputPrompt.SetActive(true);
            inGameMonitor.SetActive(true);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if(other.CompareTag("MenuPlayer"))
        {
            isTouching = false;
            // Clearing canvasActive here stops FixedUpdate from showing the canvas again right
            // after it is hidden below.
            canvasActive = false;
            worldspaceCanvas.SetActive(false);
            closetAnim.SetBool("isTouching",false);
            wardrobeInputPrompt.SetActive(false);
            inGameMonitor.SetActive(false);
            unlockablesUI.SetActive(false);
            settingsUI.SetActive(false);

            if(gsm.isDialogActive)
            {
                gsm.DestroyDialogue(false);
            }
        }
    }

    long GetNumber()
    {
        // The balance is stored as a string, which must hold a decimal integer for Convert.ToInt64
        // to parse it.
        return System.Convert.ToInt64(PlayerPrefs.GetString("CreditBalance"));
    }

    public void RetrieveSettings()
    {
        //Graphics Quality
        playerPrefsGraphicsQuality = PlayerPrefs.GetInt("UnityGraphicsQuality");
        graphicsQuality.text = "Graphics Quality (" + playerPrefsGraphicsQuality + "/5)";

        //Vibration
        if(gsm.vibratingAllowed)
        {
            vibrationToggle.text = "Toggle Vibration (On)";
        }
        else
        {
            vibrationToggle.text = "Toggle Vibration (Off)";
        }


        //Money
        if(PlayerPrefs.HasKey("CreditBalance"))
        {
            currentMoney = GetNumber();
        }
        else
        {
            // With no saved balance, the serialized currentMoney is written as the starting value
            // and then read back.
            PlayerPrefs.SetString("CreditBalance",string.Empty + currentMoney);
            Debug.Log("Lumiette's bank account set to " + PlayerPrefs.GetString("CreditBalance"));
            currentMoney = GetNumber();
        }
        creditBalance.text = currentMoney.ToString() + "CR";    
    }


    public void ToggleUI(GameObject objToToggle)
    {
        // Uses activeInHierarchy, so an object that is inactive only because a parent is inactive
        // gets activated.
        objToToggle.SetActive(!objToToggle.activeInHierarchy);
    }

    public void ToggleVibration()
    {
        gsm.vibratingAllowed = !gsm.vibratingAllowed;
        gsm.VibrateController(0,0.24f,0.24f);
        RetrieveSettings();
    }

    public void ToggleFullscreen()
    {
        Screen.fullScreen = !Screen.fullScreen;
        RetrieveSettings();
    }

    public void ResetData()
    {
        // Erases every saved key, settings and balance alike, before leaving the game.
        PlayerPrefs.DeleteAll();
        gsm.ExitGame();
    }

    public void SetGraphics()
    {
        // Cycles levels 1 to 5: 3 becomes 4, and 5 wraps to 1. An unsaved value reads as 0 and
        // becomes 1.
        if(playerPrefsGraphicsQuality >= 5)
        {
            playerPrefsGraphicsQuality = 1;
        }
        else
        {
            playerPrefsGraphicsQuality++;
        }

        PlayerPrefs.SetInt("UnityGraphicsQuality",playerPrefsGraphicsQuality);
        QualitySettings.SetQualityLevel(playerPrefsGraphicsQuality,true);
        RetrieveSettings();
    }
}
