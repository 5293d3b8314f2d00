/*
 * Moves objToMove along a Rail's nodes, one segment at a time, inside FixedUpdate. Progress is
 * kept as currentSeg plus a 0–1 transition value. At either end it stops, wraps around, or
 * reverses, depending on isLooping and pingPong. With isGoingToDie set, it either destroys the
 * object and rail after lifeTime, or, when pooled, resets and deactivates them.
 */
using UnityEngine;
using System.Collections;

public class Mover : MonoBehaviour {
	public Rail rail;
	public Transform objToMove;
	private int currentSeg;
	private float transition;
	private bool isCompleted;
	public float speed = 2.69f;
	public bool isRotating;            
	public bool isReversed;
    public bool isLooping;
    public bool pingPong;
    public bool isPooled;
    public bool isGoingToDie = true;
    public float lifeTime = 6.9f;

	public PlayMode mode;

	void Start () {   
        // Start and OnEnable both run Startup, so a first enable can run it twice.
        Startup();
    }

	void OnEnable () {   
        Startup();
    }

    void Startup() {
        // The fallback is needed here already: the removal below uses objToMove.
        if (objToMove == null) objToMove = this.transform;
        if(isGoingToDie) {
            if(isPooled){
                StartCoroutine("DelayedIrenicus");
            } else {
                // Also destroys the rail; rail must be assigned here.
                Destroy(objToMove.gameObject, this.lifeTime);
                Destroy(rail.gameObject, this.lifeTime);
            }
        }
    }

    IEnumerator DelayedIrenicus() {
        yield return new WaitForSeconds(lifeTime);
        // Put back at the rail's start, so the pool's next use rides it again.
        isCompleted = false;
        currentSeg = 0;
        transition = 0;
        rail.gameObject.SetActive(false);
        objToMove.gameObject.SetActive(false);
    }

	public void ToggleMotion () {
		// Disabling the component halts FixedUpdate, which pauses motion.
		enabled = !enabled;
	}

    void FixedUpdate() {
        if (objToMove == null) objToMove = this.transform;
        if (!rail) return;
        if (!isCompleted)
            Play(!isReversed);
    }

    void Play(bool forward = true)
    {
        // The segment's length scales the step, so speed is in world units per second. Example:
        // with a 5-unit segment, speed 2.69 and a 0.02 step, delta is about 0.0108, or roughly 93
        // steps to cross it.
        float dist = (rail.nodes[currentSeg + 1].position - rail.nodes[currentSeg].position).magnitude;
        float delta = Time.deltaTime / dist * speed;

        // When reversed, transition falls toward 0 and the segment index walks back.
        transition += (forward) ? delta : -delta;

        if (transition > 1)
        {
            transition = 0;
            currentSeg++;

            // currentSeg reached the last node, so there is no segment beyond it.
            if (currentSeg == rail.nodes.Length - 1)
            {
                if (isLooping)
                {
                    if (pingPong)
                    {
                        // Ping-pong restarts at the end of the last segment, and the flipped
                        // isReversed then walks it backward.
                        transition = 1;
                        currentSeg = rail.nodes.Length - 2;
                        isReversed = !isReversed;
                    }
                    else
                    {
                        // Plain looping jumps to the first segment with transition 0.
                        currentSeg = 0;
                    }
                } else
                {
                    // Returns before updating the position, leaving the object at its last placed
                    // point.
                    isCompleted = true;
                    return;
                }
            }
        }

        else if (transition < 0)
        {
            transition = 1;
            currentSeg--;

            if (currentSeg == -1)
            {
                if (isLooping)
                {
                    if (pingPong)
                    {
                        transition = 0;
                        currentSeg = 0;
                        isReversed = !isReversed;
                    }
                    else
                    {
                        // Reverse looping jumps to the last segment with transition 1.
                        currentSeg = rail.nodes.Length - 2;
                    }
                   
                }
                else
                {
                    isCompleted = true;
                    return;
                }
            }
        }
        // PositionOnRail and Orientation receive a segment index from 0 to nodes.Length-2.
        objToMove.position = rail.PositionOnRail(currentSeg, transition, mode);
        if (isRotating)
        {
            objToMove.rotation = rail.Orientation(currentSeg, transition);
        }
    }
}
