using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Told by GameSettings when the selected locale changes; passes the new locale code on.
/// </summary>
public class LanguageChangeDetector : MonoBehaviour
{
    public UnityEvent<string> onLanguageChanged;

    public void ChangeLanguage(string code)
    {
        onLanguageChanged.Invoke(code);
    }
}
