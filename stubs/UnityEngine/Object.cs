/*
 * Stand-in for Unity: Object, GameObject, Component, Behaviour, MonoBehaviour and Transform.
 * Objects compare equal to null once destroyed; Instantiate deep-copies a GameObject tree the way
 * Unity's serializer does (public and [SerializeField] fields, references inside the copied tree
 * pointed at the copies); Destroy takes effect at the end of the frame (see PlayerLoop).
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute { }

    public class Object {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public override string ToString() {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b) {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) {
            if (!IsNull(obj))
                PlayerLoop.pendingDestroy.Add(obj);
        }

        public static Object Instantiate(Object original) {
            return Clone(original, null, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Clone(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object {
            return (T)Clone(original, null, Quaternion.identity);
        }

        static Object Clone(Object original, Vector3? position, Quaternion rotation) {
            // An Object that is neither a GameObject nor a Component fails this cast and throws
            // here, whereas Unity can clone any Object.
            GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = position ?? source.transform.position;
            copy.transform.localEulerAngles = position.HasValue ? rotation.eulerAngles : source.transform.localEulerAngles;
            copy.transform.localScale = source.transform.localScale;
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
            var copy = new GameObject(source.name, parent);
            copy.activeSelf = source.activeSelf;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components) {
                if (c is Transform)
                    continue;
                var made = (Component)System.Activator.CreateInstance(c.GetType(), true);
                copy.Attach(made);
                map[c] = made;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
            for (System.Type t = from.GetType(); t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsDefined(typeof(System.NonSerializedAttribute)))
                        continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)))
                        continue;
                    object value;
                    if (CopyValue(f.GetValue(from), map, out value))
                        f.SetValue(to, value);
                }
            }
        }

        // Unity serializes values, Objects, one-dimensional arrays of those and UnityEvents; other
        // fields keep the copy's initial value.
        static bool CopyValue(object value, Dictionary<Object, Object> map, out object copy) {
            copy = value;
            if (value == null || value is string || value is System.ValueType)
                return true;
            var obj = value as Object;
            if (!ReferenceEquals(obj, null)) {
                Object mapped;
                if (map.TryGetValue(obj, out mapped))
                    copy = mapped;
                return true;
            }
            var evt = value as Events.UnityEventBase;
            if (evt != null) {
                copy = evt.Copy(map);
                return true;
            }
            // List<T> fields and fields of [Serializable] classes, which Unity copies, fall
            // through here and keep the copy's initial value.
            var array = value as System.Array;
            if (array == null || array.Rank != 1)
                return false;
            var result = System.Array.CreateInstance(array.GetType().GetElementType(), array.Length);
            for (int i = 0; i < array.Length; i++) {
                object element;
                if (!CopyValue(array.GetValue(i), map, out element))
                    return false;
                result.SetValue(element, i);
            }
            copy = result;
            return true;
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        internal GameObject(string name, Transform parent) {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            if (parent == null)
                PlayerLoop.roots.Add(this);
            else
                transform.SetParentRaw(parent);
        }

        internal void Attach(Component c) {
            c.gameObject = this;
            components.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null)
                PlayerLoop.unstarted.Add(mb);
        }

        public bool activeInHierarchy {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool inScene {
            get {
                Transform t = transform;
                while (t.parent != null)
                    t = t.parent;
                return !destroyed && !t.gameObject.isPrefab;
            }
        }

        /// <summary>
        /// Unity also calls OnEnable or OnDisable on the object's scripts when this changes the
        /// active state; this stub only sets the flag.
        /// </summary>
        public void SetActive(bool value) {
            activeSelf = value;
        }

        public T GetComponent<T>() {
            foreach (Component c in components)
                if (c is T)
                    return (T)(object)c;
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new() {
            var c = new T();
            Attach(c);
            return c;
        }

        /// <summary>The first active object of the scene with that name, in hierarchy order.</summary>
        public static GameObject Find(string name) {
            // Unity also accepts a path with '/' separators; here the whole argument is matched
            // against single names.
            foreach (GameObject go in PlayerLoop.Live(true))
                if (go.name == name)
                    return go;
            return null;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain field here; in Unity enabled is a property whose change calls OnEnable or
        /// OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        public void Invoke(string methodName, float time) {
            PlayerLoop.AddInvoke(this, methodName, time, -1);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) {
            PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() {
            PlayerLoop.CancelInvokes(this);
        }
    }

    /// <summary>
    /// Position is the world position: the parent's position plus the local position scaled by the
    /// parent's scale (rotation is kept but does not move children, which no caller needs).
    /// </summary>
    public class Transform : Component, IEnumerable {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent {
            get { return parentTransform; }
            // Unity's parent setter keeps world rotation and scale too; here only the world
            // position is kept, so localScale and localEulerAngles carry over unchanged.
            set {
                Vector3 world = position;
                SetParentRaw(value);
                position = world;
            }
        }

        internal void SetParentRaw(Transform value) {
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            else
                PlayerLoop.roots.Remove(gameObject);
            parentTransform = value;
            if (value != null)
                value.children.Add(this);
            else if (!gameObject.destroyed)
                PlayerLoop.roots.Add(gameObject);
        }

        public Vector3 lossyScale {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position {
            get {
                if (parentTransform == null)
                    return localPosition;
                return parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            }
            set {
                if (parentTransform == null) {
                    localPosition = value;
                    return;
                }
                Vector3 s = parentTransform.lossyScale;
                Vector3 d = value - parentTransform.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public int childCount { get { return children.Count; } }

        /// <summary>A direct child by name, active or not.</summary>
        public Transform Find(string n) {
            // Unity's Transform.Find also accepts paths such as "a/b"; here only one level is
            // searched, by exact name.
            foreach (Transform c in children)
                if (c.name == n)
                    return c;
            return null;
        }

        public void Rotate(Vector3 eulers) {
            // Unity rotates by a quaternion in local space and reads localEulerAngles back within
            // 0 to 360; here the angles are simply added and never wrapped.
            localEulerAngles += eulers;
        }

        public void Rotate(float x, float y, float z) {
            Rotate(new Vector3(x, y, z));
        }

        public IEnumerator GetEnumerator() {
            return children.ToArray().GetEnumerator();
        }
    }
}
