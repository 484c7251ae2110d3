// Stand-in for UnityEngine (Unity's engine): JsonUtility over the fields Unity serializes (public and [SerializeField]),
// enums as ints, arrays and lists, nested [Serializable] classes and structs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            using JsonDocument doc = Parse(json);
            // Any type is built here, MonoBehaviour and ScriptableObject included, while Unity's
            // FromJson throws an ArgumentException for those types and requires FromJsonOverwrite.
            object target = Activator.CreateInstance(type, true);
            Fill(target, doc.RootElement);
            return target;
        }

        /** Unity reports bad JSON as an ArgumentException. */
        static JsonDocument Parse(string json)
        {
            try
            {
                return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException exception)
            {
                throw new ArgumentException("JSON parse error: " + exception.Message, exception);
            }
        }

        static FieldInfo[] Fields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                // Readonly instance fields pass this filter and are both read and written here,
                // unlike Unity, which does not serialize readonly fields.
                fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))));
            }
            return fields.ToArray();
        }

        static void Fill(object target, JsonElement element)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            foreach (FieldInfo field in Fields(target.GetType()))
            {
                if (element.TryGetProperty(field.Name, out JsonElement value))
                {
                    field.SetValue(target, Read(value, field.FieldType, field.GetValue(target)));
                }
            }
        }

        static object Read(JsonElement value, Type type, object existing)
        {
            if (type == typeof(string))
            {
                return value.ValueKind == JsonValueKind.String ? value.GetString() : value.ValueKind == JsonValueKind.Null ? null : value.GetRawText();
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value.ValueKind == JsonValueKind.String ? Convert.ToInt64(Enum.Parse(type, value.GetString())) : value.GetInt64());
            }
            if (type == typeof(bool))
            {
                return value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.Number && value.GetDouble() != 0;
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(value.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return existing;
            }
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                if (value.ValueKind != JsonValueKind.Array)
                {
                    return Array.CreateInstance(elementType, 0);
                }
                object[] items = value.EnumerateArray().Select(e => Read(e, elementType, null)).ToArray();
                Array array = Array.CreateInstance(elementType, items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                if (value.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement e in value.EnumerateArray())
                    {
                        list.Add(Read(e, type.GetGenericArguments()[0], null));
                    }
                }
                return list;
            }
            object instance = existing ?? Activator.CreateInstance(type, true);
            Fill(instance, value);
            return instance;
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            StringBuilder builder = new StringBuilder();
            Write(builder, obj, obj.GetType());
            if (!prettyPrint)
            {
                return builder.ToString();
            }
            using JsonDocument doc = JsonDocument.Parse(builder.ToString());
            return JsonSerializer.Serialize(doc.RootElement, new JsonSerializerOptions { WriteIndented = true });
        }

        static void Write(StringBuilder builder, object value, Type type)
        {
            switch (value)
            {
                case null:
                    // A null array, list or nested class is written as null here, while Unity's
                    // serializer keeps no null for such fields and writes an empty array or an
                    // object of default values instead.
                    builder.Append(typeof(string) == type ? "\"\"" : "null");
                    return;
                case string s:
                    builder.Append(JsonSerializer.Serialize(s));
                    return;
                case bool b:
                    builder.Append(b ? "true" : "false");
                    return;
                case Enum e:
                    builder.Append(Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture));
                    return;
                case float f:
                    builder.Append(f.ToString("R", CultureInfo.InvariantCulture));
                    return;
                case double d:
                    builder.Append(d.ToString("R", CultureInfo.InvariantCulture));
                    return;
                case Object o:
                    builder.Append("{\"instanceID\":" + o.GetInstanceID() + "}");
                    return;
            }
            if (value.GetType().IsPrimitive)
            {
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                return;
            }
            if (value is IList list)
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in list)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    Write(builder, item, item?.GetType() ?? typeof(object));
                }
                builder.Append(']');
                return;
            }
            builder.Append('{');
            bool firstField = true;
            foreach (FieldInfo field in Fields(value.GetType()))
            {
                if (!firstField)
                {
                    builder.Append(',');
                }
                firstField = false;
                builder.Append(JsonSerializer.Serialize(field.Name)).Append(':');
                Write(builder, field.GetValue(value), field.FieldType);
            }
            builder.Append('}');
        }
    }
}
