/*
 * Draws one inventory slot's name, description, amount and sprite, each only when its UI field is
 * assigned. A click makes the slot's item the combat player's selected item. RenderSlot must run
 * first, and a renderer given no player stays display-only.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SlotRenderer : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_itemName;
    [SerializeField] private TextMeshProUGUI m_itemDescription;
    [SerializeField] private TextMeshProUGUI m_itemAmount;
    [SerializeField] private Image m_itemImage;
    [SerializeField] private Sprite m_unknownSprite;

    private Inventory.Slot m_currentSlot;
    private CombatPlayer m_player;
    /// <summary>
    /// Copied to the player's m_invIsPouch on click to record which combat inventory the item came
    /// from.
    /// </summary>
    private bool m_isFromPouch = true;
    public Inventory.Slot CurrentSlot { get { return m_currentSlot; } }

    public void OnClick()
    {
        // If player is null then slot renderer is only for display, no interaction
        if (m_player == null) { return; }

        // The as cast gives null when the item is not a UsableItem, so clicking such a slot clears
        // SelectedItem.
        m_player.SelectedItem = m_currentSlot.item as UsableItem;
        m_player.m_invIsPouch = m_isFromPouch;
    }

    public void RenderSlot(Inventory.Slot slot, CombatPlayer player = null, bool isFromPouch = true)
    {
        if (m_itemName != null) { m_itemName.text = slot.item.displayName; }
        if (m_itemDescription != null) { m_itemDescription.text = slot.item.description; }
        if (m_itemAmount != null) { m_itemAmount.text = slot.amount.ToString(); }
        // Items with no sprite fall back to m_unknownSprite.
        if (m_itemImage != null) { m_itemImage.sprite = slot.item.sprite != null ? slot.item.sprite : m_unknownSprite; }

        m_currentSlot = slot;
        m_player = player;
        m_isFromPouch = isFromPouch;
    }
}
