/*
 * Moves the agent around a looped list of waypoints and, every tenth of a second, scans nearby
 * colliders for a player or mascot in front of it. Both behaviours are repeating TeaTime queues
 * started once in Start and share the agent and transform. Patrol runs only when waypoints are
 * assigned, and the sight check only logs what it finds.
 */
using UnityEngine;
using UnityEngine.AI;
using matnesis.TeaTime;

public class BasicEnemy : MonoBehaviour
{
    public Transform[] waypoints;
    public NavMeshAgent agent;
    public LayerMask radiusAllowedLayers;

    private int waypointIndex;
    public float closestDistance = 0.2f;
    public float waitBetweenPoints = 1;
    public float fieldOfView = 80;
    public float rayDistance = 10;

    void Start()
    {
        // Falls back to the NavMeshAgent on the same object when none is assigned in the
        // inspector.
        agent = agent == null ? GetComponent<NavMeshAgent>() : agent;

        if (waypoints.Length > 0)
        {
            // Each cycle waits, heads to the current waypoint, polls every 0.1 s until within
            // closestDistance, waits again, then advances.
            this.tt("@BasicPatrol")
                .Add(waitBetweenPoints, () =>
                {
                    agent.SetDestination(waypoints[waypointIndex].position);
                })
                .Wait(() => agent.remainingDistance <= closestDistance, 0.1f)
                .Add(waitBetweenPoints, () =>
                {
                    // Wraps to the first waypoint after the last; with three waypoints, index 2
                    // goes back to 0.
                    if (waypointIndex < waypoints.Length - 1)
                    {
                        waypointIndex++;
                    } 
                    else
                    {
                        waypointIndex = 0;
                    }
                    agent.SetDestination(waypoints[waypointIndex].position);
                })
                .Repeat();
        }

        this.tt("@EnemyChecking")
            .Add(() => {
            //Checkpoint para empezar a disparar un rayo y checkear con qué choca
                Debug.DrawRay(transform.position + (Vector3.up / 2), transform.TransformDirection(Vector3.forward + (Vector3.left * (fieldOfView / 100))) * rayDistance, Color.red);
                Debug.DrawRay(transform.position + (Vector3.up / 2), transform.TransformDirection(Vector3.forward + (Vector3.right * (fieldOfView / 100))) * rayDistance, Color.red);

                // The sphere radius matches the debug ray length, so only colliders within
                // rayDistance on radiusAllowedLayers are considered.
                Collider[] enemies = Physics.OverlapSphere(transform.position, rayDistance, radiusAllowedLayers);
                for (int i = 0; i < enemies.Length; i++)
                {
                    if (enemies[i].gameObject != gameObject)
                    {
                        Vector3 enemyVector = enemies[i].transform.position - transform.position;
                        // Vector3.Angle returns 0 to 180 degrees regardless of side, so
                        // fieldOfView works as a half-angle: at 80, anything up to 80 degrees left
                        // or right of forward passes.
                        float angle = Vector3.Angle(enemyVector, transform.forward);

                        if (angle < fieldOfView)
                        {
                            // A collider carrying PlayerActor takes precedence over
                            // MascotMovement.
                            PlayerActor playerActor = enemies[i].GetComponent<PlayerActor>();
                            MascotMovement mascot = enemies[i].GetComponent<MascotMovement>();

                            if (playerActor)
                            {
                                Debug.Log("KILLLLLL");
                            } 
                            else if (mascot)
                            {
                                Debug.Log("Follow");
                            }
                        } 
                        else
                        {
                        
                        }
                    }
                }
        }).Add(0.1f).Repeat();
    }

    void Update()
    {
        // remainingDistance is only logged while a path exists.
        if (agent.hasPath)
        {
            Debug.Log(agent.remainingDistance);
        }
    }
}
