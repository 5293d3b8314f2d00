using UnityEngine;

/// <summary>
/// A drop (tag "Item"). Listed in gsm.spawnedItems while out; drifts down until SetPOC draws it
/// to the ship; touching the ship collects it into its stat.
/// </summary>
public class ItemMovement : MonoBehaviour
{
    /// <summary>
    /// "score", "pow" or "lifePiece", given to gsm.ChangeStat with amount.
    /// </summary>
    public string stat = "score";
    public int amount = 100;
    public float fallSpeed = 1.42f;
    public float pocSpeed = 16.9f;
    public bool isPooled = true;
    private bool isPOC;
    private Transform player;
    private GameSessionManager gsm;

    void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
    }

    void OnEnable()
    {
        // A pooled item starts fresh each time: drifting, not homing.
        isPOC = false;
        gsm.spawnedItems.Add(this);
    }

    void OnDisable()
    {
        gsm.spawnedItems.Remove(this);
    }

    /// <summary>
    /// Point of collection: the item flies to the ship.
    /// </summary>
    public void SetPOC()
    {
        GameObject p = GameObject.FindWithTag("Player");
        if (p != null)
        {
            player = p.transform;
            isPOC = true;
        }
    }

    void FixedUpdate()
    {
        if (isPOC && player != null)
        {
            // pocSpeed units a second straight at the ship, landing on it rather than overshooting.
            Vector3 gap = player.position - transform.position;
            float step = pocSpeed * Time.deltaTime;
            float dist = gap.magnitude;
            transform.position = dist <= step ? player.position : transform.position + gap * (step / dist);
        }
        else
        {
            transform.position += new Vector3(0f, -fallSpeed * Time.deltaTime, 0f);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            gsm.ChangeStat(stat, amount);
            if (isPooled)
            {
                gameObject.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
