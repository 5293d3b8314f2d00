using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The session: flags, the run's stats and the HUD labels that show them, bullet clearing, the
/// dialogue box, vibration, sounds and scene changes. Sits on the object tagged
/// "GameSessionManager" with a JsonHelper and an AudioSource. Each scene has one; the first one
/// kept is the session for the whole game (DontDestroyOnLoad), so settings such as
/// vibratingAllowed hold from the apartment to the stage. A later scene's own one hands its scene
/// objects over to it and goes.
/// </summary>
public class GameSessionManager : MonoBehaviour
{
    public static GameSessionManager gameSessionManager;

    //Flags
    public bool bombActive;
    public bool isBossFightActive;
    public bool isDialogActive;
    public bool apartment;
    public bool isPaused;
    public bool vibratingAllowed = true;

    //Stats
    public int currentScore;
    public int currentLives = defaultLives;
    public int lifePieces;
    public int defaultLifePieceMax = 5;
    public int pow;
    const int defaultLives = 3;
    public const int powMax = 6999999;
    /// <summary>
    /// Score for each enemy bullet cleared by a cancel that awards points.
    /// </summary>
    public int bulletCancelScore = 10;
    /// <summary>
    /// Seconds a super nuke counts as a bomb (bombActive): bullets spawned meanwhile vanish and
    /// enemies hold their fire.
    /// </summary>
    public float bombTime = 2.69f;

    //HUD labels, handed over by JankUIBehaviour
    public TextMeshProUGUI uiScore;
    public TextMeshProUGUI uiLives;
    public TextMeshProUGUI uiPowLabel;
    public Slider uiPowSlider;

    public List<ItemMovement> spawnedItems = new List<ItemMovement>();
    public List<EnemyBehaviour> spawnedEnemies = new List<EnemyBehaviour>();

    //Scene objects (each scene's own manager hands them over)
    public GameObject popupText;
    public Transform popupSpawnLoc;
    public GameObject dialogueBox;
    public AudioClip[] clips;

    private GameObject spawnedDialogue;
    private AudioSource aS;

    void Awake()
    {
        if (gameSessionManager != null && gameSessionManager != this)
        {
            HandOver(gameSessionManager);
            Destroy(gameObject);
            return;
        }
        gameSessionManager = this;
        DontDestroyOnLoad(gameObject);
        aS = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Gives this scene's objects to the kept manager and clears what belonged to the scene left
    /// behind: its labels, its dead list entries and its scene flags (a dialogue, a boss fight, a
    /// bomb or a pause do not carry into a new scene). apartment is left to the scenes' scripts.
    /// </summary>
    void HandOver(GameSessionManager kept)
    {
        kept.popupText = popupText;
        kept.popupSpawnLoc = popupSpawnLoc;
        kept.dialogueBox = dialogueBox;
        kept.clips = clips;
        kept.uiScore = null;
        kept.uiLives = null;
        kept.uiPowLabel = null;
        kept.uiPowSlider = null;
        kept.spawnedItems.RemoveAll(i => i == null);
        kept.spawnedEnemies.RemoveAll(e => e == null);
        kept.ClearSceneFlags();
    }

    //A dialogue, a boss fight, a bomb or a pause ends with its scene or run
    void ClearSceneFlags()
    {
        bombActive = false;
        isBossFightActive = false;
        isDialogActive = false;
        isPaused = false;
        Time.timeScale = 1f;
    }

    void Update()
    {
        if (gameSessionManager != this)
        {
            return;
        }
        // Time stands still while paused.
        Time.timeScale = isPaused ? 0f : 1f;
    }

    #region Stats

    /// <summary>
    /// Adds amount to "score", "lives", "lifePiece" or "pow" (pow stays within 0..6999999).
    /// </summary>
    public void ChangeStat(string stat, int amount)
    {
        int current = stat == "score" ? currentScore : stat == "lives" ? currentLives : stat == "lifePiece" ? lifePieces : stat == "pow" ? pow : 0;
        ChangeStatInstant(stat, current + amount);
    }

    /// <summary>
    /// Sets "score", "lives", "lifePiece" or "pow" to value (pow stays within 0..6999999).
    /// </summary>
    public void ChangeStatInstant(string stat, int value)
    {
        switch (stat)
        {
            case "score":
                currentScore = value;
                break;
            case "lives":
                currentLives = value;
                break;
            case "lifePiece":
                lifePieces = value;
                break;
            case "pow":
                pow = Mathf.Clamp(value, 0, powMax);
                break;
            default:
                Debug.LogWarning("Unknown stat: " + stat);
                break;
        }
        CountLifePieces();
        UpdateUI();
    }

    //Each full set of defaultLifePieceMax pieces becomes a life
    void CountLifePieces()
    {
        while (lifePieces >= defaultLifePieceMax)
        {
            lifePieces -= defaultLifePieceMax;
            currentLives++;
        }
    }

    /// <summary>
    /// Refreshes the labels JankUIBehaviour handed over, in its formats; labels not handed over
    /// (or gone with their scene) are skipped, and pow is shown through the scene's FamiliarFollow,
    /// out or not yet (the apartment's familiar waits inactive).
    /// </summary>
    void UpdateUI()
    {
        if (uiScore != null)
        {
            uiScore.text = currentScore.ToString("000000000000000000");
        }
        if (uiLives != null)
        {
            uiLives.text = "<size=24>Lives x</size><b>" + (currentLives - 1) + "</b>" + " <size=19>(" + lifePieces + "/" + defaultLifePieceMax + ")</size>";
        }
        FamiliarFollow ff = FindObjectOfType<FamiliarFollow>(true);
        if (ff == null)
        {
            return;
        }
        if (uiPowLabel != null)
        {
            uiPowLabel.text = "<size=24>Lv </size><b>" + (ff.shotPowLvl - 1) + "</b>";
        }
        if (uiPowSlider != null)
        {
            uiPowSlider.value = pow <= 100 ? 0 : ff.CalcSliderAmt(pow);
        }
    }

    public int RetrieveScore()
    {
        return currentScore;
    }

    public int RetrieveLifePieces()
    {
        return lifePieces;
    }

    public int RetrievePow()
    {
        return pow;
    }

    #endregion

    #region Bullets and enemies

    /// <summary>
    /// Deactivates every active enemy bullet within radius of centre (its OnDisable leaves the
    /// poof); those outside stay. With awardPoints each cleared bullet pays bulletCancelScore,
    /// except for a clear made by the ship's own death.
    /// </summary>
    public void BulletCancel(float radius, Vector2 centre, bool awardPoints, bool playerDeath)
    {
        int cleared = 0;
        foreach (HurtToPlayer h in FindObjectsOfType<HurtToPlayer>())
        {
            if (!h.isBullet || !h.gameObject.activeInHierarchy)
            {
                continue;
            }
            if (Vector2.Distance(h.transform.position, centre) <= radius)
            {
                h.gameObject.SetActive(false);
                cleared++;
            }
        }
        if (awardPoints && !playerDeath && cleared > 0)
        {
            ChangeStat("score", cleared * bulletCancelScore);
        }
    }

    /// <summary>
    /// Every enemy that isn't a boss goes with its parent object, and every enemy bullet goes
    /// (no points).
    /// </summary>
    public void SuperNuke()
    {
        foreach (EnemyBehaviour e in spawnedEnemies.ToArray())
        {
            if (e == null || e.bossB != null || e.enemyParentObject == null)
            {
                continue;
            }
            Destroy(e.enemyParentObject);
        }
        BulletCancel(float.PositiveInfinity, Vector2.zero, false, false);
        bombActive = true;
        CancelInvoke("EndBomb");
        Invoke("EndBomb", bombTime);
    }

    void EndBomb()
    {
        bombActive = false;
    }

    /// <summary>
    /// Destroys every bullet pattern in play (objects tagged "Pattern"). With poof their enemy
    /// bullets are deactivated first, so each leaves its poof where it was.
    /// </summary>
    public void DestroyPatterns(bool poof)
    {
        foreach (GameObject p in GameObject.FindGameObjectsWithTag("Pattern"))
        {
            if (poof)
            {
                foreach (HurtToPlayer h in p.GetComponentsInChildren<HurtToPlayer>())
                {
                    if (h.isBullet)
                    {
                        h.gameObject.SetActive(false);
                    }
                }
            }
            Destroy(p);
        }
    }

    #endregion

    #region Dialogue

    /// <summary>
    /// Opens the dialogue box under the object named "Canvas" (one box at a time: an open one is
    /// replaced) and brings in the cinematic bars.
    /// </summary>
    public void SpawnDialogue()
    {
        if (spawnedDialogue != null)
        {
            Destroy(spawnedDialogue);
        }
        Transform canvas = GameObject.Find("Canvas").transform;
        spawnedDialogue = Instantiate(dialogueBox, canvas);
        isDialogActive = true;
        GameObject.Find("CinematicBars").GetComponent<CinematicBars>().Show(169f, 0.3f);
    }

    /// <summary>
    /// Shows dialogue index of the loaded Dialogue.json in the open box.
    /// </summary>
    public void SetDialogue(int index)
    {
        Dialogue d = GetComponent<JsonHelper>().DialoguesList.Dialogue[index];
        DialogueJank box = spawnedDialogue.GetComponentInChildren<DialogueJank>();
        box.speakerUguu.text = d.Speaker;
        box.messageUguu.text = d.Message;
    }

    /// <summary>
    /// Closes the open box; unless keepBars, the cinematic bars leave and the dialogue is over.
    /// </summary>
    public void DestroyDialogue(bool keepBars)
    {
        if (spawnedDialogue != null)
        {
            Destroy(spawnedDialogue);
        }
        spawnedDialogue = null;
        if (keepBars)
        {
            return;
        }
        GameObject.Find("CinematicBars").GetComponent<CinematicBars>().Hide(0.3f);
        isDialogActive = false;
    }

    #endregion

    #region Feedback

    public void VibrateController(int player, float level, float seconds)
    {
        if (vibratingAllowed)
        {
            ReInput.players.GetPlayer(player).SetVibration(0, level, seconds);
        }
    }

    public void PlayAudioClip(int index, float volume)
    {
        aS.PlayOneShot(clips[index], volume);
    }

    #endregion

    #region Scenes

    /// <summary>
    /// The stage again with a fresh run.
    /// </summary>
    public void RetryGame()
    {
        ResetRun();
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Back to the apartment. The run is over there (the telescope starts a new one), so it is
    /// reset too: a run that ended with its last life doesn't start the next stage with none.
    /// </summary>
    public void WakeUp()
    {
        ResetRun();
        SceneManager.LoadScene(0);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Debug F4: the whole game from the apartment, with a fresh run.
    /// </summary>
    public void RestartGame()
    {
        WakeUp();
    }

    //Settings such as vibratingAllowed are kept
    void ResetRun()
    {
        currentScore = 0;
        currentLives = defaultLives;
        lifePieces = 0;
        pow = 0;
        apartment = false;
        ClearSceneFlags();
        spawnedItems.Clear();
        spawnedEnemies.Clear();
    }

    #endregion
}
