// Stand-in for the Unity engine's player loop, time, coroutines, messages, Instantiate/Destroy and scene loading:
// a plain replacement written for this project's tests, not Unity's code. The host (example or test) drives it
// through EngineLoop.Reset/Step/Run/Build and SceneManager.RegisterScene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Every Step advances the clock by exactly this amount, so frame timing never follows real
        /// elapsed time as it does in Unity.
        /// </summary>
        public const float FrameDelta = 1f / 60f;
        public static int Frame { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static readonly List<Exception> Errors = new List<Exception>();
        public static event Action Resetting, FixedStepped, EarlyUpdate, Updated, EndOfFrame;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
        static readonly List<(MonoBehaviour mb, string name, float time, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly LoopContext context = new LoopContext();
        static int building;
        static float fixedAccumulator;
        internal static bool inFrame;
        internal static int phase; // 0 idle, 1 fixed, 2 update, 3 late/end of frame

        public static void Reset()
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear(); coroutines.Clear(); pendingStart.Clear(); pendingDestroy.Clear(); invokes.Clear(); Errors.Clear();
            context.queue.Clear();
            Frame = 0; fixedAccumulator = 0; building = 0; inFrame = false; phase = 0; QuitRequested = false;
            Time.ResetClock();
            SceneManager.ResetScenes();
            Application.ResetApp();
            Resetting?.Invoke();
        }

        public static void Run(float seconds)
        {
            int steps = (int)Math.Ceiling(seconds / FrameDelta - 1e-3);
            for (int i = 0; i < steps && !QuitRequested; i++) Step();
        }

        public static void Build(Action build)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            building++;
            try { build(); }
            finally { building--; }
            if (building == 0) WakeAll();
        }

        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            inFrame = true;
            Frame++;
            Time.Advance(FrameDelta);
            RunPendingStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                phase = 1; Time.inFixedStep = true;
                foreach (MonoBehaviour mb in Running()) Call(mb, "FixedUpdate", null);
                foreach (Component c in LiveComponents()) Guard(() => c.EngineFixedStep(Time.fixedDeltaTime));
                Guard(() => FixedStepped?.Invoke());
                ResumeCoroutines(c => c.wait is WaitForFixedUpdate);
                Time.inFixedStep = false;
            }
            phase = 2;
            Guard(() => EarlyUpdate?.Invoke());
            RunPendingStarts();
            foreach (MonoBehaviour mb in Running()) Call(mb, "Update", null);
            RunInvokes();
            ResumeCoroutines(c => c.ReadyInUpdate());
            for (int n = context.queue.Count; n > 0; n--) { var (cb, st) = context.queue.Dequeue(); Guard(() => cb(st)); }
            foreach (Component c in LiveComponents()) Guard(() => c.EngineUpdate(Time.deltaTime, Time.unscaledDeltaTime));
            Guard(() => Updated?.Invoke());
            foreach (MonoBehaviour mb in Running()) Call(mb, "LateUpdate", null);
            phase = 3;
            ResumeCoroutines(c => c.wait is WaitForEndOfFrame);
            Guard(() => EndOfFrame?.Invoke());
            foreach (var d in pendingDestroy.ToArray())
                if (d.time <= Time.time) { pendingDestroy.Remove(d); DestroyNow(d.obj); }
            SceneManager.EndOfFrame();
            phase = 0;
            inFrame = false;
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Errors.Add(e); Debug.LogException(e); }
        }

        static IEnumerable<Component> LiveComponents() =>
            objects.ToArray().Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.ToArray()).Where(c => !c.destroyed);

        static IEnumerable<MonoBehaviour> Running() =>
            LiveComponents().OfType<MonoBehaviour>().ToArray().Where(mb => !mb.destroyed && mb.started && mb.enabledFlag && mb.gameObject.activeInHierarchy);

        internal static IEnumerable<T> FindAll<T>(bool includeInactive) =>
            objects.Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy)).SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>();

        // ----- messages -----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                if (m != null) break;
            }
            methods[(type, name)] = m;
            return m;
        }

        internal static void Call(object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Errors.Add(e.InnerException); Debug.LogException(e.InnerException); }
        }

        // ----- lifecycle -----
        internal static void Added(Component c)
        {
            if (building > 0 || !c.gameObject.activeInHierarchy) return;
            if (c is MonoBehaviour mb) Wake(mb); else Activate(c, true);
        }

        static void Activate(Component c, bool active)
        {
            if (c.engineActive == active) return;
            c.engineActive = active;
            c.EngineActiveChanged(active);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            if (!mb.destroyed && mb.enabledFlag && !mb.enableCalled && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
                Call(mb, "OnEnable", null);
            }
        }

        static void WakeAll()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (!(c is MonoBehaviour mb)) { if (!c.destroyed && go.activeInHierarchy) Activate(c, true); }
                        else if (!mb.destroyed && go.activeInHierarchy && (!mb.awoken || (mb.enabledFlag && !mb.enableCalled))) Wake(mb);
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Call(mb, "OnDisable", null);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (mb.enabledFlag) { if (building == 0) Wake(mb); }
            else Disable(mb);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            var list = new List<GameObject>();
            void Walk(GameObject g) { list.Add(g); foreach (Transform t in g.transform.children.ToArray()) if (t.gameObject.activeSelfFlag) Walk(t.gameObject); }
            Walk(go);
            foreach (GameObject g in list)
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) { if (!c.destroyed && (!active || building == 0)) Activate(c, active); continue; }
                    if (mb.destroyed) continue;
                    if (active) { if (building == 0 && g.activeInHierarchy) Wake(mb); }
                    else
                    {
                        Disable(mb);
                        mb.StopAllCoroutines();
                    }
                }
        }

        static void RunPendingStarts()
        {
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour mb in list)
                {
                    if (mb.destroyed || mb.started) continue;
                    if (!mb.enabledFlag || !mb.gameObject.activeInHierarchy) continue;
                    mb.started = true;
                    Call(mb, "Start", null);
                }
            }
        }

        // ----- destroy -----
        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroy.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c, go.activeInHierarchy);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject) Call(obj, "OnDestroy", null);
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (active) Disable(mb);
                mb.StopAllCoroutines();
                invokes.RemoveAll(i => i.mb == mb);
                if (mb.awoken) Call(mb, "OnDestroy", null);
            }
            c.destroyed = true;
        }

        // ----- invokes -----
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat) => invokes.Add((mb, name, Time.time + time, repeat));
        internal static void CancelInvoke(MonoBehaviour mb, string name) => invokes.RemoveAll(i => i.mb == mb && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour mb, string name) => invokes.Any(i => i.mb == mb && i.name == name);
        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.time > Time.time || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (inv.mb.destroyed) continue;
                if (inv.repeat >= 0) invokes.Add((inv.mb, inv.name, inv.time + Math.Max(inv.repeat, FrameDelta), inv.repeat));
                Call(inv.mb, inv.name, null);
            }
        }

        // ----- coroutines -----
        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && ready(c)) c.Advance();
        }

        // ----- instantiate -----
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                Object so = original;
                var copy = (Object)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                CopyFields(so, copy, typeof(Object), map);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var pairs = new List<(Component src, Component dst)>();
            GameObject CloneGo(GameObject src, Transform into)
            {
                var dst = new GameObject(src.name) { layer = src.layer, tag = src.tag };
                dst.activeSelfFlag = src.activeSelfFlag;
                if (src.transform.GetType() != typeof(Transform)) dst.AddComponent(src.transform.GetType());
                map[src] = dst; map[src.transform] = dst.transform;
                pairs.Add((src.transform, dst.transform));
                dst.transform.localPosition = src.transform.localPosition;
                dst.transform.localRotation = src.transform.localRotation;
                dst.transform.localScale = src.transform.localScale;
                if (into != null) { dst.transform.SetParent(into, false); }
                foreach (Component c in src.components.Skip(1).Where(x => !x.destroyed))
                {
                    var d = (Component)Activator.CreateInstance(c.GetType());
                    d.Attach(dst);
                    dst.components.Add(d);
                    map[c] = d;
                    pairs.Add((c, d));
                }
                foreach (Transform child in src.transform.children.ToArray()) CloneGo(child.gameObject, dst.transform);
                return dst;
            }
            building++;
            GameObject root;
            try
            {
                root = CloneGo(srcRoot, null);
                root.name = srcRoot.name + "(Clone)";
                foreach (var (src, dst) in pairs)
                {
                    if (src is Behaviour sb) ((Behaviour)dst).enabledFlag = sb.enabledFlag;
                    CopyFields(src, dst, src is Transform ? typeof(Transform) : typeof(Component), map);
                    dst.name = dst.gameObject.name;
                }
                if (parent != null) root.transform.SetParent(parent, worldStays);
                else if (!pos.HasValue) root.transform.SetPositionAndRotation(srcRoot.transform.position, srcRoot.transform.rotation);
                if (pos.HasValue) root.transform.SetPositionAndRotation(pos.Value, rot.Value);
            }
            finally { building--; }
            if (building == 0) WakeAll();
            return (Object)map[original];
        }

        static readonly Assembly stubs = typeof(EngineLoop).Assembly;

        static void CopyFields(object src, object dst, Type stopAt, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != stopAt && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool own = t.Assembly == stubs;
                    if (!own && (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || !Serializable(f.FieldType))) continue;
                    if (own && f.IsInitOnly && !f.FieldType.IsValueType) { CopyInto(f.GetValue(src), f.GetValue(dst), map); continue; }
                    f.SetValue(dst, Remap(f.GetValue(src), map, own));
                }
        }

        static void CopyInto(object src, object dst, Dictionary<object, object> map)
        {
            if (src is IList sl && dst is IList dl && !dl.IsFixedSize) { dl.Clear(); foreach (object o in sl) dl.Add(Remap(o, map, true)); }
            else if (src is IDictionary sd && dst is IDictionary dd) { dd.Clear(); foreach (DictionaryEntry e in sd) dd[e.Key] = Remap(e.Value, map, true); }
        }

        // Unity's serializer gives a component's serialized fields their empty values (never null).
        internal static void InitSerialized(object o, int depth)
        {
            if (depth > 6) return;
            for (Type t = o.GetType(); t != null && t.Assembly != stubs; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || ft.IsValueType || f.GetValue(o) != null) continue;
                    if (typeof(Object).IsAssignableFrom(ft) || typeof(Delegate).IsAssignableFrom(ft) || !Serializable(ft) || ft.IsAbstract || ft.IsInterface) continue;
                    object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
                        : ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(ft, true) : null;
                    if (v == null) continue;
                    f.SetValue(o, v);
                    if (!ft.IsArray && v.GetType().Assembly != stubs && !(v is IList)) InitSerialized(v, depth + 1);
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == stubs) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object Remap(object v, Dictionary<object, object> map, bool own)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is IEngineCloneable ec) return map[v] = ec.CloneFor(x => x != null && map.TryGetValue(x, out object y) ? y : x);
            Type t = v.GetType();
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = copy;
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, own), i);
                return copy;
            }
            if (v is Delegate) return v;
            if (v is IList || v is IDictionary)
            {
                object copy = Activator.CreateInstance(t);
                map[v] = copy;
                CopyInto(v, copy, map);
                return copy;
            }
            if (t.IsValueType && t.IsPrimitive == false && t.Assembly != stubs && !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            if (!t.IsValueType && !own && !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            if (!t.IsValueType && own && t.Assembly == stubs && !t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) == null) return v;
            object clone = t.IsValueType ? v : (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t));
            if (!t.IsValueType) map[v] = clone;
            CopyFields(v, clone, typeof(object), map);
            return clone;
        }

        sealed class LoopContext : SynchronizationContext
        {
            internal readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public static class Time
    {
        static float scaledDelta, unscaledDelta;
        internal static bool inFixedStep;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Advances only by FrameDelta in Advance, once per Step, and stays fixed within a frame;
        /// Unity's value follows the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        internal static float levelLoadTime;
        /// <summary>
        /// Never advances and stays 0 in this stub, while Unity moves it forward by fixedDeltaTime
        /// on each fixed step.
        /// </summary>
        public static float fixedTime { get; private set; }
        public static int frameCount => EngineLoop.Frame;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Defaults to 1/60 here, while Unity's default fixed timestep is 0.02 seconds. With this
        /// default and timeScale 1, the accumulator in Step runs exactly one fixed step per frame.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = EngineLoop.FrameDelta;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : scaledDelta;
        public static float unscaledDeltaTime => inFixedStep ? fixedDeltaTime : unscaledDelta;
        /// <summary>
        /// Returns deltaTime with no smoothing, unlike Unity, which smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;

        internal static void Advance(float dt)
        {
            unscaledDelta = dt;
            scaledDelta = dt * timeScale;
            time += scaledDelta;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }
        internal static void ResetClock()
        {
            time = unscaledTime = realtimeSinceStartup = fixedTime = levelLoadTime = 0;
            scaledDelta = unscaledDelta = 0;
            timeScale = 1f; fixedDeltaTime = EngineLoop.FrameDelta; inFixedStep = false;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < until;
                if (!wait) until = -1;
                return wait;
            }
        }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Stored but ignored in this stub, where async loads run in the order they were requested.
        /// Unity uses it to order pending async operations.
        /// </summary>
        public int priority { get; set; }
        /// <summary>
        /// A handler added after Complete has run is never called here. Unity calls a handler at
        /// once when it is added to an operation that has already completed.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { progress = 1f; isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal bool done;
        int resumeFrame;
        float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner; root = routine;
            stack.Push(routine);
            EngineLoop.coroutines.Add(this);
        }

        internal bool ReadyInUpdate()
        {
            switch (wait)
            {
                case WaitForEndOfFrame _: case WaitForFixedUpdate _: return false;
                case WaitForSeconds _: return Time.time >= resumeTime;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.done;
                default: return EngineLoop.Frame >= resumeFrame;
            }
        }

        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    EngineLoop.Errors.Add(e); Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested && !(cur is Coroutine)) { stack.Push(nested); continue; }
                wait = cur;
                resumeFrame = EngineLoop.Frame + 1;
                if (cur is WaitForSeconds ws) resumeTime = Time.time + ws.seconds;
                if (cur is WaitForEndOfFrame && EngineLoop.phase == 3) resumeFrame = EngineLoop.Frame + 1;
                return;
            }
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
            EngineLoop.coroutines.Remove(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        public string name => SceneManager.NameOf(handle);
        public int buildIndex => SceneManager.IndexOf(handle);
        public bool isLoaded => handle != 0;
        public bool IsValid() => handle != 0;
    }

    public static class SceneManager
    {
        internal const int DontDestroyScene = -1;
        internal static int ActiveHandle = 1;
        static int nextHandle = 1;
        static readonly List<(string name, Action build)> registered = new List<(string, Action)>();
        static readonly Dictionary<int, int> handleIndex = new Dictionary<int, int>();
        static object pendingLoad;
        static readonly List<(AsyncOperation op, int index)> asyncLoads = new List<(AsyncOperation, int)>();
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            while (registered.Count <= buildIndex) registered.Add((null, null));
            registered[buildIndex] = (name, build);
        }

        internal static string NameOf(int handle) => handle == DontDestroyScene ? "DontDestroyOnLoad" : handleIndex.TryGetValue(handle, out int i) && i >= 0 ? registered[i].name : "";
        internal static int IndexOf(int handle) => handleIndex.TryGetValue(handle, out int i) ? i : -1;
        public static Scene GetActiveScene() => new Scene(ActiveHandle);
        public static int sceneCountInBuildSettings => registered.Count;

        static int Find(string name)
        {
            int i = registered.FindIndex(s => s.name == name);
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        public static void LoadScene(string sceneName) => LoadScene(Find(sceneName));
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= registered.Count) throw new ArgumentException("Scene with build index " + sceneBuildIndex + " couldn't be loaded");
            // Outside a frame, the scene loads at once, before LoadScene returns. Inside a frame,
            // it waits for SceneManager.EndOfFrame. Unity always completes a LoadScene on a later
            // frame.
            if (EngineLoop.inFrame) pendingLoad = sceneBuildIndex; else Load(sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(Find(sceneName));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            asyncLoads.Add((op, sceneBuildIndex));
            return op;
        }

        internal static void EndOfFrame()
        {
            if (pendingLoad is int index) { pendingLoad = null; Load(index); }
            foreach (var (op, index2) in asyncLoads.ToArray())
            {
                if (op.progress < 0.9f) { op.progress = 0.9f; continue; }
                if (!op.allowSceneActivation) continue;
                asyncLoads.Remove((op, index2));
                Load(index2);
                op.Complete();
            }
        }

        static void Load(int index)
        {
            Scene old = GetActiveScene();
            foreach (GameObject go in EngineLoop.objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && go.sceneHandle != DontDestroyScene) EngineLoop.DestroyNow(go);
            if (old.IsValid()) sceneUnloaded?.Invoke(old);
            ActiveHandle = ++nextHandle;
            handleIndex[ActiveHandle] = index;
            Time.levelLoadTime = Time.time;
            EngineLoop.Build(() => registered[index].build?.Invoke());
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void ResetScenes()
        {
            registered.Clear(); handleIndex.Clear(); asyncLoads.Clear(); pendingLoad = null;
            ActiveHandle = ++nextHandle;
        }
    }
}
