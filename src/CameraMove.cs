using UnityEngine;

/// <summary>
/// Turns the camera with the mouse while canMove is set; Move clears it when a fight begins.
/// </summary>
public class CameraMove : MonoBehaviour
{
    public bool canMove = true;
    [SerializeField] private float m_sensitivity = 0.2f;

    private Vector3 m_lastMousePosition;
    private float m_yaw, m_pitch;

    private void Start()
    {
        m_lastMousePosition = Input.mousePosition;
        m_yaw = transform.localRotation.eulerAngles.y;
    }

    private void Update()
    {
        Vector3 delta = Input.mousePosition - m_lastMousePosition;
        m_lastMousePosition = Input.mousePosition;

        if (canMove)
        {
            m_yaw += delta.x * m_sensitivity;
            m_pitch = Mathf.Clamp(m_pitch - delta.y * m_sensitivity, -80f, 80f);
            transform.localRotation = Quaternion.Euler(m_pitch, m_yaw, 0f);
        }
    }
}
