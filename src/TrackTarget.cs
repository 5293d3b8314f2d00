/*
 * Each physics step, rotates tracker so its right side points at target.
 */
using UnityEngine;

public class TrackTarget : MonoBehaviour {
	public Transform target;
	public Transform tracker;
	public float zMod;

	void Awake () {
        Startup();
    }
	
	void OnEnable () {
        Startup();
    }

    void Startup () {
        // Defaults to the scene object named Lumiette; tracker defaults to this object's parent.
        if (target == null) target = GameObject.Find("Lumiette").transform;
     
        if (tracker == null)  tracker = this.transform.parent;
    }

	void FixedUpdate() {
        if (target != null) {
            Vector2 direction = target.position - tracker.position;
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

            // zMod shifts the angle. Example: a target straight above gives 90, and zMod 90 yields
            // rotation 0.
            tracker.rotation = Quaternion.AngleAxis(angle - zMod, Vector3.forward);
        }
	}
}
