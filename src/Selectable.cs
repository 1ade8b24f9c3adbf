/*
 * Shows selection of a body part by swapping its sprite's material: Start remembers the original
 * material, Selected applies m_selectedMaterial, and Unselected restores the remembered one.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer), typeof(BodyPart))]
public class Selectable : MonoBehaviour
{
    [SerializeField] Material m_selectedMaterial;
    Material m_regularMaterial;
    [HideInInspector] public BodyPart BodyPart {
        get; private set; 
    }

    SpriteRenderer m_spriteRenderer;
    private void Start()
    {
        BodyPart = GetComponent<BodyPart>();
        m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_regularMaterial = m_spriteRenderer.material;
    }

    public void Selected()
    {
        m_spriteRenderer.material = m_selectedMaterial;
    }

    public void Unselected()
    {
        m_spriteRenderer.material = m_regularMaterial;
    }
}
