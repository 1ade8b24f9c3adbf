/*
 * Holds the combat UI object that Move shows when combat begins.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public GameObject m_combatUI;
}
