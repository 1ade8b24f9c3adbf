/*
 * Runs an overworld enemy that patrols points, chases the player once seen, and after losing sight
 * heads to the last seen position before patrolling again. Update picks one behaviour per frame:
 * combat halts everything, then an active search turn, then sight, chase memory and patrol. A
 * search turn starts on reaching a patrol point, and also every searchInterval seconds of patrol
 * through SearchAroundWhileMoving.
 */
using UnityEngine;

public class OverwoldAI : MonoBehaviour
{

    public float visionRange = 10f;
    public float visionAngle = 45f;
    public Transform[] patrolPoints;
    private int currentPatrolIndex = 0;
    public Transform player;
    public string playerTag = "Player";
    public string obstacleTag = "Obstacle";
    private float searchTimer = 0f;
    private bool isSearching = false;
    private float searchDirection = 0f;

    public float moveSpeed = 3f;
    public float rotationSpeed = 5f;

    private Vector3 lastPlayerPosition;
    private bool isChasing = false;
    private float lostSightTimer = 0f;
    public float timeBeforeReturnToWander = 5f;
    public bool isInCombat = false;

    public float turnSpeed = 90f;
    public float lookAroundDuration = 2f;

    public float searchInterval = 3f;
    public float searchDuration = 1.5f;

    private void Start()
    {
        if (player == null)
        {
            // When player is not set in the Inspector, an object tagged Player carrying a
            // Controller must exist.
            player = GameObject.FindGameObjectWithTag("Player").GetComponent<Controller>().transform;
        }
    }

    private void Update()
    {
        if (isInCombat)
        {
            StopMovement();
            return;
        }

        // During a search turn the enemy neither moves nor checks sight; it only rotates until
        // searchDuration has passed.
        if (isSearching)
        {
            SearchAroundWhileMoving();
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
            // Seeing the player resets this timer, so the chase ends only after
            // timeBeforeReturnToWander seconds without sight, 5 by default.
            lostSightTimer += Time.deltaTime;
            if (lostSightTimer < timeBeforeReturnToWander)
            {
                GoToLastPlayerPosition();
            }
            else
            {
                isChasing = false;
                StartLookAround();
            }
        }
        else
        {
            Patrol();
        }
    }

    private void Patrol()
    {
        // At least one patrol point is required; the index wraps, so with three points the order
        // is 0, 1, 2, 0.
        Transform targetPoint = patrolPoints[currentPatrolIndex];
        MoveTowards(targetPoint.position);

        if (Vector3.Distance(transform.position, targetPoint.position) < 0.5f)
        {
            currentPatrolIndex = (currentPatrolIndex + 1) % patrolPoints.Length;
            StartLookAround();
        }
        else
        {
            // With the defaults, this counts 3 seconds of patrol, and then the search turn in
            // Update halts movement for 1.5 seconds.
            SearchAroundWhileMoving();  // 🔥 Se mueve y mira a los lados al mismo tiempo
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
        // Position is written directly at moveSpeed units per second, so colliders do not block
        // it; at the target the normalized direction is zero and RotateTowards leaves the rotation
        // as is.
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
        // 🔥 En este método no hace falta hacer nada si ya no se mueve manualmente
    }

    private void StartLookAround()
    {
        isSearching = true;
        // The random factor sets both the side and the speed of the turn: with turnSpeed 90, a
        // factor of 0.5 turns 45 degrees per second, about 67.5 degrees over a 1.5 second search.
        searchDirection = Random.Range(-1f, 1f);
        searchTimer = 0f;
    }

    private void SearchAroundWhileMoving()
    {
        searchTimer += Time.deltaTime;

        // 🔥 Alterna la dirección de búsqueda cada cierto tiempo
        if (searchTimer >= searchInterval)
        {
            isSearching = true;
            searchDirection = Random.Range(-1f, 1f);
            searchTimer = 0f;
        }

        if (isSearching)
        {
            transform.Rotate(Vector3.up, searchDirection * turnSpeed * Time.deltaTime);

            // Both places that start a search reset searchTimer to zero, so each search turn lasts
            // searchDuration.
            if (searchTimer >= searchDuration)
            {
                isSearching = false;
                searchTimer = 0f;
            }
        }
    }

    private bool IsPlayerInSight()
    {
        Vector3 directionToPlayer = player.position - transform.position;
        if (directionToPlayer.magnitude <= visionRange)
        {
            // Half the vision angle is allowed on each side, so 45 accepts a player up to 22.5
            // degrees off forward.
            if (Vector3.Angle(transform.forward, directionToPlayer) <= visionAngle / 2)
            {
                // Only the first collider on the ray counts, and it must carry playerTag, so
                // anything in front of the player hides them.
                if (Physics.Raycast(transform.position, directionToPlayer.normalized, out RaycastHit hit, visionRange))
                {
                    if (hit.collider.CompareTag(playerTag))
                    {
                        // This second ray stops at the player's exact position and reports an
                        // obstacle only if its first hit carries obstacleTag.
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
        // With 50 segments and a 45 degree angle, the lines are 0.9 degrees apart, from -22.5 to
        // 21.6 degrees.
        float angleStep = visionAngle / segmentCount;
        for (int i = 0; i < segmentCount; i++)
        {
            float angle = angleStep * i - visionAngle / 2;
            Vector3 segmentDirection = Quaternion.Euler(0, angle, 0) * transform.forward;
            Gizmos.DrawLine(transform.position, transform.position + segmentDirection * visionRange);
        }
    }
}
