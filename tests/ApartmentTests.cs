/*
 * Plays scene 0, the apartment, through scripted input lines and checks the objects, UI text and
 * saved preferences that result. Each fact gets a freshly reset engine from GameTest. It loads
 * scene 0 either directly or through Apartment(), which gets past the title, then alternates Play
 * lines ("wait", "press", "put", "send", "axis") with assertions at set moments. Many wait values
 * bracket a delay in the game scripts, so changing such a delay shifts the times these tests
 * expect.
 */
using System;
using System.IO;
using System.Linq;
using Cinemachine;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ApartmentTests : GameTest
{
    /// <summary>
    /// Height of the top cinematic bar as the assertions use it: 0 when the bars are hidden, 169
    /// during dialogue and 269 once the stage transition starts.
    /// </summary>
    static float Bars => Get<RectTransform>("topBar").sizeDelta.y;

    /// <summary>
    /// activeInHierarchy is false under an inactive parent as well; the computer test reads
    /// activeSelf where it needs the object's own flag.
    /// </summary>
    static bool Active(string name) => Find(name).activeInHierarchy;

    static string Bgm => Get<Text>("BGM Label").text;

    [Fact]
    public void AButtonAfterTheTitleWaitPlaysTheIntroIntoTheRoom()
    {
        // After 1.38 s and an Accept press the logo is still up and the hammock camera is still at
        // priority 0; the assertions tie the switch to priority 10 to the later Cancel press.
        EngineHost.LoadScene(0);
        Play("wait 1.38", "press Accept", "wait 0.1");
        CinemachineVirtualCamera hammockCam = Get<CinemachineVirtualCamera>("CM Hammock");
        Assert.Equal(0, hammockCam.Priority);
        Assert.True(Active("Logo"));
        Play("press Cancel", "wait 0.02");
        Assert.Equal(10, hammockCam.Priority);
        Assert.False(Active("Logo"));
        // The heroine is still hidden 2.52 s after Cancel and shown by 3.22 s, so she appears
        // inside that window.
        Play("wait 2.5");
        Assert.False(Active("Outer"));
        Assert.False(Active("Lumiette"));
        Play("wait 0.7");
        Assert.True(Active("Lumiette"));
        Assert.Equal("Hammock Lullaby", Bgm);
        Assert.Equal("BGM 0", Get<AudioSource>("Jukebox").clip.name);
        Assert.Equal("How To Play", Text("Layer Label"));
        Assert.False(Active("Umbrella"));
    }

    [Fact]
    public void AMoveWakesHerAndAcceptAtThePromptPutsHerBackToSleep()
    {
        Apartment();
        SpriteRenderer hammock = Get<SpriteRenderer>("Hammock");
        ParticleSystem particles = Get<ParticleSystem>("Hammock Particles");
        // A 0.04 s tap on the horizontal axis is enough to wake her.
        Play("axis \"Move Horizontal\" 1", "wait 0.04", "axis \"Move Horizontal\" 0");
        Assert.Equal("Lumiette Awake", hammock.sprite.name);
        Assert.False(particles.enableEmission);
        Assert.False(Active("Clock Label"));
        Assert.False(Active("Sleep Prompt"));
        // The sleep prompt shows within 0.88 s of waking; Accept then restores the asleep sprite,
        // restarts the particles and freezes her body.
        Play("wait 0.88");
        Assert.True(Active("Sleep Prompt"));
        Play("press Accept", "wait 0.04");
        Assert.Equal("Lumiette Asleep", hammock.sprite.name);
        Assert.True(particles.enableEmission);
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, Get<Rigidbody2D>("Lumiette").constraints);
        Assert.True(Active("Clock Label"));
    }

    [Fact]
    public void TheClockShowsLocalTimeAndItSnowsFromNovemberToJanuary()
    {
        EngineHost.LoadScene(0);
        Play("wait 0.1");
        string time = Text("Clock Label");
        // Reading the label back as a TimeSpan and subtracting it from the current time gives 0 to
        // 2 s, so the label may trail the clock but never run ahead of it.
        Assert.Matches(@"^\d\d:\d\d:\d\d$", time);
        Assert.InRange((DateTime.Now.TimeOfDay - TimeSpan.Parse(time)).TotalSeconds, 0, 2);
        // Snow emits at 169 in November, December and January; in any other month the rate must
        // differ from 169.
        bool winter = new[] { 11, 12, 1 }.Contains(DateTime.Now.Month);
        Assert.Equal(winter, Get<ParticleSystem>("Snow").emissionRate == 169f);
    }

    [Fact]
    public void CancelAtTheTelescopeLoadsTheStageAfterItsDelay()
    {
        Apartment();
        // x = 7 is the telescope.
        Play("put Lumiette 7 -2", "wait 0.04");
        Assert.True(Active("Start Prompt"));
        // 0.32 s after Cancel the flash is on, the bars are at 269 and the loading splash is
        // waiting.
        Play("press Cancel", "wait 0.32");
        Assert.True(Active("Transition Flash"));
        Assert.Equal(269f, Bars);
        Assert.True(Get<Animator>("Loading Splash").GetBool("NowWaiting"));
        // The scene is still 0 at 4.18 s after Cancel (0.32 + 3.86) and is 1 at 4.24 s, so the
        // load happens inside those 0.06 s.
        Play("wait 3.86");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Play("wait 0.06");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void TheJukeboxPlaysUnlockedTracksOncePer8Point8Seconds()
    {
        // Set before the scene loads so the jukebox can already see track 5 as unlocked.
        PlayerPrefs.SetInt("Track5Unlocked", 1);
        Apartment();
        // x = -1 is the jukebox; the first press plays track 5.
        Play("put Lumiette -1 -2", "wait 0.04", "press \"UI Accept\"", "wait 0.04");
        Assert.Equal("Umbrella Rain", Bgm);
        Assert.Equal("BGM 5", Get<AudioSource>("Jukebox").clip.name);
        // The second press comes 8.64 s after the first (0.04 + 8.6) and changes nothing; the
        // third comes at 8.88 s (plus 0.04 + 0.2) and changes the track, so the cooldown ends
        // between those two times.
        Play("wait 8.6", "press \"UI Accept\"", "wait 0.04");
        Assert.Equal("Umbrella Rain", Bgm);
        Play("wait 0.2", "press \"UI Accept\"", "wait 0.04");
        Assert.Equal("Hammock Lullaby", Bgm);
    }

    [Fact]
    public void TheComputerOpensItsSettingsAndClosesThemWhenLeft()
    {
        Apartment();
        // x = 4.5 is the computer.
        Play("put Lumiette 4.5 -2", "wait 0.04", "press \"UI Accept\"", "wait 0.04");
        Assert.True(Active("Computer Canvas"));
        Assert.Equal("0CR", Text("Credit Balance"));
        Play("send Computer SetGraphics");
        Assert.Equal("Graphics Quality (1/5)", Text("Graphics Quality"));
        // Starting from 1/5, four more sends step the label through 2, 3 and 4 to 5/5, and a sixth
        // send wraps it back to 1/5.
        Play("send Computer SetGraphics", "send Computer SetGraphics", "send Computer SetGraphics", "send Computer SetGraphics");
        Assert.Equal("Graphics Quality (5/5)", Text("Graphics Quality"));
        Play("send Computer SetGraphics");
        Assert.Equal("Graphics Quality (1/5)", Text("Graphics Quality"));
        // The chosen level is both saved under UnityGraphicsQuality and applied to
        // QualitySettings.
        Assert.Equal(1, PlayerPrefs.GetInt("UnityGraphicsQuality"));
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Play("send Computer ToggleFullscreen", "send Computer ToggleUI \"Settings UI\"");
        Assert.False(Screen.fullScreen);
        Assert.True(Active("Settings UI"));
        // Walking to x = 0 leaves the computer; the Settings UI opened above must have its own
        // flag cleared, not just be hidden by an inactive parent.
        Play("put Lumiette 0 -2", "wait 0.04");
        Assert.False(Find("Settings UI").activeSelf);
        Assert.False(Active("Computer Canvas"));
        Assert.False(Active("Computer Prompt"));
        Assert.False(Active("Monitor"));
        // ResetData removes the saved quality key and asks the engine to quit.
        Play("send Computer ResetData");
        Assert.False(PlayerPrefs.HasKey("UnityGraphicsQuality"));
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void TheComputerShowsTheSavedGraphicsQualityAfterARestartUntilResetData()
    {
        // The second run must show the level saved by the first. This relies on PlayerPrefs
        // surviving EngineHost.Reset. The third run shows 0/5 because the second run deleted the
        // key after reading the label.
        string set = StartAgain("send Computer SetGraphics");
        Assert.Equal(set, StartAgain("send Computer ResetData"));
        Assert.Equal("Graphics Quality (0/5)", StartAgain());
    }

    // The game started afresh, as the example starts it, on these lines; then the computer's label.
    string StartAgain(params string[] lines)
    {
        // Program.Main takes its input from standard input, so the lines are swapped in first, led
        // by "wait 0.1" so the scene starts before any command.
        EngineHost.Reset();
        Console.SetIn(new StringReader(string.Join("\n", lines.Prepend("wait 0.1"))));
        Program.Main();
        return Text("Graphics Quality");
    }

    [Fact]
    public void TheComputerShowsTheCreditsAStageClearSaved()
    {
        // The balance is stored as a string, and the label appends "CR" to it.
        PlayerPrefs.SetString("CreditBalance", "1000000");
        Apartment();
        Assert.Equal("1000000CR", Text("Credit Balance"));
    }

    [Fact]
    public void TheRoomEdgeShowsTheOuterAreaFromTheLeftAndHidesItFromTheRight()
    {
        Apartment();
        // Walking right across the room edge shows the outer area; walking back left across it
        // hides the area again.
        WalkLumiette(8f, 11f);
        Assert.True(Active("Outer"));
        WalkLumiette(11f, 8f);
        Assert.False(Active("Outer"));
    }

    // In steps of 0.2, one each 0.1 s.
    void WalkLumiette(float from, float to)
    {
        // From 8 to 11 the step is 0.2 and (11 - 8) / 0.2 = 15, so i runs 0 to 15: sixteen puts
        // over 1.6 s that end exactly on 11. Walking back uses step -0.2 and also gives 15.
        // Rounding absorbs float error such as 14.9999.
        float step = Math.Sign(to - from) * 0.2f;
        for (int i = 0; i <= Math.Round((to - from) / step); i++)
        {
            // Invariant formatting keeps "8.2" from becoming "8,2" under cultures that use a
            // decimal comma.
            Play(FormattableString.Invariant($"put Lumiette {from + step * i} -2"), "wait 0.1");
        }
    }

    [Fact]
    public void TagInPutsTheShipAboveHerAndEndsTheApartment()
    {
        Apartment();
        Play("put Lumiette 1 -2", "send \"Start Screen Manager\" TagInLumiette");
        // At x = 1 the ship and the familiar both appear at (1, 0.42, 0), above her.
        Assert.True(Find("Lumiette Ship").transform.position == new Vector3(1f, 0.42f, 0f));
        Assert.True(Find("Familiar").transform.position == new Vector3(1f, 0.42f, 0f));
        Assert.True(Active("Lumiette Ship"));
        Assert.False(Active("Lumiette"));
        Assert.False(Gsm.apartment);
        // One more frame with no assertion, so that an exception thrown after tagging in reaches
        // the log that Dispose checks.
        Play("wait 0.1");
    }

    [Fact]
    public void TheWardrobeOpensDialogue13UntilSheWalksAway()
    {
        Apartment();
        // Two visits in a row show that the dialogue opens again after walking away closed it.
        // Walking to x = -4 removes the box and lowers the bars to 0.
        for (int visit = 0; visit < 2; visit++)
        {
            Play("put Lumiette 2 -2", "wait 0.04", "press \"UI Accept\"", "wait 0.34");
            Assert.Equal("Lumiette", Text("Speaker"));
            Assert.Equal("Nothing new to wear today.", Text("Message"));
            Assert.Equal(169f, Bars);
            Assert.True(Gsm.isDialogActive);
            Play("put Lumiette -4 -2", "wait 0.34");
            Assert.Null(Find("Dialogue Box(Clone)"));
            Assert.Equal(0f, Bars);
        }
        // Closed some other way before she walks away
        Play("put Lumiette 2 -2", "wait 0.04", "press \"UI Accept\"", "wait 0.34", "send CinematicBars Hide 0.3", "put Lumiette -4 -2", "wait 0.34");
        // Even after the bars were hidden directly before she walked away, the next visit must
        // still open the dialogue.
        Play("put Lumiette 2 -2", "wait 0.04", "press \"UI Accept\"", "wait 0.34");
        Assert.True(Gsm.isDialogActive);
    }

    [Fact]
    public void TheComputerTipsVaryAndVibrationTogglesIntoTheStage()
    {
        Apartment();
        string[] tips = { "Tip: Hold Focus", "Tip: Hit enemies", "Tip: Bullets" };
        string last = null;
        // Six tips, each starting with one of the three prefixes and never the same text twice in
        // a row.
        for (int i = 0; i < 6; i++)
        {
            Play("send Computer SpawnRandomTip", "wait 0.02");
            string tip = Text("Message");
            Assert.Contains(tips, t => tip.StartsWith(t));
            Assert.NotEqual(last, tip);
            last = tip;
        }
        Player player = ReInput.players.GetPlayer(0);
        // The toggles go Off (level 0), On (0.24), then Off again. The third, Off state must carry
        // into the stage scene as vibratingAllowed false.
        Play("send Computer ToggleVibration");
        Assert.Equal("Toggle Vibration (Off)", Text("Vibration Toggle"));
        Assert.Equal(0f, player.vibrationLevel);
        Play("send Computer ToggleVibration");
        Assert.Equal("Toggle Vibration (On)", Text("Vibration Toggle"));
        Assert.Equal(0.24f, player.vibrationLevel);
        Play("send Computer ToggleVibration");
        Stage();
        Assert.False(Gsm.vibratingAllowed);
    }

    [Fact]
    public void PauseInTheApartmentHoldsTimeAndMusicAndItsButtonsWork()
    {
        Apartment();
        AudioSource music = Get<AudioSource>("Jukebox");
        // While paused, Time.time must not move across a 0.5 s wait, and the music is paused
        // rather than stopped.
        Play("press \"UI Start\"", "wait 0.04");
        Assert.NotNull(Find("Pause Menu(Clone)"));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(music.isPaused);
        float now = Time.time;
        Play("wait 0.5");
        Assert.Equal(now, Time.time);
        // The toggle is sent before Resume; after both, time runs at 1 and the music plays again.
        Play("send \"Start Screen Manager\" TogglePauseApartment", "send Resume UnpauseGame", "wait 0.04");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(music.isPlaying);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Pause"));
        // Waking from pause returns to the title with the logo, still in the apartment.
        Play("press \"UI Start\"", "wait 0.04", "send \"Wake Up\" WakeUpFromPause", "wait 0.04");
        Assert.True(Active("Logo"));
        Assert.True(Gsm.apartment);
        // Gets past the title again, then quits from the pause menu.
        Play("wait 1.5", "press Accept", "wait 3.3", "press \"UI Start\"", "wait 0.04", "send \"Exit Game\" ExitGameFromPause");
        Assert.True(EngineHost.QuitRequested);
    }
}
