/*
 * Lets the player use the selected item on one of their own body parts through a button, and
 * mirrors that part's health on an optional slider.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class BodyPartSelfTargeter : MonoBehaviour
{
    [SerializeField] private CombatPlayer m_player;
    [SerializeField] private BodyPart m_bodyPart;
    [SerializeField] private Slider m_healthBar;

    private void Start()
    {
        // The slider is optional, and one handler serves both damage and heal events by setting
        // the slider to the float the event passes.
        void updateHealthBar(float health) { if (m_healthBar != null) { m_healthBar.value = health; } }

        GetComponent<Button>().onClick.AddListener(targetBodyPart);
        m_bodyPart.m_damaged?.AddListener(updateHealthBar);
        m_bodyPart.m_healed?.AddListener(updateHealthBar);
    }

    // When we open the ui, check if we can still interac with the button
    private void OnEnable()
    {
        // Each time this UI is enabled, a button whose body part is inactive in the hierarchy is
        // made non-interactable.
        GetComponent<Button>().interactable = m_bodyPart.gameObject.activeInHierarchy;
    }

    private void targetBodyPart()
    {
        m_player.TargetBodyPart = m_bodyPart;
        m_player.UseItem();
    }
}
