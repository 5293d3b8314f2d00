using UnityEngine;

/*

Used for switching the background between its groups of pieces

*/

public class BGScroller : MonoBehaviour
{
    public GameObject[] groupOne;
    public GameObject[] groupTwo;
    private int groupOneIndex;
    private int groupTwoIndex;
    private int rng;
    private int rngResult;

    void Awake () {
        // Caches groupTwo's length once, as the exclusive upper bound for Random.Range.
        rng = groupTwo.Length;
    }

    public void SwitchItUp () { 
        groupOne[groupOneIndex].SetActive(false);
        // groupOne is indexed with groupTwoIndex, so groupOne needs at least as many entries as
        // groupTwo.
        groupOne[groupTwoIndex].SetActive(true);
        groupOneIndex = groupTwoIndex;

        groupTwo[groupTwoIndex].SetActive(false); //firstime defaults 0 to front
        rngResult = UnityEngine.Random.Range(0, rng);

        groupTwoIndex = rngResult;  //After the first time, they get a new random index
        groupTwo[groupTwoIndex].SetActive(true);
    }
}
