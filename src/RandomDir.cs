using System.Collections;
using UnityEngine;
using System; 

public class RandomDir : MonoBehaviour
{
    public float delay = 2.42f;
    public float speed = 4.2f;
    public bool orphanedLand = true; //If the current parent is being deleted, and this needs to go.
    private bool timeToMove;

    void OnEnable () {
        // Unparenting lets this piece outlive a parent that is being destroyed.
        if (orphanedLand) transform.parent = null; //detach the child from the parent without destroying the child.
        StartCoroutine("Move");
    }

    IEnumerator Move () {
        yield return new WaitForSeconds(delay);

        Vector3 euler = this.transform.eulerAngles;
        // Only z is randomised, so the object flies off along its local up in a random direction
        // within the 2D plane.
        euler.z = UnityEngine.Random.Range(0f, 360f);
        transform.eulerAngles = euler;
        timeToMove = true;
    }

    void FixedUpdate () {
        if (timeToMove) transform.position += transform.up * UnityEngine.Time.deltaTime * speed;
    }
}
