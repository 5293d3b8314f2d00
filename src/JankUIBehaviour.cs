/*
 * Fills the HUD score, lives and power labels a moment after the scene starts. It then hands each
 * label to the session manager, which keeps them for later updates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class JankUIBehaviour : MonoBehaviour
{
    public FamiliarFollow ff;
    public TextMeshProUGUI uiScore;
    public TextMeshProUGUI uiLives;
    public TextMeshProUGUI uiPowLabel;
    public Slider uiPowSlider;
    private GameSessionManager gsm;

    private void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }

    private void Start()
    {
        // Started by name, so renaming the coroutine stops it running with no compile error.
        StartCoroutine("JonIrenicus");
    }

    private IEnumerator JonIrenicus()
    {
        //It seems like these labels aren't ready by the time we get here, so do a delay.
        yield return new WaitForSeconds(0.02f);
        //Score
        int uiScoreToPrint = gsm.RetrieveScore();
        // Pads to 18 digits, e.g. 1234 shows as fourteen zeros then 1234.
        uiScore.text = uiScoreToPrint.ToString("000000000000000000");
        gsm.uiScore = uiScore;
        //Set lives
        int uiLivesToPrint = gsm.currentLives;
        int uiLifePiecesToPrint = gsm.RetrieveLifePieces();
        int uiLifePieceMax = gsm.defaultLifePieceMax;
        // Shows one less than currentLives, e.g. 3 lives read "Lives x2", then pieces over the
        // maximum.
        uiLives.text = "<size=24>Lives x</size><b>" + (uiLivesToPrint - 1) + "</b>" + " <size=19>(" + uiLifePiecesToPrint + "/" + uiLifePieceMax + ")</size>";
        gsm.uiLives = uiLives;
        //Set Pow
        int uiPowLabelToPrint = ff.shotPowLvl;
        uiPowLabel.text = "<size=24>Lv </size><b>" + (uiPowLabelToPrint - 1) + "</b>";
        gsm.uiPowLabel = uiPowLabel;
        int uiSliderAmtToPrint = ff.CalcSliderAmt(gsm.RetrievePow());

        // A stored power of 100 or less leaves the slider empty whatever CalcSliderAmt returns.
        if ( gsm.RetrievePow() <= 100 )
        {
            uiSliderAmtToPrint = 0;
        }

        uiPowSlider.value = uiSliderAmtToPrint;
        gsm.uiPowSlider = uiPowSlider;
    }
}
