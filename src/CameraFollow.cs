/*
 * Moves the camera after target on the horizontal plane and keeps the camera's own height. The
 * update and fixedUpdate flags choose which loop moves it, and both can be enabled.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
    public Transform target;
    public bool update, fixedUpdate;
    private Vector3 currPosition, initialOffset;
    // Use this for initialization
    void Start () {
        initialOffset = target.position - transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		if (update) {
            currPosition = target.position - initialOffset;
            // Height stays fixed. With offset (0,-5,8) and target at (12,1,0), the camera goes to
            // (12, its current y, -8).
            currPosition.y = transform.position.y;
            transform.position = currPosition;
        }
    }

    private void FixedUpdate() {
        if (fixedUpdate) {
            currPosition = target.position - initialOffset;
            currPosition.y = transform.position.y;
            transform.position = currPosition;
        }
    }
}
