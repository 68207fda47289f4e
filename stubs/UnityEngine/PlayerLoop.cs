/*
 * Stand-in for Unity's player loop: the scene (its root objects), prefabs kept out of it, and the
 * frame. A frame runs, in Unity's order: Start of new behaviours, network messages, mouse messages
 * to the topmost collider under the mouse, Start again, Update, due Invoke calls, then the
 * Destroy calls of the frame. An exception in a callback is logged and the frame goes on. Tests
 * step frames with a fixed deltaTime; the programs step in real time (TextScreen.Run).
 */
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class PlayerLoop {
        class Invocation {
            public MonoBehaviour target;
            public string method;
            public double due;
            public float rate;
            public long order;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<System.Type, Dictionary<string, MethodInfo>> methods = new Dictionary<System.Type, Dictionary<string, MethodInfo>>();
        static long invokeOrder;
        static double clock;
        static Collider2D mouseOver;

        /// <summary>Every line that Debug.Log and the loop wrote, errors included.</summary>
        public static readonly List<string> log = new List<string>();
        /// <summary>Where log lines are echoed as they come (the programs' console).</summary>
        public static System.IO.TextWriter output;

        /// <summary>An empty scene at time 0, with the network shut down.</summary>
        public static void Reset() {
            Network.Shutdown();
            roots.Clear();
            unstarted.Clear();
            pendingDestroy.Clear();
            invokes.Clear();
            log.Clear();
            clock = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            mouseOver = null;
            Input.pendingButton = -1;
            Input.EndFrame();
            Input.mouseWorldPosition = new Vector2(-100, -100);
        }

        /// <summary>Takes the object and its children out of the scene: an asset that only
        /// Instantiate copies.</summary>
        public static GameObject Prefab(GameObject go) {
            go.transform.parent = null;
            roots.Remove(go);
            go.isPrefab = true;
            foreach (MonoBehaviour mb in unstarted.ToArray())
                if (!mb.gameObject.inScene)
                    unstarted.Remove(mb);
            return go;
        }

        /// <summary>Runs frames of deltaTime until seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime) {
            for (double end = clock + seconds - 1e-6; clock < end;)
                Step(deltaTime);
        }

        public static void Step(float deltaTime) {
            clock += deltaTime;
            Time.deltaTime = deltaTime;
            Time.time = (float)clock;
            StartNew();
            Network.Update();
            MouseMessages();
            StartNew();
            foreach (GameObject go in Live(true))
                foreach (Component c in go.components.ToArray()) {
                    var mb = c as MonoBehaviour;
                    if (mb != null && mb.started && mb.enabled && !mb.destroyed)
                        Call(mb, "Update", null);
                }
            RunInvokes();
            DestroyPending();
            Input.EndFrame();
        }

        internal static void Write(string line) {
            log.Add(line);
            if (output != null)
                output.WriteLine(line);
        }

        /// <summary>The scene's objects in hierarchy order; activeOnly skips inactive branches.</summary>
        internal static List<GameObject> Live(bool activeOnly) {
            var list = new List<GameObject>();
            foreach (GameObject root in roots.ToArray())
                Collect(root, activeOnly, list);
            return list;
        }

        static void Collect(GameObject go, bool activeOnly, List<GameObject> list) {
            if (go.destroyed || (activeOnly && !go.activeSelf))
                return;
            list.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
                Collect(child.gameObject, activeOnly, list);
        }

        internal static IEnumerable<Collider2D> Colliders() {
            foreach (GameObject go in Live(true))
                foreach (Component c in go.components)
                    if (c is Collider2D && ((Collider2D)c).enabled)
                        yield return (Collider2D)c;
        }

        /// <summary>The collider the mouse messages go to: nearest the camera (smallest z), and
        /// of equal ones the last made.</summary>
        static Collider2D TopmostAt(Vector2 point) {
            Collider2D top = null;
            foreach (Collider2D c in Colliders()) {
                if (!c.Contains(point))
                    continue;
                if (ReferenceEquals(top, null) || c.transform.position.z < top.transform.position.z
                    || (c.transform.position.z == top.transform.position.z && c.id > top.id))
                    top = c;
            }
            return top;
        }

        static void MouseMessages() {
            Collider2D top = TopmostAt(Input.mouseWorldPosition);
            if (!ReferenceEquals(mouseOver, top)) {
                if (mouseOver != null)
                    SendMessage(mouseOver.gameObject, "OnMouseExit", null);
                mouseOver = top;
                if (top != null)
                    SendMessage(top.gameObject, "OnMouseEnter", null);
            }
            if (top == null)
                return;
            if (Input.buttonsDown[0])
                SendMessage(top.gameObject, "OnMouseDown", null);
            SendMessage(top.gameObject, "OnMouseOver", null);
        }

        static void StartNew() {
            foreach (MonoBehaviour mb in unstarted.ToArray()) {
                if (mb.destroyed) {
                    unstarted.Remove(mb);
                    continue;
                }
                if (!mb.enabled || !mb.gameObject.activeInHierarchy || !mb.gameObject.inScene || pendingDestroy.Contains(mb))
                    continue;
                unstarted.Remove(mb);
                mb.started = true;
                Call(mb, "Start", null);
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate) {
            invokes.Add(new Invocation { target = target, method = method, due = clock + time, rate = rate, order = invokeOrder++ });
        }

        internal static void CancelInvokes(MonoBehaviour target) {
            invokes.RemoveAll(i => ReferenceEquals(i.target, target));
        }

        /// <summary>Due calls in time order; a repeating call catches up when its rate is shorter
        /// than the frame.</summary>
        static void RunInvokes() {
            while (true) {
                Invocation next = null;
                foreach (Invocation i in invokes)
                    if (i.due <= clock + 1e-6 && (next == null || i.due < next.due || (i.due == next.due && i.order < next.order)))
                        next = i;
                if (next == null)
                    return;
                if (next.rate > 0 && !next.target.destroyed)
                    next.due += next.rate;
                else
                    invokes.Remove(next);
                if (!next.target.destroyed)
                    Call(next.target, next.method, null);
            }
        }

        static void DestroyPending() {
            Object[] list = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in list) {
                if (o.destroyed)
                    continue;
                var go = o as GameObject;
                if (go != null) {
                    MarkDestroyed(go);
                    go.transform.SetParentRaw(null);
                } else if (!(o is Transform)) {
                    var c = (Component)o;
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
        }

        static void MarkDestroyed(GameObject go) {
            go.destroyed = true;
            foreach (Component c in go.components)
                c.destroyed = true;
            foreach (Transform child in go.transform.children)
                MarkDestroyed(child.gameObject);
        }

        /// <summary>Calls the method of that name on every enabled script of the object; the
        /// argument is passed when the method takes one.</summary>
        internal static void SendMessage(GameObject go, string name, object arg) {
            foreach (Component c in go.components.ToArray()) {
                var mb = c as MonoBehaviour;
                if (mb != null && mb.enabled && !mb.destroyed)
                    Call(mb, name, arg);
            }
        }

        /// <summary>Sends the message to every script of the scene's active objects.</summary>
        internal static void Broadcast(string name, object arg) {
            foreach (GameObject go in Live(true))
                SendMessage(go, name, arg);
        }

        internal static MethodInfo Method(System.Type type, string name) {
            Dictionary<string, MethodInfo> byName;
            if (!methods.TryGetValue(type, out byName))
                methods[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo found;
            if (byName.TryGetValue(name, out found))
                return found;
            for (System.Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name) {
                        found = m;
                        break;
                    }
            byName[name] = found;
            return found;
        }

        static void Call(MonoBehaviour target, string name, object arg) {
            MethodInfo m = Method(target.GetType(), name);
            if (m != null)
                Call(target, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
        }

        internal static void Call(object target, MethodInfo m, object[] args) {
            try {
                m.Invoke(target, args);
            } catch (TargetInvocationException e) {
                Write("Error: " + e.InnerException);
            }
        }
    }
}
