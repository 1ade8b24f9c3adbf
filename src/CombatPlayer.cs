/*
 * Player's side of combat: it registers with CombatManager in Awake and stays inactive until
 * Prepare. Prepare and OnVictory switch between exploring and combat by toggling the Controller,
 * the GameObject and the PlayerInput action map. Items sit in a pouch and an ammo belt, both
 * seeded in Awake. UseItem spends one unit, runs the item's skill only if that unit was removed,
 * and ends the turn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class CombatPlayer : CombatEntity {
    [SerializeField] private Controller controller;

    PlayerInput input;
    //Pouch
    [SerializeField] private int pouchSlots;

    private Inventory pouch;
    public Inventory Pouch { get { return pouch; } }

    //AmmoBelt
    [SerializeField] private int ammoSize;
    [SerializeField] private int ammoSlots;
    private Inventory ammoBelt;
    public Inventory AmmoBelt { get { return ammoBelt; } }
    [Space]
    [SerializeField] Item testRatBomb;

    // UI link (Buttons -> this)
    [SerializeField] StateMachine m_UIStateMachine;
    [SerializeField] GameObject m_reloadState;
    [SerializeField] UsableItem m_buckShot;
    public UsableItem SelectedItem;
    /// <summary>
    /// Set when SelectedItem came from the pouch; UseItem reads it to pick the inventory and then
    /// clears it.
    /// </summary>
    [HideInInspector] public bool m_invIsPouch = false;
    /// <summary>
    /// Last ammo used or chosen for reload; HasAmmo checks the belt for it, and pouch use falls
    /// back to it.
    /// </summary>
    private UsableItem m_prevAmmo;

    private void Awake()
    {
        CombatManager.Instance.Player = this;
        m_isPlayer = true;
        gameObject.SetActive(false);

        // Slot size 1 gives each pouch unit its own slot; FilterIn accepts only items carrying
        // every filter tag, here "usable".
        pouch = new Inventory(1, pouchSlots, true, Inventory.FilterMode.FilterIn, new() { "usable" });
        // Belt items must carry both "usable" and "ammo" tags.
        ammoBelt = new Inventory(ammoSize, ammoSlots, true, Inventory.FilterMode.FilterIn, new() {"usable", "ammo" });

        input = GetComponentInParent<PlayerInput>();
        pouch.AddItem(testRatBomb, 2);
        ammoBelt.AddItem(SelectedItem, ammoSize);
        // Integer division, so an ammoSize of 5 gives 2 buckshot.
        ammoBelt.AddItem(m_buckShot, ammoSize/2);

        m_prevAmmo = SelectedItem;
    }

    public override void StartTurn()
    {
    }

    /// <summary>
    /// A lost fight ends by loading build index 0, as EndLevel does at the end of a level.
    /// </summary>
    public override void Die()
    {
        // The combat-ended event fires before the scene reloads.
        CombatManager.Instance.m_combatEnded?.Invoke();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    public void Prepare()
    {
        controller.enabled = false;
        gameObject.SetActive(true);
        input.SwitchCurrentActionMap("Combat");
    }

    public void OnVictory()
    {
        controller.enabled = true;
        gameObject.SetActive(false);
        input.SwitchCurrentActionMap("Exploring");
    }

    public List<Skill> GetSkills()
    {
        return null;
    }

    /// <summary>
    /// Lists the usable items in inv's slots that canAfford accepts. A slot whose item is not a
    /// UsableItem fails the cast and is skipped by the empty catch, and an item spread over several
    /// slots appears once per slot.
    /// </summary>
    public List<UsableItem> GetUsableItems (Inventory inv)
    {
        List<UsableItem> items = new();

        foreach(Inventory.Slot slot in inv.Slots)
        {
            try
            {
                UsableItem item =(UsableItem)slot.item;
                if (canAfford(item.associatedSkill))
                {
                    items.Add(item);
                }
            }
            catch{ }
        }

        return items;
    }

    /// <summary>
    /// RemoveItem returns the amount it could not remove, so 0 means one unit was taken.
    /// </summary>
    public void UseItem(UsableItem item, Inventory inv)
    {
        if(inv.RemoveItem(item) == 0)
        {
             UseSkill(item.associatedSkill); 
        }
        CombatManager.Instance.EndTurn();
    }

    /// <summary>
    /// After a pouch item is used, the selection returns to the last ammo; after ammo is used, that
    /// ammo becomes the one HasAmmo checks.
    /// </summary>
    public void UseItem()
    {
        UseItem(
            SelectedItem, 
            m_invIsPouch ? pouch : ammoBelt);

        if (m_invIsPouch)
        {
            SelectedItem = m_prevAmmo;
            m_invIsPouch = false;
        }
        else
        {
            m_prevAmmo = SelectedItem;
        }
    }

    public void Reload()
    {
        // Only ammo belt slots start a reload, so the picked item is the ammo to check from now on.
        m_prevAmmo = SelectedItem;
        // Pops one UI state before pushing the reload state.
        m_UIStateMachine.PopState(1);
        m_UIStateMachine.PushState(m_reloadState);
    }

    public bool HasAmmo()
    {
        if (m_invIsPouch) return true;
        if (m_prevAmmo == null) return true;
        return ammoBelt.CheckItem(m_prevAmmo);
    }
}
