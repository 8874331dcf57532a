/*
 * When item raises Activate, slides door toward its start position plus doorOffset and tints the
 * totem's second material. This happens only once.
 */
using UnityEngine;
using matnesis.TeaTime;

public class OpenDoor : MonoBehaviour {
    public Transform door;
    public bool activated;
    public MeshRenderer totem;
    public Color totemColor = Color.white;
    public ItemActivator item;
    public float openDoorDuration;
    public Vector3 doorOffset;

    // Use this for initialization
    void Start () {
        item.Activate += ActivateTotem;
        // Turns doorOffset into the absolute target. A door at (0,1,0) with an offset of (0,3,0)
        // heads to (0,4,0).
        doorOffset += door.localPosition;
    }
	
    void ActivateTotem() {
        if (activated) {
            return;
        }

        activated = true;
        item.active = true;
        this.tt("@OpenTotemDoor")
            .Loop(openDoorDuration, t =>
            {
                door.localPosition = Vector3.Lerp(door.localPosition, doorOffset, t.deltaTime);
                totem.materials[1].color = Color.Lerp(totem.materials[1].color, totemColor, t.t);
            }).Immutable();
    }
}
