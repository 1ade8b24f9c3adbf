/*
 * Drives exploring movement from an input callback: Move stores the stick value, and Update
 * applies it every frame through Run, so motion keeps going until Move reports a new value. Stick
 * y moves the object along its own forward at MoveSpeed units per second. Stick x turns it around
 * the Y axis at RotationSpeed degrees per second. Start locks the cursor.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_MoveVector;
    public Vector3 MovingDir
    {
        get { return m_MoveVector; }
        set { m_MoveVector = value; }
    }
    [SerializeField]
    private Vector3 m_RotationVector;
    public Vector3 RotationDir
    {
        get { return m_RotationVector; }
        set { m_RotationVector = value; }
    }
    [SerializeField]
    private float m_MoveSpeed;
    public float MoveSpeed
    {
        get { return m_MoveSpeed; }
        set { m_MoveSpeed = value; }
    }
    [SerializeField]
    private float m_RotationSpeed;
    public float RotationSpeed
    {
        get { return m_RotationSpeed; }
        set { m_RotationSpeed = value; }
    }

    private void Start()
    {
        
        
        Cursor.lockState = CursorLockMode.Locked;
    }
    private void Update()
    {
        Run(MovingDir, RotationDir);

    }

    public void Move(InputAction.CallbackContext Ctx)
    {
        Vector2 Stick = Ctx.ReadValue<Vector2>();
        this.MovingDir = Stick;

        // Stick x also lands in MovingDir, but Run reads only its y for movement.
        this.RotationDir = new Vector3(0, Stick.x,0);
    }

    public void Run(Vector3 MoveVector, Vector3 RotationVector)
    {
        // We move on the Z
        Vector3 MoveForce = this.transform.forward * MoveVector.y * this.MoveSpeed * Time.deltaTime;
        // We rotate on the Y
        Vector3 RotationForce = RotationVector * RotationSpeed * Time.deltaTime;

        // We change the positiona nd rotation via deltatime.
        this.transform.position += MoveForce;
        this.transform.Rotate(RotationForce);

    }
}
