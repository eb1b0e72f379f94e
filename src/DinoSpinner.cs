/*
 * Turns the object one degree per frame about world up, so speed depends on frame rate.
 */
using UnityEngine;

public class DinoSpinner : MonoBehaviour {
    void Update() {
        this.transform.RotateAround(this.transform.position, Vector3.up, 1);
    }
}
