using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SkillDisplay : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_skillLabel;
    [SerializeField] private TextMeshProUGUI m_missLabel;

    /// <summary>
    /// Set les affichages relatifs à SkillDisplay.
    /// </summary>
    public void DisplaySkill(string name, bool hit)
    {
        m_skillLabel.text = name;
        // The miss label shows only on a miss and is hidden again on disable, so a reused display
        // starts without it.
        m_missLabel.gameObject.SetActive(!hit);
    }

    /// <summary>
    /// Désactive l'affichage du message de <see cref="WaitingState"/> .
    /// </summary>
    private void OnDisable()
    {
        m_missLabel.gameObject.SetActive(false);
    }
}
