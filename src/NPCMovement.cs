using UnityEngine;

public class NPCMovement : MonoBehaviour
{
    Vector2 startPos;
    public float delta = 1.5f;  // Amount to move left and right from the start point
    public float speed = 2.0f; // Speed of the movement

    // Use this for initialization
    void Start()
    {
        // The start point is read once. The sway is always centred on this point.
        startPos = transform.position;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        Vector2 v = startPos;
        // x swings delta either side of the start point. The period is 2π/speed, about 3.14 s at
        // speed 2.
        v.x += delta * Mathf.Sin(Time.time * speed);
        transform.position = v;
    }
}
