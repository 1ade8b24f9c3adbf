/*
 * Shows the current turn value as the label's text each time the turn changes.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TurnLabelUpdater : MonoBehaviour
{
    private void Start()
    {
        CombatManager.Instance.m_turnChanged.AddListener((t) => GetComponent<TextMeshProUGUI>().text = t.ToString());
    }
}
