/*
 * Looks up the session manager and this object's text label on wake; nothing in this class writes
 * to the label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DifficultyBehaviour : MonoBehaviour
{
    TextMeshProUGUI difficultyLabel;
    private GameSessionManager gsm;

    void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
        difficultyLabel = GetComponent<TextMeshProUGUI>();
    }

    void Start()
    {

    }
}
