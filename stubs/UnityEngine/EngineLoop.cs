// Stand-in for the Unity engine (UnityEngine): the frame loop that the engine would run, the clock,
// and coroutines. A host or a test calls Step; one step is 0.02 s, with one FixedUpdate each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Every frame here lasts exactly this long and runs FixedUpdate once, whereas in the
        /// engine frame time varies and a frame can run FixedUpdate zero or several times.
        /// </summary>
        public const float StepSeconds = 0.02f;

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static int frame;
        static int phase;

        /// <summary>Runs one frame: Start, FixedUpdate, Update, LateUpdate, OnGUI and the coroutines between them.</summary>
        public static void Step()
        {
            frame++;
            Time.Advance(frame);
            List<Component> live = LiveComponents();
            // Objects laid out while the game was not playing wake first, all before any Start.
            foreach (Component c in live)
                if (!c.awoken && Runs(c)) c.Activate();
            foreach (Component c in live)
            {
                if (c.started || !c.awoken || !Runs(c)) continue;
                c.started = true;
                object result = Call(c, "Start");
                if (result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
            }
            CallAll(live, "FixedUpdate");
            Resume(y => y is WaitForFixedUpdate, ++phase);
            // A routine that yields during Update waits for the next frame's pass.
            int beforeUpdate = ++phase;
            CallAll(live, "Update");
            Resume(y => !(y is WaitForFixedUpdate) && !(y is WaitForEndOfFrame), beforeUpdate);
            CallAll(live, "LateUpdate");
            CallAll(live, "OnGUI");
            // OnGUI runs once per frame here, so a queued click is seen in that single pass; the
            // engine calls OnGUI several times a frame, once per GUI event.
            GUILayout.clicked.Clear();
            Resume(y => y is WaitForEndOfFrame, ++phase);
            foreach (Object o in pendingDestroy.ToList()) Object.DestroyImmediate(o);
            pendingDestroy.Clear();
        }

        /// <summary>Steps frames until the given time has passed.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / StepSeconds);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Drops every object, coroutine and loaded asset and restarts the clock, for tests.</summary>
        public static void Reset()
        {
            foreach (GameObject g in sceneObjects.ToList())
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            sceneObjects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            Resources.loaded.Clear();
            frame = 0;
            Time.Advance(0);
            Input.touches = new Touch[0];
            Input.mousePresent = false;
        }

        static List<Component> LiveComponents()
        {
            var list = new List<Component>();
            foreach (GameObject g in sceneObjects.ToList())
                if (g.activeInHierarchy && !g.pendingActivation) list.AddRange(g.components);
            return list;
        }

        static bool Runs(Component c)
        {
            return !c.destroyed && c.isEnabled && c.gameObject.activeInHierarchy && Application.isPlaying;
        }

        static void CallAll(List<Component> live, string method)
        {
            foreach (Component c in live)
                if (c.started && Runs(c)) Call(c, method);
        }

        internal static object Call(Component c, string method)
        {
            return Invoke(c, FindMethod(c.GetType(), method, null, false), null);
        }

        internal static MethodInfo FindMethod(Type type, string name, object value, bool hasValue)
        {
            string key = type.FullName + "." + name + (hasValue ? "(" + (value == null ? "null" : value.GetType().FullName) + ")" : "()");
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name).ToArray();
                if (hasValue)
                    found = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 &&
                        (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
                if (found == null) found = candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls into game code; as in the engine, an exception is logged and the loop goes on.</summary>
        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            if (method == null) return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // COROUTINES -------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutinesOf(Component owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner).ToList())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        /// <summary>Resumes the routines waiting on this kind of yield that yielded before the cutoff.</summary>
        static void Resume(Func<object, bool> waitsHere, int cutoff)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.yieldPhase >= cutoff || !waitsHere(co.waitingOn)) continue;
                if (co.waitingOn is WaitForSeconds && Time.time < co.resumeAt) continue;
                if (co.waitingOn is Coroutine && !((Coroutine)co.waitingOn).done) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    co.stack.Push((IEnumerator)yielded);
                    continue;
                }
                co.waitingOn = yielded;
                co.yieldPhase = phase;
                if (yielded is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)yielded).seconds;
                return;
            }
            co.done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal int yieldPhase;
        internal float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get { return time; } }
        /// <summary>
        /// deltaTime never varies here and there is no time scale, so unscaledTime always equals
        /// time, unlike in the engine.
        /// </summary>
        public static float deltaTime { get { return EngineLoop.StepSeconds; } }
        public static float fixedDeltaTime { get { return EngineLoop.StepSeconds; } }

        internal static void Advance(int frame)
        {
            time = (float)(frame * (double)EngineLoop.StepSeconds);
        }
    }
}
