/*
 * Bobs a child transform on its local y axis between 0 and m_distance at m_speed units per second,
 * turning it toward the main camera. Start shows the dropped item's sprite.
 */
using UnityEngine;

public class UpAndDown : MonoBehaviour
{
    [SerializeField] private Transform m_toAnimate;
    [SerializeField] private float m_distance = 0.1f;
    [SerializeField] private float m_speed = 0.1f;

    private bool m_goingUp = true;

    /// <summary>
    /// Public so that InvItem can call it right after setting the item on a newly spawned drop; it
    /// can also be run from the context menu.
    /// </summary>
    [ContextMenu ("SetSprite")]
    public void Start()
    {
        var item = GetComponent<Interactable>().item;
        var sr = GetComponentInChildren<SpriteRenderer>();
        sr.sprite = item.sprite;
        sr.size = new Vector2(0.5f, 0.5f);
    }

    private void Update()
    {
        var pos = m_toAnimate.localPosition.y;
        // The direction flips only past a bound, so the position can overshoot by one frame's
        // step.
        if (pos >= m_distance)
        {
            m_goingUp = false;
        }
        else if (pos <= 0)
        {
            m_goingUp = true;
        }

        pos += m_speed * Time.deltaTime * (m_goingUp ? 1 : -1);

        m_toAnimate.localPosition = new Vector3(0, pos, 0);
        m_toAnimate.LookAt(Camera.main.transform.position);
    }
}
