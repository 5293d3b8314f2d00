/*
 * Button logic for the pause screen. Every enabled instance marks the session as paused. The one
 * flagged isDefault also pauses the jukebox and takes selection, and only that one can unpause.
 * The other public methods clear the pause flag and pass on to the session manager to retry, wake
 * up or exit.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DetectGsm : MonoBehaviour
{
    public GameObject killParent;
    GameSessionManager gsm;
    Button button;
    [SerializeField]
    private Jukebox jb;
    public bool isDefault;

    private void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
        button = GetComponent<Button>();
    }

    private void OnEnable()
    { 
        if (isDefault)
        {
            jb = GameObject.Find("Jukebox").GetComponent<Jukebox>();
            if ( jb != null )
            {
                jb.aS.Pause();
            }
            InitButtons();
        }
        gsm.isPaused = true;
    }

    private void OnApplicationFocus(bool focus)
    {
        // Runs on both gaining and losing focus, restoring the default selection.
        if ( isDefault )
        {
            button.Select();
        }
    }

    private void InitButtons()
    {
        button.Select();
        // OnSelect is called directly so the selected look shows at once.
        button.OnSelect(null);
    }

    private void InitHighScore()
    {
        HighScoreBehaviour h = GameObject.Find("High Scores Container").GetComponent<HighScoreBehaviour>();
        h.SetPlayerPrefsScores();
    }

    public void RetryGameFromPause()
    {
        gsm.isPaused = false;
        gsm.RetryGame();
    }

    public void WakeUpFromPause()
    {
        gsm.isPaused = false;
        gsm.WakeUp();
    }

	public void ExitGameFromPause()
    {
        gsm.isPaused = false;
        gsm.ExitGame();
    }

    public void UnpauseGame()
    {
        if ( !isDefault )
        {
            return;
        }
        jb = GameObject.Find("Jukebox").GetComponent<Jukebox>();
        if (jb != null)
        {
            jb.aS.Play();
        }
        gsm.isPaused = false;
        // Restores normal time, then destroys killParent and every object tagged Pause so the
        // whole pause menu goes.
        Time.timeScale = 1;
        Debug.Log("Game unpaused.  Kill parent: + " + killParent);
        Destroy(killParent);
        GameObject[] pauses = GameObject.FindGameObjectsWithTag("Pause");
        foreach ( GameObject p in pauses )
        {
            Destroy(p);
        }
    }

}
