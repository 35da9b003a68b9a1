// Stand-in for Unity's Localization package (locales, settings, string database, LocalizedString, LocalizeStringEvent):
// a plain replacement for this project's tests, not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    /// <summary>
    /// The name argument is dropped and can't be read back, unlike Unity's attribute, which keeps
    /// it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DisplayNameAttribute : Attribute { public DisplayNameAttribute(string name) { } }

    public struct LocaleIdentifier
    {
        public string Code { get; }
        public LocaleIdentifier(string code) { Code = code ?? ""; }
        public static implicit operator LocaleIdentifier(string code) => new LocaleIdentifier(code);
        public override string ToString() => Code;
    }

    public class Locale
    {
        public LocaleIdentifier Identifier { get; }
        internal Locale(string code) { Identifier = code; }
        public override string ToString() => Identifier.Code;
    }

    [Serializable]
    public class LocalizedString
    {
        public TableReference TableReference { get; set; }
        public TableEntryReference TableEntryReference { get; set; }
        public LocalizedString() { }
        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            TableReference = tableReference;
            TableEntryReference = entryReference;
        }
        /// <summary>
        /// Only table names and entry keys count here, whereas Unity's references can also be set
        /// by table GUID or entry id.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(TableReference.TableCollectionName) || string.IsNullOrEmpty(TableEntryReference.Key);
        public string GetLocalizedString() => LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, TableEntryReference);
    }
}

namespace UnityEngine.Localization.Settings
{
    public interface ILocalesProvider
    {
        List<Locale> Locales { get; }
        Locale GetLocale(LocaleIdentifier id);
    }

    public interface IStartupLocaleSelector
    {
        Locale GetStartupLocale(ILocalesProvider availableLocales);
    }

    public class LocalesProvider : ILocalesProvider
    {
        /// <summary>
        /// A fixed list of English, French and Spanish (Spain), whereas Unity takes the available
        /// locales from the project's localization settings.
        /// </summary>
        public List<Locale> Locales { get; } = new List<Locale> { new Locale("en"), new Locale("fr"), new Locale("es-ES") };
        public Locale GetLocale(LocaleIdentifier id) => Locales.Find(l => l.Identifier.Code == id.Code);
    }

    public class LocalizationSettings
    {
        static AsyncOp init = new AsyncOp();
        static Locale selected;
        public static ILocalesProvider AvailableLocales { get; } = new LocalesProvider();
        public static List<IStartupLocaleSelector> StartupLocaleSelectors { get; } = new List<IStartupLocaleSelector>();
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
        public static event Action<Locale> SelectedLocaleChanged;

        // Initialisation completes at the first frame after first use or after a reset; reading the
        // selected locale (or a string) before then completes it at once, as Unity's WaitForCompletion does.
        static LocalizationSettings()
        {
            EngineLoop.EarlyUpdate += () => { if (!init.done) Initialize(); };
            EngineLoop.Resetting += () =>
            {
                init = new AsyncOp();
                selected = null;
                StartupLocaleSelectors.Clear();
                SelectedLocaleChanged = null;
            };
        }

        internal static bool IsReady => init.done;
        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation => new AsyncOperationHandle<LocalizationSettings>(init);
        public static AsyncOperationHandle<Locale> SelectedLocaleAsync => new AsyncOperationHandle<Locale>(init);

        public static Locale SelectedLocale
        {
            get { if (!init.done) Initialize(); return selected; }
            set
            {
                if (selected == value) return;
                selected = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        static void Initialize()
        {
            init.done = true;
            Locale pick = selected;
            foreach (var selector in StartupLocaleSelectors.ToArray()) pick ??= selector.GetStartupLocale(AvailableLocales);
            selected = pick ?? AvailableLocales.Locales[0];
            SelectedLocaleChanged?.Invoke(selected);
            init.Finish();
        }
    }

    public class LocalizedStringDatabase
    {
        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, params object[] arguments)
        {
            string s = StringTableData.Lookup(tableReference.TableCollectionName, tableEntryReference.Key, LocalizationSettings.SelectedLocale);
            return arguments != null && arguments.Length > 0 ? string.Format(s, arguments) : s;
        }

        public StringTable GetTable(TableReference tableReference) =>
            StringTableData.Table(tableReference.TableCollectionName, LocalizationSettings.SelectedLocale);
    }
}

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
        LocalizedString stringReference = new LocalizedString();
        public UnityEvent<string> OnUpdateString { get; set; } = new UnityEvent<string>();

        public LocalizedString StringReference
        {
            get => stringReference;
            set { stringReference = value; if (isActiveAndEnabled) RefreshString(); }
        }

        void OnEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += LocaleChanged;
            RefreshString();
        }

        void OnDisable() => LocalizationSettings.SelectedLocaleChanged -= LocaleChanged;

        void LocaleChanged(Locale locale) => RefreshString();

        // Before initialisation is done nothing is sent: the locale chosen then refreshes every enabled event.
        public void RefreshString()
        {
            if (stringReference == null || stringReference.IsEmpty || !LocalizationSettings.IsReady) return;
            OnUpdateString?.Invoke(stringReference.GetLocalizedString());
        }
    }
}

// The game only imports these two namespaces; a type in each makes them exist.
namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    internal interface IVariable { }
}

namespace UnityEngine.Localization.SmartFormat.Utilities
{
    internal enum TimeSpanFormatOptions { InheritDefaults }
}
