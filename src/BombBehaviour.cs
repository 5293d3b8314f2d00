#region

using UnityEngine;

#endregion

public class BombBehaviour : MonoBehaviour
{
    public GameObject bombFx;
    GameSessionManager gsm;
    Collider2D[] nonAllocHits;

    public LayerMask layerMask;

    /// <summary>
    /// Captured once in Awake, so damage centres on the spawn point even if the bomb moves later,
    /// while the effect uses the current position.
    /// </summary>
    Vector2 source;

    public bool executeOnStart;
    public bool superNuke;
    public int bombDmg = 30;
    /// <summary>
    /// Read only in Awake; colliders beyond this count are skipped, so size it for the most enemies
    /// the radius can hold.
    /// </summary>
    public int nonAllocArraySize = 6;
    public float radius = 1690f;

    void Awake()
    {
        //Grab Game Session Manager
        gsm = GameSessionManager.gameSessionManager;
        if (gsm == null)
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();

        //Initialize non alloc array
        nonAllocHits = new Collider2D[nonAllocArraySize];
        //Grab initial position of bomb
        source = transform.position;
    }

    void Start()
    {
        if (executeOnStart)
            DamageAllEnemies();
    }

    public void DamageAllEnemies()
    {
        //Spawn bomb visual effect
        if (bombFx != null)
        {
            // Shake and vibration only happen when an effect is assigned; the pool key is the
            // prefab's name.
            ObjectPooler.oP.SpawnFromPool(bombFx.name, transform.position, transform.rotation);

            //Shake camera with power, duration and speed
            CameraShake.ShakeCamera(1.24f, 16.69f, 0.42f);
            gsm.VibrateController(0, 0.42f, 0.1f);
        }

        //Store hit amount by overlap circle
        int hitAmount = Physics2D.OverlapCircleNonAlloc(
            source, //Center of circle
            radius,
            nonAllocHits,
            layerMask);

        //Cycle through found enemies
        for (int i = 0; i < hitAmount; i++)
        {
            EnemyBehaviour EB = nonAllocHits[i].GetComponent<EnemyBehaviour>();

            // If there's a valid Enemy Behaviour script, inflict damage
            if (EB != null)
            {
                if (EB.pB != null && EB.pB.testPassed)
                {
                    EB.pB.testPassed = false;
                    EB.pB.SetBonus(0f);
                }
                EB.ChangeHealth(bombDmg);
                // Started by name, so renaming Flash fails only at runtime.
                EB.StartCoroutine("Flash");
                if (EB.bossB != null)
                {
                    EB.bossB.UpdateHPSlider();
                }
            }
        }

        //Nuke if flagged to do so
        if (superNuke)
            gsm.SuperNuke();
    }
}
