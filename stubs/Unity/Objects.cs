// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform. No rendering, physics or layout; it keeps the
// hierarchy, the components and their messages, coroutines and destruction as the game relies on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool Destroyed;
        internal event Action DestroyedEvent;

        private string _name;

        /// <summary>A component's name is its object's.</summary>
        public string name
        {
            get => this is Component c && c.Owner != null ? c.Owner.name : _name;
            set
            {
                if (this is Component c && c.gameObject != null) c.gameObject.name = value;
                else _name = value;
            }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.Destroyed, bNull = b is null || b.Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>Using a destroyed object's engine members throws, as in the engine.</summary>
        internal void CheckAlive()
        {
            if (Destroyed) throw new MissingReferenceException($"The object of type '{GetType().Name}' has been destroyed but you are still trying to access it.");
        }

        internal void MarkDestroyed()
        {
            Destroyed = true;
            DestroyedEvent?.Invoke();
            DestroyedEvent = null;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = Cloner.Clone(source, parent);
            return original is GameObject ? (T)(Object)copy : (T)(Object)copy.GetComponent(original.GetType());
        }

        public static void Destroy(Object obj, float t = 0f) => PlayerLoop.Destroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            // The root of the object's hierarchy is marked, so a child keeps its whole tree across
            // loads. Unity acts only on root objects and warns for others.
            go.transform.root.gameObject.KeepOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool KeepOnLoad;
        internal bool ActiveSelfField = true;

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            bool rect = components.Contains(typeof(RectTransform));
            AddComponentInternal(rect ? new RectTransform() : new Transform());
            PlayerLoop.Roots.Add(this);
            foreach (var type in components.Where(c => c != typeof(RectTransform)))
                AddComponent(type);
        }

        public Transform transform
        {
            get
            {
                CheckAlive();
                return (Transform)Components[0];
            }
        }

        public GameObject gameObject => this;
        public bool activeSelf => ActiveSelfField;
        public bool activeInHierarchy => !Destroyed && ActiveSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            CheckAlive();
            if (ActiveSelfField == value) return;
            bool before = activeInHierarchy;
            ActiveSelfField = value;
            if (before != activeInHierarchy) PlayerLoop.RefreshTree(this);
        }

        internal Component AddComponentInternal(Component c)
        {
            c.Owner = this;
            Components.Add(c);
            return c;
        }

        public Component AddComponent(Type type)
        {
            var c = AddComponentInternal((Component)Activator.CreateInstance(type, true));
            PlayerLoop.Register(c);
            PlayerLoop.Refresh(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => transform.GetComponent<T>();
        public Component GetComponent(Type type) => transform.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
    }

    public class Component : Object
    {
        internal GameObject Owner;

        public GameObject gameObject
        {
            get
            {
                CheckAlive();
                return Owner;
            }
        }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => gameObject.Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.Destroyed);
        public T[] GetComponents<T>() => gameObject.Components.Where(c => !c.Destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            found.AddRange(t.GetComponents<T>());
            foreach (var child in t.Children.ToList()) Collect(child, includeInactive, found);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                PlayerLoop.Refresh(this);
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Done = true;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;

        [field: SerializeField] public Vector3 localPosition { get; set; }
        [field: SerializeField] public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => Children.Count;
        public Transform GetChild(int index) => Children[index];

        public Vector3 position
        {
            // World position is the sum of the local positions up the parent chain. Parent
            // rotation and scale play no part, unlike Unity.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        /// <summary>
        /// worldPositionStays is ignored: localPosition is kept, so the world position moves with
        /// the new parent. Unity does that only when the flag is false.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            bool before = gameObject.activeInHierarchy;
            if (_parent != null) _parent.Children.Remove(this);
            else PlayerLoop.Roots.Remove(gameObject);
            _parent = newParent;
            if (_parent != null) _parent.Children.Add(this);
            else PlayerLoop.Roots.Add(gameObject);
            if (before != gameObject.activeInHierarchy) PlayerLoop.RefreshTree(gameObject);
        }

        internal void Detach()
        {
            if (_parent != null) _parent.Children.Remove(this);
            else PlayerLoop.Roots.Remove(Owner);
        }

        /// <summary>
        /// A root object is left where it is, whereas Unity also reorders root objects in the
        /// scene. An index past the end puts the transform last.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            var siblings = _parent?.Children;
            if (siblings == null) return;
            siblings.Remove(this);
            siblings.Insert(Math.Min(index, siblings.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public sealed class RectTransform : Transform
    {
        [field: SerializeField] public Vector2 sizeDelta { get; set; }
        [field: SerializeField] public Vector2 offsetMin { get; set; }
        [field: SerializeField] public Vector2 offsetMax { get; set; }

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector3 anchoredPosition3D
        {
            get => localPosition;
            set => localPosition = value;
        }

        /// <summary>
        /// The rect is centred on the transform and built from sizeDelta alone. Unlike Unity,
        /// anchors, pivot, offsetMin and offsetMax affect neither rect nor anchoredPosition here.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    /// <summary>Copies a hierarchy with its components' serialized fields, as Instantiate does.</summary>
    internal static class Cloner
    {
        public static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                CopyFields(pair.Key, pair.Value, map);
            foreach (var c in map.Values.OfType<Component>()) PlayerLoop.Register(c);
            PlayerLoop.RefreshTree(copy);
            return copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.Components.Clear();
            copy.ActiveSelfField = source.activeSelf;
            foreach (var c in source.Components.Where(c => !c.Destroyed))
                map[c] = copy.AddComponentInternal((Component)Activator.CreateInstance(c.GetType(), true));
            map[source] = copy;
            foreach (var child in source.transform.Children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(Object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
                        yield return f;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Delegate _: return null;
                // A UnityEvent field gets a new empty event, so listeners wired on the original
                // are lost; Unity copies persistent listeners. Delegate fields become null.
                case Events.UnityEventBase _: return Activator.CreateInstance(value.GetType());
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            // Value types are copied as they are, and non-serializable class instances are shared
            // by reference with the original. Unity does not copy fields of such classes at all.
            if (type.IsValueType || !type.IsSerializable) return value;
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
