// Stand-in for the Unity engine (not Unity's code): JsonUtility through System.Text.Json, by
// Unity's rules: public and [SerializeField] fields of [Serializable] types, no properties, enums as
// numbers, null arrays and objects written empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : WriteObject(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });

        /// <summary>
        /// When the JSON's top level is not an object, such as an array or a bare value, this
        /// returns a new default T; Unity throws an ArgumentException instead.
        /// </summary>
        public static T FromJson<T>(string json) => (T)ReadObject(JsonNode.Parse(json), typeof(T));

        static bool Supported(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) ||
            (t.IsArray && t.GetArrayRank() == 1 && !IsList(t.GetElementType()) && Supported(t.GetElementType())) ||
            (IsList(t) && !IsList(t.GetGenericArguments()[0]) && Supported(t.GetGenericArguments()[0])) ||
            (t.IsSerializable && !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t));

        static bool IsList(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            foreach (FieldInfo f in Serialization.SerializedFields(type, typeof(object)))
                if (Supported(f.FieldType)) yield return f;
        }

        static JsonObject WriteObject(object obj)
        {
            var json = new JsonObject();
            foreach (FieldInfo f in Fields(obj.GetType())) json[f.Name] = WriteValue(f.GetValue(obj), f.FieldType);
            return json;
        }

        static JsonNode WriteValue(object value, Type type)
        {
            if (type == typeof(string)) return JsonValue.Create((string)value ?? "");
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(value));
            if (type == typeof(bool)) return JsonValue.Create((bool)value);
            if (type == typeof(float)) return JsonValue.Create((float)value);
            if (type == typeof(double)) return JsonValue.Create((double)value);
            if (type.IsPrimitive) return JsonValue.Create(Convert.ToInt64(value));
            if (IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var array = new JsonArray();
                if (value != null) foreach (object item in (IEnumerable)value) array.Add(WriteValue(item, element));
                return array;
            }
            return WriteObject(value ?? Activator.CreateInstance(type, true));
        }

        static object ReadObject(JsonNode node, Type type)
        {
            object obj = Activator.CreateInstance(type, true);
            if (!(node is JsonObject json)) return obj;
            foreach (FieldInfo f in Fields(type))
                if (json.TryGetPropertyValue(f.Name, out JsonNode value) && value != null)
                    f.SetValue(obj, ReadValue(value, f.FieldType));
            return obj;
        }

        static object ReadValue(JsonNode node, Type type)
        {
            if (type == typeof(string)) return node.GetValue<string>();
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<long>());
            if (type.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), type);
            if (IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                JsonArray array = node.AsArray();
                if (type.IsArray)
                {
                    Array result = Array.CreateInstance(element, array.Count);
                    for (int i = 0; i < array.Count; i++) result.SetValue(ReadValue(array[i], element), i);
                    return result;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonNode item in array) list.Add(ReadValue(item, element));
                return list;
            }
            return ReadObject(node, type);
        }
    }
}
