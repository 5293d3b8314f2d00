/*
 * Creates two black letterbox bars stretched across the top and bottom edges of this canvas and
 * animates their shared height. Show and Hide set a target height and a constant rate so the
 * change takes the given time, and Update moves both bars each frame until the target is reached.
 * Show also marks a dialog as active on the session manager and hides the top and bottom canvas
 * groups; Hide undoes both.
 */
using UnityEngine;
using UnityEngine.UI;

public class CinematicBars : MonoBehaviour
{
    private RectTransform topBar;
    private RectTransform bottomBar;
    private float targetSize;
    private float changeSizeAmount;
    public bool isActive;
    public CanvasGroup top;
    public CanvasGroup bottom;
    GameSessionManager gsm;

    private void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }

        //Top Bar
        {
            GameObject barGameObject = new GameObject("topBar", typeof(Image));
            barGameObject.transform.SetParent(transform, false);
            barGameObject.GetComponent<Image>().color = Color.black;
            topBar = barGameObject.GetComponent<RectTransform>();
            topBar.anchorMin = new Vector2(0f, 1f);
            topBar.anchorMax = new Vector2(1f, 1f);
            // Zero sizeDelta with x anchors stretched gives full width and no height, so the bar
            // starts hidden.
            topBar.sizeDelta = new Vector2(0f, 0f);
        }
        
        //Bottom Bar
        {
            GameObject barGameObject = new GameObject("bottomBar", typeof(Image));
            barGameObject.transform.SetParent(transform, false);
            barGameObject.GetComponent<Image>().color = Color.black;
            bottomBar = barGameObject.GetComponent<RectTransform>();
            bottomBar.anchorMin = new Vector2(0f, 0f);
            bottomBar.anchorMax = new Vector2(1f, 0f);
            bottomBar.sizeDelta = new Vector2(0f, 0f);
        }

        // Making each bar the first sibling draws both behind the canvas's other children.
        topBar.SetAsFirstSibling();
        bottomBar.SetAsFirstSibling();
    }

    private void Update()
    {
        if ( isActive )
        {
            Vector2 s = topBar.sizeDelta;
            s.y += changeSizeAmount * Time.deltaTime;
            // The sign of the rate picks the stop test. A zero rate, as when Hide is called with
            // the bars already at 0, stops on the first frame.
            if ( changeSizeAmount > 0 )
            {
                if ( s.y >= targetSize )
                {
                    s.y = targetSize;
                    isActive = false;
                }
            }
            else
            {
                if ( s.y <= targetSize )
                {
                    s.y = targetSize;
                    isActive = false;
                }
            }
            topBar.sizeDelta = s;
            bottomBar.sizeDelta = s;
        }
    }

    public void Show(float targetSize, float time)
    {
        this.targetSize = targetSize;
        // Units per second, e.g. Show(269, 0.3) from 0 moves about 897 per second and is clamped
        // to 269 after about 0.3 s.
        changeSizeAmount = (targetSize - topBar.sizeDelta.y) / time;
        isActive = true;
        gsm.isDialogActive = true;
        top.gameObject.SetActive(false);
        bottom.gameObject.SetActive(false);
    }

    public void Hide(float time)
    {
        targetSize = 0f;
        changeSizeAmount = (0f - topBar.sizeDelta.y) / time;
        isActive = true;
        gsm.isDialogActive = false;
        top.gameObject.SetActive(true);
        bottom.gameObject.SetActive(true);
    }
}
