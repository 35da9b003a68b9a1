/*
 * Chooses the startup locale from the Steam client's game language, mapping english, french and
 * spanish to their locale codes.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

using Steamworks;

[DisplayName("Startup Selector"), System.Serializable]
public class StartupSelector : IStartupLocaleSelector
{
    public Locale GetStartupLocale(ILocalesProvider availableLocales)
    {
        // Any other language, or an exception from the Steam call, leaves this unset for the
        // lookup below.
        string selectedLanguage = "";
        try
        {
            if (SteamApps.GetCurrentGameLanguage() == "english") { selectedLanguage = "en";}
            if (SteamApps.GetCurrentGameLanguage() == "french") { selectedLanguage = "fr"; }
            if (SteamApps.GetCurrentGameLanguage() == "spanish") { selectedLanguage = "es-ES";}
        } catch (System.Exception)
        {
            Debug.Log("Steam not loaded, loading custom language");
        }
        

        return availableLocales.GetLocale(selectedLanguage);
    }
}
