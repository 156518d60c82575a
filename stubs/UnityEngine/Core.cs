// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform,
// RectTransform, with the hierarchy, activation, the lifecycle messages, coroutines, Invoke, SendMessage,
// Instantiate and end-of-frame Destroy. The player loop that drives them is in PlayerLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyPending;
        [SerializeField] string m_Name = "";

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Unlike Unity, which gives each live object its own ID, this value is the runtime's
        /// identity hash code, so two live objects can share it.
        /// </summary>
        public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => GetInstanceID();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        #region Destroy

        /// <summary>Destroyed at the end of the frame (or after t seconds of game time), as in Unity.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            if (t > 0f)
            {
                PlayerLoop.DestroyLater(obj, Time.time + t);
                return;
            }
            obj.destroyPending = true;
            PlayerLoop.pendingDestroy.Add(obj);
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        #endregion

        #region Instantiate

        public static T Instantiate<T>(T original) where T : Object => (T)ObjectCopier.Instantiate(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)ObjectCopier.Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)ObjectCopier.Instantiate(original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            T copy = (T)ObjectCopier.Instantiate(original, parent, true);
            Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        #endregion

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : class
        {
            return FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : class
        {
            // Only the components of each game object are searched.
            // FindObjectsOfType<GameObject>() therefore gives an empty array here, while Unity
            // returns the game objects themselves.
            return PlayerLoop.AllObjects().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public partial class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [SerializeField] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool isAsset;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            // Every game object gets a RectTransform, where Unity gives a plain Transform unless
            // the object is a UI element. GetComponent<RectTransform>() thus finds one on any
            // object built here.
            m_Transform = new RectTransform();
            m_Transform.gameObject = this;
            components.Add(m_Transform);
            PlayerLoop.roots.Add(this);
            foreach (Type type in componentTypes) AddComponent(type);
        }

        /// <summary>Copies start inactive until their fields are set, so that no message runs on half a copy.</summary>
        internal GameObject(string name, bool active) : this(name)
        {
            m_ActiveSelf = active;
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !m_ActiveSelf || isAsset) return false;
                Transform parent = m_Transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (value == m_ActiveSelf) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            bool after = activeInHierarchy;
            if (before != after) ActivationChanged(after);
        }

        /// <summary>Raises Awake/OnEnable (or OnDisable) on this object and its self-active children.</summary>
        internal void ActivationChanged(bool nowActive)
        {
            foreach (Component component in components.ToList())
            {
                if (component is Behaviour behaviour)
                {
                    if (nowActive) behaviour.Activate();
                    else behaviour.Deactivate();
                }
            }
            foreach (Transform child in m_Transform.children.ToList())
            {
                if (child.gameObject.m_ActiveSelf && !child.gameObject.destroyed) child.gameObject.ActivationChanged(nowActive);
            }
        }

        /// <summary>
        /// Any string is just compared with the field here, unlike Unity, which reports an error
        /// when asked about a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        #region Components

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => AddComponent(type, null);

        /// <summary>Adds a component; before is called on it ahead of its Awake (as a scene's fields are set first).</summary>
        internal Component AddComponent(Type type, Action<Component> before)
        {
            foreach (RequireComponent require in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type required in require.types)
                {
                    if (required != null && GetComponent(required) == null) AddComponent(required);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            before?.Invoke(component);
            if (component is Behaviour behaviour && activeInHierarchy) behaviour.Activate();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in m_Transform.children) child.gameObject.CollectInChildren(found, includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        #endregion

        #region Messages

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
                {
                    received |= behaviour.ReceiveMessage(methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        #endregion

        internal override void DestroyNow()
        {
            if (destroyed) return;
            bool wasActive = activeInHierarchy;
            foreach (Transform child in m_Transform.children.ToList()) child.gameObject.DestroyNow();
            foreach (Component component in components.ToList())
            {
                if (component is Behaviour behaviour) behaviour.DestroyMessages(wasActive);
                component.destroyed = true;
            }
            if (m_Transform.parent != null) m_Transform.parent.children.Remove(m_Transform);
            else PlayerLoop.roots.Remove(this);
            destroyed = true;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public partial class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get { return m_GameObject; }
            internal set { m_GameObject = value; }
        }

        public Transform transform => m_GameObject?.transform;

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_GameObject.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject.SendMessage(methodName, null, options);

        /// <summary>
        /// Nothing here stops a Transform from being destroyed like any other component: it is
        /// removed from the list and marked destroyed. Unity refuses to destroy a Transform and
        /// logs an error instead.
        /// </summary>
        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Behaviour behaviour) behaviour.DestroyMessages(m_GameObject.activeInHierarchy);
            m_GameObject.components.Remove(this);
            destroyed = true;
        }
    }

    /// <summary>A component that can be enabled; receives the lifecycle messages (Awake, OnEnable, Start, Update…).</summary>
    public partial class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool enabledCalled;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject == null || !m_GameObject.activeInHierarchy) return;
                if (value) Activate();
                else if (enabledCalled)
                {
                    enabledCalled = false;
                    CallMessage("OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !destroyed && m_GameObject != null && m_GameObject.activeInHierarchy;

        /// <summary>The object became active in the hierarchy (or the component was added to an active one).</summary>
        internal void Activate()
        {
            if (destroyed) return;
            if (!awoken)
            {
                awoken = true;
                PlayerLoop.behaviours.Add(this);
                CallMessage("Awake");
            }
            if (m_Enabled && !enabledCalled && m_GameObject.activeInHierarchy)
            {
                enabledCalled = true;
                CallMessage("OnEnable");
            }
        }

        internal virtual void Deactivate()
        {
            if (enabledCalled)
            {
                enabledCalled = false;
                CallMessage("OnDisable");
            }
        }

        internal void DestroyMessages(bool wasActive)
        {
            if (destroyed) return;
            if (wasActive) Deactivate();
            if (awoken) CallMessage("OnDestroy");
            if (this is MonoBehaviour mono) mono.StopAllCoroutines();
            PlayerLoop.behaviours.Remove(this);
        }

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            if (messageCache.TryGetValue((type, name + parameterCount), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
            }
            messageCache[(type, name + parameterCount)] = found;
            return found;
        }

        /// <summary>Calls a Unity message if the class has it; an exception is logged and the loop goes on, as in Unity.</summary>
        internal void CallMessage(string message)
        {
            // Whatever message is called, a result that is an IEnumerator is started as a
            // coroutine. So an Awake or Update written to return IEnumerator also runs as one
            // here, while Unity does not run Awake or Update as coroutines.
            MethodInfo method = FindMethod(GetType(), message, 0);
            if (method == null) return;
            object result;
            try
            {
                result = method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            // A Start declared as IEnumerator runs as a coroutine.
            if (result is IEnumerator routine && this is MonoBehaviour mono) mono.StartCoroutine(routine);
        }
    }

    public partial class MonoBehaviour : Behaviour
    {
        #region Coroutines

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo method = FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? FindMethod(GetType(), methodName, 1);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 1 ? new[] { value } : null);
            return StartCoroutine(routine, methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine, methodName);
            PlayerLoop.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in PlayerLoop.coroutines.Where(c => c.owner == this && c.methodName == methodName).ToList()) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in PlayerLoop.coroutines.Where(c => c.owner == this).ToList()) c.Stop();
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            // Deactivating the object stops its coroutines; disabling the behaviour alone does not.
            if (m_GameObject == null || !m_GameObject.activeInHierarchy) StopAllCoroutines();
        }

        #endregion

        #region Invoke

        public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add(new PlayerLoop.InvokeCall(this, methodName, Time.time + time, -1f));

        public void CancelInvoke(string methodName) => PlayerLoop.invokes.RemoveAll(i => i.owner == this && i.methodName == methodName);

        #endregion

        internal bool ReceiveMessage(string methodName, object value)
        {
            MethodInfo method = FindMethod(GetType(), methodName, 1);
            object[] args = new[] { value };
            if (method == null || (value != null && !method.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                method = FindMethod(GetType(), methodName, 0);
                args = null;
            }
            if (method == null) return false;
            try
            {
                method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        // What the coroutine waits for: the frame after resumeFrame, a game time, the end of the frame, or another routine.
        int resumeFrame;
        float resumeTime = -1f;
        internal bool atEndOfFrame;
        object waitingOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            PlayerLoop.coroutines.Remove(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (atEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= resumeFrame) return false;
            if (resumeTime >= 0f && Time.time < resumeTime) return false;
            switch (waitingOn)
            {
                case Coroutine c: return c.done;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case AsyncOperation operation: return operation.isDone;
            }
            return true;
        }

        /// <summary>Runs the routine until its next yield (nested routines run at once, as in Unity).</summary>
        internal void Step()
        {
            atEndOfFrame = false;
            resumeTime = -1f;
            waitingOn = null;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                resumeFrame = Time.frameCount;
                switch (current)
                {
                    case WaitForSeconds w: resumeTime = Time.time + w.seconds; break;
                    case WaitForEndOfFrame _: atEndOfFrame = !PlayerLoop.inEndOfFrame; break;
                    case Coroutine c: waitingOn = c; break;
                    case CustomYieldInstruction custom: waitingOn = custom; break;
                    case AsyncOperation operation: waitingOn = operation; break;
                }
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// A new operation counts as done at once, and progress is only ever 0 or 1. A Unity
        /// operation is usually still running when returned, and its progress also takes values in
        /// between.
        /// </summary>
        public bool isDone { get; internal set; } = true;
        public float progress => isDone ? 1f : 0f;
        /// <summary>
        /// A plain event: a handler added after Complete has run is never called here, while Unity
        /// calls a handler at once when it is registered on an operation that has already
        /// completed.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public enum Space
    {
        World,
        Self
    }

    /// <summary>Position, rotation and scale in a hierarchy; sibling order is the children list order.</summary>
    public partial class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root => m_Parent == null ? this : m_Parent.root;
        public int childCount => children.Count;

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : m_Parent.rotation.Inverse() * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = rotation.Inverse() * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(scale.x != 0 ? local.x / scale.x : 0, scale.y != 0 ? local.y / scale.y : 0, scale.z != 0 ? local.z / scale.z : 0);
        }

        /// <summary>Without a space argument the move is along the object's own rotated axes.</summary>
        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion turn = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * turn;
            else rotation = turn * rotation;
        }

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        #region Hierarchy

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_Parent) return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool before = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.children.Remove(this);
            else PlayerLoop.roots.Remove(gameObject);
            m_Parent = newParent;
            if (newParent != null) newParent.children.Add(this);
            else PlayerLoop.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent != null ? newParent.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(parentScale.x != 0 ? worldScale.x / parentScale.x : 0, parentScale.y != 0 ? worldScale.y / parentScale.y : 0, parentScale.z != 0 ? worldScale.z / parentScale.z : 0);
            }
            bool after = gameObject.activeInHierarchy;
            if (before != after) gameObject.ActivationChanged(after);
        }

        public Transform GetChild(int index) => children[index];

        List<Transform> Siblings => m_Parent != null ? m_Parent.children : PlayerLoop.roots.Select(g => g.transform).ToList();

        public int GetSiblingIndex() => Siblings.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = m_Parent != null ? m_Parent.children : null;
            if (list == null)
            {
                PlayerLoop.roots.Remove(gameObject);
                PlayerLoop.roots.Insert(Mathf.Clamp(index, 0, PlayerLoop.roots.Count), gameObject);
                return;
            }
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        #endregion
    }

    public partial class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // Always the local x and y, whatever the anchors. Unity measures anchoredPosition from
            // the anchor reference point, so the two agree there only when the anchors meet at the
            // parent's pivot.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>The stand-in has no layout: the rect is the size around the pivot.</summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        /// <summary>
        /// Writes the size straight into sizeDelta and ignores the anchors. With stretched anchors
        /// Unity would instead set sizeDelta to the size minus the span the anchors cover in the
        /// parent.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size);
        }

        /// <summary>
        /// Does nothing in this stub, since no layout runs. The rect property is always derived
        /// from sizeDelta and pivot.
        /// </summary>
        public void ForceUpdateRectTransforms() { }
    }
}
