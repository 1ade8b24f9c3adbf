/*
 * Runs an overworld enemy that patrols points, chases the player once seen, and after losing sight
 * heads to the last seen position. Reaching a patrol point or ending a chase starts a timed
 * look-around. Update checks combat, then an ongoing look-around, then sight, chase memory and
 * patrol, so looking around always halts movement.
 */
using UnityEngine;

public class OverworlAi : MonoBehaviour
{
    public float visionRange = 10f;
    public float visionAngle = 45f;
    public Transform[] patrolPoints;
    private int currentPatrolIndex = 0;
    /// <summary>
    /// Nothing here looks the player up, so this must be set in the Inspector before
    /// IsPlayerInSight reads it.
    /// </summary>
    public Transform player;
    public string playerTag = "Player";
    public string obstacleTag = "Obstacle";


    public float moveSpeed = 3f;
    public float rotationSpeed = 5f;

    private Vector3 lastPlayerPosition;
    private bool isChasing = false;
    private float lostSightTimer = 0f;
    public float timeBeforeReturnToWander = 5f;
    public bool isInCombat = false;

    public float turnSpeed = 100f;
    public float timeToLookAround = 2f;

    private bool lookingAround = false;
    private float lookAroundTimer = 0f;

    void Update()
    {
        if (isInCombat)
        {
            StopMovement();
            return;
        }

        if (lookingAround)
        {
            LookAround();
            return;
        }

        if (IsPlayerInSight())
        {
            isChasing = true;
            lostSightTimer = 0f;
            lastPlayerPosition = player.position;
            ChasePlayer();
        }
        else if (isChasing)
        {
            // Seeing the player again resets this timer; after timeBeforeReturnToWander seconds
            // without sight, the chase ends in a look-around.
            lostSightTimer += Time.deltaTime;
            if (lostSightTimer < timeBeforeReturnToWander)
            {
                GoToLastPlayerPosition();
            }
            else
            {
                isChasing = false;
                StartLookingAround();
            }
        }
        else
        {
            Patrol();
        }
    }

    private void Patrol()
    {
        Transform targetPoint = patrolPoints[currentPatrolIndex];
        MoveTowards(targetPoint.position);

        if (Vector3.Distance(transform.position, targetPoint.position) < 0.5f)
        {
            // At least one patrol point is required; the modulo wraps the index, so with three
            // points the order is 0, 1, 2, 0.
            currentPatrolIndex = (currentPatrolIndex + 1) % patrolPoints.Length;
            StartLookingAround();
        }
    }

    private void ChasePlayer()
    {
        MoveTowards(player.position);
    }

    private void GoToLastPlayerPosition()
    {
        MoveTowards(lastPlayerPosition);
    }

    private void MoveTowards(Vector3 targetPosition)
    {
        // Position is written directly, so colliders do not block it; at the target the direction
        // is zero and the rotation is left unchanged.
        Vector3 direction = (targetPosition - transform.position).normalized;
        Vector3 destination = transform.position + direction * moveSpeed * Time.deltaTime;

        transform.position = destination;

        RotateTowards(direction);
    }

    private void RotateTowards(Vector3 direction)
    {
        if (direction.magnitude > 0)
        {
            Quaternion rotation = Quaternion.LookRotation(direction);
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, rotationSpeed * Time.deltaTime);
        }
    }

    private void StopMovement()
    {
        // 🔥 No hay rigidbody, así que no hace falta detener la velocidad
    }

    private void StartLookingAround()
    {
        lookingAround = true;
        lookAroundTimer = 0f;
    }

    private void LookAround()
    {
        lookAroundTimer += Time.deltaTime;

        // The sine of twice the elapsed time turns one way for about 1.57 seconds and then back;
        // with turnSpeed 100 the peak rate is 100 degrees per second, and over the default 2
        // seconds the net turn stays on the first side.
        float rotationAmount = Mathf.Sin(lookAroundTimer * 2) * turnSpeed * Time.deltaTime;
        transform.Rotate(Vector3.up, rotationAmount);

        // After timeToLookAround seconds, 2 by default, control returns to the sight check in
        // Update.
        if (lookAroundTimer >= timeToLookAround)
        {
            lookingAround = false;
        }
    }

    private bool IsPlayerInSight()
    {
        Vector3 directionToPlayer = player.position - transform.position;
        if (directionToPlayer.magnitude <= visionRange)
        {
            // Half the angle is allowed on each side, so 45 gives 22.5 degrees either way.
            if (Vector3.Angle(transform.forward, directionToPlayer) <= visionAngle / 2)
            {
                // Only the first collider on the ray counts, and it must carry playerTag.
                if (Physics.Raycast(transform.position, directionToPlayer.normalized, out RaycastHit hit, visionRange))
                {
                    if (hit.collider.CompareTag(playerTag))
                    {
                        if (!IsObstacleBetween(transform.position, player.position))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    private bool IsObstacleBetween(Vector3 start, Vector3 end)
    {
        RaycastHit hit;
        Vector3 direction = (end - start).normalized;
        float distance = Vector3.Distance(start, end);

        // This is true only when the first collider before the player's position carries
        // obstacleTag.
        if (Physics.Raycast(start, direction, out hit, distance))
        {
            if (hit.collider != null && hit.collider.CompareTag(obstacleTag))
            {
                return true;
            }
        }
        return false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * visionRange);

        Vector3 leftLimit = Quaternion.Euler(0, -visionAngle / 2, 0) * transform.forward;
        Vector3 rightLimit = Quaternion.Euler(0, visionAngle / 2, 0) * transform.forward;
        Gizmos.DrawLine(transform.position, transform.position + leftLimit * visionRange);
        Gizmos.DrawLine(transform.position, transform.position + rightLimit * visionRange);

        Gizmos.color = Color.cyan;
        int segmentCount = 50;
        // The lines are visionAngle/50 apart, 0.9 degrees at 45, running from -22.5 to 21.6
        // degrees.
        float angleStep = visionAngle / segmentCount;
        for (int i = 0; i < segmentCount; i++)
        {
            float angle = angleStep * i - visionAngle / 2;
            Vector3 segmentDirection = Quaternion.Euler(0, angle, 0) * transform.forward;
            Gizmos.DrawLine(transform.position, transform.position + segmentDirection * visionRange);
        }
    }
}
