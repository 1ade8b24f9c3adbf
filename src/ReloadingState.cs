using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class ReloadingState : MonoBehaviour
{
    /// <summary>
    /// The sweet spot and the leeway are fractions of the sweep, both for the marker and in
    /// OnReload.
    /// </summary>
    [SerializeField, Range(0f, 1f)] float m_sweetSpot;
    [SerializeField, Range(0f, 0.5f)] float m_leeway;
    [SerializeField] float m_windupTime, m_0to1Time, m_cooldownTime;
    [SerializeField] private StateMachine m_stateMachine;

    float m_timer;

    bool m_success;
    enum Status
    {
        Windup, ZeroToOne, Cooldown
    }
    Status m_status;

    [Space, SerializeField] Slider m_slider;
    [SerializeField] Image m_marker;
    [SerializeField] RectTransform m_successNotifier, m_failureNotifier;

    private void OnEnable()
    {
        m_successNotifier.gameObject.SetActive(false);
        m_failureNotifier.gameObject.SetActive(false);

        m_timer = 0f;
        m_status = Status.Windup;
        // The slider value is the sweep time in seconds, so the slider is full at m_0to1Time.
        m_slider.maxValue = m_0to1Time;

        var sliderRect = m_slider.transform as RectTransform;
        float sliderMin = sliderRect.offsetMin.x;
        float sliderMax = sliderRect.offsetMax.x;

        var markerPos = m_marker.transform.localPosition;

        // Set the marker sweet spot under slider
        markerPos.x = Mathf.Lerp(sliderMin, sliderMax, m_sweetSpot);
        m_marker.transform.localPosition = markerPos; // Pffff Unity

        // Set the width of the marker based on leeway
        (m_marker.transform as RectTransform).sizeDelta = new Vector2(sliderRect.sizeDelta.x * m_leeway * 2f, sliderRect.sizeDelta.y);
    }

    /// <summary>
    /// Windup, then a sweep from 0 to m_0to1Time, then cooldown; the timer restarts at each change.
    /// </summary>
    private void Update()
    {
        m_timer += Time.deltaTime;

        switch (m_status)
        {
            case Status.Windup:
                if (m_timer >= m_windupTime)
                {
                    m_timer = 0f;
                    m_status = Status.ZeroToOne;
                }
                break;

            // If the 0 to 1 time completes, reset values and enter cooldown state
            case Status.ZeroToOne:
                m_slider.value = m_timer;

                // Reaching the end of the sweep without a press counts as a miss.
                if (m_timer >= m_0to1Time)
                {
                    m_timer = 0f;
                    m_status = Status.Cooldown;

                    m_success = false;
                    m_failureNotifier.gameObject.SetActive(true);
                }
                break;

            case Status.Cooldown:

                // If cooldown is over
                if (m_timer >= m_cooldownTime)
                {
                    m_timer = 0f;

                    // If reload was successfull, pop the state and go back to gameplay
                    if (m_success)
                    {

                        // A hit pops back to the previous state, while a miss ends the turn.
                        m_stateMachine.PopState();
                    }

                    // If reload is a miss, end turn
                    else
                    {
                        CombatManager.Instance.EndTurn();
                    }
                }
                break;
        }
    }

    public void OnReload(InputAction.CallbackContext context)
    {
        // Input arrives even while this state is hidden, so it is ignored then.
        if (!gameObject.activeSelf || !context.performed) { return; }

        // Only a press during the sweep counts, and only the first one, because a press moves
        // straight to cooldown.
        if (m_status != Status.ZeroToOne) { return; }

        // Here the player click on button, so if the time is in the success timing, then win the reload
        if (Mathf.Abs(m_0to1Time * m_sweetSpot - m_timer) <= m_0to1Time * m_leeway)
        {
            // With m_0to1Time 2, m_sweetSpot 0.5 and m_leeway 0.1, a press between 0.8 and 1.2
            // seconds lands here, the window the marker shows.
            m_success = true;
            m_successNotifier.gameObject.SetActive(true);
        }

        // If it's too early or late, then lose
        else
        {
            m_success = false;
            m_failureNotifier.gameObject.SetActive(true);
        }

        // Set state to cooldown
        m_timer = 0f;
        m_status = Status.Cooldown;
    }
}
