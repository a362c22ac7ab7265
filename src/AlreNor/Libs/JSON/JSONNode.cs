/*
 * Holds JSON as a tree. Parse reads text with System.Text.Json and copies each element into a
 * JSONObject, JSONArray or value node, and ToString walks the tree through each node's Write into
 * one StringBuilder as compact text. The base As* properties derive numbers and bools from
 * AsString, and each value node overrides them with what it holds. Implicit operators turn plain
 * values into nodes and nodes back into values, and a null reference gives the type's default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// A JSON value: object, array, string, number, bool or null. Reading a missing key gives a
    /// null node, whose conversions give the type's default (null string, 0, false).
    /// </summary>
    public abstract class JSONNode
    {
        /// <summary>
        /// Only JSONObject overrides this, so indexing an array, a value node or a missing key
        /// gives a fresh null node, and chained lookups such as node["a"]["b"] never throw.
        /// </summary>
        public virtual JSONNode this[string key] => new JSONNull();

        public virtual string AsString => ToString();
        /// <summary>
        /// Parses the string form with invariant culture: a JSONString "3.5" gives 3.5, "abc" gives
        /// 0, and an object or array gives 0 because its JSON text is not a number.
        /// </summary>
        public virtual double AsDouble => double.TryParse(AsString, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
        /// <summary>
        /// The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
        /// </summary>
        public int AsInt => (int)AsDouble;
        public long AsLong => (long)AsDouble;
        public float AsFloat => (float)AsDouble;
        /// <summary>
        /// Text "true" or "false" in any case wins; otherwise any nonzero number is true, so a
        /// JSONString "1" is true and "yes" is false.
        /// </summary>
        public virtual bool AsBool => bool.TryParse(AsString, out bool b) ? b : AsDouble != 0;
        /// <summary>
        /// Both casts give null for any other kind of node, including a null node.
        /// </summary>
        public JSONObject AsObject => this as JSONObject;
        public JSONArray AsArray => this as JSONArray;

        /// <summary>Writes the node as compact JSON text.</summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            Write(builder);
            return builder.ToString();
        }

        internal abstract void Write(StringBuilder builder);

        /// <summary>
        /// The relaxed encoder leaves non-ASCII and HTML characters such as é or &lt; unescaped,
        /// while quotes, backslashes and control characters are still escaped.
        /// </summary>
        private static readonly JsonSerializerOptions StringOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        internal static void WriteString(StringBuilder builder, string value)
        {
            builder.Append(JsonSerializer.Serialize(value, StringOptions));
        }

        /// <summary>Parses JSON text; the value nodes keep the text's types.</summary>
        public static JSONNode Parse(string json)
        {
            // From copies every value into new nodes, so the tree stays valid after the using
            // block disposes the document; malformed text throws JsonException.
            using (JsonDocument document = JsonDocument.Parse(json))
                return From(document.RootElement);
        }

        private static JSONNode From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONObject obj = new JSONObject();
                    // If the text repeats a property name, Add overwrites it and the last value
                    // wins: {"a":1,"a":2} gives a = 2.
                    foreach (JsonProperty property in element.EnumerateObject())
                        obj.Add(property.Name, From(property.Value));
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                        array.Add(From(item));
                    return array;
                case JsonValueKind.String: return new JSONString(element.GetString());
                // Every number is kept as a double, so integers above 2^53 lose precision, and
                // AsInt or AsLong then read the rounded value.
                case JsonValueKind.Number: return new JSONNumber(element.GetDouble());
                case JsonValueKind.True: return new JSONBool(true);
                case JsonValueKind.False: return new JSONBool(false);
                default: return new JSONNull();
            }
        }

        /// <summary>
        /// A null string becomes a null node, so it is written as null rather than as a string.
        /// </summary>
        public static implicit operator JSONNode(string value) => value == null ? new JSONNull() : new JSONString(value);
        public static implicit operator JSONNode(int value) => new JSONNumber(value);
        public static implicit operator JSONNode(double value) => new JSONNumber(value);
        public static implicit operator JSONNode(bool value) => new JSONBool(value);

        /// <summary>
        /// A null reference gives null, a number gives its round-trip text, and an object or array
        /// gives its JSON text.
        /// </summary>
        public static implicit operator string(JSONNode node) => node?.AsString;
        public static implicit operator int(JSONNode node) => node == null ? 0 : node.AsInt;
        public static implicit operator long(JSONNode node) => node == null ? 0 : node.AsLong;
        public static implicit operator float(JSONNode node) => node == null ? 0 : node.AsFloat;
        public static implicit operator double(JSONNode node) => node == null ? 0 : node.AsDouble;
        public static implicit operator bool(JSONNode node) => node != null && node.AsBool;
    }

    /// <summary>Keys in insertion order; Add replaces the value of a key already there.</summary>
    public class JSONObject : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private readonly Dictionary<string, JSONNode> _values = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key] => _values.TryGetValue(key, out JSONNode value) ? value : new JSONNull();

        public IEnumerable<string> Keys => _values.Keys;
        public bool Has(string key) => _values.ContainsKey(key);

        /// <summary>
        /// With IEnumerable implemented, this Add allows collection-initializer syntax such as new
        /// JSONObject { { "time", t } }.
        /// </summary>
        public void Add(string key, JSONNode value)
        {
            // Storing a null node in place of null keeps Write and the indexer from meeting a null
            // reference.
            _values[key] = value ?? new JSONNull();
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override void Write(StringBuilder builder)
        {
            builder.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> pair in _values)
            {
                if (!first)
                    builder.Append(',');
                first = false;
                WriteString(builder, pair.Key);
                builder.Append(':');
                pair.Value.Write(builder);
            }
            builder.Append('}');
        }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        /// <summary>
        /// Unlike the key indexer, an index out of range throws ArgumentOutOfRangeException rather
        /// than giving a null node.
        /// </summary>
        public JSONNode this[int index] => _items[index];

        public int Count => _items.Count;

        public void Add(JSONNode value)
        {
            _items.Add(value ?? new JSONNull());
        }

        public IEnumerator<JSONNode> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override void Write(StringBuilder builder)
        {
            builder.Append('[');
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0)
                    builder.Append(',');
                _items[i].Write(builder);
            }
            builder.Append(']');
        }
    }

    internal class JSONString : JSONNode
    {
        private readonly string _value;
        public JSONString(string value) { _value = value; }
        public override string AsString => _value;
        internal override void Write(StringBuilder builder) => WriteString(builder, _value);
    }

    internal class JSONNumber : JSONNode
    {
        private readonly double _value;
        public JSONNumber(double value) { _value = value; }
        public override double AsDouble => _value;
        public override bool AsBool => _value != 0;
        /// <summary>
        /// The "R" format writes text that parses back to the same double: 3 gives "3", 0.1 gives
        /// "0.1" and 1e21 gives "1E+21".
        /// </summary>
        public override string AsString => _value.ToString("R", CultureInfo.InvariantCulture);
        internal override void Write(StringBuilder builder) => builder.Append(AsString);
    }

    internal class JSONBool : JSONNode
    {
        private readonly bool _value;
        public JSONBool(bool value) { _value = value; }
        public override bool AsBool => _value;
        /// <summary>
        /// True reads as 1 and false as 0, so AsInt and the numeric operators give 1 or 0.
        /// </summary>
        public override double AsDouble => _value ? 1 : 0;
        public override string AsString => _value ? "true" : "false";
        internal override void Write(StringBuilder builder) => builder.Append(AsString);
    }

    /// <summary>A JSON null, also what a missing key reads as.</summary>
    internal class JSONNull : JSONNode
    {
        public override string AsString => null;
        public override double AsDouble => 0;
        public override bool AsBool => false;
        internal override void Write(StringBuilder builder) => builder.Append("null");
    }
}
