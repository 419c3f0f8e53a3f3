// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour
// and the attributes the scripts carry. The runtime behind it (messages, frames, cloning, destroying)
// is in Runtime.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;
        [NonSerialized] private string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public static Object Instantiate(Object original) { return Runtime.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Runtime.Clone(original, position, rotation); }
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Runtime.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Runtime.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { Runtime.KeepOnLoad(target); }
        public static Object[] FindObjectsOfType(Type t)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Runtime.SceneObjects())
                if (t == typeof(GameObject)) { if (go.activeInHierarchy) found.Add(go); }
                else found.AddRange(go.components.Where(c => t.IsInstanceOfType(c) && go.activeInHierarchy && !(c is Behaviour b && !b.enabled)));
            Array result = Array.CreateInstance(t, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
        public static Object FindObjectOfType(Type t) { return FindObjectsOfType(t).FirstOrDefault(); }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true;
        [NonSerialized] internal bool asset;
        [NonSerialized] internal bool keepOnLoad;
        string objectTag = "Untagged";
        /// <summary>
        /// This is a plain field, so any int is kept. Unity's layer setter rejects values outside 0
        /// to 31 with an error.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Runtime.AttachTransform(this);
            Runtime.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get { return objectTag; } set { Runtime.Retag(this, objectTag, value ?? "Untagged"); objectTag = value ?? "Untagged"; } }
        public bool CompareTag(string t) { return objectTag == t; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value) { Runtime.SetActive(this, value); }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public Component AddComponent(Type t) { return Runtime.AddComponent(this, t); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className) { return AddComponent(Runtime.FindType(className)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
        public T[] GetComponents<T>() where T : Component { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public Component GetComponentInChildren(Type t) { return Runtime.InChildren(this, t, false).FirstOrDefault(); }
        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return Runtime.InChildren(this, t, includeInactive).ToArray(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return Runtime.InChildren(this, typeof(T), includeInactive).Cast<T>().ToArray(); }

        public void SendMessage(string methodName, object value = null) { Runtime.SendMessage(this, methodName, value, true); }
        public void BroadcastMessage(string methodName, object value = null)
        {
            foreach (Transform t in Runtime.Hierarchy(transform)) Runtime.SendMessage(t.gameObject, methodName, value, false);
        }

        public static GameObject Find(string name) { return Runtime.Find(name); }
        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        /// <summary>
        /// Any tag string is accepted, and an unknown tag gives an empty array (and null from
        /// FindWithTag). Unity instead throws for a tag that is not defined in its tag manager.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Runtime.Tagged(tag).Where(g => g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.CompareTag(t); }

        public Animation animation { get { return go.animation; } }
        public Collider collider { get { return go.collider; } }
        public NetworkView networkView { get { return go.networkView; } }
        public Renderer renderer { get { return go.renderer; } }
        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public Camera camera { get { return go.camera; } }
        public AudioSource audio { get { return go.audio; } }
        public Light light { get { return go.light; } }
        public ParticleSystem particleSystem { get { return go.particleSystem; } }

        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public Component[] GetComponents(Type t) { return go.GetComponents(t); }
        public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
        public Component GetComponentInChildren(Type t) { return go.GetComponentInChildren(t); }
        public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return go.GetComponentsInChildren(t, includeInactive); }
        public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }
        public void BroadcastMessage(string methodName, object value = null) { go.BroadcastMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled { get { return isEnabled; } set { Runtime.SetEnabled(this, ref isEnabled, value); } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            return StartCoroutine((IEnumerator)Runtime.Call(this, methodName, value, false, out _));
        }
        public void StopCoroutine(string methodName) { Runtime.StopCoroutines(this, methodName); }
        public void StopAllCoroutines() { Runtime.StopCoroutines(this, null); }
        public void Invoke(string methodName, float time) { Runtime.Invoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Runtime.Invoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Runtime.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Runtime.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return Runtime.IsInvoking(this, methodName); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float waitUntil;
        internal int lastFrame;
        internal Coroutine waitFor;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Only the one-type form exists here. Unity's RequireComponent also has constructors for
        /// two and three types, kept in m_Type1 and m_Type2.
        /// </summary>
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public string menuName;
        public AddComponentMenu(string menuName) { this.menuName = menuName; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute { }
}
