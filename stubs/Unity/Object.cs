// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and their lifecycle.
// Unity can't run here; this keeps what the scripts rest on working for real, driven by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool Destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.Destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && Destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Returns only the name, while Unity's ToString gives the name followed by the type in
        /// parentheses, such as "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name; }

        /// <summary>Destroyed at the end of the frame, as Unity does.</summary>
        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj.Destroyed)
                Engine.DestroyQueue.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object { return Cloner.Clone(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var clone = Cloner.Clone(original, parent, false);
            var t = clone is GameObject g ? g.transform : ((Component)(Object)clone).transform;
            t.position = position;
            t.rotation = rotation;
            Engine.Activate(t.gameObject);
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<T>().FirstOrDefault(c => !(c is Component k) || !k.Destroyed);
        }

        /// <summary>The object's root is kept when another scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is GameObject g ? g : ((Component)target).gameObject;
            // Marks the root of any object as kept, while Unity keeps only root game objects or
            // components on them, and for a child it logs a warning and keeps nothing.
            go.transform.root.gameObject.Persistent = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool IsAsset;
        internal bool Awoken;
        internal bool Persistent;
        private bool _activeSelf = true;

        /// <summary>
        /// A plain field that takes any string, unlike Unity, where assigning a tag that is not
        /// defined in the project throws.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            IsAsset = Engine.BuildingAsset > 0;
            Awoken = Engine.Loading == 0 && !IsAsset;
            Components.Add(new Transform { GameObjectRef = this });
            if (!IsAsset)
                Engine.Register(this);
        }

        public GameObject() : this("New Game Object") { }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)Components[0]; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return !Destroyed && !IsAsset && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            var before = activeInHierarchy;
            _activeSelf = value;
            if (before != activeInHierarchy)
            {
                if (value)
                    Engine.Activate(this);
                else
                    Engine.Deactivate(this);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
                return transform as RectTransform ?? Transform.MakeRect(this);
            var component = (Component)Activator.CreateInstance(type, true);
            Cloner.FillSerialized(component);
            component.GameObjectRef = this;
            Components.Add(component);
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.Type) == null)
                    AddComponent(required.Type);
            if (Awoken && activeInHierarchy && Engine.Loading == 0)
                Engine.Wake(component);
            return component;
        }

        public T GetComponent<T>() { return Components.Where(c => !c.Destroyed).OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return Components.FirstOrDefault(c => !c.Destroyed && type.IsInstanceOfType(c)); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
                return Engine.Live().Where(g => g.transform.parent == null && g.activeInHierarchy)
                    .Select(g => g.transform.Find(name.TrimStart('/'))?.gameObject).FirstOrDefault(g => g != null && g.activeInHierarchy);
            return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws for a
            // tag not defined in the project.
            return Engine.Live().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            // Adds no MeshFilter, and every type but Sphere gets a BoxCollider, while Unity also
            // adds a MeshFilter and gives Capsule and Cylinder a CapsuleCollider and Plane and
            // Quad a MeshCollider.
            if (type == PrimitiveType.Sphere)
                go.AddComponent<SphereCollider>();
            else
                go.AddComponent<BoxCollider>();
            return go;
        }
    }

    public class Component : Object
    {
        internal GameObject GameObjectRef;

        public GameObject gameObject { get { return GameObjectRef; } }
        public Transform transform { get { return GameObjectRef.transform; } }
        public string tag { get { return GameObjectRef.tag; } }
        public override string name { get { return GameObjectRef.name; } set { GameObjectRef.name = value; } }

        public T GetComponent<T>() { return GameObjectRef.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return GameObjectRef.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (gameObject.activeInHierarchy && Engine.Awake.Contains(this) && Engine.Loading == 0)
                    Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal Func<bool> WaitUntil;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            Stack.Push(routine);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Coroutines.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var method = Engine.FindMethod(GetType(), methodName);
            var args = method.GetParameters().Length == 0 ? null : new[] { value };
            return StartCoroutine((IEnumerator)method.Invoke(this, args));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null)
                return;
            routine.Done = true;
            Coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine) { StopCoroutine(Coroutines.FirstOrDefault(c => c.Routine == routine)); }

        public void StopAllCoroutines()
        {
            foreach (var c in Coroutines)
                c.Done = true;
            Coroutines.Clear();
        }

        public void Invoke(string methodName, float time) { Engine.Invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, -1)); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.Invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, repeatRate));
        }

        public void CancelInvoke() { Engine.Invokes.RemoveAll(i => i.Target == this); }
        public void CancelInvoke(string methodName) { Engine.Invokes.RemoveAll(i => i.Target == this && i.Method == methodName); }
    }

    public class ScriptableObject : Object
    {
    }

    /// <summary>Makes a copy of an object tree with its serialized fields, as Instantiate does.</summary>
    internal static class Cloner
    {
        /// <summary>As Unity's serializer does, a new component's serialized strings, lists, events and
        /// serializable classes are never null.</summary>
        internal static void FillSerialized(object target)
        {
            for (var type = target.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(target) != null || field.IsInitOnly || field.IsNotSerialized || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null))
                        continue;
                    var t = field.FieldType;
                    if (t == typeof(string))
                        field.SetValue(target, "");
                    else if (t.IsArray)
                        field.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
                        || t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                        field.SetValue(target, Activator.CreateInstance(t));
                }
            }
        }

        public static T Clone<T>(T original, Transform parent, bool activate = true) where T : Object
        {
            var sourceRoot = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Engine.Loading++;
            var root = CopyTree(sourceRoot, map);
            root.name = sourceRoot.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            if (parent != null)
                root.transform.SetParent(parent, false);
            Engine.Loading--;
            if (activate)
                Engine.Activate(root);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            if (!source.activeSelf)
                copy.SetActive(false);
            map[source] = copy;
            if (source.transform is RectTransform rect)
            {
                var copyRect = Transform.MakeRect(copy);
                foreach (var field in typeof(RectTransform).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    field.SetValue(copyRect, field.GetValue(rect));
            }
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.Components.Skip(1))
            {
                var c = (Component)Activator.CreateInstance(component.GetType(), true);
                c.GameObjectRef = copy;
                copy.Components.Add(c);
                map[component] = c;
            }
            foreach (Transform child in source.transform)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(Component) && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
                        continue;
                    var engineField = field.DeclaringType.Assembly == typeof(Object).Assembly;
                    if (!engineField && !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    field.SetValue(target, Copy(field.GetValue(source), map));
                }
            }
        }

        private static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object unityObject:
                    return map.TryGetValue(unityObject, out var mapped) ? mapped : unityObject;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (var i = 0; i < array.Length; i++)
                        newArray.SetValue(Copy(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        newList.Add(Copy(item, map));
                    return newList;
                // A UnityEvent field comes out as a new empty event, so listeners set up on the
                // original are not carried over, unlike Unity's Instantiate, which copies the
                // event's persistent listeners.
                case Events.UnityEventBase unityEvent:
                    return Activator.CreateInstance(unityEvent.GetType());
            }
            var t = value.GetType();
            if (t.IsClass && t != typeof(string) && t.IsSerializable)
            {
                var copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
