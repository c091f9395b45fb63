// Stand-in for the game engine's object model (UnityEngine): Object, GameObject, Component, Behaviour
// and MonoBehaviour, with the lifecycle the engine drives (Awake and OnEnable on activation,
// OnDisable, coroutines, InvokeRepeating), Instantiate, Destroy and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string ownName;

        public virtual string name { get { return ownName; } set { ownName = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>();
            GameObject clone;
            using (Engine.Loading())
            {
                clone = source.CloneTree(map, parent);
                foreach (var pair in map)
                {
                    if (pair.Key is Component c)
                    {
                        CopyFields(c, (Component)pair.Value, map);
                    }
                }
                clone.name = source.name + "(Clone)";
                clone.transform.Moved();
            }
            if (clone.activeInHierarchy)
            {
                Engine.Activate(clone);
            }
            return (T)map[original];
        }

        /// <summary>Copies what the engine would serialise: every field but the engine's own links,
        /// with references into the copied hierarchy pointed at the copies, and lists copied.</summary>
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field is copied, private ones included, unless it is marked
                    // NonSerialized or holds a delegate, while Unity copies only public or
                    // SerializeField fields of types it can serialise.
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v is Object && map.TryGetValue(v, out object mapped))
            {
                return mapped;
            }
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l)
                {
                    copy.Add(CopyValue(e, map));
                }
                return copy;
            }
            // Any other reference, such as a dictionary or a plain class instance, is shared by
            // original and clone here, while Unity deep-copies a serialisable class and does not
            // copy a dictionary at all.
            return v;
        }

        /// <summary>
        /// Destroy acts at once here and sends no OnDestroy: the object tests false straight away,
        /// while Unity calls OnDestroy and finishes destruction after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is Component c && !(obj is Transform))
            {
                if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy)
                {
                    Engine.Send(b, "OnDisable");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            if (go.activeInHierarchy)
            {
                Engine.Deactivate(go);
            }
            go.Kill();
            go.transform.SetParent(null, false);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go)
            {
                // Unity keeps only root objects and warns for a child, while here a child is first
                // detached from its parent and then kept.
                go.transform.SetParent(null);
                go.kept = true;
            }
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool kept;
        [NonSerialized] bool active = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.All.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            transform.Moved();
            if (!was && activeInHierarchy)
            {
                Engine.Activate(this);
            }
            else if (was && !activeInHierarchy)
            {
                Engine.Deactivate(this);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            if (c is Behaviour b && activeInHierarchy)
            {
                Engine.Wake(b);
            }
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Inactive children are searched too here, while Unity's default leaves them out.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : class
        {
            var found = new List<T>(components.OfType<T>());
            foreach (Transform child in transform.children)
            {
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }

        /// <summary>Calls the named method on every script of this object that has it.</summary>
        public void SendMessage(string method, object value = null)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
            {
                // A method that no script has is skipped silently here, while Unity's default logs
                // an error when SendMessage finds no receiver.
                if (value == null) { Engine.Send(b, method); } else { Engine.Send(b, method, value); }
            }
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag is matched as plain text, so an undefined tag gives null here, while Unity
            // throws an exception.
            return Engine.All.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
        public static GameObject Find(string name)
        {
            // Whole names are compared only, with no lookup of a path written with "/" as Unity
            // allows.
            return Engine.All.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal GameObject CloneTree(Dictionary<object, object> map, Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            foreach (var c in components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.CloneTree(map, copy.transform);
            }
            return copy;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m)
            {
                Engine.Behaviours.Add(m);
            }
            if (c is Rigidbody r)
            {
                Physics.Bodies.Add(r);
            }
            if (c is ColliderBase s)
            {
                Physics.Shapes.Add(s);
            }
        }

        internal void Kill()
        {
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.Kill();
            }
            destroyed = true;
            foreach (var c in components)
            {
                c.destroyed = true;
            }
            Engine.All.Remove(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized] public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awoken;
        bool on = true;
        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                if (awoken && gameObject.activeInHierarchy)
                {
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class Coroutine
    {
        internal Stack<IEnumerator> steps = new Stack<IEnumerator>();
        internal int frame;
        internal MonoBehaviour owner;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.steps.Push(routine);
            Engine.Coroutines.Add(co);
            Engine.Resume(co);
            return co;
        }

        /// <summary>Calls the named method after delay seconds and then every rate seconds.</summary>
        public void InvokeRepeating(string method, float delay, float rate)
        {
            Engine.Invokes.Add(new Engine.Repeat { owner = this, method = method, next = Time.time + delay, rate = rate });
        }

        public static void print(object message) { Debug.Log(message); }
    }
}
