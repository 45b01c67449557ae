using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace CyveTix.Game.Data
{
    /// <summary>
    /// A JSON object: its fields by name. A value is a string, a double, a bool, null, a JSON
    /// object or an object[] of such values. Text that is not a JSON object gives an empty object,
    /// and the failure is logged.
    /// </summary>
    public class JSON
    {
        public Dictionary<string, object> fields = new Dictionary<string, object>();

        public JSON()
        {
        }

        public JSON(string text)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text))
                {
                    JSON root = Read(doc.RootElement) as JSON;
                    if (root != null)
                    {
                        fields = root.fields;
                    }
                }
            }
            catch (JsonException e)
            {
                Debug.Log("JSON - parse failed: " + e.Message);
            }
        }

        /// <summary>
        /// Sets a field to a JSON, to a Dictionary of JSON (kept as an object of those fields) or
        /// to a double[] (kept as an array).
        /// </summary>
        public object this[string key]
        {
            set
            {
                if (value is Dictionary<string, JSON>)
                {
                    Dictionary<string, JSON> dict = (Dictionary<string, JSON>)value;
                    JSON obj = new JSON();
                    foreach (string name in dict.Keys)
                    {
                        obj.fields[name] = dict[name];
                    }
                    value = obj;
                }
                else if (value is double[])
                {
                    value = Array.ConvertAll((double[])value, n => (object)n);
                }
                fields[key] = value;
            }
        }

        public bool HasField(string key)
        {
            return fields.ContainsKey(key);
        }

        public JSON ToJSON(string key)
        {
            return fields[key] as JSON;
        }

        /// <summary>
        /// Null when the field is not an array. Numbers convert to T, so ToArray&lt;int&gt; works too.
        /// </summary>
        public T[] ToArray<T>(string key)
        {
            object[] array = fields[key] as object[];
            if (array == null)
            {
                return null;
            }
            return Array.ConvertAll(array, item => (T)Convert.ChangeType(item, typeof(T), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A number or bool field gives its text, so {"id": 5} reads as "5".
        /// </summary>
        public string ToString(string key)
        {
            return Convert.ToString(fields[key], CultureInfo.InvariantCulture);
        }

        public int ToInt(string key)
        {
            return Convert.ToInt32(fields[key], CultureInfo.InvariantCulture);
        }

        public bool ToBoolean(string key)
        {
            return Convert.ToBoolean(fields[key], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The object as JSON text on one line.
        /// </summary>
        public string serialized
        {
            get
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
                    {
                        Write(writer, this);
                    }
                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
        }

        static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSON json = new JSON();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        json.fields[property.Name] = Read(property.Value);
                    }
                    return json;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Read(item));
                    }
                    return list.ToArray();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
            }
            return null;
        }

        static void Write(Utf8JsonWriter writer, object value)
        {
            if (value is JSON)
            {
                writer.WriteStartObject();
                foreach (string name in ((JSON)value).fields.Keys)
                {
                    writer.WritePropertyName(name);
                    Write(writer, ((JSON)value).fields[name]);
                }
                writer.WriteEndObject();
            }
            else if (value is object[])
            {
                writer.WriteStartArray();
                foreach (object item in (object[])value)
                {
                    Write(writer, item);
                }
                writer.WriteEndArray();
            }
            else if (value is string)
            {
                writer.WriteStringValue((string)value);
            }
            else if (value is double)
            {
                writer.WriteNumberValue((double)value);
            }
            else if (value is bool)
            {
                writer.WriteBooleanValue((bool)value);
            }
            else
            {
                writer.WriteNullValue();
            }
        }
    }
}
