using System;
using System.IO;
using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The host's part for the tests: a fresh engine world, a data folder, and scene objects wired as the editor would.
public static class World
{
    public static string Data { get; private set; }

    // A new world: the engine reset, an empty data folder, the Steam client running (with a user) or not.
    public static void Fresh(bool steam = false)
    {
        SteamClientHost.Reset();
        if (steam) SteamClientHost.Start(76561197960287930UL, "Tester"); else SteamClientHost.StartNotRunning();
        EngineLoop.Reset();
        Data = Path.Combine(Path.GetTempPath(), "cyvodex-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Data);
        Application.SetPersistentDataPath(Data);
    }

    // A scene object: created inactive, its components added and wired by `wire`, then woken as a scene load does.
    public static GameObject Make(string name, Action<GameObject> wire = null, params Type[] components)
    {
        GameObject go = null;
        EngineLoop.Build(() =>
        {
            go = new GameObject(name, components);
            wire?.Invoke(go);
        });
        return go;
    }

    // Gives every unset GameEvent field of the component its own event asset.
    public static T Events<T>(T component) where T : class
    {
        for (Type t = component.GetType(); t != null; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (f.FieldType == typeof(GameEvent) && f.GetValue(component) == null)
                {
                    var e = ScriptableObject.CreateInstance<GameEvent>();
                    e.name = f.Name;
                    f.SetValue(component, e);
                }
        return component;
    }

    public static void NoErrors() => Assert.Empty(EngineLoop.Errors);
}
