// Stand-in for the engine's player loop, Time, Debug, Application and Resources (engine substitute for running the scripts outside Unity).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop: one main thread, simulated time of 1/60 s a frame, messages by name,
    /// coroutines, awaitables, posted actions, tweens, scene loads and destroys.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static int assetScope, suspend;
        internal static readonly List<GameObject> roots = new();
        internal static readonly List<Behaviour> behaviours = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<Object> destroyQueue = new();
        private static readonly Queue<Behaviour> startQueue = new();
        private static readonly List<(float time, Awaitable awaitable)> timers = new();
        private static List<Action> posted = new();
        private static MainLoopContext context;
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new();

        public static bool QuitRequested { get; private set; }
        public static IReadOnlyList<GameObject> Roots => roots;

        /// <summary>A fresh engine: no objects, time 0, prefs read from prefsFile (empty when it doesn't exist).</summary>
        public static void Reset(string prefsFile = null)
        {
            DestroyAll();
            coroutines.Clear(); timers.Clear(); posted.Clear(); startQueue.Clear(); destroyQueue.Clear();
            Time.Reset();
            Debug.Errors.Clear();
            QuitRequested = false;
            DG.Tweening.DOTween.Clear();
            InputSystem.InputSystem.Clear();
            EventSystems.EventSystem.Clear();
            AddressableAssets.Addressables.Clear();
            Cursor.Clear();
            SceneManagement.SceneManager.Clear();
            PlayerPrefs.Open(prefsFile ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"prefs-{Guid.NewGuid():N}.json"));
            context = new MainLoopContext();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Objects built inside this scope are assets (prefabs): in no scene, never woken.</summary>
        public static IDisposable BuildingAsset() => new Scope(() => assetScope++, () => assetScope--);

        /// <summary>Objects built inside this scope get Awake/OnEnable only when it ends.</summary>
        internal static IDisposable Deferred() => new Scope(() => suspend++, () => suspend--);

        public static void Post(Action action) => posted.Add(action);

        public static void Quit() => QuitRequested = true;

        /// <summary>Destroys every object (OnDisable, OnDestroy) and writes the prefs.</summary>
        public static void Shutdown()
        {
            DestroyAll();
            PlayerPrefs.Save();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !QuitRequested; i--) Step();
        }

        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.Advance(FrameTime);
            RunStarts();
            foreach (var b in behaviours.ToArray())
                if (b.started && b.enabledCalled && !b.destroyed) Send(b, "Update");
            RunCoroutines(false);
            foreach (var timer in timers.ToArray())
                if (Time.time >= timer.time) { timers.Remove(timer); timer.awaitable.SetResult(); }
            var actions = posted;
            posted = new List<Action>();
            foreach (var action in actions) Guard(action);
            context.Drain();
            DG.Tweening.DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
            RunCoroutines(true);
            SceneManagement.SceneManager.Update();
            var dead = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in dead) DestroyNow(o);
            context.Drain();
        }

        internal static void AddTimer(float seconds, Awaitable awaitable) => timers.Add((Time.time + seconds, awaitable));

        private static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var b = startQueue.Dequeue();
                if (b.started || b.destroyed || !b.enabledCalled) continue;
                b.started = true;
                Send(b, "Start");
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.Ready(endOfFrame)) c.Advance();
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Calls a message method by name, found on the most derived type declaring it.</summary>
        internal static void Send(Behaviour b, string message)
        {
            var type = b.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try { method.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Wakes the active part of a hierarchy: Awake once, then OnEnable for enabled behaviours.</summary>
        internal static void Activate(GameObject go)
        {
            if (suspend > 0 || go.isAsset || go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b) Activate(b);
            foreach (var child in go.transform.children.ToArray())
                Activate(child.gameObject);
        }

        internal static void Activate(Behaviour b)
        {
            if (suspend > 0 || b.isAsset || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (!b.enabled || b.enabledCalled || b.destroyed || !b.gameObject.activeInHierarchy) return;
            b.enabledCalled = true;
            Send(b, "OnEnable");
            if (!b.started) startQueue.Enqueue(b);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b) Disable(b);
            foreach (var child in go.transform.children.ToArray())
                Deactivate(child.gameObject);
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy) StopCoroutines(b);
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            Send(b, "OnDisable");
        }

        internal static void StopCoroutines(Behaviour b)
        {
            foreach (var c in coroutines)
                if (c.owner == b) c.done = true;
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            switch (o)
            {
                case GameObject go:
                    foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                    foreach (var c in go.components.ToArray())
                        if (c is not Transform) DestroyNow(c);
                    go.destroyed = go.transform.destroyed = true;
                    if (go.transform.parent is not null) go.transform.parent.children.Remove(go.transform);
                    roots.Remove(go);
                    return;
                case Transform t:
                    DestroyNow(t.gameObject);
                    return;
                case Behaviour b:
                    Disable(b);
                    StopCoroutines(b);
                    if (b.awoken) Send(b, "OnDestroy");
                    behaviours.Remove(b);
                    break;
            }
            o.destroyed = true;
            if (o is Component comp) comp.gameObject.components.Remove(comp);
        }

        internal static void DestroyAll()
        {
            foreach (var go in roots.ToArray()) DestroyNow(go);
            roots.Clear();
            behaviours.Clear();
        }

        private sealed class Scope : IDisposable
        {
            private readonly Action exit;
            public Scope(Action enter, Action exit) { enter(); this.exit = exit; }
            public void Dispose() => exit();
        }

        /// <summary>Continuations of awaited tasks and async void exceptions run here, on the main loop.</summary>
        private sealed class MainLoopContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;

            public void Drain()
            {
                while (queue.TryDequeue(out var item)) Guard(() => item.Item1(item.Item2));
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Any value is accepted, negative ones included. Unity rejects a timeScale outside 0 to
        /// 100 with an error.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        /// <summary>
        /// Time moves only by the step passed in, which is FrameTime on each Step, and no wall
        /// clock is read. In Unity, deltaTime follows the real duration of each frame.
        /// </summary>
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        /// <summary>Errors logged since the engine was reset.</summary>
        public static readonly List<string> Errors = new();

        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message)
        {
            Errors.Add(message?.ToString());
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception) => LogError(exception);
    }

    public static class Application
    {
        /// <summary>
        /// Only sets the flag that Engine.Run checks before each frame. The current frame still
        /// completes and every object stays alive, whereas Quit in a Unity player shuts the
        /// application down.
        /// </summary>
        public static void Quit() => Engine.Quit();
    }

    /// <summary>
    /// UnloadUnusedAssets hands back an operation that is already done, unlike Unity, where the
    /// unload finishes over later frames.
    /// </summary>
    public static class Resources
    {
        /// <summary>Nothing is cached outside the loaders, so there is nothing to unload.</summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
    }
}
