// Stand-in for the Unity engine (UnityEngine): plain, only what the game scripts, the example and the tests call.
// Object, GameObject, Component, Behaviour and the SerializeField attribute.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Marks a private field that Instantiate copies, as Unity serializes it.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        private string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b) =>
            a is null || b is null ? (a is null || a.destroyed) && (b is null || b.destroyed) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Cloner.Clone(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Cloner.Clone(original, null, true, position, rotation);

        // At the end of the frame, after t seconds of game time.
        public static void Destroy(Object obj, float t = 0f) => EngineHost.QueueDestroy(obj, t);

        // Kept across scene loads (the object's root must be the one marked, as in Unity).
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (!(g is null))
            {
                g.kept = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        // With includeInactive, components of inactive objects count too, in creation order.
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object =>
            GameObject.Live(!includeInactive).SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().FirstOrDefault();

        // Active objects only, in creation order.
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.Live(true).SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformField;
        internal bool activeSelfField = true;
        internal bool kept;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        // Any UI or TMPro type (or RectTransform) in the list gives a RectTransform.
        public GameObject(string name, params Type[] components) : this(name, Array.Exists(components, IsUiType))
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            Attach(rect ? new RectTransform() : new Transform());
            EngineHost.objects.Add(this);
        }

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform => transformField;
        public bool activeSelf => activeSelfField;

        public bool activeInHierarchy =>
            activeSelfField && (transformField.parentT is null || transformField.parentT.go.activeInHierarchy);

        // Runs Awake/OnEnable or OnDisable for the behaviours whose activity changes.
        public void SetActive(bool value)
        {
            if (activeSelfField == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy)
            {
                EngineHost.ActivationChanged(this, !was);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transformField;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Cloner.Fill(c);
            Attach(c);
            if (c is MonoBehaviour b)
            {
                EngineHost.Wake(b);
            }
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t)
            {
                transformField = t;
                components.Insert(0, t);
                return;
            }
            components.Add(c);
            EngineHost.Register(c);
        }

        internal static bool IsUiType(Type t) =>
            typeof(RectTransform).IsAssignableFrom(t) || t.Namespace == "UnityEngine.UI" || t.Namespace == "TMPro";

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => InChildren<T>(this).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => InChildren<T>(this).ToArray();

        // This object and its children, depth first, active objects only (as in Unity).
        private static IEnumerable<T> InChildren<T>(GameObject g) => !g.activeInHierarchy ? Enumerable.Empty<T>()
            : g.components.OfType<T>().Concat(g.transformField.children.SelectMany(c => InChildren<T>(c.go)));

        // Calls the method on every MonoBehaviour of the object (UI clicks and animation events).
        public void SendMessage(string methodName, object value) => EngineHost.SendMessage(this, methodName, value);

        // Active objects only.
        public static GameObject Find(string name) => Live(true).FirstOrDefault(g => g.name == name);

        public static GameObject FindWithTag(string tag) => Live(true).FirstOrDefault(g => g.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Live(true).Where(g => g.tag == tag).ToArray();

        // The objects not destroyed (the active ones only, when asked), in creation order.
        internal static IEnumerable<GameObject> Live(bool activeOnly) =>
            EngineHost.objects.Where(g => !g.destroyed && (!activeOnly || g.activeInHierarchy));
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transformField;

        public override string name { get => go is null ? base.name : go.name; set => go.name = value; }
        public string tag { get => go.tag; }

        public bool CompareTag(string tag) => go.tag == tag;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        // Setting it runs OnEnable/OnDisable on a MonoBehaviour of an active object.
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (this is MonoBehaviour b)
                {
                    EngineHost.EnabledChanged(b);
                }
            }
        }
    }
}
