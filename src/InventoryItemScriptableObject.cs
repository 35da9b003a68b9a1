/*
 * Data asset that pairs an item id with a localized title, a localized description and a prefab
 * reference.
 */
using UnityEngine;
using UnityEngine.Localization;


[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/InventoryItem", order = 1)]
public class InventoryItemScriptableObject : ScriptableObject
{
    public int id;
    public LocalizedString title;
    public LocalizedString desc;
    public GameObject prefab;
}
