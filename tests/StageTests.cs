/*
 * xUnit tests for stage-level behaviour such as HUD text, spawn timing, enemy AI, chain scoring,
 * despawning, the nuke, debug keys, backgrounds, UI fades and cinematic bars, plus a few checks in
 * the Apartment and build-index-0 scenes. Like the ship tests, each one loads a scene, changes a
 * component where it needs to, and drives time and input through Play command strings before
 * asserting on components, child counts and the log. A Spy component records every sprite that
 * renders with the text shader during the test, which shows a hit flash happened even after the
 * material has gone back. Times gives the expected number of events from a timetable with a first
 * time and a period, so spawn checks can run frame by frame.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class StageTests : GameTest
{
    const string Manager = "send \"Layer One Manager\" ";
    const string Fire = "press \"Travis Scott\"";

    /// <summary>
    /// Each LateUpdate adds the name of every SpriteRenderer whose shared material uses "GUI/Text
    /// Shader"; the set keeps a name once, however many frames it was seen.
    /// </summary>
    class Spy : MonoBehaviour
    {
        public readonly HashSet<string> flashed = new HashSet<string>();

        void LateUpdate()
        {
            // The null-conditional skips renderers that have no material instead of throwing.
            foreach (SpriteRenderer s in FindObjectsOfType<SpriteRenderer>().Where(s => s.sharedMaterial?.shader.name == "GUI/Text Shader"))
            {
                flashed.Add(s.name);
            }
        }
    }

    static Spy Watch() => new GameObject("Spy").AddComponent<Spy>();

    /// <summary>
    /// Enumerating a Transform yields only its direct children, so grandchildren are not counted
    /// here.
    /// </summary>
    static int Count(string parent, string prefix) => Find(parent).transform.Cast<Transform>().Count(t => t.name.StartsWith(prefix));

    /// <summary>
    /// For example, Times(5, 1.44, 4.2) gives (int)(3.56 / 4.2) + 1 = 1, and any t before first
    /// gives 0.
    /// </summary>
    static int Times(float t, float first, float every) => t < first ? 0 : (int)((t - first) / every) + 1;

    [Fact]
    public void StagePlaysItsTrackFillsTheHudPlaysTheIntroAndSpawnsPrefabs()
    {
        Stage();
        Assert.Equal("BGM 7", Get<AudioSource>("Jukebox").clip.name);
        Assert.Equal("First Layer", Get<Text>("BGM Label").text);
        Assert.Equal("First Layer", Text("Layer Label"));
        Assert.Equal("000000000000000000", Text("Score"));
        Assert.Equal("<size=24>Lives x</size><b>2</b> <size=19>(0/5)</size>", Text("Lives"));
        Assert.Equal("<size=24>Lv </size><b>0</b>", Text("Pow Label"));
        Play(Manager + "PlayIntro", Manager + "SpawnPrefab 1");
        // The PlayIntro command sets the Intro animator's playIntro bool, and SpawnPrefab 1 places
        // a Paramook A at (0, 4).
        Assert.True(Get<Animator>("Intro").GetBool("playIntro"));
        Assert.Equal(new Vector3(0f, 4f, 0f), Find("Paramook A(Clone)").transform.position);
    }

    [Fact]
    public void CurfewSpawnsShipsAndParamookGroupsOnTimeDripFeedWakesInOrderAndDealDamageHurts()
    {
        Stage();
        Play(Manager + "SpawnPrefab 0", "send \"Curfew Enforcers\" DealDamage 10");
        // DealDamage 10 takes the Curfew Core from 300 to 290.
        Assert.Equal(290, Get<EnemyBehaviour>("Curfew Core").currentHealth);
        Transform drip = Find("Drip Wave(Clone)").transform;
        while (Time.time < 13f)
        {
            // Adding 0.001 keeps a frame that lands right on a scheduled time from rounding down
            // into the count before it.
            float t = Time.time + 0.001f;
            Assert.Equal(Times(t, 0.02f, 12.69f), Count("Curfew Enforcers", "Embiggened Ship One"));
            Assert.Equal(Times(t, 8.82f, 12.69f), Count("Curfew Enforcers", "Embiggened Ship Two"));
            // Paramooks come in three groups starting at 1.44, 3.86 and 6.28 s, and each group
            // repeats every 4.2 s.
            Assert.Equal(Times(t, 1.44f, 4.2f) + Times(t, 3.86f, 4.2f) + Times(t, 6.28f, 4.2f), Count("Curfew Enforcers", "Paramook"));
            for (int i = 0; i < 3; i++)
            {
                // Drip Wave children wake in index order, one every 0.42 s starting at 0.52 s.
                Assert.Equal(i < Times(t, 0.52f, 0.42f), drip.GetChild(i).gameObject.activeSelf);
            }
            Play("wait 0.02");
        }
    }

    [Fact]
    public void MookIsImmuneAtFirstThenMovesFacesAttacksShootsAndFlashesWhenHit()
    {
        Stage();
        Play(Manager + "SpawnPrefab 1", "put \"Lumiette Ship\" -4 -6", "hold Focus", Fire, "wait 0.5");
        GameObject mook = Find("Mook");
        EnemyBehaviour eB = mook.GetComponent<EnemyBehaviour>();
        Animator anim = mook.GetComponent<Animator>();
        // The Mook keeps its full 69 health through the first 0.5 s of focused fire and has not
        // started attacking.
        Assert.Equal(69, eB.currentHealth);
        Assert.False(anim.GetBool("mookAttack"));
        Spy spy = Watch();
        Play("wait 0.3", Fire, "release Focus", "wait 0.4");
        // Later hits take it to 67, it flashes with the text shader and then returns to
        // Sprites/Default, moves to (-4, 2) and starts its attack.
        Assert.Equal(67, eB.currentHealth);
        Assert.Contains("Mook", spy.flashed);
        Assert.Equal("Sprites/Default", mook.GetComponent<SpriteRenderer>().sharedMaterial.shader.name);
        Assert.Equal(new Vector3(-4f, 2f, 0f), mook.transform.position);
        Assert.True(anim.GetBool("mookAttack"));
        Play("put \"Lumiette Ship\" -8 -6", "wait 0.02", "send Mook ShootTheBullet");
        // With the ship at x -8, left of the Mook, the Mook turns by setting localScale.x to -1,
        // and ShootTheBullet parents a Spray Pattern under it.
        Assert.Equal(-1f, mook.transform.localScale.x);
        Assert.NotNull(mook.transform.Find("Spray Pattern(Clone)"));
    }

    [Fact]
    public void KilledMookPaysScoreAndChainAndLeavesEffectsDropsPopupsAndItsMook()
    {
        Stage();
        Play("wait 4.5");
        GameObject mookB = Find("Paramook B(Clone)");
        mookB.GetComponentInChildren<EnemyBehaviour>().currentHealth = 1;
        Play(Fire, "wait 0.5");
        Assert.True(mookB == null);
        Assert.Equal(1000, Gsm.currentScore);
        // A one-hit kill pays 1000 score and takes the chain to 1.1: 1 for the kill and 0.1 for
        // the hit.
        Assert.Equal(1.1f, ChainBehaviour.cB.chain, 4);
        foreach (string fx in new[] { "Death Fx(Clone)", "Explosion(Clone)", "Mini Mook(Clone)" })
        {
            Assert.Equal(new Vector3(0f, 4f, 0f), GameObject.Find(fx).transform.position);
        }
        Assert.NotNull(GameObject.Find("Pow Item(Clone)"));
        Assert.NotNull(GameObject.Find("Score Item(Clone)"));
        // Two "+1000" TextMeshPro popups are expected.
        Assert.Equal(2, Object.FindObjectsOfType<TextMeshPro>().Count(t => t.text == "+1000"));
    }

    [Fact]
    public void BasicAIFiresOnceOrOnRepeat()
    {
        Stage();
        Play(Manager + "SpawnPrefab 0");
        string[] seen = new string[8];
        for (int i = 0; i < 8; i++)
        {
            Play("wait 0.5");
            // Each sample joins the Ship Gun spray count with the Drip Gun 0 spray count, for
            // example "10" means one spray under Ship Gun and none under Drip Gun 0.
            seen[i] = Count("Ship Gun", "Spray") + "" + Count("Drip Gun 0", "Spray");
        }
        Assert.Equal("00,10,01,00,10,00,10,10", string.Join(",", seen));
        // Re-enabled many times, as a pooled enemy's gun is, its timing stays within its jitter
        GameObject gun = Find("Drip Gun 0");
        gun.GetComponent<BasicAI>().startRng = 0.2f;
        for (int i = 0; i < 100; i++)
        {
            gun.SetActive(false);
            gun.SetActive(true);
        }
        // After 100 toggles with startRng 0.2, there is no spray at 0.46 s but one by 0.90 s.
        Play("wait 0.46");
        Assert.Equal(0, Count("Drip Gun 0", "Spray"));
        Play("wait 0.44");
        Assert.Equal(1, Count("Drip Gun 0", "Spray"));
    }

    [Fact]
    public void ChainRisesWithHitsAndKillsAndPaysRoundedChainTimes1000WhenItsWindowRunsOut()
    {
        Stage();
        Text label = Get<Text>("Chain Label");
        Play("send \"Curfew Enforcers\" DealDamage 300");
        Assert.Equal(1f, ChainBehaviour.cB.chain);
        // A chain of exactly 1 leaves the label empty.
        Assert.Equal("", label.text);
        Play(Manager + "SpawnPrefab 0", "put \"Lumiette Ship\" -2 -6", "hold \"Travis Scott\"", "wait 1.6", "release \"Travis Scott\"", "wait 0.5");
        Assert.Equal(1.8f, ChainBehaviour.cB.chain, 4);
        // A chain of 1.8 shows as a rounded 2 in the label.
        Assert.Equal("2<size=5><color=#ffffff>Chain</color></size>", label.text);
        Assert.Equal(1000, Gsm.currentScore);
        Play("wait 3");
        // When the window runs out, 1000 × round(1.8) = 2000 is paid, so the score goes from 1000
        // to 3000 and the label is cleared.
        Assert.Equal(3000, Gsm.currentScore);
        Assert.Equal("+2000 Chain Bonus", Find("Chain Popup(Clone)").GetComponentInChildren<Text>().text);
        Assert.Equal("", label.text);
    }

    [Fact]
    public void DespawnerDeactivatesShotsBulletsAndItemsButLetsOtherHurtObjectsPass()
    {
        Stage();
        Play("send \"Curfew Enforcers\" DealDamage 300", Manager + "SpawnPrefab 2", Fire);
        GameObject[] gone = { Find("PlayerShot(Clone)"), Find("Pow Item(Clone)"), Find("Bullet 0") };
        GameObject hurt = Find("Bullet 1");
        // Bullet 1 is changed to a non-bullet hurt object, so the despawner has to let it pass.
        hurt.GetComponent<HurtToPlayer>().isBullet = false;
        // Each object is placed 11.5 units out past a different edge.
        Play("put PlayerShot(Clone) -3 11.5", "put \"Pow Item(Clone)\" 3 11.5", "put \"Bullet 0\" 11.5 0", "put \"Bullet 1\" 0 -11.5", "wait 0.02");
        Assert.All(gone, g => Assert.False(g.activeSelf));
        Assert.True(hurt.activeSelf);
    }

    [Fact]
    public void NukeDamagesAndFlashesEveryEnemyThenClearsThemAll()
    {
        Stage();
        Play("wait 1.5");
        EnemyBehaviour core = Get<EnemyBehaviour>("Curfew Core");
        Spy spy = Watch();
        Play(Manager + "BulletCancel", "wait 0.02");
        // BulletCancel does 30 damage to the core (300 to 270), pays 5000, flashes it and leaves
        // no EnemyBehaviour alive.
        Assert.Equal(270, core.currentHealth);
        Assert.Equal(5000, Gsm.currentScore);
        Assert.Contains("Curfew Core", spy.flashed);
        Assert.Empty(Object.FindObjectsOfType<EnemyBehaviour>());
        Assert.True(Gsm.bombActive);
    }

    [Fact]
    public void DebugKeysSpawnMooksWithACooldownAndTheBossOnceAndPlayARandomTrack()
    {
        Stage();
        Play("wait 0.1");
        // By 0.1 s the jukebox has swapped the stage's BGM 7 for BGM 1, with its label.
        Assert.Equal("BGM 1", Get<AudioSource>("Jukebox").clip.name);
        Assert.Equal("Night Window", Get<Text>("BGM Label").text);
        Play("press F2", "press F2", "wait 1.3", "press F2", "press F3", "press F3");
        // The second F2 right away and the third 1.3 s later are both ignored, and the second F3
        // spawns no second boss.
        Assert.Equal(1, Count("Mook Spawn Loc", "Paramook"));
        Assert.Equal(1, Count("Boss Spawn Loc", "Boss"));
        Play("wait 0.1", "press F2");
        // 0.1 s later the cooldown is over and F2 spawns a second Paramook.
        Assert.Equal(2, Count("Mook Spawn Loc", "Paramook"));
    }

    [Fact]
    public void SwitchItUpShowsANewRandomPieceOfGroupTwoAndThePairedPieceOfGroupOne()
    {
        Stage();
        string shown = "0";
        for (int i = 0; i < 6; i++)
        {
            Play("send Background SwitchItUp");
            // Ordinal sorting puts the Rooftops name before the Sky name, so on[0] is group two
            // and on[1] is group one.
            string[] on = Find("Background").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).Order().ToArray();
            Assert.Equal(2, on.Length);
            // The Sky shown has the same index as the previous Rooftops; shown starts at "0" for
            // the first one.
            Assert.Equal("Sky " + shown[^1], on[1]);
            Assert.StartsWith("Rooftops ", on[0]);
            shown += on[0][^1];
        }
        Assert.Equal("0010021", shown);
    }

    [Fact]
    public void PortraitEyesTurnThePortraitToFaceTheHeroine()
    {
        Apartment();
        Play("put Lumiette 3 1", "wait 0.02");
        // Heroine placed at (3, 1), and the portrait's up vector turns fully to +x.
        Assert.Equal(1f, Find("Portrait").transform.up.x, 3);
    }

    [Fact]
    public void DebrisFliesOffInARandomDirectionAfterItsDelayOutlivingItsParent()
    {
        Stage();
        Play("send \"Curfew Enforcers\" DealDamage 300", "wait 0.2");
        Transform[] debris = Enumerable.Range(0, 3).Select(i => GameObject.Find("Debris " + i).transform).ToArray();
        // The debris waits at (0, 9) until its delay has passed.
        Assert.All(debris, d => Assert.Equal(new Vector3(0f, 9f, 0f), d.position));
        Object.Destroy(Find("Explosion(Clone)"));
        Play("wait 0.2");
        // Even with the Explosion destroyed, each piece moves 0.672 units in 0.2 s, each one in a
        // different direction.
        Assert.All(debris, d => Assert.Equal(0.672f, Vector3.Distance(d.position, new Vector3(0f, 9f, 0f)), 3));
        Assert.Equal(3, debris.Select(d => d.position).Distinct().Count());
    }

    [Fact]
    public void DroneSwaysDeltaEitherSideOfItsStart()
    {
        EngineHost.LoadScene(0);
        List<Vector3> seen = new List<Vector3>();
        for (int i = 0; i < 160; i++)
        {
            Play("wait 0.02");
            seen.Add(Find("Drone").transform.position);
        }
        // Over 160 frames (3.2 s) x sways between 10.5 and 13.5, that is 1.5 either side of 12,
        // and y stays at 2.
        Assert.Equal(10.5f, seen.Min(p => p.x), 2);
        Assert.Equal(13.5f, seen.Max(p => p.x), 2);
        Assert.All(seen, p => Assert.Equal(2f, p.y));
    }

    [Fact]
    public void TransitionFlashAddsABurstOnEachEnable()
    {
        Apartment();
        GameObject flash = Find("Transition Flash");
        flash.SetActive(true);
        flash.SetActive(false);
        flash.SetActive(true);
        // Enabling the flash twice leaves two Flash Burst children.
        Assert.Equal(2, Count("Transition Flash", "Flash Burst(Clone)"));
    }

    [Fact]
    public void PortraitLogsItsNameWhenTheSceneGoes()
    {
        Apartment();
        Stage();
        // Loading the stage after the Apartment makes the Portrait log its name.
        Assert.Contains("Somebody's watching name: Portrait", log.ToString());
    }

    [Fact]
    public void HudFadesWhileTheShipOverlapsItsZone()
    {
        Stage();
        CanvasGroup hud = Get<CanvasGroup>("Top HUD");
        Play("put \"Lumiette Ship\" 5 8.5", "wait 0.04");
        // With the ship at (5, 8.5) the Top HUD fades to 0.1, and it returns to 1 when the ship
        // moves away.
        Assert.Equal(0.1f, hud.alpha);
        Play("put \"Lumiette Ship\" 5 -6", "wait 0.04");
        Assert.Equal(1f, hud.alpha);
    }

    [Fact]
    public void PauseMenuSelectsItsDefaultButton()
    {
        Stage();
        EventSystem.current.SetSelectedGameObject(null);
        Get<DetectGsm>("Resume").enabled = false;
        Play("press \"UI Start\"", "wait 0.04");
        // Opening the pause menu selects Resume.
        Assert.Equal("Resume", EventSystem.current.currentSelectedGameObject.name);
    }

    [Fact]
    public void CinematicBarsGrowAndShrinkOverTheGivenTime()
    {
        Stage();
        float[] H() => new[] { "topBar", "bottomBar" }.Select(n => ((RectTransform)Find(n).transform).sizeDelta.y).ToArray();
        CinematicBars bars = Get<CinematicBars>("CinematicBars");
        bars.Show(269f, 0.3f);
        Play("wait 0.16");
        // The bars grow in a straight line: 269 × 0.16 / 0.3 = 143.47 at 0.16 s, and after 0.36 s
        // they hold at 269.
        Assert.All(H(), h => Assert.Equal(143.47f, h, 2));
        Play("wait 0.2");
        Assert.All(H(), h => Assert.Equal(269f, h, 2));
        Play("send CinematicBars Hide 0.3", "wait 0.16");
        // Hide shrinks them in a straight line as well: 269 × (1 − 0.16 / 0.3) = 125.53, then 0.
        Assert.All(H(), h => Assert.Equal(125.53f, h, 2));
        Play("wait 0.2");
        Assert.All(H(), h => Assert.Equal(0f, h, 2));
    }

    [Fact]
    public void RadialSliderValuesAreListedAsPercentages()
    {
        Stage();
        Play("show");
        // Each slider logs its name and then its value as a percentage with four decimals.
        Assert.Contains("Radial Slider: Shot\nRadial Slider: 25.0000%\nRadial Slider: Bomb\nRadial Slider: 75.0000%", log.ToString());
    }
}
