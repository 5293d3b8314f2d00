/*
 * When the menu player enters, calls ToggleOuter(true) on the StartScreenManager if the player's x
 * is left of this object, and false otherwise.
 */
using UnityEngine;
using Rewired;

public class InNOut : MonoBehaviour
{
    public int playerId;
    public Player player;
    public StartScreenManager ssm;

    void Awake()
    {
        player = ReInput.players.GetPlayer(playerId);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("MenuPlayer"))
        {
            if(other.transform.position.x < transform.position.x)
            {
                ssm.ToggleOuter(true);
            }
            else
            {
                ssm.ToggleOuter(false);
            }
        }
    }
}
