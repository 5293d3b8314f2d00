using UnityEngine;

/// <summary>
/// The familiar: follows the ship, and gives the shot power level from the session's pow.
/// </summary>
public class FamiliarFollow : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    public float followSpeed = 6.9f;
    private GameSessionManager gsm;

    /// <summary>
    /// 1 plus one for each full 1,000,000 pow: 0..999999 is 1, the maximum 6999999 is 7. Read
    /// from the session each time, so it is never behind.
    /// </summary>
    public int shotPowLvl
    {
        get
        {
            if (gsm == null)
            {
                gsm = GameSessionManager.gameSessionManager;
            }
            return gsm.RetrievePow() / 1000000 + 1;
        }
    }

    void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }

    void FixedUpdate()
    {
        if (target == null)
        {
            return;
        }
        // Closes followSpeed × deltaTime of the gap to target + offset each step.
        transform.position = Vector3.Lerp(transform.position, target.position + offset, followSpeed * Time.deltaTime);
    }

    /// <summary>
    /// The pow within the current level (the slider runs 0..999999).
    /// </summary>
    public int CalcSliderAmt(int pow)
    {
        return pow % 1000000;
    }
}
