// Stand-in for Defective.JSON's JSONObject (not the library's code): a JSON value tree with the
// members the game calls. Parsing is handed to System.Text.Json; printing writes JSON that parses
// back to the same values (invariant culture, integers stay integers, floats keep a fraction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Defective.JSON
{
    public class JSONObject
    {
        public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

        public Type type = Type.NULL;

        // Objects keep keys and values as parallel lists (key order kept, duplicate keys kept);
        // arrays keep only the values. Both are null for the other types.
        public List<JSONObject> list;
        public List<string> keys;

        private string str;
        private bool b;
        private bool numberIsInteger;
        private bool numberIsSingle;
        private long longNumber;
        private double doubleNumber;

        // Printed objects yield to the caller of PrintAsync about this often (in values written).
        private const int printAsyncStep = 1000;

        private static readonly JsonDocumentOptions parseOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
            MaxDepth = 1024
        };

        public JSONObject()
        {
        }

        public JSONObject(Type type)
        {
            this.type = type;
            if (type == Type.OBJECT)
            {
                list = new List<JSONObject>();
                keys = new List<string>();
            }
            else if (type == Type.ARRAY)
            {
                list = new List<JSONObject>();
            }
        }

        public JSONObject(JSONObject[] objects) : this(Type.ARRAY)
        {
            foreach (JSONObject o in objects)
            {
                list.Add(o ?? new JSONObject());
            }
        }

        // Parses JSON text; malformed text throws (JsonException).
        public JSONObject(string json)
        {
            if (json == null)
            {
                throw new ArgumentNullException(nameof(json));
            }
            using (JsonDocument doc = JsonDocument.Parse(json.TrimStart('\uFEFF'), parseOptions))
            {
                CopyFrom(FromElement(doc.RootElement));
            }
        }

        private void CopyFrom(JSONObject o)
        {
            type = o.type;
            list = o.list;
            keys = o.keys;
            str = o.str;
            b = o.b;
            numberIsInteger = o.numberIsInteger;
            numberIsSingle = o.numberIsSingle;
            longNumber = o.longNumber;
            doubleNumber = o.doubleNumber;
        }

        private static JSONObject FromElement(JsonElement e)
        {
            JSONObject o;
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    o = new JSONObject(Type.OBJECT);
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        o.keys.Add(p.Name);
                        o.list.Add(FromElement(p.Value));
                    }
                    return o;
                case JsonValueKind.Array:
                    o = new JSONObject(Type.ARRAY);
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        o.list.Add(FromElement(item));
                    }
                    return o;
                case JsonValueKind.String:
                    return StringValue(e.GetString());
                case JsonValueKind.Number:
                    o = new JSONObject(Type.NUMBER);
                    if (e.TryGetInt64(out long l))
                    {
                        o.numberIsInteger = true;
                        o.longNumber = l;
                        o.doubleNumber = l;
                    }
                    else
                    {
                        o.doubleNumber = double.Parse(e.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    return o;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return BoolValue(e.GetBoolean());
                default:
                    return new JSONObject();
            }
        }

        private static JSONObject StringValue(string s)
        {
            if (s == null)
            {
                return new JSONObject();
            }
            return new JSONObject(Type.STRING) { str = s };
        }

        private static JSONObject BoolValue(bool value)
        {
            return new JSONObject(Type.BOOL) { b = value };
        }

        private static JSONObject IntValue(long value)
        {
            return new JSONObject(Type.NUMBER) { numberIsInteger = true, longNumber = value, doubleNumber = value };
        }

        private static JSONObject SingleValue(float value)
        {
            return new JSONObject(Type.NUMBER) { numberIsSingle = true, doubleNumber = value };
        }

        // ---- reading ----

        public JSONObject this[int index]
        {
            get
            {
                if (list == null || index < 0 || index >= list.Count)
                {
                    return null;
                }
                return list[index];
            }
        }

        // The first field with this key, or null.
        public JSONObject this[string key]
        {
            get { return GetField(key); }
        }

        public JSONObject GetField(string key)
        {
            if (type != Type.OBJECT || keys == null)
            {
                return null;
            }
            int index = keys.IndexOf(key);
            return index < 0 ? null : list[index];
        }

        public bool HasField(string key)
        {
            return type == Type.OBJECT && keys != null && keys.Contains(key);
        }

        public string stringValue
        {
            get { return type == Type.STRING ? str : null; }
        }

        public bool isInteger
        {
            get { return type == Type.NUMBER && numberIsInteger; }
        }

        public int intValue
        {
            get
            {
                if (type != Type.NUMBER)
                {
                    return 0;
                }
                return numberIsInteger ? (int)longNumber : (int)doubleNumber;
            }
        }

        public float floatValue
        {
            get
            {
                if (type != Type.NUMBER)
                {
                    return 0f;
                }
                return numberIsInteger ? longNumber : (float)doubleNumber;
            }
        }

        public bool boolValue
        {
            get { return type == Type.BOOL && b; }
        }

        // Fields of an object as key -> text (strings as their value, other values as their JSON);
        // the first of duplicate keys wins.
        public Dictionary<string, string> ToDictionary()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (type != Type.OBJECT)
            {
                return result;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (!result.ContainsKey(keys[i]))
                {
                    result.Add(keys[i], list[i].type == Type.STRING ? list[i].str : list[i].Print());
                }
            }
            return result;
        }

        // ---- building ----

        // Adding a field turns a null value into an object.
        public void AddField(string name, JSONObject value)
        {
            if (type != Type.OBJECT)
            {
                type = Type.OBJECT;
                list = new List<JSONObject>();
                keys = new List<string>();
            }
            keys.Add(name);
            list.Add(value ?? new JSONObject());
        }

        public void AddField(string name, string value)
        {
            AddField(name, StringValue(value));
        }

        public void AddField(string name, int value)
        {
            AddField(name, IntValue(value));
        }

        public void AddField(string name, float value)
        {
            AddField(name, SingleValue(value));
        }

        public void AddField(string name, bool value)
        {
            AddField(name, BoolValue(value));
        }

        // Adding an element turns a null value into an array.
        public void Add(JSONObject value)
        {
            if (list == null)
            {
                type = Type.ARRAY;
                list = new List<JSONObject>();
            }
            list.Add(value ?? new JSONObject());
        }

        public void Add(string value)
        {
            Add(StringValue(value));
        }

        public void Add(int value)
        {
            Add(IntValue(value));
        }

        // ---- printing ----

        public string Print(bool pretty = false)
        {
            StringBuilder sb = new StringBuilder();
            IEnumerator steps = PrintTo(sb, pretty, 0).GetEnumerator();
            while (steps.MoveNext())
            {
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            return Print();
        }

        // Prints a little at a time: the enumerator yields null while it works and the full text
        // (the same as Print) as its last value, which Current keeps after MoveNext returns false.
        public IEnumerable<string> PrintAsync(bool pretty = false)
        {
            return new AsyncPrint(this, pretty);
        }

        private sealed class AsyncPrint : IEnumerable<string>
        {
            private readonly JSONObject root;
            private readonly bool pretty;

            public AsyncPrint(JSONObject root, bool pretty)
            {
                this.root = root;
                this.pretty = pretty;
            }

            public IEnumerator<string> GetEnumerator()
            {
                return new Enumerator(root, pretty);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            private sealed class Enumerator : IEnumerator<string>
            {
                private readonly StringBuilder sb = new StringBuilder();
                private readonly IEnumerator<int> steps;
                private bool done;

                public Enumerator(JSONObject root, bool pretty)
                {
                    steps = root.PrintTo(sb, pretty, 0).GetEnumerator();
                }

                public string Current { get; private set; }

                object IEnumerator.Current
                {
                    get { return Current; }
                }

                public bool MoveNext()
                {
                    if (done)
                    {
                        return false;
                    }
                    int written = 0;
                    while (steps.MoveNext())
                    {
                        if (++written >= printAsyncStep)
                        {
                            Current = null;
                            return true;
                        }
                    }
                    done = true;
                    Current = sb.ToString();
                    return true;
                }

                public void Reset()
                {
                    throw new NotSupportedException();
                }

                public void Dispose()
                {
                    steps.Dispose();
                }
            }
        }

        // Writes this value into sb, yielding once per value written.
        private IEnumerable<int> PrintTo(StringBuilder sb, bool pretty, int depth)
        {
            switch (type)
            {
                case Type.OBJECT:
                case Type.ARRAY:
                    bool isObject = type == Type.OBJECT;
                    sb.Append(isObject ? '{' : '[');
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }
                        if (pretty)
                        {
                            NewLine(sb, depth + 1);
                        }
                        if (isObject)
                        {
                            AppendString(sb, keys[i]);
                            sb.Append(pretty ? ": " : ":");
                        }
                        foreach (int step in list[i].PrintTo(sb, pretty, depth + 1))
                        {
                            yield return step;
                        }
                    }
                    if (pretty && list.Count > 0)
                    {
                        NewLine(sb, depth);
                    }
                    sb.Append(isObject ? '}' : ']');
                    break;
                case Type.STRING:
                    AppendString(sb, str);
                    break;
                case Type.NUMBER:
                    AppendNumber(sb);
                    break;
                case Type.BOOL:
                    sb.Append(b ? "true" : "false");
                    break;
                default:
                    sb.Append("null");
                    break;
            }
            yield return 1;
        }

        private static void NewLine(StringBuilder sb, int depth)
        {
            sb.Append('\n');
            sb.Append('\t', depth);
        }

        private void AppendNumber(StringBuilder sb)
        {
            if (numberIsInteger)
            {
                sb.Append(longNumber.ToString(CultureInfo.InvariantCulture));
                return;
            }
            // JSON has no NaN or infinities; such values are written as null.
            if (double.IsNaN(doubleNumber) || double.IsInfinity(doubleNumber))
            {
                sb.Append("null");
                return;
            }
            string text = numberIsSingle
                ? ((float)doubleNumber).ToString("R", CultureInfo.InvariantCulture)
                : doubleNumber.ToString("R", CultureInfo.InvariantCulture);
            if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
            {
                text += ".0";
            }
            sb.Append(text);
        }

        private static void AppendString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
