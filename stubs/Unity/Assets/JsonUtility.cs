// Stand-in for Unity's JsonUtility (UnityEngine): public and [SerializeField] fields of [Serializable] types, as Unity writes and reads them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : ToNode(obj, obj.GetType(), 0).ToJsonString(
            new JsonSerializerOptions { WriteIndented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            using JsonDocument doc = JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            // A T that derives from UnityEngine.Object is built with its constructor and filled in
            // here, whereas Unity's FromJson throws for MonoBehaviour and ScriptableObject types
            // instead of making a new instance.
            return (T)Read(doc.RootElement, typeof(T));
        }

        // Instance fields, base class first: public or [SerializeField], not readonly or [NonSerialized], of a type Unity serializes.
        private static List<FieldInfo> Fields(Type type)
        {
            var fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly
                        && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType)));
            }
            return fields;
        }

        private static Type Element(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        // Primitives, strings, enums, one-level arrays and lists, [Serializable] types and Unity's structs (Vector3...).
        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (Element(t) is Type e)
            {
                return (!t.IsArray || t.GetArrayRank() == 1) && Element(e) == null && Serializable(e);
            }
            // Fields whose type derives from UnityEngine.Object are left out of the JSON here,
            // whereas Unity's JsonUtility writes such a field as an object holding the referenced
            // object's instance ID.
            return t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract
                && (t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType && t.Namespace == "UnityEngine");
        }

        private static JsonNode ToNode(object value, Type t, int depth)
        {
            if (t == typeof(string) || t == typeof(bool))
            {
                return t == typeof(bool) ? JsonValue.Create((bool)value) : JsonValue.Create((string)value ?? "");
            }
            if (t == typeof(float) || t == typeof(double))
            {
                // Written as Unity does: shortest round-trip form, whole numbers with ".0".
                string s = ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
                return JsonNode.Parse(s.IndexOfAny(new[] { '.', 'E' }) < 0 ? s + ".0" : s);
            }
            if (t.IsEnum || t.IsPrimitive)
            {
                return JsonNode.Parse(Convert.ToString(t.IsEnum ? Convert.ToInt64(value) : value, CultureInfo.InvariantCulture));
            }
            if (Element(t) is Type e)
            {
                return new JsonArray(((IEnumerable)value)?.Cast<object>().Select(i => ToNode(i, e, depth + 1)).ToArray() ?? new JsonNode[0]);
            }
            // As Unity, a null field of a serializable class is written as a new instance (down to depth 10).
            value ??= depth < 10 ? Activator.CreateInstance(t, true) : null;
            var obj = new JsonObject();
            foreach (FieldInfo f in value == null ? new List<FieldInfo>() : Fields(t))
            {
                obj[f.Name] = ToNode(f.GetValue(value), f.FieldType, depth + 1);
            }
            return obj;
        }

        // Fields missing from the JSON keep the values the type's constructor gives them.
        private static object Read(JsonElement json, Type t)
        {
            if (t == typeof(string) || t == typeof(bool))
            {
                return t == typeof(bool) ? json.ValueKind == JsonValueKind.True : json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            }
            if (t == typeof(float) || t == typeof(double))
            {
                return Convert.ChangeType(json.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (t.IsEnum || t.IsPrimitive)
            {
                long n = json.TryGetInt64(out long l) ? l : (long)json.GetDouble();
                return t.IsEnum ? Enum.ToObject(t, n) : Convert.ChangeType(n, t, CultureInfo.InvariantCulture);
            }
            if (Element(t) is Type e)
            {
                object[] items = json.ValueKind == JsonValueKind.Array ? json.EnumerateArray().Select(i => Read(i, e)).ToArray() : new object[0];
                Array array = Array.CreateInstance(e, items.Length);
                Array.Copy(items, array, items.Length);
                return t.IsArray ? array : Activator.CreateInstance(t, array);
            }
            object obj = Activator.CreateInstance(t, true);
            foreach (FieldInfo f in json.ValueKind == JsonValueKind.Object ? Fields(t) : new List<FieldInfo>())
            {
                if (json.TryGetProperty(f.Name, out JsonElement v) && v.ValueKind != JsonValueKind.Null)
                {
                    f.SetValue(obj, Read(v, f.FieldType));
                }
            }
            return obj;
        }
    }
}
