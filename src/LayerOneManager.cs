using UnityEngine;
using TMPro;
using Rewired;

/// <summary>
/// Stage manager: plays the intro and music, spawns prefabs, opens the pause menu and clears
/// bullets.
/// </summary>
public class LayerOneManager : MonoBehaviour
{
    public int playerId;
    public Player player;
    GameSessionManager gsm;

    public string layerName = "First Layer";

    public Jukebox jukebox;
    public Animator introAnim;
    public TextMeshProUGUI layerLabel;
    public Transform spawnLoc;
    public GameObject[] prefabs;
    public GameObject pausePrefab;
    bool stagePaused;
    public GameObject nuke;

    void Awake()
    {
        player = ReInput.players.GetPlayer(playerId);

        gsm = GameSessionManager.gameSessionManager;
        if(gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Input is read in Update because GetButtonDown holds only for one frame; the press is kept
        // until FixedUpdate acts on it. None runs while time stands still, so a press then is not
        // kept.
        stagePaused |= player.GetButtonDown("UI Start") && Time.timeScale > 0;
    }

    void FixedUpdate()
    {
        if(stagePaused)
        {
            stagePaused = false;
            // Needs an object named "Canvas" in the scene; a new pause menu is instantiated for
            // each press.
            Transform canvasLoc = GameObject.Find("Canvas").transform;
            Instantiate(pausePrefab,canvasLoc);
        }
    }


    public void SpawnPrefab(int index)
    {
        // index must be within the prefabs array.
        Instantiate(prefabs[index],spawnLoc.position,Quaternion.identity);
    }

    public void PrintDebug(string msg)
    {
        Debug.Log(msg);
    }

    public void PlayIntro()
    {
        introAnim.SetTrigger("playIntro");
    }

    public void BulletCancel()
    {
        Instantiate(nuke,transform.position,transform.rotation);
        gsm.BulletCancel(1690, Vector2.zero,true,false);
    }

    void Start()
    {
        jukebox.PlayBGM(7);
        layerLabel.text = layerName;
    }


}
