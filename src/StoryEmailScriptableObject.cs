/*
 * Describes one story email as four localized text entries, resolved for the current language when
 * read.
 */
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/StoryEmailScriptableObject", order = 1)]
public class StoryEmailScriptableObject : ScriptableObject
{
    public LocalizedString from;
    public LocalizedString to;
    public LocalizedString subject;
    public LocalizedString body;
}
