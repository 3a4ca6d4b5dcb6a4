// Stand-in for the Unity 4 engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour, Transform and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects are registered in Engine's lists and stamped with Engine.generation, so anything
    /// made before the last reset reads as destroyed. Destroy only queues the object, and clones
    /// are made by copying fields and remapping references. Transform keeps world positions only,
    /// with no local space, and a parent's rotation does not turn its children.
    /// </summary>
    public class Object
    {
        string _name = "";
        internal bool destroyed;
        internal int generation = Engine.generation;

        public virtual string name { get { return _name; } set { _name = value; } }

        /// <summary>Destroyed, or made before the last Engine.Reset.</summary>
        internal bool IsDestroyed { get { return destroyed || generation != Engine.generation; } }

        internal static bool Alive(Object o) { return o is not null && !o.IsDestroyed; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.IsDestroyed;
            if (b is null) return a.IsDestroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other is null && IsDestroyed;
        }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- creation and destruction ----

        public static Object Instantiate(Object original)
        {
            return Copy(original, null, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Copy(original, position, rotation);
        }

        /// <summary>A GameObject (or a component's GameObject, returning the matching component) is cloned
        /// with its components and children into the scene; other objects are copied as they are.</summary>
        static Object Copy(Object original, Vector3? position, Quaternion rotation)
        {
            if (original is null) throw new ArgumentException("The thing you want to instantiate is null.");
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go is null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.destroyed = false;
                copy.generation = Engine.generation;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var clones = new List<Component>();
            var root = CloneTree(go, null, map, clones);
            root.name = go.name + "(Clone)";
            foreach (var c in clones) RemapFields(c, map);
            if (position.HasValue)
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation;
            }
            if (!Engine.building && root.activeInHierarchy) root.AwakeTree();
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> clones)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelf = src.activeSelf;
            go.transform.position = src.transform.position;
            go.transform.rotation = src.transform.rotation;
            if (parent is not null) go.transform.SetParent(parent);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)c.MemberwiseClone();
                copy.destroyed = false;
                copy.generation = Engine.generation;
                copy.ResetForClone();
                go.Attach(copy);
                map[c] = copy;
                clones.Add(copy);
            }
            foreach (var child in src.transform.children.ToList())
                CloneTree(child.gameObject, go.transform, map, clones);
            return go;
        }

        /// <summary>Points object fields (and List/array elements) that referenced the original hierarchy at the clone's.</summary>
        static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = f.GetValue(c);
                    if (value is Object o)
                    {
                        if (map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                    }
                    else if (value is Array array)
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var m)) copy.SetValue(m, i);
                        f.SetValue(c, copy);
                    }
                    else if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var m) ? m : e);
                        f.SetValue(c, copy);
                    }
                }
            }
        }

        /// <summary>Destroyed at the end of the frame.</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        /// <summary>Destroyed at the end of the frame once delay seconds (scaled time) have passed.</summary>
        public static void Destroy(Object obj, float delay)
        {
            if (Alive(obj)) Engine.pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Engine.clock + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Alive(obj)) return;
            IEnumerable<Object> parts = obj is GameObject g ? g.components : new[] { obj };
            foreach (var b in parts.OfType<MonoBehaviour>().Where(b => b.awoken).ToList()) Engine.Call(b, "OnDestroy");
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components) c.destroyed = true;
                Engine.components.RemoveAll(c => ReferenceEquals(c.gameObject, go));
                go.transform.SetParent(null);
                Engine.gameObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) return; // a transform goes with its GameObject only
                c.gameObject.components.Remove(c);
                Engine.components.Remove(c);
            }
            obj.destroyed = true;
        }

        /// <summary>Keeps the object's root (and so the whole hierarchy) through Engine.Load.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.gameObject : target as GameObject;
            if (go is not null) go.Root.kept = true;
        }

        // ---- queries (components on active scene objects) ----

        public static Object FindObjectOfType(Type type)
        {
            return Engine.SceneComponents(true).FirstOrDefault(type.IsInstanceOfType);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.SceneComponents(true).OfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.SceneComponents(true).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab, kept;
        Transform _transform;

        /// <summary>
        /// A plain field here; Unity's tag setter throws for a tag that is not defined.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;

        /// <summary>A new object in the running scene (or a prefab object once parented under an Engine.Prefab root).</summary>
        public GameObject(string name)
        {
            this.name = name;
            Engine.gameObjects.Add(this);
            _transform = new Transform();
            Attach(_transform);
        }

        public Transform transform { get { return _transform; } }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal GameObject Root
        {
            get
            {
                var t = transform;
                while (t.parent is not null) t = t.parent;
                return t.gameObject;
            }
        }

        /// <summary>Live and part of the running scene (not a prefab).</summary>
        internal bool InScene { get { return !IsDestroyed && !Root.prefab; } }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Engine.components.Add(c);
        }

        /// <summary>First activation runs the pending Awake of this object and its active children.</summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value && !Engine.building && InScene && activeInHierarchy) AwakeTree();
        }

        internal void AwakeTree()
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) Engine.EnsureAwake(b);
            foreach (var child in transform.children.ToList())
                if (child.gameObject.activeSelf) child.gameObject.AwakeTree();
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.IsDestroyed) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.IsDestroyed);
        }

        /// <summary>Adds a component; Awake runs at once if the object is active in the scene and no builder is running.</summary>
        public T AddComponent<T>() where T : Component
        {
            // RequireComponent attributes are not read, so required components are not added,
            // unlike Unity, which adds them with the script.
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            if (c is MonoBehaviour b && !Engine.building && InScene && activeInHierarchy) Engine.EnsureAwake(b);
            return c;
        }

        /// <summary>The first active scene object with that name, or null.</summary>
        public static GameObject Find(string name)
        {
            // The name is compared whole; Unity's Find also treats a name containing '/' as a path
            // through the hierarchy.
            return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        /// <summary>The first active scene object with that tag, or null.</summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        }

        /// <summary>Calls the named method on every script of the object (with value when it takes one parameter).</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool found = false;
            if (InScene && activeInHierarchy)
                foreach (var b in components.OfType<MonoBehaviour>().ToList())
                    if (Engine.Call(b, methodName, value)) found = true;
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
        public Transform transform { get { return _gameObject.transform; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        /// <summary>Clears engine bookkeeping copied by MemberwiseClone.</summary>
        internal virtual void ResetForClone() { }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so changing it sends no OnEnable or OnDisable, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal int guiDepth;

        internal override void ResetForClone()
        {
            awoken = false;
            started = false;
            guiDepth = 0;
        }

        /// <summary>Calls the named method (any access) after delay seconds of scaled time.</summary>
        public void Invoke(string methodName, float time)
        {
            if (Engine.FindMessage(GetType(), methodName) == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, due = Engine.clock + time });
        }

        /// <summary>Drops every pending Invoke of this behaviour.</summary>
        public void CancelInvoke()
        {
            Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this));
        }

        /// <summary>Runs the first step now; later steps once per frame.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Returns nothing here, whereas Unity's StartCoroutine returns a Coroutine that can be
            // yielded on or stopped.
            Engine.StartRoutine(this, routine);
        }
    }

    public class Transform : Component
    {
        Vector3 _position;
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Only stored: changing it moves and turns no child, unlike Unity, where a parent's
        /// rotation turns its children.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;

        /// <summary>World position; setting it moves the children by the same amount.</summary>
        public Vector3 position
        {
            get { return _position; }
            set
            {
                var delta = value - _position;
                _position = value;
                foreach (var child in children) child.position += delta;
            }
        }

        public Transform parent { get { return _parent; } set { SetParent(value); } }

        /// <summary>Makes this a child of parent (null: a root); world positions stay.</summary>
        public void SetParent(Transform parent)
        {
            if (_parent is not null) _parent.children.Remove(this);
            _parent = parent;
            if (parent is not null) parent.children.Add(this);
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>The direct child with that name, or null.</summary>
        public Transform FindChild(string name)
        {
            // Matches a direct child's whole name only; Unity's FindChild also follows a
            // '/'-separated path.
            return children.FirstOrDefault(c => c.name == name);
        }

        /// <summary>
        /// Adds the translation in world space; Unity's Translate(Vector3) moves along the object's
        /// own rotated axes by default.
        /// </summary>
        public void Translate(Vector3 translation) { position += translation; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    public class HideInInspector : Attribute { }

    public class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}
