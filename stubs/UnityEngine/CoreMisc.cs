// Stand-in for the Unity engine's Debug, Application and serialization/inspector attributes: a plain replacement
// written for this project's tests, not Unity's code.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool Quiet { get; set; }
        static void Write(string kind, object message)
        {
            // Writes to standard output with a kind prefix instead of Unity's console, and writes
            // nothing while Quiet is set; the context argument of the overloads below is ignored.
            if (!Quiet) Console.Out.WriteLine(kind + (message ?? "Null"));
        }
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        /// <summary>
        /// Empty bodies: Unity draws these lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class Application
    {
        static string dataPath;
        public static string persistentDataPath
        {
            get
            {
                // Falls back to a folder under the user profile, created on each read, instead of
                // Unity's per-platform application path.
                string p = dataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cyvodex");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static void SetPersistentDataPath(string path) => dataPath = path;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed values here: Unity gives false for isPlaying outside Play mode and the project's
        /// own version string for version.
        /// </summary>
        public static bool isPlaying => true;
        public static string version => "1.0";
        public static string lastOpenedURL { get; private set; }
        public static event Action quitting;
        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
            quitting?.Invoke();
        }
        public static void OpenURL(string url)
        {
            // Only records and logs the URL; Unity opens it.
            lastOpenedURL = url;
            Debug.Log("OpenURL " + url);
        }
        internal static void ResetApp() { targetFrameRate = -1; lastOpenedURL = null; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type t2) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha) { } public ColorUsageAttribute(bool showAlpha, bool hdr) { } }
}

namespace UnityEngine
{
    // Host call: what the editor's inspector does, setting and reading a component's serialized fields by name.
    public static class Inspector
    {
        static System.Reflection.FieldInfo Field(Type t, string field)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(t + "." + field);
        }
        public static T Set<T>(this T target, string field, object value)
        {
            Field(target.GetType(), field).SetValue(target, value);
            return target;
        }
        public static object Get(this object target, string field) => Field(target.GetType(), field).GetValue(target);
        public static TV Get<TV>(this object target, string field) => (TV)Field(target.GetType(), field).GetValue(target);
    }
}
