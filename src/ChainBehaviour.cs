/*
 * Keeps a chain counter whose window is a slider that drains by one unit per second of physics
 * time. ChangeChain adds to the chain and, once the chain is above 1, refills the slider. While
 * the slider is above zero, FixedUpdate shows the chain panel and spawns life pieces at each award
 * threshold. When the slider empties after an active chain, the chain times 1000 goes to the score
 * and everything resets. The static methods go through cB, so Awake has to run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChainBehaviour : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the static methods act on whichever instance woke last.
	/// </summary>
	public static ChainBehaviour cB;
	//Set active canvas group to 0 if chain == 0
	public CanvasGroup cG;
    public float chain;
    public Text chainLabel;
	//This slider represents the window when new chain counts are awarded
    public Slider chainSlider;
	private float chainSliderMax;
    //If chainActive we do 1000 * chain bonus 
    private bool chainActive;
    private GameSessionManager gsm;
    public GameObject popupScore;
    public Transform popupSpawnLoc;
    private Transform awardSpawnLoc;
    public GameObject lifePiece;
    /// <summary>
    /// The chain must go above this to earn a life piece. It steps up by awardIncrement and goes
    /// back to awardIncrement on reset.
    /// </summary>
    private float awardThreshold;
    public float awardIncrement = 200f;
    public int maxChain;
    
    void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
		cB = GetComponent<ChainBehaviour>();
        chain = 0;
        chainActive = false;
        chainLabel.text = string.Empty;
		chainSliderMax = chainSlider.maxValue;
        awardThreshold = awardIncrement;
        awardSpawnLoc = GameObject.Find("Chain Reward Spawn").transform;
    }

    public static void ChangeChain(float value)
    {
		cB.chain += value;
        cB.UpdateCount();
    }

	public static void SetChain(float value)
    {
        // Clears chainActive before FixedUpdate sees the empty slider, so a broken chain pays no
        // bonus.
        if ( value == 0 )
        {
            cB.TurnOffChain();
            cB.chainActive = false;
            GameObject g = Instantiate(cB.popupScore, cB.popupSpawnLoc);
            g.GetComponentInChildren<Text>().text = "Chain broken";
        }
		cB.chainSlider.value = value;
    }

    //This only runs if we get a direct asset on the chain
    void UpdateCount()
    {
        // A chain of 1 or less neither opens the window nor shows the label.
        if ( chain > 1 )
        {
            chainSlider.value = chainSliderMax;
            chainLabel.text = chain.ToString("F0") + "<size=5><color=#ffffff>Chain</color></size>";
        }
    }
    
    void FixedUpdate()
    {
        if ( chainSlider.value > 0 )
        {
            chainActive = true;
            cG.alpha = 1f;
            // One award per step. With an increment of 200, a jump from 150 to 450 awards now
            // (threshold becomes 400) and again next step (threshold becomes 600).
            if ( chain > awardThreshold )
            {
                awardThreshold += awardIncrement;
                SpawnLifePiece();
            }
        }
        else if ( chainActive )
        {
            chainActive = false;
            // Rounds before multiplying, e.g. a chain of 12.4 pays 12000.
            int awardValue = Mathf.RoundToInt(chain) * 1000;
            gsm.ChangeStat("score", awardValue);
            GameObject g = Instantiate(popupScore, popupSpawnLoc);
            g.GetComponentInChildren<Text>().text = "+" + awardValue.ToString() + " Chain Bonus";
            if ( Mathf.RoundToInt(chain) >= maxChain )
            {
                maxChain = Mathf.RoundToInt(chain);
                Debug.Log("Current max chain bonus: " + maxChain*1000);
            }
            TurnOffChain();
        }
        else
        {
            //This is where it goes when it's all to zero
        }
        // Runs after the checks, so an empty slider is acted on in the following step.
        chainSlider.value -= 1 * Time.deltaTime;
    }

    public void SpawnLifePiece()
    {
        //Award a life piece
        GameObject g = Instantiate(lifePiece, awardSpawnLoc);
        // Spawned under the reward anchor to take its position, then detached so it stays put.
        g.transform.SetParent(null);
        StartCoroutine(DelayedIrenicus(g.GetComponent<ItemMovement>()));
        GameObject h = Instantiate(popupScore, popupSpawnLoc);
        h.GetComponentInChildren<Text>().text = "Life Piece awarded";
    }
    
    private IEnumerator DelayedIrenicus(ItemMovement iM)
    {
        yield return new WaitForSeconds(0.69f);
        iM.SetPOC();
    }

    void TurnOffChain()
    {
        cG.alpha = 0f;
        chain = 0;
        awardThreshold = awardIncrement;
        chainLabel.text = string.Empty;
    }

    public void ForceChainEnd()
    {
        // Drops the slider by a large fixed amount, floored at zero. chainActive stays set, so the
        // next FixedUpdate pays the bonus as a normal timeout.
        chainSlider.value -= 69f;
        if ( chainSlider.value < 0 )
        {
            chainSlider.value = 0;
        }
    }
}
