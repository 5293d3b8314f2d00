/*
 * Tests session state during the stage, and in one case the apartment: dialogue, score and HUD
 * text, power refill, pause and retry, restarts, bullet cancels, mook attacks and the high-score
 * table. Each test starts its scene through GameTest and drives it with input lines. Lom prefixes
 * messages to the layer manager. Bullets counts only enemy bullets.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SessionTests : GameTest
{
    /// <summary>
    /// The trailing space lets a method name and its arguments follow directly.
    /// </summary>
    const string Lom = "send \"Layer One Manager\" ";

    static int Bullets() => Object.FindObjectsOfType<HurtToPlayer>().Count(h => h.isBullet);

    [Fact]
    public void F1OpensDebugDialogueAndF1AgainClosesIt()
    {
        Stage();
        // The dialogue is there at once after F1; a frame passes before the second F1 closes it.
        Play("press F1");
        Assert.Equal("Debug", Text("Speaker"));
        Assert.StartsWith("This is the debug line", Text("Message"));
        Play("wait 0.02", "press F1");
        Assert.False(Find("Speaker").activeInHierarchy);
        Assert.False(Gsm.isDialogActive);
    }

    [Fact]
    public void KillScoresAndHudFollowsLaterChanges()
    {
        Stage();
        // 300 damage kills the Curfew Enforcers for 1000 points, shown padded to 18 digits.
        Play("send \"Curfew Enforcers\" DealDamage 300");
        Assert.Equal("000000000000001000", Text("Score"));
        // The HUD text changes straight after ChangeStat, without a frame passing.
        Gsm.ChangeStat("lives", -1);
        Gsm.ChangeStat("lifePiece", 7);
        Assert.Equal("<size=24>Lives x</size><b>2</b> <size=19>(2/5)</size>", Text("Lives"));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void PowRefillSetsMaxAndHudShowsTopLevel(int scene)
    {
        if (scene == 0)
        {
            Apartment();
        }
        else
        {
            Stage();
            Play("wait 2");
        }
        // 6999999 splits into level 6 on the label and 999999 on the slider.
        Assert.Equal(6999999, Gsm.pow);
        Assert.Equal("<size=24>Lv </size><b>6</b>", Text("Pow Label"));
        Assert.Equal(999999f, Get<Slider>("Pow Slider").value);
    }

    [Fact]
    public void PauseStandsStillUntilResumeAndRetryStartsAfresh()
    {
        Stage();
        // Kept so that after Retry the test can show the jukebox has a new AudioSource.
        AudioSource music = Get<Jukebox>("Jukebox").aS;
        Play("press \"UI Start\"", "wait 0.02");
        Vector3 ship = Find("Ship").transform.position;
        Play("wait 0.5");
        // The ship stays put for 0.5 s while paused and moves within 0.1 s of resuming.
        Assert.Equal(ship, Find("Ship").transform.position);
        Assert.True(music.isPaused);
        Play("send Resume UnpauseGame", "wait 0.1");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Pause"));
        Assert.NotEqual(ship, Find("Ship").transform.position);
        Assert.True(music.isPlaying);
        Gsm.ChangeStat("score", 500);
        Gsm.ChangeStat("lives", -1);
        // Retry from pause puts the score back to 0, the lives to 3 and the time scale to 1.
        Play("press \"UI Start\"", "wait 0.02", "send Retry RetryGameFromPause", "wait 0.1");
        Assert.Equal(0, Gsm.currentScore);
        Assert.Equal(3, Gsm.currentLives);
        Assert.Equal(1, Time.timeScale);
        Assert.NotSame(music, Get<Jukebox>("Jukebox").aS);
    }

    [Fact]
    public void F4RestartsTheGameFromTheApartment()
    {
        Stage();
        Gsm.ChangeStat("score", 500);
        // F4 goes back to scene 0 with the score cleared and the title prompt showing.
        Play("press F4", "wait 0.1");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(0, Gsm.currentScore);
        Assert.Equal("Press any button", Text("Logo Text"));
    }

    [Fact]
    public void NukeClearsBulletsAndBombHoldsFire()
    {
        Stage();
        Play(Lom + "SpawnPrefab 2", "wait 0.1");
        // Prefab 2 gives 4 bullets; cancelling them scores 40, that is 10 per bullet, and leaves
        // the bomb active.
        Assert.Equal(4, Bullets());
        Play(Lom + "BulletCancel", "wait 0.02");
        Assert.Equal(0, Bullets());
        Assert.Equal(40, Gsm.currentScore);
        Assert.True(Gsm.bombActive);
        // During the bomb both spawned patterns exist, yet no bullets appear within 2.4 s and the
        // mook does not attack.
        Play(Lom + "SpawnPrefab 2", Lom + "SpawnPrefab 0", "wait 2.4");
        Assert.Equal(0, Bullets());
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Pattern").Length);
        Assert.False(Get<Animator>("Mook").GetBool("mookAttack"));
    }

    [Fact]
    public void BombHoldsAMooksAttackThenItAttacksOncePerInterval()
    {
        Stage();
        // Once the bomb has been cleared, a mook spawned 5.3 s earlier has already attacked, so
        // the flag is cleared by hand. The next attack comes between 0.6 and 0.8 s later, and none
        // follows within the next 1.2 s.
        Play(Lom + "BulletCancel", "wait 0.1", Lom + "SpawnPrefab 1", "wait 5.3");
        Animator anim = Get<Animator>("Mook");
        anim.SetBool("mookAttack", false);
        Play("wait 0.6");
        Assert.False(anim.GetBool("mookAttack"));
        Play("wait 0.2");
        Assert.True(anim.GetBool("mookAttack"));
        anim.SetBool("mookAttack", false);
        Play("wait 1.2");
        Assert.False(anim.GetBool("mookAttack"));
    }

    [Fact]
    public void PortableCancelClearsOnlyBulletsInsideItsRadius()
    {
        Stage();
        // Bullet 0 is placed at y = -3 and bullet 1 at y = -1. Turning the Death Cancel off and on
        // again runs its enable logic, which must hide only the nearer one.
        Play(Lom + "SpawnPrefab 2", "put \"Bullet 0\" 0 -3", "put \"Bullet 1\" 0 -1");
        GameObject near = Find("Bullet 0"), far = Find("Bullet 1"), cancel = Find("Death Cancel");
        cancel.SetActive(false);
        cancel.SetActive(true);
        Play("wait 0.02");
        Assert.False(near.activeSelf);
        Assert.True(far.activeSelf);
    }

    [Fact]
    public void KillingTheCurfewCoreEndsTheWaveAndClearsEnemiesAndBullets()
    {
        Stage();
        // 9.4 s into the stage the wave has its second big ship and live bullets.
        Play("wait 9.4");
        Assert.NotNull(Find("Embiggened Ship Two(Clone)"));
        Assert.NotEqual(0, Bullets());
        // Killing the core removes it, every enemy-tagged object and every bullet, and none come
        // back within 4 s.
        Play("send \"Curfew Enforcers\" DealDamage 300", "wait 0.2");
        Assert.Null(Find("Curfew Enforcers"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        Assert.Equal(0, Bullets());
        Play("wait 4");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
    }

    [Fact]
    public void HighScoreTableTakesTheRunInItsPlace()
    {
        Stage();
        PlayerPrefs.SetInt("HighScore0", 5000);
        PlayerPrefs.SetInt("HighScore1", 3000);
        // The table starts as 5000, 3000, 0, 0, 0. The first call enters 3000 after both existing
        // scores, giving 5000, 3000, 3000, 0, 0. The second enters 4000 in second place, pushing
        // the rest down and dropping one 0.
        Gsm.ChangeStatInstant("score", 3000);
        Play("send \"Stage Clear Score Process\" SetPlayerPrefsScores");
        Gsm.ChangeStatInstant("score", 4000);
        Play("send \"Stage Clear Score Process\" SetPlayerPrefsScores");
        Assert.Equal(new[] { 5000, 4000, 3000, 3000, 0 }, Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetInt("HighScore" + i)));
    }
}
