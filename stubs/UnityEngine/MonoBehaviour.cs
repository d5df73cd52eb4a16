// Stand-in for the Unity engine (not Unity's code): MonoBehaviour with its messages, coroutines and
// Invoke, and EngineLoop, the frame step that a host program or a test calls in Unity's place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string, Type), MethodInfo> messages = new Dictionary<(Type, string, Type), MethodInfo>();
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<(string method, float due)> invokes = new List<(string, float)>();
        internal bool started;

        public static void print(object message) => Debug.Log(message);

        static MethodInfo FindMessage(Type type, string message, Type argument)
        {
            if (messages.TryGetValue((type, message, argument), out MethodInfo found)) return found;
            Type[] parameters = argument == null ? Type.EmptyTypes : new[] { argument };
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
            return messages[(type, message, argument)] = found;
        }

        internal bool HasMessage(string message) => FindMessage(GetType(), message, null) != null;

        internal override void SendMessageLocal(string message) => SendMessageLocal(message, null);

        internal void SendMessageLocal(string message, object value)
        {
            MethodInfo method = FindMessage(GetType(), message, value?.GetType());
            if (method == null) return;
            object result;
            try { result = method.Invoke(this, value == null ? null : new[] { value }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            if (result is IEnumerator routine) StartCoroutine(routine);
        }

        internal void RunStart()
        {
            started = true;
            SendMessageLocal("Start");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }
        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine == null) return;
            coroutine.done = true;
            coroutines.Remove(coroutine);
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.root == routine) StopCoroutine(c);
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) StopCoroutine(c);
        }

        public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time));
        public void CancelInvoke() => invokes.Clear();
        public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.method == methodName);

        internal void RunInvokes()
        {
            foreach (var entry in invokes.ToArray())
            {
                if (entry.due > Time.time || !invokes.Remove(entry)) continue;
                // A name with no matching parameterless method is dropped silently here, since
                // SendMessageLocal returns when nothing is found; Unity logs an error that the
                // invoked method couldn't be called.
                SendMessageLocal(entry.method);
                if (!Alive(this)) return;
            }
        }

        internal void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                // The array includes routines started during this frame's Update, and one that
                // yielded null is Ready at once, so it steps a second time in the same frame;
                // Unity resumes a routine that yields null only on the next frame.
                if (c.done || !c.Ready()) continue;
                c.Step();
                if (!Alive(this)) return;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitingFor;
        float resumeTime, resumeRealtime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.time >= resumeTime;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= resumeRealtime;
                case Coroutine other: return other.done;
                case AsyncOperation operation: return operation.isDone;
                default: return true;
            }
        }

        /// <summary>Runs the routine to its next yield, entering nested enumerators as Unity does.</summary>
        internal void Step()
        {
            waitingFor = null;
            while (stack.Count > 0 && !done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                waitingFor = current;
                if (current is WaitForSeconds w) resumeTime = Time.time + w.seconds;
                if (current is WaitForSecondsRealtime r) resumeRealtime = Time.realtimeSinceStartup + r.seconds;
                return;
            }
            Finish();
        }

        void Finish()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    /// <summary>
    /// The engine's player loop: one call to <see cref="Step"/> is one frame. Start runs before a
    /// behaviour's first Update, FixedUpdate runs once per fixed step of scaled time, then Update,
    /// Invoke timers, coroutines and LateUpdate; destroys and scene loads take effect at the end of
    /// the frame.
    /// </summary>
    public static class EngineLoop
    {
        static readonly List<(Object target, float due)> pendingDestroys = new List<(Object, float)>();
        static float fixedAccumulator;

        internal static void ScheduleDestroy(Object target, float delay) => pendingDestroys.Add((target, Time.time + delay));

        /// <summary>The awake behaviours on active objects, enabled or not.</summary>
        static List<MonoBehaviour> AwakeBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.all)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb && mb.awoken) list.Add(mb);
            return list;
        }

        static void Send(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && mb.HasMessage(message) && mb.isActiveAndEnabled) mb.SendMessageLocal(message);
        }

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            // Behaviours added by a Start get theirs in the same pass, before any Update.
            for (List<MonoBehaviour> pending; (pending = AwakeBehaviours().FindAll(mb => !mb.started && mb.enabled)).Count > 0;)
                foreach (MonoBehaviour mb in pending) if (mb.isActiveAndEnabled && !mb.started) mb.RunStart();
            List<MonoBehaviour> behaviours = AwakeBehaviours();
            float frameDelta = Time.deltaTime;
            fixedAccumulator += frameDelta;
            while (Time.timeScale > 0f && fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.FixedStep(true, frameDelta);
                Send(behaviours, "FixedUpdate");
                Time.FixedStep(false, frameDelta);
            }
            Send(behaviours, "Update");
            foreach (MonoBehaviour mb in behaviours)
                if (mb.invokes.Count > 0 && Object.Alive(mb)) mb.RunInvokes();
            foreach (MonoBehaviour mb in behaviours)
                if (mb.coroutines.Count > 0 && Object.Alive(mb) && mb.gameObject.activeInHierarchy) mb.RunCoroutines();
            Send(behaviours, "LateUpdate");
            EndOfFrame();
            Input.EndFrame();
        }

        /// <summary>Starts over as a fresh player would: every object is destroyed and time, input
        /// and pending destroys and loads are cleared.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToArray())
                if (Object.Alive(go) && go.transform.parent == null) go.DestroyNow();
            pendingDestroys.Clear();
            fixedAccumulator = 0f;
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.Reset();
        }

        static void EndOfFrame()
        {
            foreach (var entry in pendingDestroys.ToArray())
            {
                if (entry.due > Time.time) continue;
                pendingDestroys.Remove(entry);
                if (Object.Alive(entry.target)) entry.target.DestroyNow();
            }
            SceneManagement.SceneManager.RunPendingLoad();
        }
    }
}
