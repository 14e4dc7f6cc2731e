// Stand-in for Unity's object model: Object, GameObject, Component, Transform, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object obj ? this == obj : base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A non-root target marks its whole root object here, unlike Unity, which only honours
            // root objects (or components on them) and logs a warning otherwise.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            // Only GameObject originals work: a component original makes go null and this line
            // throws, unlike Unity, which copies the component's GameObject and returns the
            // matching component of the copy.
            GameObject clone = go.Clone(null);
            clone.name = go.name + "(Clone)";
            clone.AwakeTree();
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        public int layer;

        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            this.isAsset = isAsset;
            SetTransform(new Transform());
            if (!isAsset) Engine.roots.Add(this);
        }

        internal void SetTransform(Transform t)
        {
            if (transform != null)
            {
                components.Remove(transform);
                t.CopyFrom(transform);
            }
            t.gameObject = this;
            transform = t;
            components.Insert(0, t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (activeInHierarchy) AwakeTree();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) SetTransform(new RectTransform());
                return transform;
            }
            if (type == typeof(Transform)) return transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.behaviours.Add(mb);
                if (activeInHierarchy) mb.DoAwake();
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        /// <summary>Finds an active object by a path from a root, as "App/UI/Canvas".</summary>
        public static GameObject Find(string name)
        {
            // A name without a slash only matches root objects here, unlike Unity, which then
            // finds an active object of that name anywhere in the hierarchy.
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject root in Engine.roots.ToList())
            {
                if (root.destroyed || root.name != parts[0] || !root.activeSelf) continue;
                GameObject found = FindActive(root.transform, parts, 1);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>The first active path match; a same-named inactive sibling does not hide an active one.</summary>
        private static GameObject FindActive(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t.gameObject;
            foreach (Transform c in t.children)
            {
                if (c.gameObject.name != parts[i] || c.destroyed || !c.gameObject.activeSelf) continue;
                GameObject found = FindActive(c, parts, i + 1);
                if (found != null) return found;
            }
            return null;
        }

        internal void AwakeTree()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToList())
                if (c is MonoBehaviour mb) mb.DoAwake();
            foreach (Transform child in transform.children.ToList()) child.gameObject.AwakeTree();
        }

        /// <summary>Deep copy: components copy their own values, children are copied under the copy.</summary>
        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name, parent != null);
            copy.active = active;
            copy.layer = layer;
            if (transform is RectTransform) copy.SetTransform(new RectTransform());
            copy.transform.CopyFrom(transform);
            foreach (Component c in components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = c.CloneComponent();
                cc.gameObject = copy;
                copy.components.Add(cc);
                if (cc is MonoBehaviour mb) Engine.behaviours.Add(mb);
            }
            if (parent != null) copy.transform.SetParent(parent);
            foreach (Transform child in transform.children) child.gameObject.Clone(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// MemberwiseClone copies field values as they are, so a copy still points at the
        /// original's objects, lists and components, unlike Unity, which duplicates serialized data
        /// and redirects references inside the copied hierarchy to their copies.
        /// </summary>
        internal virtual Component CloneComponent() => (Component)MemberwiseClone();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 euler;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        internal void CopyFrom(Transform t)
        {
            localPosition = t.localPosition;
            euler = t.euler;
            localScale = t.localScale;
            if (t is RectTransform a && this is RectTransform b) b.sizeDelta = a.sizeDelta;
        }

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>The local values are kept (Unity would keep the world values; every caller sets the local ones after).</summary>
        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.isAsset) Engine.roots.Add(gameObject);
            if (gameObject.activeInHierarchy) gameObject.AwakeTree();
        }

        /// <summary>Finds a child by a path of names, inactive ones too.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }

        public void SetAsFirstSibling() { if (parentTransform != null) { parentTransform.children.Remove(this); parentTransform.children.Insert(0, this); } }
        public void SetAsLastSibling() { if (parentTransform != null) { parentTransform.children.Remove(this); parentTransform.children.Add(this); } }

        public Vector3 localEulerAngles
        {
            get => euler;
            set => euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
        }
        private static float Wrap(float a) { a %= 360f; return a < 0 ? a + 360f : a; }

        public Quaternion localRotation => Quaternion.Euler(euler);
        public Quaternion rotation => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
        public Vector3 position => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
        /// <summary>
        /// Scaling by lossyScale and then applying one rotation equals Unity's matrix chain only
        /// while no non-uniform parent scale meets a rotation below it; otherwise the result
        /// differs from Unity's.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
    }

    /// <summary>Anchors sit at the parent's centre, so the anchored position is the local position.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void DoAwake()
        {
            if (awoken) return;
            awoken = true;
            Engine.Call(this, "Awake");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // There is no check that the object is active, unlike Unity, which logs an error and
            // starts no coroutine on an inactive GameObject.
            Coroutine c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>An IEnumerator that a coroutine waits on while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    /// <summary>Finishes on the frame after it starts, unless a subclass says otherwise.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal int doneFrame = Time.frameCount + 1;
        public virtual bool isDone => Time.frameCount >= doneFrame;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float waitUntilTime;
        internal int yieldFrame;
        internal bool yieldedAtEndOfFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (waitFor is WaitForEndOfFrame)
                return endOfFrame && !(yieldFrame == Time.frameCount && yieldedAtEndOfFrame);
            if (endOfFrame) return false;
            if (waitFor == null) return Time.frameCount > yieldFrame;
            if (waitFor is WaitForSeconds) return Time.time >= waitUntilTime;
            if (waitFor is AsyncOperation op) return op.isDone;
            if (waitFor is Coroutine c) return c.done;
            return Time.frameCount > yieldFrame;
        }

        /// <summary>Runs the routine to its next yield. A yielded IEnumerator runs nested until it ends.</summary>
        internal void Advance(bool endOfFrame = false)
        {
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
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(top is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitFor = top is CustomYieldInstruction ? null : current;
                if (current is WaitForSeconds w) waitUntilTime = Time.time + w.seconds;
                yieldFrame = Time.frameCount;
                yieldedAtEndOfFrame = endOfFrame;
                return;
            }
        }
    }
}
