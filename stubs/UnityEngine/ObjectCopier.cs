// Stand-in for Unity's serialisation: Instantiate's copy (ObjectCopier) and a scene's deserialisation fill
// (SceneLoading.Add), following the rules of Unity's serializer: public and [SerializeField] fields of
// serializable types are copied, references into the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectCopier
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<object, object>(), 0);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = CloneHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map, 0);
            }
            Transform t = (Transform)map[source.transform];
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (parent != null) t.SetParent(parent, false);
            // Only the world position is restored after parenting. With worldPositionStays,
            // Unity's Instantiate keeps the world rotation as well.
            if (worldPositionStays && parent != null) t.position = source.transform.position;
            // The copy wakes up once all its fields are set, like a loaded prefab.
            clone.SetActive(source.activeSelf);
            return (Object)map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(source.name, false);
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            map[source.transform] = clone.transform;
            CopyFields(source.transform, clone.transform, map, 0);
            foreach (Component component in source.components)
            {
                if (component is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.gameObject.destroyed) continue;
                GameObject childClone = CloneHierarchy(child.gameObject, map);
                PlayerLoop.roots.Remove(childClone);
                childClone.transform.m_Parent = clone.transform;
                clone.transform.children.Add(childClone.transform);
                childClone.m_ActiveSelf = child.gameObject.activeSelf;
            }
            return clone;
        }

        /// <summary>The fields Unity serialises: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
                }
            }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                if (TryCopy(f.GetValue(from), f.FieldType, map, depth, out object value)) f.SetValue(to, value);
            }
        }

        /// <summary>Copies a value of a serializable type; false leaves the field at the copy's initial value.</summary>
        static bool TryCopy(object value, Type type, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = value;
            // A null reference to a plain serializable class stays null in the copy. Unity's
            // serializer has no null for such classes and gives the copy a new instance.
            if (value == null) return typeof(Object).IsAssignableFrom(type) || !type.IsValueType;
            if (value is Object unityObject)
            {
                if (map.TryGetValue(unityObject, out object mapped)) copy = mapped;
                return true;
            }
            Type valueType = value.GetType();
            if (valueType.IsPrimitive || valueType.IsEnum || value is string || value is decimal) return true;
            // Delegates are copied, and any target inside the hierarchy is moved to its copy.
            // Unity's serializer skips delegate fields, so its copies leave them at their initial
            // value.
            if (value is Delegate d)
            {
                copy = Rebind(d, map);
                return true;
            }
            if (depth > 10) return false;
            if (valueType.IsArray)
            {
                Array source = (Array)value;
                Type element = valueType.GetElementType();
                Array array = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    if (TryCopy(source.GetValue(i), element, map, depth + 1, out object item)) array.SetValue(item, i);
                }
                copy = array;
                return true;
            }
            if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = valueType.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(valueType);
                foreach (object item in (IList)value)
                {
                    list.Add(TryCopy(item, element, map, depth + 1, out object itemCopy) ? itemCopy : null);
                }
                copy = list;
                return true;
            }
            if (valueType.IsDefined(typeof(SerializableAttribute), false) && !(value is IEnumerable))
            {
                if (valueType.IsValueType && valueType.Namespace == "UnityEngine") return true;
                // The copy takes the value's runtime type. Unity serializes by the declared field
                // type, so a derived instance comes back as the base class unless the field is
                // marked SerializeReference.
                object plain = valueType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(valueType, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(valueType);
                CopyFields(value, plain, map, depth + 1);
                copy = plain;
                return true;
            }
            return false;
        }

        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate single in d.GetInvocationList())
            {
                Delegate bound = single.Target is Object target && map.TryGetValue(target, out object mapped)
                    ? Delegate.CreateDelegate(single.GetType(), mapped, single.Method)
                    : single;
                result = Delegate.Combine(result, bound);
            }
            return result;
        }
    }

    /// <summary>
    /// Stand-in for loading a scene: adds a component as Unity deserialises it, with each null public or
    /// [SerializeField] field of an engine type (GameObject, Transform, UI controls, TMP text, AudioSource…) filled
    /// with a new child GameObject named after the field. [HideInInspector] and [NonSerialized] fields, and
    /// references to the project's own components, are left to the scene code.
    /// </summary>
    public static class SceneLoading
    {
        public static T Add<T>(GameObject gameObject) where T : Component => (T)Add(gameObject, typeof(T));

        /// <summary>A prefab asset: outside the scene and never awake itself; Instantiate makes scene copies.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name) { isAsset = true };
            PlayerLoop.roots.Remove(prefab);
            return prefab;
        }

        public static Component Add(GameObject gameObject, Type type)
        {
            return gameObject.AddComponent(type, component => Fill(component));
        }

        /// <summary>Fills the engine-type fields of a component (also used for one added by hand).</summary>
        public static void Fill(Component component)
        {
            foreach (FieldInfo f in ObjectCopier.SerializedFields(component.GetType()))
            {
                if (f.IsDefined(typeof(HideInInspector)) || f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                Type type = f.FieldType;
                // Serializable plain data and UnityEvents are never null after loading, as in Unity.
                if (f.GetValue(component) == null && !typeof(Object).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract
                    && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    f.SetValue(component, Activator.CreateInstance(type));
                    continue;
                }
                bool engineType = type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Object).Assembly);
                if (!engineType || (f.GetValue(component) as Object) != null) continue;
                GameObject child = new GameObject(f.Name);
                child.transform.SetParent(component.transform, false);
                if (type == typeof(GameObject)) f.SetValue(component, child);
                else if (typeof(Transform).IsAssignableFrom(type)) f.SetValue(component, child.transform);
                else f.SetValue(component, child.AddComponent(Concrete(type)));
            }
        }

        static Type Concrete(Type type)
        {
            if (!type.IsAbstract) return type;
            return typeof(Object).Assembly.GetTypes().Where(t => !t.IsAbstract && type.IsAssignableFrom(t))
                .OrderBy(t => t.FullName.Length).First();
        }
    }
}
