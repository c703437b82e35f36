// Stand-in for the engine's serializer: which fields are serialized, the defaults it gives them
// (empty strings, arrays, lists and nested serializable objects instead of null), and the copy
// that Instantiate makes, with references inside the cloned hierarchy remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>
    /// Works out which fields each type serializes and caches the list. Fields are taken from the
    /// type and its bases up to but not including UnityEngine.Object, and are kept only if they are
    /// instance fields that are not readonly, const or [NonSerialized], are public or marked
    /// [SerializeField], and have a serializable type. InitDefaults fills null strings, arrays,
    /// lists and plain serializable classes with empty values. CopyFields deep-copies arrays, lists
    /// and plain serializable classes, and swaps any Object reference found in map. SetField
    /// converts a value to the field's type and also finds an auto-property's backing field.
    /// </summary>
    internal static class Serialization
    {
        private const int MaxDepth = 7;
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var fields = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(Flags))
                    {
                        if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized) continue;
                        if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                        if (!IsSerializable(field.FieldType)) continue;
                        fields.Add(field);
                    }
                }
                return fieldCache[type] = fields.ToArray();
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            // A list or array whose element is itself a list or array passes this check, so
            // List<List<int>> and int[][] fields count as serialized in this stub, unlike Unity,
            // which does not serialize such nested collections.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(type) || type.Namespace?.StartsWith("System") == true) return false;
            return type.IsSerializable || type.IsValueType && type.Namespace == "UnityEngine";
        }

        private static bool IsPlainSerializableClass(Type type) => type.IsClass && !type.IsAbstract && type != typeof(string) && !typeof(Object).IsAssignableFrom(type) && !type.IsArray && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) && type.IsSerializable && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        /// <summary>Gives null serialized fields the values the engine's deserializer gives them.</summary>
        internal static void InitDefaults(object target, int depth = 0)
        {
            if (depth > MaxDepth) return;
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                if (field.GetValue(target) != null) continue;
                Type type = field.FieldType;
                if (type == typeof(string)) field.SetValue(target, "");
                else if (type.IsArray) field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(target, Activator.CreateInstance(type));
                else if (IsPlainSerializableClass(type))
                {
                    object value = Activator.CreateInstance(type, true);
                    InitDefaults(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>Copies the serialized fields of source into target, remapping references through map.</summary>
        internal static void CopyFields(object source, object target, IDictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CloneValue(field.GetValue(source), map, depth));
            }
        }

        private static object CloneValue(object value, IDictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object unityObject:
                    return map.TryGetValue(unityObject, out Object mapped) ? mapped : unityObject;
                case string _:
                    return value;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(CloneValue(array.GetValue(i), map, depth), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) listCopy.Add(CloneValue(item, map, depth));
                    return listCopy;
            }
            Type type = value.GetType();
            if (type.IsValueType || depth >= MaxDepth || !IsPlainSerializableClass(type)) return value;
            object copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }

        /// <summary>Sets a field by name as the engine's deserializer does, [field: SerializeField] properties included.</summary>
        internal static void SetField(object target, string name, object value)
        {
            FieldInfo field = null;
            for (Type t = target.GetType(); t != null && field == null; t = t.BaseType)
            {
                field = t.GetField(name, Flags) ?? t.GetField("<" + name + ">k__BackingField", Flags);
            }
            if (field == null) throw new MissingFieldException(target.GetType().FullName, name);
            field.SetValue(target, Convert(value, field.FieldType));
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (value is IEnumerable items && !(value is string))
            {
                if (type.IsArray)
                {
                    object[] all = items.Cast<object>().ToArray();
                    Array array = Array.CreateInstance(type.GetElementType(), all.Length);
                    for (int i = 0; i < all.Length; i++) array.SetValue(Convert(all[i], type.GetElementType()), i);
                    return array;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (object item in items) list.Add(Convert(item, type.GetGenericArguments()[0]));
                    return list;
                }
            }
            if (type.IsEnum) return Enum.ToObject(type, value);
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
