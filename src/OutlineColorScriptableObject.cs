/*
 * Stores the outline and fill colors used for hover and guided states of pickable and interactable
 * objects, each state pairing an outline color with a fill color.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/OutlineColorScriptableObject", order = 1)]
public class OutlineColorScriptableObject : ScriptableObject
{
    public Color pickerFrontHoverOutlineColor;
    public Color pickerFrontHoverFillColor;
    public Color pickerBackHoverOutlineColor;
    public Color pickerBackHoverFillColor;
    public Color interactableGuidedColor;
    public Color interactableGuidedFillColor;
    public Color interactableGuidedHoverColor;
    public Color interactableGuidedHoverFillColor;
    public Color interactableHoverColor;
    public Color interactableHoverFillColor;
}
