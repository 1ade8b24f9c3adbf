/*
 * Drives a first-person player that moves in one-unit steps and turns in place, lets it use
 * objects under the cursor, and holds its collected keys and item inventory. Update reads keys
 * only while no step or turn is running. Each accepted key starts one step or turn, which
 * MoveToTarget and RotateToTarget finish over several frames by clearing isMoving and isRotating.
 * HandleInteraction runs every frame even during a move and passes this component to
 * Interactable.Interact, which calls back into AddKey, HasKey and Inventory.
 */
using System.Collections.Generic;
using UnityEngine;

public class Controller : MonoBehaviour
{
    public float moveSpeed = 2f;
    public float rotationSpeed = 5f;
    public float interactionDistance = 3f;

    public Camera playerCamera;
    public GameObject hands;

    private Vector3 targetPosition;
    private Quaternion targetRotation;
    /// <summary>
    /// While either flag is set, no keys are read, so a new step or turn waits until both the move
    /// and the rotation have finished.
    /// </summary>
    private bool isMoving = false;
    private bool isRotating = false;

    private List<string> keyInventory = new List<string>();


    [Space]
    [Header("Inventory")]
    [SerializeField] private int m_inventorySlotCount;
    [SerializeField] private int m_inventorySlotSize;

    Inventory inventory;
    public Inventory Inventory { get => inventory; }

    void Awake()
    {
        // Awake runs before any Start, so other scripts can already reach Inventory in their own
        // Start; slot size and count come from the Inspector.
        inventory = new Inventory(m_inventorySlotSize, m_inventorySlotCount, repeatingSlots: false, Inventory.FilterMode.None, filter: null);
    }

    void Start()
    {
        targetPosition = transform.position;
        targetRotation = transform.rotation;

        playerCamera.transform.position = transform.position;
        playerCamera.transform.rotation = transform.rotation;
        // The camera is parented after it is moved onto the player's pose, so it sits at the pivot
        // and follows every step and turn.
        playerCamera.transform.SetParent(transform);
    }

    void Update()
    {

        if (!isMoving && !isRotating)
        {
            HandleInput();
        }

        MoveToTarget();
        RotateToTarget();
        HandleInteraction();
    }

    void HandleInput()
    {
        if (!isMoving && !isRotating)
        {

            // The else-if chain accepts one key per frame in the order W, S, A, D, so holding W
            // and A together only steps forward.
            if (Input.GetKey(KeyCode.W))
            {
                SetTargetPosition(Vector3.forward);
            }
            else if (Input.GetKey(KeyCode.S))
            {
                SetTargetPosition(Vector3.back);
            }
            else if (Input.GetKey(KeyCode.A))
            {
                // Facing the local left vector is a 90 degree turn to the left, and D likewise
                // turns 90 degrees right.
                RotateCharacter(Vector3.left);
            }
            else if (Input.GetKey(KeyCode.D))
            {
                RotateCharacter(Vector3.right);
            }
        }
    }

    void RotateCharacter(Vector3 direction)
    {
        targetRotation = Quaternion.LookRotation(transform.TransformDirection(direction));
        isRotating = true;
    }

    void SetTargetPosition(Vector3 direction)
    {

        RaycastHit hit;

        // The ray is one unit long, the length of a step: an Enemy-tagged hit still allows the
        // step, and any other collider cancels it without changing state.
        if (Physics.Raycast(new Ray(transform.position, transform.TransformDirection(direction)), out hit, 1f))
        {
            if (hit.collider.CompareTag("Enemy"))
            {
                Debug.Log("Enemigo detectado, pero puedo pasar.");

                targetPosition = transform.position + transform.TransformDirection(direction);
                targetRotation = Quaternion.LookRotation(transform.TransformDirection(direction));
                isMoving = true;
                isRotating = true;
                return;
            }
            else
            {
                Debug.Log("Obstáculo detectado: " + hit.collider.name);
                return;
            }
        }

        targetPosition = transform.position + transform.TransformDirection(direction);
        // The target rotation faces the step direction, so stepping back with S also turns the
        // player 180 degrees.
        targetRotation = Quaternion.LookRotation(transform.TransformDirection(direction));
        isMoving = true;
        isRotating = true;

    }

    void MoveToTarget()
    {
        if (isMoving)
        {
            // At moveSpeed 2 a one-unit step takes 0.5 seconds, and MoveTowards never overshoots,
            // so the exact equality below is reached.
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);

            if (transform.position == targetPosition)
            {
                isMoving = false;
            }
        }
    }

    void RotateToTarget()
    {
        if (isRotating)
        {
            // Each frame closes a fraction of the remaining angle, so the turn slows near the end;
            // the snap below finishes it under 0.1 degrees.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);

            if (Quaternion.Angle(transform.rotation, targetRotation) < 0.1f)
            {
                transform.rotation = targetRotation;
                isRotating = false;
            }
        }
    }

    void HandleInteraction()
    {
        Ray ray = playerCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, interactionDistance))
        {
            if (hit.collider.CompareTag("Interactable") && (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.E)))
            {
                Interactable interactable = hit.collider.GetComponent<Interactable>();
                if (interactable != null)
                {
                    interactable.Interact(this);
                }
            }
        }
    }

    public void AddKey(string keyID)
    {
        if (!keyInventory.Contains(keyID))
        {
            keyInventory.Add(keyID);
            Debug.Log("Llave " + keyID + " recogida.");
        }
    }

    public bool HasKey(string keyID)
    {
        return keyInventory.Contains(keyID);
    }

}
