/*
 * Shows minimapObj whenever the pet leaves the camera viewport to the side or bottom, or rises
 * above 60% of its height. Hides it otherwise.
 */
using UnityEngine;

public class MascotMinimap : MonoBehaviour {
    public Camera mainCamera;
    public GameObject minimapObj;

    private Vector3 viewportPoint, currPosition;

    private void Update() {
        viewportPoint = mainCamera.WorldToViewportPoint(transform.position);
        if (viewportPoint.x < 0 || viewportPoint.x > 1 ||
            viewportPoint.y < 0 || viewportPoint.y > .6f) {
            minimapObj.SetActive(true);
        }
        else {
            minimapObj.SetActive(false);
        }
    }
}
