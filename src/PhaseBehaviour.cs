/*
 * Runs a boss fight as a list of phases, each with its own health, time limit and optional test
 * that is scored and tracked in PlayerPrefs. Awake finds the shared UI objects by name and counts
 * test phases. PhaseChange clears bullets, loads the phase at currentPId through
 * AssignPhaseValues, then refills the health bar before hitboxes return and the countdown starts.
 * If the countdown runs out, bossB.Death is called. PostFight hides the boss once and later grants
 * the stage clear bonus and credits.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PhaseList
{
    public List<Phase> Phase = new List<Phase>();
}

public class PhaseBehaviour : MonoBehaviour
{
    //changed some variables from Inspector input to in-Awake assignments to clean up complex objects in Hierarchy panel

    public string nameOfBoss = "Boss Name";
    public BossBehaviour bossB;
    public EnemyBehaviour eB;
    /// <summary>
    /// Index into phases.Phase of the phase being played; read by AssignPhaseValues and TestReward,
    /// and must stay below numPhases.
    /// </summary>
    public int currentPId;

    //Phase variables
    public PhaseList phases;
    public int numPhases;
    public int numTests;
    public Animator testsAnim;

    //UI buddies
    private TextMeshProUGUI testName;
    private TextMeshProUGUI testBonus;
    private TextMeshProUGUI testHistory;
    public GameObject bossLabelContainer;
    private CanvasGroup bossLabelCG;
    private TextMeshProUGUI bossLabelTxt;
    private Slider testsSlider;

    //Timer
    private CanvasGroup timerCg;
    private TextMeshProUGUI timer;
    /// <summary>
    /// Seconds left in the current phase; ActivateTimer lowers it by one each second and TestReward
    /// turns what remains into points.
    /// </summary>
    private float phaseTime;
    public int shotBonus; //for 'Just Shot' bonus; +1000pt
    /// <summary>
    /// Reset to true at each phase start; SetBonus and TestReward read it to choose between the
    /// pass and fail outcomes.
    /// </summary>
    public bool testPassed;

    //enemy health
    public SpriteRenderer[] sprites;
    public ParticleSystem[] particles;
    public Slider hpSlider;
    private bool truestDeath;

    public bool phaseActive;
    public GameObject testsBackdrop;

    //Rewards
    private GameSessionManager gsm;
    public bool noHpBar;

    public GameObject creditBalanceUpdate;

    public float finalDelay = 3.69f; //to functionally serve as cloaking to hide the fact that animations are delayed

    //save to external script for tutorial reward
    public GameObject bgmReward;

    //Functions//////////////////////////////////////////////////////

    private void Awake()
    {
        // Uses the static instance when it exists and falls back to a tagged search, so an object
        // tagged GameSessionManager must be present.
        gsm = GameSessionManager.gameSessionManager;

        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }

        //Search
        bossLabelContainer = GameObject.Find("Boss Label Container");
        // All UI lookups below go by exact object names, so renaming those objects in the scene
        // makes Awake fail with a null reference.
        bossLabelCG = bossLabelContainer.GetComponent<CanvasGroup>();
        bossLabelTxt = bossLabelContainer.GetComponentInChildren<TextMeshProUGUI>();
        testsSlider = bossLabelContainer.GetComponentInChildren<Slider>();

        //Find - Tests
        testsAnim = GameObject.Find("Test of Resolve Container").GetComponent<Animator>();
        numPhases = phases.Phase.Count;

        //Find
        timerCg = GameObject.Find("Timer").GetComponent<CanvasGroup>();
        timer = timerCg.GetComponentInChildren<TextMeshProUGUI>();

        //Find
        testName = GameObject.Find("Test Name").GetComponent<TextMeshProUGUI>();
        testBonus = GameObject.Find("Bonus Counter").GetComponent<TextMeshProUGUI>();
        testHistory = GameObject.Find("History Counter").GetComponent<TextMeshProUGUI>();

        //Count number of tests
        for (int i = 0; i < phases.Phase.Count; i++)
        {
            // Only phases flagged isTest count; three phases with one test give numPhases 3 and
            // numTests 1.
            if (phases.Phase[i].isTest)
                numTests++;
        }
    }

    //used in BossBehaviour.cs: OnEnter()
    public void ToggleBossLabelOpacity(bool result)
    {
        if (result)
        {
            bossLabelTxt.text = nameOfBoss;
            testsSlider.value = numTests;
            bossLabelCG.alpha = 1;
        }

        else if (!result)
        {
            bossLabelCG.alpha = 0;
        }
    }

    public void ChangePhaseSlider(int value)
    {
        testsSlider.value += value;
    }

    public void AssignPhaseValues()
    {
        // Stops a countdown still running from the previous phase; this only finds coroutines
        // started by name, which is how ActivateTimer is started everywhere here.
        StopCoroutine("ActivateTimer");
        // Set before SetBonus below, which reads it, so a new test starts with the bonus text
        // rather than FAILED.
        testPassed = true;

        Phase aPhase = phases.Phase[currentPId];
        testsAnim.SetBool("testActive", aPhase.isTest);

        if (aPhase.isTest == false)
        {
            if (testsBackdrop.activeInHierarchy)
            {
                testsBackdrop.SetActive(false);
            }
        }
        else
        {
            testName.text = aPhase.phaseName;
            // Shows the full-time bonus; with a 30 second timer and shotBonus 0 the text reads
            // Bonus  +600000 +0.
            SetBonus(aPhase.timer);

            if (!testsBackdrop.activeInHierarchy)
            {
                testsBackdrop.SetActive(true);
            }

            VerifyHistory(aPhase);

            AddTestAttempt(aPhase.playerPrefsName);
        }

        //Shared stuff
        eB.defaultHealth = aPhase.phaseHealth;
        eB.currentHealth = eB.defaultHealth;

        ToggleTimer(true);
        // phaseTime is set last here and read by ActivateTimer when it starts.
        phaseTime = aPhase.timer;
        timer.text = aPhase.timer.ToString();
    }

    //get data from number of attempts from player test prefs
    private void VerifyHistory(Phase passedPhase)
    {
        string prefsName = passedPhase.playerPrefsName;
        string attemptsKey = prefsName + "attempts";
        string successKey = prefsName + "success";

        if (PlayerPrefs.HasKey(attemptsKey) && PlayerPrefs.HasKey(successKey))
        {
            // Counts show two digits, so 5 successes in 12 attempts read History  05/12.
            testHistory.text = "History  " + PlayerPrefs.GetInt(successKey).ToString("00") + "/" + PlayerPrefs.GetInt(attemptsKey).ToString("00");
            // Over 99 attempts the attempts side becomes 99+, as in 5/99+, and over 99 successes
            // the whole text becomes MASTER, which wins because it is written last.
            if (PlayerPrefs.GetInt(attemptsKey) > 99)
            {
                testHistory.text = "History  " + PlayerPrefs.GetInt(successKey).ToString() + "/99+";
            }

            if (PlayerPrefs.GetInt(successKey) > 99)
            {
                testHistory.text = "History  MASTER";
            }
        }

        else //if test prefs don't exist, create them
        {
            // Missing keys are created at zero, so the text that follows always reads History
            // 00/00.
            PlayerPrefs.SetInt(attemptsKey, 0);
            PlayerPrefs.SetInt(successKey, 0);

            testHistory.text = "History  " + PlayerPrefs.GetInt(successKey).ToString("00") + "/" + PlayerPrefs.GetInt(attemptsKey).ToString("00");
            if (PlayerPrefs.GetInt(attemptsKey) > 99)
            {
                testHistory.text = "History  " + PlayerPrefs.GetInt(successKey).ToString() + "/99+";
            }
            if (PlayerPrefs.GetInt(successKey) > 99)
            {
                testHistory.text = "History  MASTER";
            }
        }

    }

    //Used in AssignPhaseValues() and ActivateTimer()
    public void SetBonus(float timerBonus)
    {
        if (testPassed)
        {
            // Time part is 20000 points per second and shot part 1000 per shotBonus; 12 seconds
            // and 3 shots give Bonus  +240000 +3000.
            testBonus.text = "Bonus  +" + ((timerBonus * 20000)).ToString() + " +" + ((shotBonus * 1000).ToString());
        }

        else if (!testPassed)
        {
            //Loss
            testBonus.text = "Bonus  FAILED";
        }
    }

    public void ToggleTimer(bool result)
    {
        if (result)
        {
            timerCg.alpha = 1;
        }

        else if (!result)
        {
            timerCg.alpha = 0;
        }
    }

    public void TestReward()
    {
        if (testsBackdrop.activeInHierarchy)
        {
            testsBackdrop.SetActive(false);
        }

        Phase aPhase = phases.Phase[currentPId];
        // Only test phases produce an outcome; a phase without isTest just hides the backdrop.
        if (!testPassed && aPhase.isTest)
        {
            GameObject cstmPopup = Instantiate(gsm.popupText, gsm.popupSpawnLoc);
            cstmPopup.GetComponentInChildren<TextMeshProUGUI>().text = "Test failed...";
        }

        else if (testPassed && aPhase.isTest)
        {
            AddTestSuccess(aPhase.playerPrefsName);

            eB.Dropping();

            // Uses the seconds left, matching the bonus text: 12 seconds and shotBonus 3 give
            // 240000 + 3000 = 243000.
            int rp = (int)(phaseTime * 20000) + (shotBonus * 1000);
            gsm.ChangeStat("score", rp);

            GameObject cstmPopup = Instantiate(gsm.popupText, gsm.popupSpawnLoc);
            cstmPopup.GetComponentInChildren<TextMeshProUGUI>().text = "Test passed! +" + rp;

            ChainBehaviour chainCon = GameObject.Find("Chain Container").GetComponent<ChainBehaviour>();
            chainCon.SpawnLifePiece();
        }
    }

    //Add attempt to playerpref
    private void AddTestAttempt(string testName)
    {
        // An empty test name records nothing, so phases without a playerPrefsName leave no
        // history.
        if (testName.Length == 0)
            return;

        string attemptsKey = testName + "attempts";
        if (!PlayerPrefs.HasKey(attemptsKey))
        {
            PlayerPrefs.SetInt(attemptsKey, 0);
        }

        // The key always exists by now, so this reads, increments and stores the count, e.g. 4
        // becomes 5.
        if (PlayerPrefs.HasKey(attemptsKey))
        {
            int attempts = PlayerPrefs.GetInt(attemptsKey);
            attempts++;
            PlayerPrefs.SetInt(attemptsKey, attempts);
        }
    }

    //Add test sucesss to playerpref
    private void AddTestSuccess(string testName)
    {
        if (testName.Length == 0)
            return;

        string successKey = testName + "success";

        if (!PlayerPrefs.HasKey(successKey))
        {
            PlayerPrefs.SetInt(successKey, 0);
        }

        if (PlayerPrefs.HasKey(successKey))
        {
            int successes = PlayerPrefs.GetInt(successKey);
            successes++;
            PlayerPrefs.SetInt(successKey, successes);
        }
    }

    //eB checks against this value to determine when to go to the next phase
    public void PhaseChange()
    {

        // Hitboxes stay off through the transition and come back on only once the health bar is
        // full.
        bossB.ToggleHitboxes(false);
        gsm.PlayAudioClip(0, 0.42f);
        // Cleared before AssignPhaseValues so the new phase's bonus text starts at +0.
        shotBonus = 0;
        BulletCancel();
        gsm.DestroyPatterns(true);

        AssignPhaseValues();

        //hp slider fills automatically; otherwise, it's shown and filled
        if (noHpBar)
        {
            hpSlider.value = hpSlider.maxValue;
            bossB.ToggleHitboxes(true);
            phaseActive = true;
            StartCoroutine("ActivateTimer");
        }
        else
        {
            StartCoroutine("RefillHealth");
        }
    }

    //bullet deletion
    private void BulletCancel()
    {
        gsm.BulletCancel(1690, transform.position, true, false);
    }

    private IEnumerator RefillHealth()
    {
        bossB.ToggleHitboxes(false);
        hpSlider.value = 0;

        // Raises the bar by 0.01 each frame; with maxValue 1 that takes about 100 frames, after
        // which the exact maximum is set.
        for (float item = 0f; item < hpSlider.maxValue; item += 0.01f)
        {
            hpSlider.value = item;
            yield return new WaitForEndOfFrame();
        }
        hpSlider.value = hpSlider.maxValue;

        bossB.ToggleHitboxes(true);
        phaseActive = true;
        // The countdown only starts after the bar is full, so refill time is not taken from
        // phaseTime.
        StartCoroutine("ActivateTimer");
    }

    private IEnumerator ActivateTimer()
    {
        // The limit is copied because phaseTime is lowered inside the loop; a 30 second phase runs
        // 30 one-second ticks.
        float timeLimit = phaseTime;
        for (int i = 0; i < timeLimit; i++)
        {
            yield return new WaitForSeconds(1);
            phaseTime--;
            timer.text = phaseTime.ToString();
            SetBonus(phaseTime);
        }

        //i.e. no successful boss kill prior to the timer expiring; commits a boom-booming
        bossB.Death();
    }

    public void ActivateTimerFromBB()
    {
        StartCoroutine("ActivateTimer");
    }

    public void PostFight()
    {
        if (truestDeath)
            return;

        truestDeath = true;
        //turn off enemy sprites + health
        foreach(SpriteRenderer item in sprites)
        {
            item.enabled = false;
        }
        foreach(ParticleSystem item in particles)
        {
            item.gameObject.SetActive(false);
        }
        hpSlider.transform.parent.gameObject.SetActive(false);

        StartCoroutine("DelayedDeath");
    }

    private IEnumerator DelayedDeath()
    {
        yield return new WaitForSeconds(finalDelay);
        // Total wait is finalDelay plus 2.4 seconds, 6.09 seconds with the default.
        yield return new WaitForSeconds(2.4f);
        StageClearBonus();
        bossB.postFightDialogueActive = true;
    }

    //Add stage clear bonus
    private void StageClearBonus()
    {
        // Midbosses get no clear bonus, and scoreAwarded limits it to one award even if called
        // again.
        if (!bossB.isMidboss && !bossB.scoreAwarded)
        {
            // Set before the prefab check, so a missing awardPrefab still marks the award as used.
            bossB.scoreAwarded = true;
            Transform janky = GameObject.Find("Jank UI Management").transform;

            if (bossB.awardPrefab && janky != null)
            {
                ChainBehaviour chainCon = GameObject.Find("Chain Container").GetComponent<ChainBehaviour>();
                // Chain bonus is 1000 per link of maxChain, so 45 gives 45000; the graze bonus
                // below is 10000 per graze.
                int chainBon = (chainCon.maxChain * 1000);
                gsm.ChangeStat("score", chainBon);

                PlayerBehaviour pb = FindObjectOfType<PlayerBehaviour>();
                int grzBon = (pb.grazeCount * 10000);
                gsm.ChangeStat("score", grzBon);

                FamiliarFollow fm = FindObjectOfType<FamiliarFollow>();
                // Shot power level 1 earns nothing and each level above adds one million; levels
                // below 1 would go negative, so the result is clamped to 0.
                int expBon = ((fm.shotPowLvl - 1) * 1000000);
                if (expBon < 0)
                {
                    expBon = 0;
                }
                gsm.ChangeStat("score", expBon);

                GameObject epicText = Instantiate(bossB.awardPrefab, janky);
                int epicScore = bossB.awardAmt + gsm.RetrieveScore();
                gsm.currentScore = epicScore;

                //update PlayerPrefs HighScores so reward tally is included
                GameObject.Find("Stage Clear Score Process").GetComponent<HighScoreBehaviour>().SetPlayerPrefsScores();
                Debug.Log("PlayerPrefs Scores updated");

                // Read after the clear award is added, so the Total line matches the score saved
                // just above.
                string totalScore = gsm.RetrieveScore().ToString();
                epicText.GetComponentInChildren<TextMeshProUGUI>().text = "<color=yellow>Clear Bonus  </color>+" + bossB.awardAmt + 
                    "\n<color=yellow>Chain Bonus  </color>+" + chainBon + "\n<color=yellow>Graze Bonus  </color>+" + grzBon + "\n<color=yellow>Experience Bonus  </color>+" +
                    expBon + "\n\n<size=69><color=yellow><b>Total  </color>" + totalScore + "</b></size>";

                StartCoroutine(StaggerRewards());
            }
        }

    }

    //Add staggered rewards
    private IEnumerator StaggerRewards()
    {
        yield return new WaitForSeconds(0.69f);
        // New balance is the stored balance plus the whole current score, e.g. 1000 + 250000 =
        // 251000, saved back as a string.
        long gotDaMoney = GetNumber() + gsm.RetrieveScore();

        //First, give player money
        PlayerPrefs.SetString("CreditBalance", "" + gotDaMoney);

        GameObject creditPopup = Instantiate(creditBalanceUpdate, GameObject.Find("Chain Spawn Loc").transform);
        creditPopup.GetComponentInChildren<Text>().text = "+" + gsm.RetrieveScore().ToString() + " Credits";
        Debug.Log("New account balance: " + PlayerPrefs.GetString("CreditBalance"));

        yield return new WaitForSeconds(2.69f);

        //Next, award the BGM reward if there is one
        if(bgmReward != null)
        {
            Instantiate(bgmReward);
        }

    }

    #region Get Account Balance

    private long GetNumber()
    {
        // CreditBalance is kept as a string in PlayerPrefs, so it is parsed to a long here.
        return System.Convert.ToInt64(PlayerPrefs.GetString("CreditBalance"));
    }
    #endregion
}
