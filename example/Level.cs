/*
 * Hooked to the scene-loaded event, OnSceneLoaded lays out each scene from boxes and wires the
 * scripts to one another by direct references. Every load makes a fade screen. The splash scene
 * gets only an InitScene that moves on to Nivel1. Any other scene gets ground, player, follow
 * camera, a pet with a minimap marker, checkpoint and death triggers, an activator with a door, a
 * camouflage zone and a patrolling guard. The main pieces are kept in static fields, which
 * Program.Print reads after each run of frames.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds a scene in code when it is loaded, and sets what a scene would set in the inspector. Every
/// level is the same: the player starts at the origin on a ground whose top is at height 0.
/// </summary>
public static class Level {
    /// <summary>
    /// These fields are replaced on each load of a level; the splash assigns only fade. Components
    /// left from an unloaded scene count as false, so Print shows them as -.
    /// </summary>
    public static FadeScreen fade;
    public static PlayerActor player;
    public static MascotMovement pet;
    public static GameObject marker;
    public static CameraFollow cameraFollow;
    public static OpenDoor door;
    public static BasicEnemy enemy;

    public static void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        fade = new GameObject("FadeScreen").AddComponent<FadeScreen>();
        fade.tex = new Texture();
        if (scene.name == "Splash") {
            new GameObject("InitScene").AddComponent<InitScene>().sceneName = "Nivel1";
            return;
        }
        // Box stands on its pivot, so this collider spans y -1 to 0, which puts its top at 0.
        GameObject ground = Box("Ground", new Vector3(0, -1, 0), new Vector3(100, 1, 100), false);
        ground.layer = LayerMask.NameToLayer("Ground");
        // A one-bit mask of the ground's layer; layer 8 would give 256.
        int groundMask = 1 << ground.layer;

        GameObject body = Box("Player", new Vector3(0, 0, 0), new Vector3(1, 1, 1), false);
        body.layer = LayerMask.NameToLayer("Player");
        PlayerInput input = body.AddComponent<PlayerInput>();
        input.canJump = true;
        body.AddComponent<Rigidbody>();
        player = body.AddComponent<PlayerActor>();
        player.walkSpeed = 4;
        player.runSpeed = 8;
        player.whatIsGround = groundMask;
        player.anim = body.AddComponent<Animator>();

        GameObject camera = new GameObject("Camera");
        camera.transform.position = new Vector3(0, 10, -10);
        // Looking 45° down from 10 up and 10 back, the view line reaches y 0 at z 0 after about
        // 14.14 units, so the player's start is in the centre of the view.
        camera.transform.eulerAngles = new Vector3(45, 0, 0);
        cameraFollow = camera.AddComponent<CameraFollow>();
        cameraFollow.target = body.transform;
        cameraFollow.update = true;

        GameObject mascot = Box("Pet", new Vector3(-2, 0, 0), new Vector3(.6f, .6f, .6f), false);
        mascot.layer = LayerMask.NameToLayer("Mascot");
        mascot.AddComponent<Rigidbody>();
        pet = mascot.AddComponent<MascotMovement>();
        pet.input = input;
        pet.target = body.transform;
        pet.agent = mascot.AddComponent<NavMeshAgent>();
        pet.render = mascot.AddComponent<MeshRenderer>();
        pet.jumpWithMain = true;
        pet.whatIsGround = groundMask;
        MascotMinimap minimap = mascot.AddComponent<MascotMinimap>();
        minimap.mainCamera = camera.AddComponent<Camera>();
        // The marker goes both to the minimap and to Level.marker, which Print reports.
        minimap.minimapObj = marker = new GameObject("Marker");

        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.player = body.transform;
        manager.pet = mascot.transform;
        // At 1 wide and x 8, this trigger spans x 7.5 to 8.5, z -3 to 3 and y 0 to 3. It lies
        // between the start and the Death trigger at x 16.
        GameCheckpoints checkpoint = Box("Checkpoint", new Vector3(8, 0, 0), new Vector3(1, 3, 6), true).AddComponent<GameCheckpoints>();
        checkpoint.manager = manager;
        checkpoint.particles = new GameObject("Particles");
        checkpoint.particles.SetActive(false);
        manager.checkpoints = checkpoint;
        Box("Death", new Vector3(16, 0, 0), new Vector3(1, 3, 6), true).tag = "Death";

        GameObject activator = Box("Activator", new Vector3(-6, 0, 0), new Vector3(2, 3, 6), true);
        activator.tag = "Activator";
        GameObject totem = new GameObject("Totem");
        totem.transform.position = new Vector3(-6, 0, 4);
        door = totem.AddComponent<OpenDoor>();
        door.item = activator.AddComponent<ItemActivator>();
        door.door = Box("Door", new Vector3(-10, 0, 0), new Vector3(1, 3, 6), false).transform;
        door.totem = totem.AddComponent<MeshRenderer>();
        // Two materials, so materials[1] exists; Print shows it as the totem colour.
        door.totem.materials = new[] { new Material(), new Material() };
        door.openDoorDuration = 3;
        door.doorOffset = new Vector3(0, 4, 0);
        door.totemColor = new Color(0, 1, 0, 1);
        Box("Exit", new Vector3(-14, 0, 0), new Vector3(1, 3, 6), true);

        Box("Camouflage", new Vector3(0, 0, 8), new Vector3(6, 3, 6), true).tag = "Camouflage";

        GameObject guard = new GameObject("Enemy");
        guard.transform.position = new Vector3(0, 0, -14);
        enemy = guard.AddComponent<BasicEnemy>();
        enemy.agent = guard.AddComponent<NavMeshAgent>();
        enemy.waypoints = new[] { Point(-4, -14), Point(4, -14), Point(0, -18) };
        // Shift binds tighter than |, so this is the player's bit or the pet's; layers 9 and 10
        // would give 1536.
        enemy.radiusAllowedLayers = 1 << body.layer | 1 << mascot.layer;
    }

    /// <summary>
    /// A box collider standing on its pivot.
    /// </summary>
    private static GameObject Box(string name, Vector3 position, Vector3 size, bool isTrigger) {
        GameObject box = new GameObject(name);
        box.transform.position = position;
        BoxCollider collider = box.AddComponent<BoxCollider>();
        // Raising the centre by half the height puts the collider's base at the pivot: size.y 3 at
        // y 0 spans 0 to 3.
        collider.center = new Vector3(0, size.y / 2, 0);
        collider.size = size;
        collider.isTrigger = isTrigger;
        return box;
    }

    private static Transform Point(float x, float z) {
        Transform point = new GameObject("Waypoint").transform;
        point.position = new Vector3(x, 0, z);
        return point;
    }
}
