using UnityEngine;

/// <summary>
/// The saved high-score table: the top tableSize scores in PlayerPrefs ints "HighScore0".. ,
/// highest first.
/// </summary>
public class HighScoreBehaviour : MonoBehaviour
{
    public int tableSize = 5;
    private GameSessionManager gsm;

    void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }

    /// <summary>
    /// Puts the run's score in its place: it takes the first entry it beats, that entry moves one
    /// down and so on; the last one falls off. An unset entry counts as 0; a tie goes below.
    /// </summary>
    public void SetPlayerPrefsScores()
    {
        int score = gsm.RetrieveScore();
        for (int i = 0; i < tableSize; i++)
        {
            string key = "HighScore" + i;
            int saved = PlayerPrefs.GetInt(key);
            if (score > saved)
            {
                PlayerPrefs.SetInt(key, score);
                score = saved;
            }
        }
    }
}
