// Stand-in for the SimpleJSON library (not the real one): JSON.Parse and the JSONNode members the
// Memoryer scripts read. A missing key or index gives an empty node, never null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        internal List<KeyValuePair<string, JSONNode>> fields;
        internal List<JSONNode> items;
        internal string value;

        public JSONNode this[string key]
        {
            get
            {
                if (fields != null) foreach (var f in fields) if (f.Key == key) return f.Value;
                // A missing key gives a new empty node, which does not compare equal to null; the
                // library's placeholder for a missing key compares equal to null.
                return new JSONNode();
            }
        }
        public JSONNode this[int index]
        {
            get
            {
                if (items != null && index >= 0 && index < items.Count) return items[index];
                if (fields != null && index >= 0 && index < fields.Count) return fields[index].Value;
                return new JSONNode();
            }
        }
        public int Count { get { return items != null ? items.Count : fields != null ? fields.Count : 0; } }
        public string Value { get { return value ?? ""; } }
        public int AsInt
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
        }
        public float AsFloat
        {
            get
            {
                float f;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0;
            }
        }
        public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }
        /// <summary>
        /// ToString gives the bare value, and an empty string for objects and arrays; the library's
        /// ToString gives the node as JSON text, so a string comes back in quotes.
        /// </summary>
        public override string ToString() { return Value; }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            int i = 0;
            return ParseValue(text, ref i);
        }

        static void Skip(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static JSONNode ParseValue(string s, ref int i)
        {
            Skip(s, ref i);
            var node = new JSONNode();
            if (i >= s.Length) return node;
            char c = s[i];
            if (c == '{')
            {
                node.fields = new List<KeyValuePair<string, JSONNode>>();
                i++; Skip(s, ref i);
                while (i < s.Length && s[i] != '}')
                {
                    Skip(s, ref i);
                    string key = ParseString(s, ref i);
                    Skip(s, ref i); i++; // ':'
                    node.fields.Add(new KeyValuePair<string, JSONNode>(key, ParseValue(s, ref i)));
                    Skip(s, ref i);
                    if (i < s.Length && s[i] == ',') i++;
                    Skip(s, ref i);
                }
                i++;
            }
            else if (c == '[')
            {
                node.items = new List<JSONNode>();
                i++; Skip(s, ref i);
                while (i < s.Length && s[i] != ']')
                {
                    node.items.Add(ParseValue(s, ref i));
                    Skip(s, ref i);
                    if (i < s.Length && s[i] == ',') i++;
                    Skip(s, ref i);
                }
                i++;
            }
            else if (c == '"') node.value = ParseString(s, ref i);
            else
            {
                int start = i;
                while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
                string word = s.Substring(start, i - start);
                // A literal null is stored as no value, so Value reads it as an empty string; the
                // library's null node reads as the text null.
                node.value = word == "null" ? null : word;
            }
            return node;
        }

        static string ParseString(string s, ref int i)
        {
            var sb = new StringBuilder();
            i++; // opening quote
            while (i < s.Length && s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\') { sb.Append(c); continue; }
                char e = s[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)Convert.ToInt32(s.Substring(i, 4), 16)); i += 4; break;
                    default: sb.Append(e); break;
                }
            }
            i++; // closing quote
            return sb.ToString();
        }
    }
}
