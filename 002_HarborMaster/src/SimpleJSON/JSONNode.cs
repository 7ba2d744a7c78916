// SimpleJSON (outside code the game holds in part): written here from its callers in the five parts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SimpleJSON
{
    /// <summary>
    /// A node of a JSON tree. The base answers like an empty value; JSONClass, JSONArray and
    /// JSONData hold the data, and HarborMaster.JSONLazyNode stands for a missing key or index.
    /// </summary>
    public class JSONNode
    {
        private static readonly Regex s_Number = new Regex(@"^-?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?$");

        /// <summary>
        /// The base indexers read null and ignore writes. A JSONData, or a JSONArray read by key,
        /// therefore answers null here, and GetProp on it throws.
        /// </summary>
        public virtual JSONNode this[int aIndex] { get { return null; } set { } }

        public virtual JSONNode this[string aKey] { get { return null; } set { } }

        /// <summary>
        /// Neither JSONClass nor JSONArray overrides Value, so their As getters parse "" and give 0
        /// or false.
        /// </summary>
        public virtual string Value { get { return ""; } set { } }

        public virtual int Count { get { return 0; } }

        /// <summary>
        /// The keys of an object; null for any other node.
        /// </summary>
        public virtual IEnumerable<string> Keys { get { return null; } }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public virtual void Add(JSONNode aItem)
        {
            // The empty key is ignored by JSONArray, which appends. JSONClass stores the item
            // under "" and replaces any earlier one there.
            Add("", aItem);
        }

        /// <summary>
        /// The child under the key; a missing key throws JSONException.
        /// </summary>
        public JSONNode GetProp(string aKey)
        {
            // The indexer dispatches to the subclass. A missing key in a JSONClass yields a lazy
            // node that == treats as null, so an absent key and a node without keys both end in
            // the throw.
            JSONNode node = this[aKey];
            if (node == null)
            {
                throw new JSONException("Missing key '" + aKey + "'");
            }
            return node;
        }

        public int GetProp(string aKey, int aDefault)
        {
            JSONNode node = this[aKey];
            // Only an absent key yields aDefault. A present but non-numeric value such as "abc"
            // goes through AsInt and returns 0.
            return node == null ? aDefault : node.AsInt;
        }

        public string GetProp(string aKey, string aDefault)
        {
            JSONNode node = this[aKey];
            // A JSON null token is a JSONData whose Value is the text "null". It is not a missing
            // key, so "null" is returned rather than aDefault.
            return node == null ? aDefault : node.Value;
        }

        public virtual int AsInt
        {
            get
            {
                int result;
                // The exact invariant integer parse is tried first, so "42" gives 42 with no
                // rounding. Text such as "1.9" or "1e3" fails here and takes the double path, and
                // the cast truncates it toward zero to 1 and 1000.
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
                return (int)ParseDouble(Value);
            }
            set { }
        }

        public virtual float AsFloat
        {
            get { return (float)ParseDouble(Value); }
            set { }
        }

        public virtual double AsDouble
        {
            get { return ParseDouble(Value); }
            set { }
        }

        /// <summary>
        /// true/false, or a number that is not 0.
        /// </summary>
        public virtual bool AsBool
        {
            get
            {
                bool result;
                // bool.TryParse ignores case, so "True" also reads as true. Other text is read as
                // a number: "0" gives false, "0.5" gives true, and non-numeric text parses to 0.0
                // and gives false.
                if (bool.TryParse(Value, out result))
                {
                    return result;
                }
                return ParseDouble(Value) != 0.0;
            }
            set { }
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public virtual JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        /// <summary>
        /// Compact JSON text.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Indented JSON text; nested lines start with aPrefix and one more indent.
        /// </summary>
        public virtual string ToString(string aPrefix)
        {
            return "";
        }

        public override bool Equals(object obj)
        {
            // Equality is identity only. The == operator relies on this method, so a node equals
            // null only where a subclass overrides it to say so.
            return object.ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Goes through Equals, so a JSONLazyNode (a missing key) compares equal to null.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            // With a null left side, the result rests on b: either b is null itself, or b's
            // Equals(null) returns true, as a lazy node's does. Otherwise the left node's Equals
            // decides, which covers a lazy node on the left compared to null.
            if (object.ReferenceEquals(a, null))
            {
                return object.ReferenceEquals(b, null) || b.Equals(null);
            }
            return a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            // Because this test goes through ==, a missing key converts to null rather than to a
            // string.
            return d == null ? null : d.Value;
        }

        private static double ParseDouble(string aText)
        {
            double result;
            // Invariant culture makes "1.5" read with a dot on any machine. Null or unparsable
            // text gives 0.0 instead of throwing, and every As getter inherits that fallback.
            if (double.TryParse(aText, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return 0.0;
        }

        internal static string Quote(string aText)
        {
            // The two extra characters of capacity are for the surrounding quotes.
            StringBuilder sb = new StringBuilder(aText.Length + 2);
            sb.Append('"');
            foreach (char c in aText)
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
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Reads JSON text. Strings become string values; numbers, true, false and null keep their
        /// text (Value) and are written back unquoted. Empty or malformed text gives null.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null)
            {
                return null;
            }
            try
            {
                int pos = 0;
                SkipSpace(aJSON, ref pos);
                // Input that holds only whitespace gives null, the same as malformed text.
                if (pos == aJSON.Length)
                {
                    return null;
                }
                JSONNode node = ParseValue(aJSON, ref pos);
                SkipSpace(aJSON, ref pos);
                // Any non-space text after the first value, as in "1 2", makes the whole result
                // null.
                return pos == aJSON.Length ? node : null;
            }
            catch (FormatException)
            {
                // The helpers signal every syntax error with FormatException, and that is the only
                // exception caught here.
                return null;
            }
        }

        private static void SkipSpace(string s, ref int pos)
        {
            // Only the four JSON whitespace characters are skipped. Any other blank, such as a
            // form feed, ends up in a token and fails.
            while (pos < s.Length && (s[pos] == ' ' || s[pos] == '\t' || s[pos] == '\n' || s[pos] == '\r'))
            {
                pos++;
            }
        }

        private static char Next(string s, ref int pos)
        {
            if (pos >= s.Length)
            {
                // Every read goes through Next, so truncated input such as an unclosed string or
                // object becomes a FormatException.
                throw new FormatException("Unexpected end of JSON");
            }
            return s[pos++];
        }

        private static JSONNode ParseValue(string s, ref int pos)
        {
            char c = Next(s, ref pos);
            if (c == '{')
            {
                JSONClass obj = new JSONClass();
                SkipSpace(s, ref pos);
                // The close brace is checked before the loop so that "{}" and "{ }" give an empty
                // object. The loop itself always demands a key, so a trailing comma as in {"a":1,}
                // fails at the '}'.
                if (pos < s.Length && s[pos] == '}')
                {
                    pos++;
                    return obj;
                }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    if (Next(s, ref pos) != '"')
                    {
                        throw new FormatException("Object key expected at " + pos);
                    }
                    string key = ParseString(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (Next(s, ref pos) != ':')
                    {
                        throw new FormatException("':' expected at " + pos);
                    }
                    SkipSpace(s, ref pos);
                    // JSONClass.Add overwrites, so when a key repeats, the later value wins.
                    obj.Add(key, ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    c = Next(s, ref pos);
                    if (c == '}')
                    {
                        return obj;
                    }
                    if (c != ',')
                    {
                        throw new FormatException("',' or '}' expected at " + pos);
                    }
                }
            }
            if (c == '[')
            {
                JSONArray array = new JSONArray();
                SkipSpace(s, ref pos);
                // This early check serves "[]" the way the one above serves "{}". For "[1,]", the
                // ']' is later read as a bare token and rejected.
                if (pos < s.Length && s[pos] == ']')
                {
                    pos++;
                    return array;
                }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    array.Add(ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    c = Next(s, ref pos);
                    if (c == ']')
                    {
                        return array;
                    }
                    if (c != ',')
                    {
                        throw new FormatException("',' or ']' expected at " + pos);
                    }
                }
            }
            if (c == '"')
            {
                // The one-argument constructor marks a non-null string as quoted, so it is written
                // back with quotes.
                return new JSONData(ParseString(s, ref pos));
            }
            // The token starts at the character already consumed and runs to the next structural
            // or whitespace character. In [12,true], the tokens are "12" and "true".
            int start = pos - 1;
            while (pos < s.Length && "{}[],:\" \t\r\n".IndexOf(s[pos]) < 0)
            {
                pos++;
            }
            string token = s.Substring(start, pos - start);
            // Only the three literals and text matching s_Number pass, so "tru", "+1", "01" and
            // ".5" all fail.
            if (token != "true" && token != "false" && token != "null" && !s_Number.IsMatch(token))
            {
                throw new FormatException("Unexpected '" + token + "' at " + start);
            }
            // The token text is kept unquoted and verbatim, so a number such as 1.50 is written
            // back with the same spelling.
            return new JSONData(token, false);
        }

        /// <summary>
        /// Reads a string body; pos is just after the opening quote.
        /// </summary>
        private static string ParseString(string s, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                char c = Next(s, ref pos);
                if (c == '"')
                {
                    return sb.ToString();
                }
                // Raw control characters must be escaped inside a JSON string, so a literal tab or
                // newline here fails.
                if (c < ' ')
                {
                    throw new FormatException("Control character in string at " + pos);
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                c = Next(s, ref pos);
                switch (c)
                {
                    case '"': case '\\': case '/': sb.Append(c); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        // The code is built from exactly four hex digits, most significant first:
                        // "0041" gives 4*16+1 = 65.
                        int code = 0;
                        for (int i = 0; i < 4; i++)
                        {
                            char h = Next(s, ref pos);
                            if (!Uri.IsHexDigit(h))
                            {
                                throw new FormatException("Bad \\u escape at " + pos);
                            }
                            code = code * 16 + Convert.ToInt32(h.ToString(), 16);
                        }
                        // One UTF-16 unit is appended per escape. A surrogate pair arrives as two
                        // escapes and is rebuilt unit by unit.
                        sb.Append((char)code);
                        break;
                    default:
                        throw new FormatException("Bad escape at " + pos);
                }
            }
        }
    }
}
