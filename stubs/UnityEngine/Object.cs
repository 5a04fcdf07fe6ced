// Stand-in for the Unity engine (UnityEngine), which is not on this machine. Written from what the
// game's code calls: objects with the engine's null rules, Instantiate's hierarchy copy, Destroy,
// and the inspector attributes. Nothing here draws anything.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId;
        readonly int instanceId = ++nextInstanceId;
        [SerializeField] internal string m_Name = "";
        internal bool destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public int GetInstanceID() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return instanceId; }

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)Clone(original, parent, true);
            Transform t = copy is GameObject ? ((GameObject)(Object)copy).transform : ((Component)(Object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            ActivateCopy(t.gameObject);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            EngineLoop.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject) ((GameObject)obj).DestroyHierarchy();
            else if (obj is Component) ((Component)obj).DestroyComponent();
            else obj.destroyed = true;
        }

        /// <summary>There are no scene loads here, so everything already lives on.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>Every live component of this type on an active object in the scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return EngineLoop.sceneObjects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        // INSTANTIATE ------------------------------------------------------------------------

        static Object Clone(Object original, Transform parent, bool deferActivation = false)
        {
            GameObject sourceRoot = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copyRoot = CopyObjects(sourceRoot, map);
            copyRoot.name = sourceRoot.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map, 0);
                else if (pair.Key is Transform)
                {
                    var from = (Transform)pair.Key; var to = (Transform)pair.Value;
                    to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
                }
            }
            if (parent != null) copyRoot.transform.SetParent(parent, false);
            if (!deferActivation) ActivateCopy(copyRoot);
            return map[original];
        }

        static void ActivateCopy(GameObject root)
        {
            foreach (var g in root.SelfAndDescendants()) g.pendingActivation = false;
            if (root.activeInHierarchy) root.OnActivationChanged(true);
        }

        static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.pendingActivation = true;
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component made = copy.CreateComponent(c.GetType());
                if (c is Behaviour) ((Behaviour)made).enabledField = ((Behaviour)c).enabledField;
                map[c] = made;
            }
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CopyObjects(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// The fields the engine serializes: public or [SerializeField], of a serializable type;
        /// a component's own fields, or an asset's with its name.
        /// </summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object)
                 && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (IsSerializableType(f.FieldType)) yield return f;
                }
            }
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays and lists whose elements are themselves arrays or lists pass here through the
            // recursion, while Unity serializes no nested containers such as jagged arrays or
            // lists of lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            // Any non-generic struct counts, marked or not; Unity serializes a custom struct only
            // when it carries [Serializable].
            if (t.IsValueType) return !t.IsGenericType;
            return t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null in the copy; Unity's serializer has no null for a field of a
            // custom serializable class and fills such a field with a new default instance when it
            // copies an object.
            if (value == null) return null;
            if (value is Object)
            {
                Object mapped;
                return map.TryGetValue((Object)value, out mapped) ? mapped : value;
            }
            if (value is string || type.IsPrimitive || type.IsEnum || type.IsValueType) return value;
            if (type.IsArray)
            {
                var source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), type.GetElementType(), map, depth), i);
                return copy;
            }
            if (value is IList)
            {
                var copy = (IList)Activator.CreateInstance(type);
                Type element = type.GetGenericArguments()[0];
                foreach (object item in (IList)value) copy.Add(CopyValue(item, element, map, depth));
                return copy;
            }
            if (depth > 8) return null;
            object made = Activator.CreateInstance(type, true);
            CopyFields(value, made, map, depth + 1);
            return made;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped; Unity keeps it in the attribute's header field and draws it
        /// above the field in the inspector.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        /// <summary>
        /// Takes one type only; Unity's attribute also has constructors for two and three types,
        /// kept in m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }
}
