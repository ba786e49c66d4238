// Plain stand-in for the Unity engine, not the engine itself: objects, components, the hierarchy
// and its lifecycle calls, coroutines and Invoke, driven one frame at a time by PlayerLoop.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's objects, hierarchy and lifecycle in plain C#: a GameObject owns its
    /// components, Transforms link the tree and decide activeInHierarchy, MonoBehaviour methods are
    /// found by name and called as objects activate, and PlayerLoop.RunFrame drives Start, Update,
    /// coroutines and Invoke once per frame.
    /// </summary>
    public class Object
    {
        private string _Name;

        public virtual string name { get { return _Name; } set { _Name = value; } }

        internal Object CloneFields()
        {
            return (Object)MemberwiseClone();
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// The rotation argument is ignored in this stub, unlike Unity, which applies it to the
        /// clone.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject clone = Instantiate(original, parent);
            clone.transform.position = position;
            return clone;
        }

        /// <summary>
        /// Clones the object and its children with their components; references into the cloned
        /// tree point at the clones, events start without listeners.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            // Unity copies only serialized fields and keeps an event's persistent listeners; here
            // MemberwiseClone copies every field, private ones included, and each UnityEvent is
            // replaced by a new empty one, so persistent listeners are dropped as well.
            Dictionary<object, object> clones = new Dictionary<object, object>();
            GameObject clone = original.CloneTree(clones);
            foreach (Component copy in clones.Values.OfType<Component>())
            {
                for (Type type = copy.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(copy);
                        if (value != null && clones.ContainsKey(value))
                        {
                            field.SetValue(copy, clones[value]);
                        }
                        else if (value is Events.UnityEventBase)
                        {
                            field.SetValue(copy, Activator.CreateInstance(value.GetType()));
                        }
                    }
                }
            }
            clone.name = original.name + "(Clone)";
            clone.transform.parent = parent;
            return clone;
        }

        /// <summary>
        /// A component passed here is left untouched, unlike Unity, which removes it. A game object
        /// is detached and deactivated at once, without OnDestroy, while Unity waits until the end
        /// of the frame and calls OnDestroy. The stub does not overload ==, so a destroyed object
        /// never compares equal to null as it does in Unity.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                gameObject.Destroyed = true;
                gameObject.transform.parent = null;
            }
        }

        public override string ToString()
        {
            return name;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();

        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveInHierarchy;
        internal bool Destroyed;
        private bool _ActiveSelf = true;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, while Unity gives a new GameObject a plain
            // Transform.
            transform = new RectTransform();
            transform.gameObject = this;
            Components.Add(transform);
            transform.parent = null;
        }

        public bool activeSelf { get { return _ActiveSelf; } }

        public bool activeInHierarchy { get { return ActiveInHierarchy; } }

        public void SetActive(bool value)
        {
            if (value == _ActiveSelf)
            {
                return;
            }
            _ActiveSelf = value;
            UpdateHierarchy();
        }

        /// <summary>
        /// Brings this object and its children to the state their flags and parents give, calling
        /// Awake, OnEnable and OnDisable on the ones that change. As in the engine, an activated
        /// subtree is first marked active as a whole, and Awake and OnEnable run after, parent before
        /// children; OnDisable runs as it goes.
        /// </summary>
        internal void UpdateHierarchy()
        {
            List<GameObject> activated = new List<GameObject>();
            UpdateHierarchy(activated);
            foreach (GameObject gameObject in activated)
            {
                foreach (MonoBehaviour behaviour in gameObject.Components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!gameObject.ActiveInHierarchy)
                    {
                        break;
                    }
                    behaviour.ActiveChanged(true);
                }
            }
        }

        private void UpdateHierarchy(List<GameObject> activated)
        {
            Transform parent = transform.parent;
            bool active = _ActiveSelf && !Destroyed && (parent == null || parent.gameObject.ActiveInHierarchy);
            if (active != ActiveInHierarchy)
            {
                ActiveInHierarchy = active;
                if (active)
                {
                    activated.Add(this);
                }
                else
                {
                    foreach (MonoBehaviour behaviour in Components.OfType<MonoBehaviour>().ToArray())
                    {
                        behaviour.ActiveChanged(false);
                        if (ActiveInHierarchy)
                        {
                            return;
                        }
                    }
                }
            }
            foreach (Transform child in transform.Children.ToArray())
            {
                child.gameObject.UpdateHierarchy(activated);
            }
        }

        internal GameObject CloneTree(Dictionary<object, object> clones)
        {
            GameObject clone = new GameObject(name);
            clone._ActiveSelf = _ActiveSelf;
            clone.ActiveInHierarchy = false;
            Roots.Remove(clone);
            ((RectTransform)clone.transform).CopyLayout((RectTransform)transform);
            clones[this] = clone;
            clones[transform] = clone.transform;
            foreach (Component component in Components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component copy = (Component)component.CloneFields();
                copy.gameObject = clone;
                MonoBehaviour behaviour = copy as MonoBehaviour;
                if (behaviour != null)
                {
                    behaviour.ResetLifecycle();
                }
                clone.Components.Add(copy);
                clones[component] = copy;
            }
            foreach (Transform child in transform.Children)
            {
                GameObject childClone = child.gameObject.CloneTree(clones);
                childClone.transform.Attach(clone.transform);
            }
            return clone;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            Components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && ActiveInHierarchy)
            {
                behaviour.ActiveChanged(true);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            T[] found = GetComponents<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in Components)
            {
                if (component is T)
                {
                    found.Add((T)(object)component);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// The first active object with this name, searched through the hierarchy in order.
        /// </summary>
        public static GameObject Find(string name)
        {
            // A name containing a slash is compared as a whole in this stub, while Unity reads it
            // as a path through the hierarchy.
            foreach (GameObject root in Roots.ToArray())
            {
                GameObject found = root.FindActive(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private GameObject FindActive(string name)
        {
            if (!ActiveInHierarchy)
            {
                return null;
            }
            if (this.name == name)
            {
                return this;
            }
            foreach (Transform child in transform.Children)
            {
                GameObject found = child.gameObject.FindActive(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _Parent;

        /// <summary>
        /// A plain stored value here: moving a parent does not move its children, unlike Unity,
        /// where position is the world position derived from the parent chain.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; }

        public int childCount { get { return Children.Count; } }

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        public Transform parent
        {
            get { return _Parent; }
            set
            {
                Attach(value);
                gameObject.UpdateHierarchy();
            }
        }

        internal void Attach(Transform parent)
        {
            if (_Parent != null)
            {
                _Parent.Children.Remove(this);
            }
            GameObject.Roots.Remove(gameObject);
            _Parent = parent;
            if (parent != null)
            {
                parent.Children.Add(this);
            }
            else if (!gameObject.Destroyed)
            {
                GameObject.Roots.Add(gameObject);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// Built only from sizeDelta with its corner at 0,0, ignoring anchors, the parent's size
        /// and the pivot, all of which Unity uses to work out the rect.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }

        internal void CopyLayout(RectTransform original)
        {
            position   = original.position;
            localScale = original.localScale;
            anchorMin  = original.anchorMin;
            anchorMax  = original.anchorMax;
            offsetMin  = original.offsetMin;
            offsetMax  = original.offsetMax;
            sizeDelta  = original.sizeDelta;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal int ResumeFrame;
        internal float ResumeTime;
    }

    public sealed class WaitForSecondsRealtime
    {
        public float waitTime;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }
    }

    public class MonoBehaviour : Component
    {
        private static readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();

        private bool _Awoken;
        internal bool Started;

        internal void ResetLifecycle()
        {
            _Awoken = false;
            Started = false;
        }

        internal void ActiveChanged(bool active)
        {
            if (active)
            {
                if (!_Awoken)
                {
                    _Awoken = true;
                    Call("Awake");
                }
                Call("OnEnable");
            }
            else
            {
                Call("OnDisable");
                PlayerLoop.Coroutines.RemoveAll(coroutine => coroutine.Owner == this);
            }
        }

        /// <summary>
        /// Calls the parameterless method of that name, private or inherited, if there is one. An
        /// exception is logged, as the engine does, and the caller goes on.
        /// </summary>
        internal object Call(string methodName)
        {
            MethodInfo method = FindMethod(GetType(), methodName);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return null;
            }
        }

        private static MethodInfo FindMethod(Type type, string methodName)
        {
            string key = type.FullName + "." + methodName;
            lock (Methods)
            {
                if (!Methods.ContainsKey(key))
                {
                    MethodInfo found = null;
                    for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        found = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    }
                    Methods[key] = found;
                }
                return Methods[key];
            }
        }

        /// <summary>
        /// Runs the named coroutine at once up to its first yield; refused on an inactive object.
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine " + methodName + " couldn't be started because " + name + " is inactive.");
                return null;
            }
            Coroutine coroutine = new Coroutine { Owner = this, Routine = (IEnumerator)Call(methodName) };
            if (coroutine.Routine != null)
            {
                PlayerLoop.Coroutines.Add(coroutine);
                PlayerLoop.Step(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            PlayerLoop.Coroutines.Remove(coroutine);
        }

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.Invokes.Add(new KeyValuePair<float, Action>(Time.time + time, () => Call(methodName)));
        }
    }

    /// <summary>
    /// Runs one frame as the engine would: Start where due, Update, coroutines, then due Invokes.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<float, Action>> Invokes = new List<KeyValuePair<float, Action>>();
        private static int _Frame;

        public static void RunFrame()
        {
            Time.NextFrame();
            _Frame++;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject root in GameObject.Roots.ToArray())
            {
                Collect(root, behaviours);
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.Started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.Started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.Started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.Call("Update");
                }
            }
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (Coroutines.Contains(coroutine) && coroutine.ResumeFrame <= _Frame && coroutine.ResumeTime <= Time.time)
                {
                    Step(coroutine);
                }
            }
            foreach (KeyValuePair<float, Action> invoke in Invokes.ToArray())
            {
                if (invoke.Key <= Time.time)
                {
                    Invokes.Remove(invoke);
                    invoke.Value();
                }
            }
        }

        private static void Collect(GameObject gameObject, List<MonoBehaviour> behaviours)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            behaviours.AddRange(gameObject.Components.OfType<MonoBehaviour>());
            foreach (Transform child in gameObject.transform.Children)
            {
                Collect(child.gameObject, behaviours);
            }
        }

        internal static void Step(Coroutine coroutine)
        {
            bool running;
            try
            {
                running = coroutine.Routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                running = false;
            }
            if (!running)
            {
                Coroutines.Remove(coroutine);
                return;
            }
            // Only WaitForSecondsRealtime delays a coroutine here; any other yielded value, a
            // nested coroutine included, resumes it on the next frame, while Unity waits for a
            // nested coroutine to finish.
            WaitForSecondsRealtime wait = coroutine.Routine.Current as WaitForSecondsRealtime;
            coroutine.ResumeFrame = _Frame + 1;
            coroutine.ResumeTime  = wait == null ? 0 : Time.RealTime() + wait.waitTime;
        }
    }
}
