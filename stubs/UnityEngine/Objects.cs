// Stand-in for UnityEngine's object model: Object (fake null), GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform. The lifecycle, scenes and frame loop behind them are in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal string m_name;
        internal bool m_destroyed;

        public string name
        {
            get => this is Component c && c.m_gameObject is not null ? c.m_gameObject.m_name : m_name;
            set { if (this is Component c && c.m_gameObject is not null) c.m_gameObject.m_name = value; else m_name = value; }
        }

        internal static bool Alive(Object o) => o is not null && !o.m_destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object x, Object y) => Alive(x) && Alive(y) ? ReferenceEquals(x, y) : !Alive(x) && !Alive(y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) { if (obj is not null) Engine.destroyQueue.Add(obj); }
        public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindObjectOfType(type);
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_activeSelf = true, isAsset, dontDestroy;
        internal readonly long serial;
        string m_tag = "Untagged";

        public GameObject(string name)
        {
            m_name = name;
            serial = Engine.NextSerial();
            isAsset = Engine.assetDepth > 0;
            if (!isAsset) Engine.objects.Add(this);
            var t = new RectTransform();
            t.m_gameObject = this;
            components.Add(t);
            Engine.Created(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public string tag { get => m_tag; set => m_tag = value; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && !m_destroyed && (transform.m_parent is null || transform.m_parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was != activeInHierarchy) Engine.Propagate(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || componentType == typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_gameObject = this;
            components.Add(c);
            Engine.Created(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in components) if (c is T t && !c.m_destroyed) r.Add(t);
            return r.ToArray();
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Engine.objects)
                if (!go.m_destroyed && go.m_name == name && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb) Engine.EnabledChanged(mb); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledNow, pending;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
        public void Invoke(string methodName, float time) => Engine.AddTimer(this, methodName, time, () => Engine.Send(this, methodName));
        public void CancelInvoke(string methodName) => Engine.CancelTimers(this, methodName);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 position
        {
            get => m_parent is null ? m_LocalPosition : m_parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value);
        }
        public Vector3 TransformPoint(Vector3 p) => position + new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var d = p - position;
            return new Vector3(Div(d.x, m_LocalScale.x), Div(d.y, m_LocalScale.y), Div(d.z, m_LocalScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public void Translate(float x, float y, float z) => m_LocalPosition = m_LocalPosition + new Vector3(x, y, z);

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_parent)) return;
            var world = position;
            bool was = gameObject.activeInHierarchy;
            if (m_parent is not null) Engine.RemoveRef(m_parent.children, this);
            m_parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays) position = world;
            if (was != gameObject.activeInHierarchy) Engine.Propagate(gameObject, !was);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        public int GetSiblingIndex() => m_parent is null ? Engine.RootIndex(gameObject) : m_parent.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (m_parent is null) return;
            var list = m_parent.children;
            Engine.RemoveRef(list, this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100, 100), m_OffsetMin, m_OffsetMax;
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 offsetMin { get => m_OffsetMin; set => m_OffsetMin = value; }
        public Vector2 offsetMax { get => m_OffsetMax; set => m_OffsetMax = value; }
        public Rect rect => new Rect(-m_SizeDelta.x / 2, -m_SizeDelta.y / 2, m_SizeDelta.x, m_SizeDelta.y);
    }
}
