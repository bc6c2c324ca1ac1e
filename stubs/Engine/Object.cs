// Stand-in for the 2-D engine's core object model (namespace UnityEngine): Object, GameObject, Component, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return id;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (t > 0f)
            {
                EngineHost.DestroyLater(obj, Time.time + t);
            }
            else
            {
                // With no delay this stub destroys at once: OnDisable and OnDestroy run and
                // equality with null turns true before Destroy returns. Unity's Destroy instead
                // defers the actual destruction until after the current Update loop, within the
                // same frame.
                DestroyImmediate(obj);
            }
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyObject();
            }
            else if (obj is Component c)
            {
                // Destroying a Transform returns silently in this stub. Unity also refuses to
                // remove a Transform, but it logs an error telling you to destroy the GameObject
                // instead.
                if (c is Transform)
                {
                    return;
                }
                c.Release();
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            // Only components are scanned here, because GameObject instances are kept in a
            // separate list, so asking for GameObject as T always yields an empty array. Unity's
            // FindObjectsOfType<GameObject>() returns every active GameObject.
            foreach (Component c in EngineHost.components)
            {
                if (!c.destroyed && c is T t && c.gameObject.activeInHierarchy)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return id;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            EngineHost.objects.Add(this);
            EngineHost.components.Add(transform);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
            {
                Propagate(!was);
            }
        }

        internal void Propagate(bool nowActive)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (nowActive)
                    {
                        mb.Activate();
                    }
                    else
                    {
                        mb.Deactivate();
                    }
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.active)
                {
                    child.gameObject.Propagate(nowActive);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Activator.CreateInstance(typeof(T), true);
            c.gameObject = this;
            components.Add(c);
            EngineHost.components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                mb.Activate();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        public void SendMessage(string methodName, object value = null)
        {
            EngineHost.Send(this, methodName, value, true);
        }

        public static GameObject Find(string name)
        {
            string[] names = name.Trim('/').Split('/');
            foreach (GameObject go in EngineHost.objects)
            {
                if (!go.destroyed && go.activeInHierarchy && go.Matches(names, name.StartsWith("/")))
                {
                    return go;
                }
            }
            return null;
        }

        bool Matches(string[] names, bool rooted)
        {
            Transform t = transform;
            for (int i = names.Length - 1; i >= 0; i--)
            {
                if (t == null || t.gameObject.name != names[i])
                {
                    return false;
                }
                t = t.parent;
            }
            return !rooted || t == null;
        }

        internal void DestroyObject()
        {
            if (activeInHierarchy)
            {
                Propagate(false);
            }
            Release();
            if (transform.parent != null)
            {
                transform.parent.children.Remove(transform);
            }
        }

        void Release()
        {
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Release();
            }
            foreach (Component c in components.ToArray())
            {
                c.Release();
            }
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal virtual void Release()
        {
            destroyed = true;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;
        internal bool live;

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                EngineHost.Call(this, "Awake");
            }
            if (!live && !destroyed && gameObject.activeInHierarchy)
            {
                live = true;
                EngineHost.Call(this, "OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (live)
            {
                live = false;
                EngineHost.Call(this, "OnDisable");
            }
            StopAllCoroutines();
        }

        internal override void Release()
        {
            Deactivate();
            if (awoken && !destroyed)
            {
                EngineHost.Call(this, "OnDestroy");
            }
            base.Release();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartRoutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            if (EngineHost.FindMessage(GetType(), methodName) == null)
            {
                EngineHost.Log("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return EngineHost.StartRoutine(this, EngineHost.Call(this, methodName) as IEnumerator, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Stop(co => co.root == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Stop(co => co == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Stop(co => co.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Stop(co => true);
        }

        void Stop(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in EngineHost.coroutines)
            {
                if (co.owner == this && match(co))
                {
                    co.done = true;
                }
            }
        }
    }
}
