// Stand-in for the Unity engine: objects, game objects, components, transforms and the
// MonoBehaviour lifecycle, doing what the game's scripts ask of them outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool Gone(Object o) => o is null || o.destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Gone(o);
        /// <summary>
        /// Equals compares references only, so a destroyed object does not Equal null here, though
        /// Unity's Equals treats it as null just as == does.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Copy(original, parent, null, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Copy(original, null, position, rotation);

        /// <summary>
        /// Copies the hierarchy with its components: references inside it point at the copies,
        /// collections and materials are copied, and the copy, placed, wakes when it is active.
        /// </summary>
        static T Copy<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
        {
            var root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            foreach (var go in root.Subtree())
            {
                // Every instance field is cloned, private and unserialized ones too, whereas
                // Unity's Instantiate carries over only serialized fields and leaves the rest as a
                // new instance sets them.
                map[go] = (Object)go.MemberwiseClone();
                foreach (var c in go.components) map[c] = (Object)c.MemberwiseClone();
            }
            foreach (var copy in map.Values)
            {
                for (var type = copy.GetType(); type != typeof(object); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(copy, Remap(field.GetValue(copy), map));
                if (copy is GameObject g)
                {
                    g.kept = false;
                    GameObject.all.Add(g);
                }
                if (copy is MonoBehaviour b)
                {
                    b.awoken = b.started = b.on = false;
                    MonoBehaviour.all.Add(b);
                }
            }
            var top = (GameObject)map[root];
            top.name = root.name + "(Clone)";
            top.transform.parentField = null;
            top.transform.Attach(parent);
            if (position is Vector3 p)
            {
                top.transform.position = p;
                top.transform.rotation = rotation;
            }
            top.Refresh();
            return (T)map[original];
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o when map.TryGetValue(o, out var copy):
                    return copy;
                case Material m:
                    return m.MemberwiseClone();
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < array.Length; i++) array.SetValue(Remap(a.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var item in l) list.Add(Remap(item, map));
                    return list;
                case IDictionary d:
                    var dict = (IDictionary)Activator.CreateInstance(d.GetType());
                    foreach (DictionaryEntry e in d) dict[e.Key] = Remap(e.Value, map);
                    return dict;
                default:
                    return value;
            }
        }

        /// <summary>
        /// The cast to GameObject means destroying a component throws InvalidCastException here,
        /// whereas Unity's Destroy removes just that component.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add(((GameObject)obj, Engine.time + t));

        /// <summary>
        /// Passing a component throws InvalidCastException here, whereas Unity applies
        /// DontDestroyOnLoad to the component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool kept;

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            all.Add(this);
            transform = (Transform)Add(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = Add(type);
            Refresh();
            return c;
        }

        Component Add(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b) MonoBehaviour.all.Add(b);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeSelf = value;
            Refresh();
        }

        internal IEnumerable<GameObject> Subtree() => transform.children.SelectMany(c => c.gameObject.Subtree()).Prepend(this);

        /// <summary>Brings every behaviour below this object in line with its activity.</summary>
        internal void Refresh()
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) b.Switch(activeInHierarchy);
            foreach (var child in transform.children.ToList()) child.gameObject.Refresh();
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyNow();
            foreach (var c in components)
            {
                if (c is MonoBehaviour b)
                {
                    b.Switch(false);
                    if (b.awoken) b.Call("OnDestroy");
                    MonoBehaviour.all.Remove(b);
                }
                c.destroyed = true;
            }
            destroyed = true;
            all.Remove(this);
            transform.Attach(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        internal bool awoken, started, on;

        /// <summary>Calls a lifecycle method found by name, private ones too.</summary>
        internal object Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal void Switch(bool value)
        {
            if (value == on) return;
            on = value;
            if (on)
            {
                if (!awoken)
                {
                    awoken = true;
                    Call("Awake");
                }
                Call("OnEnable");
            }
            else
            {
                foreach (var r in Engine.routines.Where(r => r.owner == this)) r.done = true;
                Call("OnDisable");
            }
        }

        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
    }

    public class Transform : Component
    {
        internal Transform parentField;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>Setting the parent keeps the world position, as in Unity.</summary>
        public Transform parent
        {
            get => parentField;
            set
            {
                var p = position;
                var r = rotation;
                Attach(value);
                position = p;
                rotation = r;
                gameObject.Refresh();
            }
        }

        internal void Attach(Transform p)
        {
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
        }

        public Vector3 position
        {
            // Positions here ignore scale, which this Transform does not keep, whereas in Unity
            // the parents' scale also enters the world position.
            get => parentField == null ? localPosition : parentField.position + parentField.rotation * localPosition;
            set => localPosition = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * (value - parentField.position);
        }

        public Quaternion rotation
        {
            get => parentField == null ? localRotation : parentField.rotation * localRotation;
            set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }

        /// <summary>Setting it turns the object about the z axis, the game being 2D.</summary>
        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.AngleAxis(Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg, Vector3.forward);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    /// <summary>
    /// This is simply the local x and y, whereas in Unity it is the pivot's offset from its
    /// anchors.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
