/*
 * Tests the debug boss in scene 1, which F3 summons. The tests end its phases by sending
 * ChangeHealth 999 to the body, by shooting it, or by letting the timer run out, then check phase
 * changes, scoring, timers and the stage clear payout. Fight() loads the stage, waits out the
 * entry and keeps the boss's PhaseBehaviour in pB for later asserts. The helpers count enemy
 * bullets and pattern-tagged objects and read the boss's position.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BossTests : GameTest
{
    /// <summary>
    /// Kill deals 999 through the body's ChangeHealth, Away parks the ship at y = -30 out of reach,
    /// and Spawn asks the layer manager for prefab 2.
    /// </summary>
    const string Kill = "send Body ChangeHealth 999", Away = "put \"Lumiette Ship\" 0 -30",
        Spawn = "send \"Layer One Manager\" SpawnPrefab 2";
    PhaseBehaviour pB;

    void Fight()
    {
        Stage();
        // The entry test shows the boss's collider still off at 3.4 s after F3 and on at 3.5 s, so
        // 3.5 s puts the fight past its entry.
        Play("press F3", "wait 3.5");
        pB = Get<PhaseBehaviour>("Body");
    }

    // Three shots hit the boss from just below it.
    void Shoot()
    {
        // The ship starts 2 units below the body; holding the shot for 0.3 s then parking the ship
        // away ends with three hits.
        Find("Lumiette Ship").transform.position = Find("Body").transform.position + Vector3.down * 2;
        Play("hold \"Travis Scott\"", "wait 0.3", "release \"Travis Scott\"", "wait 0.1", Away);
    }

    /// <summary>
    /// Only HurtToPlayer objects flagged as bullets count, not enemies that hurt on contact.
    /// </summary>
    static int Bullets() => Object.FindObjectsOfType<HurtToPlayer>().Count(h => h.isBullet);

    static int Patterns() => GameObject.FindGameObjectsWithTag("Pattern").Length;

    static Vector3 Pos() => Find("Body").transform.position;

    [Fact]
    public void EntryShowsTheLabelRefillsTheBarAndCountsDownPhaseZero()
    {
        Stage();
        Play("press F3", "wait 1.5");
        Assert.Equal("Boss", Text("Boss Label"));
        Assert.Equal(1f, Get<Slider>("Tests Slider").value);
        Assert.Equal(1f, Get<CanvasGroup>("Boss Label Container").alpha);
        // Partway through the entry the health bar is still refilling and the body cannot be hit.
        Assert.True(Get<PhaseBehaviour>("Body").hpSlider.value < 0.1f);
        Assert.False(Get<Collider2D>("Body").enabled);
        Assert.Equal("Test of Resolve", Text("Test Name"));
        Assert.Equal("Bonus  +600000 +0", Text("Bonus Counter"));
        Assert.Equal("History  00/00", Text("History Counter"));
        Play("wait 1.9");
        Assert.False(Get<Collider2D>("Body").enabled);
        Play("wait 0.1");
        Assert.Equal(1f, Get<PhaseBehaviour>("Body").hpSlider.value);
        Assert.True(Get<Collider2D>("Body").enabled);
        // At 3.5 s the bar is full, the collider on and the timer at 30. The bonus falls from
        // 600000 to 580000 in one second, so it pays 20000 per second left (30 × 20000 = 600000).
        Assert.Equal("30", Text("Timer Label"));
        Play("wait 1");
        Assert.Equal("29", Text("Timer Label"));
        Assert.Equal("Bonus  +580000 +0", Text("Bonus Counter"));
        Play("wait 1");
        Assert.Equal("28", Text("Timer Label"));
        Assert.Equal(1, PlayerPrefs.GetInt("testOfResolveattempts"));
    }

    [Fact]
    public void DebugBossMovesAndFiresPhaseOneAndRemovesPatternsWhileInactive()
    {
        Stage();
        // Spawns made 0.5 s and 2 s after F3 leave no pattern-tagged objects while the boss is
        // still entering.
        Play("press F3", "wait 0.5", Spawn, "wait 0.02");
        Assert.Equal(0, Patterns());
        Play("wait 1.5", Spawn, "wait 0.02");
        Assert.Equal(0, Patterns());
        Assert.True(Gsm.isBossFightActive);
        Play("wait 3.12");
        // By 5.14 s after F3 the boss is within 0.05 of (-3, 3) and guns 0 and 1 have fired once;
        // 1.69 s later it is near (-1.8, 4.5), and after 0.5 s more the guns have fired again.
        Assert.True(Vector3.Distance(new Vector3(-3f, 3f), Pos()) < 0.05f);
        Assert.Equal(new[] { 1, 1, 0 }, Enumerable.Range(0, 3).Select(i => Find("Gun " + i).transform.childCount));
        Play("wait 1.69");
        Assert.True(Vector3.Distance(new Vector3(-1.8f, 4.5f), Pos()) < 0.05f);
        Play("wait 0.5");
        Assert.Equal(new[] { 2, 2, 1 }, Enumerable.Range(0, 3).Select(i => Find("Gun " + i).transform.childCount));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void ZeroHealthRewardsTheTestAndStartsTheNextPhase(bool bomb)
    {
        Fight();
        Shoot();
        // With bomb, bullets are cancelled before the kill, which fails the test: no bonus and no
        // life piece.
        Play(bomb ? "send \"Layer One Manager\" BulletCancel" : "", "wait 1");
        int score = Gsm.currentScore, bullets = Bullets();
        // Each bullet still alive at the phase change adds 10, as the score assertion adds bullets
        // × 10.
        Assert.True(bomb || bullets > 0);
        AudioSource sound = Get<AudioSource>("Game Session Manager");
        // A null clip first, so a lastOneShot named "Phase Change" can only come from the kill.
        sound.PlayOneShot(null);
        Play(Kill);
        // 29 s left × 20000 + 3 shots × 1000
        Assert.Equal(bomb ? "Test failed..." : "Test passed! +583000", Text("Popup Text"));
        Assert.Equal(score + (bomb ? 0 : 583000) + bullets * 10, Gsm.currentScore);
        Assert.Equal(!bomb, Find("Life Piece(Clone)") != null);
        Assert.Equal("Phase Change", sound.lastOneShot.name);
        Assert.Equal(0, Bullets());
        // Phase 1 starts with 90 health and a 40 s timer; 0.5 s later the boss is at (0, 3) and by
        // 2.1 s Gun 3 has fired.
        Assert.Equal(90, Get<EnemyBehaviour>("Body").currentHealth);
        Assert.Equal("40", Text("Timer Label"));
        Play("wait 0.5");
        Assert.Equal(new Vector3(0f, 3f), Pos());
        Play("wait 1.6");
        Assert.Equal(1, Find("Gun 3").transform.childCount);
    }

    [Fact]
    public void PhaseTwoStopsMovingTheBossWhenTheFightEnds()
    {
        Fight();
        // The second Kill ends the fight. Three seconds later the boss must sit at the Nodes
        // position plus (-2.5, 0) as recorded before that kill, not keep moving along its path.
        Play(Away, Kill, "wait 2.1");
        Vector3 nodes = Find("Nodes").transform.position;
        Play("wait 0.5", Kill, "wait 3");
        Assert.Equal(nodes + new Vector3(-2.5f, 0f), Pos());
    }

    [Fact]
    public void TimerRunningOutEndsThePhaseTheSameWay()
    {
        Fight();
        Shoot();
        // Phase 0 is still running 29.4 s after the shots and has ended by 29.6 s. The popup then
        // pays 0 s × 20000 + 3 shots × 1000 = 3000.
        Play("wait 29.4");
        Assert.Equal(0, pB.currentPId);
        Play("wait 0.2");
        Assert.Equal("Test passed! +3000", Text("Popup Text"));
        Assert.Equal(1, pB.currentPId);
        Assert.Equal("40", Text("Timer Label"));
        Assert.Equal(90, Get<EnemyBehaviour>("Body").currentHealth);
    }

    [Fact]
    public void LastPhaseEndsTheFightAndPaysTheStageClearBonus()
    {
        PlayerPrefs.SetString("CreditBalance", "1000"); // as the apartment's computer leaves it
        Fight();
        pB.bgmReward = new GameObject("BGM Reward"); // the example's boss has none
        Play(Away, Kill, "wait 2.1");
        // Snapshots taken just before the last Kill. That kill must add 100000 to the score, one
        // to the chain and two spawned items.
        int score = Gsm.currentScore, items = Gsm.spawnedItems.Count;
        float chain = ChainBehaviour.cB.chain;
        Play(Kill);
        Assert.False(Gsm.isBossFightActive);
        Assert.Equal(0f, Get<CanvasGroup>("Boss Label Container").alpha);
        Assert.Equal(score + 100000, Gsm.currentScore);
        Assert.Equal(chain + 1, ChainBehaviour.cB.chain);
        Assert.Equal(items + 2, Gsm.spawnedItems.Count);
        // The clear award is absent 6.06 s after the kill and present by 6.10 s. Its total adds
        // 1000000 for the clear, maxChain × 1000 (a max chain of 5 gives 5000) and 6000000 for
        // experience.
        Play("wait 6.06");
        Assert.Null(Find("Clear Award(Clone)"));
        score = Gsm.currentScore;
        Play("wait 0.04");
        int total = score + 1000000 + ChainBehaviour.cB.maxChain * 1000 + 6000000;
        Assert.Equal(total, Gsm.currentScore);
        Assert.Equal("<color=yellow>Clear Bonus  </color>+1000000\n<color=yellow>Chain Bonus  </color>+" + ChainBehaviour.cB.maxChain * 1000
            + "\n<color=yellow>Graze Bonus  </color>+0\n<color=yellow>Experience Bonus  </color>+6000000\n\n<size=69><color=yellow><b>Total  </color>" + total + "</b></size>", Text("Clear Award Text"));
        Assert.Equal(total, PlayerPrefs.GetInt("HighScore0"));
        Play("wait 0.02");
        Assert.Equal("Curfew's over. Time to go home.", Text("Message"));
        // 0.72 s after the award the credit balance holds the 1000 from before plus the total.
        Play("wait 0.7");
        Assert.Equal((1000 + total).ToString(), PlayerPrefs.GetString("CreditBalance"));
        Assert.Equal("+" + total + " Credits", Get<Text>("Credit Popup Text").text);
        Assert.Null(Find("BGM Reward(Clone)"));
        // The BGM reward copy appears between 3.42 and 6.12 s after the award.
        Play("wait 2.7");
        Assert.NotNull(Find("BGM Reward(Clone)"));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void StageClearBonusIsPaidOnceAndNeverForAMidboss(bool midboss)
    {
        PlayerPrefs.SetString("CreditBalance", "0");
        Fight();
        Get<BossBehaviour>("Body").isMidboss = midboss; // the example has no midboss
        // The fight ends after the second Kill, and the balance is read 7 s later; a second Death
        // and another 7 s must change neither the award count nor the balance.
        Play(Away, Kill, "wait 2.1", Kill, "wait 7");
        string credits = PlayerPrefs.GetString("CreditBalance");
        Play("send Body Death", "wait 7");
        Assert.Equal(midboss ? 0 : 1, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Clear Award(Clone)"));
        Assert.Equal(midboss, credits == "0");
        Assert.Equal(credits, PlayerPrefs.GetString("CreditBalance"));
    }

    [Fact]
    public void TelescopeAcceptPlaysTheTutorialBossThenStartsTheGame()
    {
        Apartment();
        // Accept at the telescope (x = 7) spawns the tutorial boss under its anchor at (0, 3) and
        // turns on the tutorial confiner.
        Play("put Lumiette 7 -2", "wait 0.1", "press Accept", "wait 0.02");
        Transform boss = Find("Tutorial Boss(Clone)").transform;
        Assert.Equal("Tutorial Boss Loc", boss.parent.name);
        Assert.Equal(new Vector3(0f, 3f), boss.position);
        Assert.True(Find("Tutorial Confiner").activeSelf);
        // The flash turns on between 15.5 and 15.6 s, and the stage's Curfew Enforcers appear
        // between 19.6 and 19.8 s after Accept.
        Play("wait 15.5");
        Assert.False(Find("Transition Flash").activeSelf);
        Play("wait 0.1");
        Assert.True(Find("Transition Flash").activeSelf);
        Play("wait 4.1");
        Assert.Null(Find("Curfew Enforcers"));
        Play("wait 0.2");
        Assert.NotNull(Find("Curfew Enforcers"));
    }
}
