/*
 * Moves a Rigidbody with W, A, S, D in local space. Touching an object tagged CombatEnemy destroys
 * that object, freezes movement and places the combat UI from GameManager in front of the main
 * camera.
 */
using UnityEngine;

public class Move : MonoBehaviour
{
    private Rigidbody m_rigidbody;
    private Vector3 m_movementInput;

    public float walkSpeed = 10.0f;

    private bool m_canMove = true;

    private GameManager m_manager;

    // Start is called before the first frame update
    void Start()
    {
        m_rigidbody = GetComponent<Rigidbody>();
        m_manager = FindObjectOfType<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_canMove)
        {
            if (Input.GetKeyDown(KeyCode.W))
            {
                // Keys set an axis only on the frame they go down, so the last key pressed on an
                // axis wins; pressing S while holding W gives -1.
                m_movementInput.y = 1;
            }
            if (Input.GetKeyDown(KeyCode.D))
            {
                m_movementInput.x = 1;
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                m_movementInput.y = -1;
            }
            if (Input.GetKeyDown(KeyCode.A))
            {
                m_movementInput.x = -1;
            }
        }
        else
        {
            m_movementInput.x = 0;
            m_movementInput.y = 0;
        }

        if (Input.GetKeyUp(KeyCode.W))
        {
            m_movementInput.y = 0;
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            m_movementInput.x = 0;
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            m_movementInput.y = 0;
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            m_movementInput.x = 0;
        }

        // The Rigidbody's vertical speed is kept so gravity still acts; W with D gives local (10,
        // vy, 10) at the default walkSpeed.
        Vector3 velocity = new Vector3(m_movementInput.x * walkSpeed, m_rigidbody.velocity.y, m_movementInput.y * walkSpeed);
        m_rigidbody.velocity = transform.TransformDirection(velocity);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.tag == "CombatEnemy")
        {
            Destroy(collision.gameObject);

            m_canMove = false;
            m_manager.m_combatUI.SetActive(true);
            // The UI goes 5 units along the camera's forward, is then lowered 1.3 units, and is
            // turned to match the camera with a 1 degree yaw offset.
            m_manager.m_combatUI.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 5;
            m_manager.m_combatUI.transform.position = new Vector3(m_manager.m_combatUI.transform.position.x, m_manager.m_combatUI.transform.position.y - 1.3f, m_manager.m_combatUI.transform.position.z);
            m_manager.m_combatUI.transform.rotation = Camera.main.transform.rotation * Quaternion.Euler(0, -1, 0);
            // The main camera must carry a CameraMove; turning it off together with m_canMove
            // freezes both looking and walking.
            Camera.main.GetComponent<CameraMove>().canMove = false;
        }
    }
}
