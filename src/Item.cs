/*
 * Data asset for an item: display data plus the tags that Inventory filters match against.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName ="Item",menuName="Scriptable Objects/ Create Item")]
public class Item : ScriptableObject
{
    public Sprite sprite;
    public string displayName;
    public string description;

    public List<string> tags;
}
