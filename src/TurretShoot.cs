/*
 * Aims and fires one player gun from Rewired input each frame. GetInput reads focus, the aim stick
 * and the Travis Scott button; ProcessInput decides whether this gun is live, rotates it within a
 * clamped arc plus random spread, and spawns pooled shots at most once per shotCooldown. While a
 * dialogue is open or the apartment flag is set, the gun reads no input, does not fire and hides
 * its laser.
 */
using System;
using UnityEngine;
using Rewired;

public class TurretShoot : MonoBehaviour
{
    public int playerId;
    public float shotCooldown = 0.1f;

    public float angleClamp = 45;
    public string prefabName = "PlayerShot";

    Player player;
    ObjectPooler objectPooler;

    public Transform muzzle;
    float timeStamp;

    public bool isMainShot = false;

    Vector3 aimVector;
    bool focus;
    float originalAngleClamp;
    float keyboardAngleClamp;

    public float spreadRange;
    public bool isFamiliar;

    public SpriteRenderer laser;
    bool isAnalogShotUp;
    bool isTravisScott;
    public bool isBomb;

    GameSessionManager gsm;
    public AudioSource aS;
    public float sfxCooldown = 0.1f;
    float sfxTimeStamp;

    void Awake()
    {
        gsm = GameSessionManager.gameSessionManager;
        if(gsm==null)
        {
            gsm = GameObject.FindWithTag("GameSessionManager").GetComponent<GameSessionManager>();
        }
        player = ReInput.players.GetPlayer(playerId);
        originalAngleClamp = angleClamp;
        // Holding the Travis Scott button uses this halved arc, for example 45 becomes 22.5
        // degrees either side.
        keyboardAngleClamp  = originalAngleClamp /2;
    }

    // Start is called before the first frame update
    void Start()
    {
        objectPooler = ObjectPooler.oP;
        if(muzzle == null)
        {
            muzzle = transform;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(gsm.isDialogActive||gsm.apartment)
        {
            if(laser !=null)
            {
                laser.enabled = false;
            }
            return;
        }


        GetInput();
        ProcessInput();
    }

    void GetInput()
    {
        if(isBomb)
        {
            // A bomb ignores aiming and fires only while the Travis Scott button is held.
            focus = false;
            aimVector.x = 0;
            aimVector.y = 0;
            isTravisScott = player.GetButton("Travis Scott");
            return;
        }
        focus = player.GetButton("Focus");
        aimVector.x = player.GetAxis("Aim Horizontal");
        aimVector.y = player.GetAxis("Aim Vertical");
        isAnalogShotUp = player.GetButton("Travis Scott");
        isTravisScott = player.GetButton("Travis Scott");
    }

    void ProcessInput()
    {
        // Non-familiar guns split by focus: a main shot fires only when unfocused, and any other
        // gun only when focused. Familiars fire either way.
        if(!isFamiliar && focus && isMainShot)
        {
            return;
        }
        if(!isFamiliar && !focus && !isMainShot)
        {
            return;
        }

        if(isAnalogShotUp)
        {
            angleClamp = keyboardAngleClamp;
        }
        else if(!isAnalogShotUp)
        {
            angleClamp = originalAngleClamp;
        }

        if(aimVector.sqrMagnitude > 0 || isTravisScott)
        {
            // Atan2(-x, y) gives 0 for straight up, with turns to the left positive: aim (1,0)
            // gives -90, which a 45 clamp turns into -45.
            float angle = Mathf.Rad2Deg * Mathf.Atan2(-aimVector.x,aimVector.y);
            angle = Mathf.Clamp(angle,-angleClamp,angleClamp);
            // The spread is added after clamping, so the final angle can pass the clamp by up to
            // spreadRange.
            float randAngle = UnityEngine.Random.Range(-spreadRange,spreadRange);
            if(!isTravisScott)
            {
                transform.rotation = Quaternion.Euler(new Vector3(0,0,angle + randAngle));
            }
            else
            {
                transform.rotation = Quaternion.Euler(Vector3.zero);
            }
            

            if(timeStamp <= Time.time)
            {
                timeStamp = Time.time + shotCooldown;
                // Sound has its own cooldown, so rapid shots do not restart the clip each time.
                if(aS!=null && sfxTimeStamp <= Time.time)
                {
                    sfxTimeStamp = Time.time + sfxCooldown;
                    aS.Play();
                }
                GameObject shot = objectPooler.SpawnFromPool(prefabName,muzzle.position,muzzle.rotation);
                if(!isMainShot)
                {
                    // Shots from secondary guns are parented to the turret and move with it.
                    shot.transform.SetParent(transform);
                }
            }
        }

        if(laser!=null)
        {
            if(aimVector.sqrMagnitude>0 || isTravisScott)
            {
                laser.enabled = true;
            }
            else
            {
                laser.enabled = false;
            }
        }

    }
}
