// Stand-in for the Unity engine (UnityEngine): game objects, components, behaviours and their
// lifecycle calls, SendMessage, and coroutines started from a behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        /// <summary>Set while Instantiate builds a copy, so no lifecycle call reaches it half made.</summary>
        internal bool pendingActivation;
        /// <summary>False for assets loaded from Resources: they are never updated nor found.</summary>
        internal bool inScene = true;
        Transform _transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            m_Name = name;
            _transform = new Transform();
            _transform.gameObject = this;
            components.Add(_transform);
            EngineLoop.sceneObjects.Add(this);
        }

        internal static GameObject CreateAsset(string name)
        {
            var asset = new GameObject(name);
            EngineLoop.sceneObjects.Remove(asset);
            asset.inScene = false;
            return asset;
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) OnActivationChanged(!was);
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in _transform.children.ToList())
                foreach (GameObject g in child.gameObject.SelfAndDescendants()) yield return g;
        }

        /// <summary>Runs Awake/OnEnable or OnDisable down the part of the hierarchy that changed.</summary>
        internal void OnActivationChanged(bool nowActive)
        {
            if (!active || !inScene) return;
            foreach (Component c in components.ToList())
            {
                if (c.destroyed) continue;
                if (nowActive) c.Activate();
                else c.Deactivate();
            }
            foreach (Transform child in _transform.children.ToList())
                child.gameObject.OnActivationChanged(nowActive);
        }

        // COMPONENTS -------------------------------------------------------------------------

        internal Component CreateComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent need in type.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(need.m_Type0) == null) AddComponent(need.m_Type0);
            Component c = CreateComponent(type);
            // Serialized fields never start as null in the engine: the serializer fills them.
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (f.GetValue(c) != null) continue;
                Type ft = f.FieldType;
                if (ft == typeof(string)) f.SetValue(c, "");
                else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (!typeof(Object).IsAssignableFrom(ft) && !ft.IsValueType) f.SetValue(c, Activator.CreateInstance(ft, true));
            }
            if (activeInHierarchy) c.Activate();
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        /// <summary>The object itself is always searched; inactive children are skipped unless asked for.</summary>
        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            found.AddRange(components.OfType<T>());
            foreach (Transform child in _transform.children)
                if (includeInactive || child.gameObject.activeSelf) child.gameObject.CollectInChildren(found, includeInactive);
        }

        // MESSAGES ---------------------------------------------------------------------------

        public void SendMessage(string methodName) { Deliver(methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Deliver(methodName, null, false, options); }
        public void SendMessage(string methodName, object value) { Deliver(methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Deliver(methodName, value, true, options); }

        /// <summary>
        /// Calls the method on every behaviour of this object that has one, private ones too, with
        /// the value when it takes one argument. Nothing reaches an inactive object.
        /// </summary>
        void Deliver(string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            int receivers = 0;
            foreach (Behaviour b in components.OfType<Behaviour>().ToList())
            {
                if (b.destroyed) continue;
                MethodInfo m = EngineLoop.FindMethod(b.GetType(), methodName, value, hasValue);
                if (m == null) continue;
                receivers++;
                EngineLoop.Invoke(b, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (receivers == 0 && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            // The name is compared whole here, while the engine treats a name containing slashes
            // as a path through the hierarchy.
            return EngineLoop.sceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal void DestroyHierarchy()
        {
            if (destroyed) return;
            if (activeInHierarchy && inScene) OnActivationChanged(false);
            foreach (GameObject g in SelfAndDescendants().ToList())
            {
                foreach (Component c in g.components)
                {
                    if (c.awoken) EngineLoop.Call(c, "OnDestroy");
                    c.destroyed = true;
                }
                g.destroyed = true;
                EngineLoop.sceneObjects.Remove(g);
            }
            if (_transform.parent != null) _transform.parent.children.Remove(_transform);
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get { return gameObjectField; } internal set { gameObjectField = value; } }
        public Transform transform { get { return gameObjectField.transform; } }
        public override string name { get { return gameObjectField.name; } set { gameObjectField.name = value; } }

        internal virtual bool isEnabled { get { return true; } }

        public T GetComponent<T>() { return gameObjectField.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObjectField.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectField.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { gameObjectField.SendMessage(methodName); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObjectField.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value) { gameObjectField.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectField.SendMessage(methodName, value, options); }

        /// <summary>Awake once, then OnEnable if enabled; only while the game is playing.</summary>
        internal void Activate()
        {
            if (!Application.isPlaying || gameObjectField.pendingActivation || !gameObjectField.inScene) return;
            if (!awoken)
            {
                awoken = true;
                EngineLoop.Call(this, "Awake");
            }
            if (isEnabled && !destroyed) EngineLoop.Call(this, "OnEnable");
        }

        internal void Deactivate()
        {
            if (awoken && isEnabled) EngineLoop.Call(this, "OnDisable");
            EngineLoop.StopCoroutinesOf(this);
        }

        internal void DestroyComponent()
        {
            if (destroyed) return;
            if (gameObjectField.activeInHierarchy) Deactivate();
            if (awoken) EngineLoop.Call(this, "OnDestroy");
            destroyed = true;
            gameObjectField.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (!gameObject.activeInHierarchy || !awoken) return;
                EngineLoop.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }

        internal override bool isEnabled { get { return enabledField; } }
        public bool isActiveAndEnabled { get { return enabledField && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield, then from the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine) { routine.done = true; }
    }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        /// <summary>Like the engine, keeps the world position, rotation and scale unless told not to.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPos = position, worldScale = lossyScale;
            Quaternion worldRot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this);
            _parent = newParent;
            if (_parent != null) _parent.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 parentScale = _parent == null ? Vector3.one : _parent.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            if (wasActive != gameObject.activeInHierarchy) gameObject.OnActivationChanged(!wasActive);
        }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        public int childCount { get { return children.Count; } }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        /// <summary>
        /// Only a setter exists here; the engine's property can also be read.
        /// </summary>
        public Vector3 localEulerAngles
        {
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = _parent == null ? point : _parent.InverseTransformPoint(point);
            Vector3 local = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Divide(local.x, localScale.x), Divide(local.y, localScale.y), Divide(local.z, localScale.z));
        }
    }
}
