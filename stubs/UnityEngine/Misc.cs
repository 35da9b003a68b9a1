// Stand-in for Unity's Resources and JsonUtility: a plain replacement for this project's tests, not Unity's code.
// Resources serves what the host registers under a path; JsonUtility follows Unity's rules (public and
// [SerializeField] fields, nested [Serializable] types, arrays and List<T>, enums as numbers) on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<(string path, Object asset)> assets = new List<(string, Object)>();
        static Resources() => EngineLoop.Resetting += assets.Clear;
        static string Norm(string path) => path.Replace('\\', '/').Trim('/');
        // Host: makes an asset loadable at a path relative to a Resources folder, without extension.
        public static void Register(string path, Object asset) => assets.Add((Norm(path), asset));
        public static Object Load(string path) => Load<Object>(path);
        public static T Load<T>(string path) where T : Object
        {
            string p = Norm(path);
            return assets.Where(a => a.path == p && a.asset != null).Select(a => a.asset).OfType<T>().FirstOrDefault();
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string p = Norm(path);
            return assets.Where(a => a.asset != null && (p == "" || a.path == p || a.path.StartsWith(p + "/"))).Select(a => a.asset).OfType<T>().ToArray();
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        public static string ToJson(object obj) => obj == null ? "" : Write(obj, obj.GetType(), 0).ToJsonString(options);
        /// <summary>
        /// A top-level JSON array read into an array or List&lt;T&gt; type works in this stub,
        /// unlike Unity, whose FromJson throws an ArgumentException unless the JSON represents an
        /// object type.
        /// </summary>
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : (T)Read(JsonNode.Parse(json), typeof(T));

        static bool Simple(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);
        static bool IsList(Type t) => t.IsArray || t.IsGenericType;
        static Type ElementOf(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static bool Supported(Type t)
        {
            if (Simple(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Supported(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Supported(t.GetGenericArguments()[0]);
            // A class or struct without [Serializable] still passes here when it is declared in
            // the same assembly as this stub, so its fields are written and read; Unity skips
            // fields whose custom type lacks [Serializable].
            return !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract
                && (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(JsonUtility).Assembly);
        }

        // Base-class fields first, in declaration order, as Unity writes them.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new Stack<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Push(t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Supported(f.FieldType));
        }

        static JsonNode Write(object value, Type t, int depth)
        {
            if (Simple(t)) return JsonSerializer.SerializeToNode(value ?? "", t, options);
            if (IsList(t))
            {
                var array = new JsonArray();
                if (value != null) foreach (object item in (IEnumerable)value) array.Add(Write(item, ElementOf(t), depth));
                return array;
            }
            var obj = new JsonObject();
            if (depth > 10) return obj;
            value ??= Activator.CreateInstance(t, true);
            foreach (FieldInfo f in Fields(t)) obj[f.Name] = Write(f.GetValue(value), f.FieldType, depth + 1);
            return obj;
        }

        static object Read(JsonNode node, Type t)
        {
            if (Simple(t)) return node.Deserialize(t, options);
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ElementOf(t)));
                foreach (JsonNode item in node.AsArray()) list.Add(Read(item, ElementOf(t)));
                if (!t.IsArray) return list;
                Array array = Array.CreateInstance(ElementOf(t), list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            object obj = Activator.CreateInstance(t, true);
            if (node is JsonObject o)
                foreach (FieldInfo f in Fields(t))
                    if (o.TryGetPropertyValue(f.Name, out JsonNode v) && v != null)
                    {
                        // A value of the wrong kind is skipped and the field keeps its default, as in Unity.
                        try { f.SetValue(obj, Read(v, f.FieldType)); }
                        catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException) { }
                    }
            return obj;
        }
    }
}

// Only the namespace is imported by the game (TutorialPanel); the obsolete Must* assertion extensions are not used.
namespace UnityEngine.Assertions.Must
{
    public static class MustExtensions { }
}
