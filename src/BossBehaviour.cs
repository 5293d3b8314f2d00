using UnityEngine;

/// <summary>
/// A boss: opens its own fight entryDelay seconds after it appears, and on each Death (0 health or
/// a phase's timer run out) rewards the test, moves to the next phase or ends the fight.
/// </summary>
public class BossBehaviour : MonoBehaviour
{
    public PhaseBehaviour pB;
    public EnemyBehaviour eB;
    public bool trueDeath;
    public bool postFightDialogueActive;
    public bool isMidboss;
    public bool scoreAwarded;
    public GameObject awardPrefab;
    public int awardAmt;
    public Collider2D[] hitboxes;
    public float entryDelay = 1.42f;
    /// <summary>
    /// Dialogue opened once PhaseBehaviour's post-fight wait is over; a negative index opens none.
    /// </summary>
    public int postFightDialogue = 17;
    private bool postFightDialogueOpened;
    private GameSessionManager gsm;

    void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }

    void Start()
    {
        Invoke("OnEnter", entryDelay);
    }

    /// <summary>
    /// The boss has entered: the fight begins with phase 0.
    /// </summary>
    public void OnEnter()
    {
        gsm.isBossFightActive = true;
        pB.ToggleBossLabelOpacity(true);
        pB.currentPId = 0;
        pB.PhaseChange();
    }

    void Update()
    {
        if (postFightDialogueActive && !postFightDialogueOpened)
        {
            postFightDialogueOpened = true;
            if (postFightDialogue >= 0)
            {
                gsm.SpawnDialogue();
                gsm.SetDialogue(postFightDialogue);
            }
        }
    }

    public void UpdateHPSlider()
    {
        pB.hpSlider.value = (float)eB.currentHealth / eB.defaultHealth * pB.hpSlider.maxValue;
    }

    public void ToggleHitboxes(bool on)
    {
        foreach (Collider2D c in hitboxes)
        {
            c.enabled = on;
        }
    }

    /// <summary>
    /// Ends the running phase once (nothing happens between phases or after the fight): the test
    /// reward, then the next phase, or after the last one the end of the fight, where eB.Death
    /// pays the boss's score, chain and drops and starts PhaseBehaviour's PostFight.
    /// </summary>
    public void Death()
    {
        if (trueDeath || !pB.phaseActive)
        {
            return;
        }
        pB.phaseActive = false;
        pB.StopCoroutine("ActivateTimer");
        pB.TestReward();
        if (pB.phases.Phase[pB.currentPId].isTest)
        {
            pB.ChangePhaseSlider(-1);
        }

        if (pB.currentPId < pB.numPhases - 1)
        {
            pB.currentPId++;
            pB.PhaseChange();
        }
        else
        {
            trueDeath = true;
            gsm.isBossFightActive = false;
            pB.ToggleTimer(false);
            pB.ToggleBossLabelOpacity(false);
            ToggleHitboxes(false);
            gsm.DestroyPatterns(true);
            eB.Death();
        }
    }
}
