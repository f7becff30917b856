// Small JSON reader and writer used by the engine stand-in (JsonUtility, PlayerPrefs, the plain prefab/asset form).
// Objects read as JsonObject (keys in document order), arrays as List<object>, numbers as long or double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    internal sealed class JsonObject : List<KeyValuePair<string, object>>
    {
        public void Add(string key, object value)
        {
            Add(new KeyValuePair<string, object>(key, value));
        }

        public object Get(string key)
        {
            foreach (KeyValuePair<string, object> kv in this)
            {
                if (kv.Key == key)
                {
                    return kv.Value;
                }
            }
            return null;
        }
    }

    internal static class Json
    {
        public static object Parse(string text)
        {
            int i = 0;
            object v = ReadValue(text, ref i);
            SkipSpace(text, ref i);
            if (i < text.Length)
            {
                throw Error(text, i);
            }
            return v;
        }

        static Exception Error(string text, int i)
        {
            return new ArgumentException("JSON parse error at character " + i + " of: " + (text.Length > 80 ? text.Substring(0, 80) + "..." : text));
        }

        static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
            {
                i++;
            }
        }

        static object ReadValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length)
            {
                throw Error(s, i);
            }
            char c = s[i];
            if (c == '{')
            {
                JsonObject o = new JsonObject();
                i++;
                SkipSpace(s, ref i);
                if (i < s.Length && s[i] == '}')
                {
                    i++;
                    return o;
                }
                while (true)
                {
                    SkipSpace(s, ref i);
                    if (i >= s.Length || s[i] != '"')
                    {
                        throw Error(s, i);
                    }
                    string key = ReadString(s, ref i);
                    SkipSpace(s, ref i);
                    if (i >= s.Length || s[i] != ':')
                    {
                        throw Error(s, i);
                    }
                    i++;
                    o.Add(key, ReadValue(s, ref i));
                    SkipSpace(s, ref i);
                    if (i < s.Length && s[i] == ',')
                    {
                        i++;
                        continue;
                    }
                    if (i < s.Length && s[i] == '}')
                    {
                        i++;
                        return o;
                    }
                    throw Error(s, i);
                }
            }
            if (c == '[')
            {
                List<object> list = new List<object>();
                i++;
                SkipSpace(s, ref i);
                if (i < s.Length && s[i] == ']')
                {
                    i++;
                    return list;
                }
                while (true)
                {
                    list.Add(ReadValue(s, ref i));
                    SkipSpace(s, ref i);
                    if (i < s.Length && s[i] == ',')
                    {
                        i++;
                        continue;
                    }
                    if (i < s.Length && s[i] == ']')
                    {
                        i++;
                        return list;
                    }
                    throw Error(s, i);
                }
            }
            if (c == '"')
            {
                return ReadString(s, ref i);
            }
            if (string.CompareOrdinal(s, i, "true", 0, 4) == 0)
            {
                i += 4;
                return true;
            }
            if (string.CompareOrdinal(s, i, "false", 0, 5) == 0)
            {
                i += 5;
                return false;
            }
            if (string.CompareOrdinal(s, i, "null", 0, 4) == 0)
            {
                i += 4;
                return null;
            }
            int start = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0)
            {
                i++;
            }
            string num = s.Substring(start, i - start);
            long l;
            double d;
            // Unlike standard JSON, a leading plus sign or leading zeros are accepted here, so
            // "+5" and "007" read as the longs 5 and 7.
            if (num.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(num, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
            {
                return l;
            }
            if (double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return d;
            }
            throw Error(s, start);
        }

        static string ReadString(string s, ref int i)
        {
            StringBuilder sb = new StringBuilder();
            i++;
            while (i < s.Length)
            {
                char c = s[i++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    // Raw control characters such as a tab go into the string as they stand, which
                    // standard JSON allows only when escaped.
                    sb.Append(c);
                    continue;
                }
                if (i >= s.Length)
                {
                    break;
                }
                char e = s[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
                        i += 4;
                        break;
                    // Any other escaped character is kept as itself, so a backslash followed by q
                    // reads as q, where standard JSON allows only its listed escapes.
                    default: sb.Append(e); break;
                }
            }
            throw Error(s, i);
        }

        public static string Write(object value, bool pretty)
        {
            StringBuilder sb = new StringBuilder();
            WriteValue(sb, value, pretty, 0);
            return sb.ToString();
        }

        static void NewLine(StringBuilder sb, bool pretty, int depth)
        {
            if (pretty)
            {
                sb.Append('\n').Append(' ', depth * 4);
            }
        }

        static void WriteValue(StringBuilder sb, object v, bool pretty, int depth)
        {
            if (v == null)
            {
                sb.Append("null");
            }
            else if (v is string)
            {
                WriteString(sb, (string)v);
            }
            else if (v is bool)
            {
                sb.Append((bool)v ? "true" : "false");
            }
            else if (v is float || v is double)
            {
                double d = Convert.ToDouble(v);
                string t = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture);
                sb.Append(t);
                if (d == Math.Floor(d) && t.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
                {
                    sb.Append(".0");
                }
            }
            else if (v is JsonObject)
            {
                JsonObject o = (JsonObject)v;
                sb.Append('{');
                for (int i = 0; i < o.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(',');
                    }
                    NewLine(sb, pretty, depth + 1);
                    WriteString(sb, o[i].Key);
                    sb.Append(pretty ? ": " : ":");
                    WriteValue(sb, o[i].Value, pretty, depth + 1);
                }
                if (o.Count > 0)
                {
                    NewLine(sb, pretty, depth);
                }
                sb.Append('}');
            }
            else if (v is IList)
            {
                IList l = (IList)v;
                sb.Append('[');
                for (int i = 0; i < l.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(',');
                    }
                    NewLine(sb, pretty, depth + 1);
                    WriteValue(sb, l[i], pretty, depth + 1);
                }
                if (l.Count > 0)
                {
                    NewLine(sb, pretty, depth);
                }
                sb.Append(']');
            }
            else if (v is IFormattable)
            {
                sb.Append(((IFormattable)v).ToString(null, CultureInfo.InvariantCulture));
            }
            else
            {
                WriteString(sb, v.ToString());
            }
        }

        static void WriteString(StringBuilder sb, string s)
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
        }
    }
}
