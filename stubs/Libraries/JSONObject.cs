// Stand-in for JSONObjectLibrary.JSONObject (the JSONObject library for Unity), written from the
// calls of GridConfiguration, CalibrationManager, InterpreterScript, Tracking and DectectionTouch.
// Parsing is handed to System.Text.Json; Print writes JSON text back (numbers in the invariant
// culture).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace JSONObjectLibrary
{
    /// <summary>
    /// A JSON value: an object (keys and list, in parallel, in the text's order), an array (list),
    /// a string (str), a number (f and i), a boolean or null.
    /// </summary>
    public class JSONObject
    {
        private enum Kind
        {
            Null,
            String,
            Number,
            Object,
            Array,
            Bool
        }

        private Kind kind;

        // A number keeps its value; written back as an integer when it was one in the text (or
        // built from a whole long), as a float when built from a float.
        private double number;
        private bool numberIsInteger;
        private bool numberIsFloat;
        private long integer;
        private bool boolean;

        /// <summary>The names of an object's fields, in order; null for any other value.</summary>
        public List<string> keys;

        /// <summary>The items of an array, or the values of an object's fields (same order as keys).</summary>
        public List<JSONObject> list;

        /// <summary>The text of a string value; null for any other value.</summary>
        public string str;

        /// <summary>An empty object.</summary>
        public JSONObject()
        {
            kind = Kind.Object;
            keys = new List<string>();
            list = new List<JSONObject>();
        }

        /// <summary>A number.</summary>
        public JSONObject(float value)
        {
            kind = Kind.Number;
            number = value;
            numberIsFloat = true;
            integer = ToLong(value);
        }

        /// <summary>The value the JSON text holds.</summary>
        public JSONObject(string text)
            : this(text, -1, false, false)
        {
        }

        /// <summary>
        /// The value the JSON text holds. maxDepth: how deeply objects and arrays may nest, a
        /// negative value for no limit of its own (the parser's ceiling then applies). When strict
        /// is false, comments and trailing commas are tolerated. storeExcessLevels is accepted and
        /// has no use here: text nested deeper than maxDepth is refused as a whole.
        /// </summary>
        public JSONObject(string text, int maxDepth, bool storeExcessLevels, bool strict)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));
            var options = new JsonDocumentOptions
            {
                AllowTrailingCommas = !strict,
                CommentHandling = strict ? JsonCommentHandling.Disallow : JsonCommentHandling.Skip,
                MaxDepth = maxDepth > 0 ? maxDepth + 1 : 1000
            };
            try
            {
                using (var document = JsonDocument.Parse(text, options))
                {
                    Load(document.RootElement);
                }
            }
            catch (JsonException e)
            {
                throw new FormatException("JSONObject: the text is not valid JSON: " + e.Message, e);
            }
        }

        private JSONObject(JsonElement element)
        {
            Load(element);
        }

        /// <summary>The value of the field, or null when this is not an object or has no such field.</summary>
        public JSONObject this[string name]
        {
            get { return GetField(name); }
        }

        /// <summary>The value of the first field of that name, or null when there is none.</summary>
        public JSONObject GetField(string name)
        {
            var index = IndexOf(name);
            return index < 0 ? null : list[index];
        }

        public bool HasField(string name)
        {
            return IndexOf(name) >= 0;
        }

        /// <summary>
        /// Gives the field that value, replacing the field's value when it exists, adding the field
        /// at the end otherwise. A null value is stored as JSON null.
        /// </summary>
        public void SetField(string name, JSONObject value)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            if (kind != Kind.Object)
                throw new InvalidOperationException("JSONObject: SetField on a value that is not an object.");
            var field = value ?? NullValue();
            var index = IndexOf(name);
            if (index >= 0)
            {
                list[index] = field;
            }
            else
            {
                keys.Add(name);
                list.Add(field);
            }
        }

        /// <summary>Removes every field of that name; nothing happens when there is none.</summary>
        public void RemoveField(string name)
        {
            if (kind != Kind.Object)
                return;
            for (var index = keys.Count - 1; index >= 0; index--)
            {
                if (keys[index] == name)
                {
                    keys.RemoveAt(index);
                    list.RemoveAt(index);
                }
            }
        }

        /// <summary>A number's value as a float; 0 otherwise.</summary>
        public float f
        {
            get
            {
                if (kind == Kind.Number)
                    return numberIsInteger ? integer : (float)number;
                return 0f;
            }
        }

        /// <summary>A number's value as a long (a fraction is dropped); 0 otherwise.</summary>
        public long i
        {
            get
            {
                if (kind == Kind.Number)
                    return integer;
                return 0L;
            }
        }

        /// <summary>The JSON text of this value; pretty: indented by two spaces, one field or item a line.</summary>
        public string Print(bool pretty = false)
        {
            var builder = new StringBuilder();
            Write(builder, pretty, 0);
            return builder.ToString();
        }

        private static JSONObject NullValue()
        {
            var value = new JSONObject();
            value.kind = Kind.Null;
            value.keys = null;
            value.list = null;
            return value;
        }

        private int IndexOf(string name)
        {
            if (kind != Kind.Object || name == null)
                return -1;
            return keys.IndexOf(name);
        }

        private void Load(JsonElement element)
        {
            keys = null;
            list = null;
            str = null;
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    kind = Kind.Object;
                    keys = new List<string>();
                    list = new List<JSONObject>();
                    foreach (var property in element.EnumerateObject())
                    {
                        keys.Add(property.Name);
                        list.Add(new JSONObject(property.Value));
                    }
                    break;
                case JsonValueKind.Array:
                    kind = Kind.Array;
                    list = new List<JSONObject>();
                    foreach (var item in element.EnumerateArray())
                        list.Add(new JSONObject(item));
                    break;
                case JsonValueKind.String:
                    kind = Kind.String;
                    str = element.GetString();
                    break;
                case JsonValueKind.Number:
                    kind = Kind.Number;
                    if (element.TryGetInt64(out var whole))
                    {
                        numberIsInteger = true;
                        integer = whole;
                        number = whole;
                    }
                    else
                    {
                        number = element.GetDouble();
                        integer = ToLong(number);
                    }
                    break;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    kind = Kind.Bool;
                    boolean = element.ValueKind == JsonValueKind.True;
                    break;
                default:
                    kind = Kind.Null;
                    break;
            }
        }

        private void Write(StringBuilder builder, bool pretty, int depth)
        {
            switch (kind)
            {
                case Kind.Object:
                    WriteContainer(builder, pretty, depth, '{', '}', true);
                    break;
                case Kind.Array:
                    WriteContainer(builder, pretty, depth, '[', ']', false);
                    break;
                case Kind.String:
                    WriteString(builder, str ?? "");
                    break;
                case Kind.Number:
                    WriteNumber(builder);
                    break;
                case Kind.Bool:
                    builder.Append(boolean ? "true" : "false");
                    break;
                default:
                    builder.Append("null");
                    break;
            }
        }

        private void WriteContainer(StringBuilder builder, bool pretty, int depth, char open, char close, bool withKeys)
        {
            builder.Append(open);
            if (list.Count == 0)
            {
                builder.Append(close);
                return;
            }
            for (var index = 0; index < list.Count; index++)
            {
                if (index > 0)
                    builder.Append(',');
                if (pretty)
                {
                    builder.Append('\n');
                    builder.Append(' ', 2 * (depth + 1));
                }
                if (withKeys)
                {
                    WriteString(builder, keys[index]);
                    builder.Append(pretty ? ": " : ":");
                }
                var item = list[index];
                if (item == null)
                    builder.Append("null");
                else
                    item.Write(builder, pretty, depth + 1);
            }
            if (pretty)
            {
                builder.Append('\n');
                builder.Append(' ', 2 * depth);
            }
            builder.Append(close);
        }

        private void WriteNumber(StringBuilder builder)
        {
            if (numberIsInteger)
            {
                builder.Append(integer.ToString(CultureInfo.InvariantCulture));
                return;
            }
            var text = numberIsFloat
                ? ((float)number).ToString("R", CultureInfo.InvariantCulture)
                : number.ToString("R", CultureInfo.InvariantCulture);
            builder.Append(text);
        }

        private static void WriteString(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (var c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            builder.Append(c);
                        break;
                }
            }
            builder.Append('"');
        }

        // The whole part of the value, clamped to the range of a long (NaN gives 0).
        private static long ToLong(double value)
        {
            if (double.IsNaN(value))
                return 0L;
            if (value >= long.MaxValue)
                return long.MaxValue;
            if (value <= long.MinValue)
                return long.MinValue;
            return (long)value;
        }
    }
}
