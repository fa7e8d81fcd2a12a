// Stand-in for the SimpleJSON plug-in: a small JSON tree with lazy creation, a compact writer and a parser.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Builds a JSON tree of object, array and leaf nodes. Reading a missing key or index gives a
    /// placeholder that compares equal to null and attaches itself to its parent once a value is
    /// set through it. ToString writes compact JSON, and JSON.Parse reads it back, keeping numbers
    /// and true, false and null as unquoted leaves.
    /// </summary>
    public abstract class JSONNode
    {
        internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public virtual JSONNode this[string key] { get { return new JSONLazy(this, key); } set { Add(key, value); } }
        public virtual JSONNode this[int index] { get { return new JSONLazy(this, null); } set { Add(value); } }
        public virtual int Count { get { return 0; } }
        public virtual string Value { get { return ""; } set { } }
        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        internal virtual bool IsNull { get { return false; } }

        public virtual void Add(string key, JSONNode item) { }
        public void Add(JSONNode item) { Add(null, item); }

        internal virtual void SetLeaf(string v, bool quoted) { }
        internal abstract void Write(StringBuilder sb);
        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

        public int AsInt
        {
            get { int i; return int.TryParse(Value, NumberStyles.Integer, Inv, out i) ? i : (int)AsDouble; }
            set { SetLeaf(value.ToString(Inv), false); }
        }
        public float AsFloat
        {
            get { float f; return float.TryParse(Value, NumberStyles.Float, Inv, out f) ? f : 0f; }
            set { SetLeaf(value.ToString(Inv), !float.IsFinite(value)); }
        }
        public double AsDouble
        {
            get { double d; return double.TryParse(Value, NumberStyles.Float, Inv, out d) ? d : 0d; }
            set { SetLeaf(value.ToString("R", Inv), !double.IsFinite(value)); }
        }
        public bool AsBool
        {
            // A value that is not true or false counts as true only when it parses as a nonzero
            // number, so "0" and "yes" give false; SimpleJSON treats any non-empty value other
            // than false as true.
            get { bool b; double d; string v = Value; return bool.TryParse(v, out b) ? b : double.TryParse(v, NumberStyles.Float, Inv, out d) && d != 0; }
            set { SetLeaf(value ? "true" : "false", false); }
        }

        public static implicit operator JSONNode(string s) { return new JSONData(s); }
        public static implicit operator string(JSONNode d) { return Nullish(d) ? null : d.Value; }
        public static bool operator ==(JSONNode a, object b) { return Nullish(a) && Nullish(b) || ReferenceEquals(Unwrap(a), Unwrap(b)); }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object o) { return this == o; }
        public override int GetHashCode() { return IsNull ? 0 : RuntimeHelpers.GetHashCode(Unwrap(this)); }

        static bool Nullish(object o) { return o is null || o is JSONNode n && n.IsNull; }
        static object Unwrap(object o) { return o is JSONLazy l && l.real is not null ? l.real : o; }
        internal static JSONNode Norm(JSONNode n) { if (n is JSONLazy l) n = l.real; return n ?? new JSONData(null, false); }

        internal static void Quote(StringBuilder sb, string v)
        {
            sb.Append('"');
            foreach (char c in v)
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
                    default: if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c); break;
                }
            }
            sb.Append('"');
        }
    }

    public class JSONData : JSONNode
    {
        string v;
        bool quoted;

        public JSONData(string value) : this(value, true) { }
        internal JSONData(string value, bool quoted) { v = value; this.quoted = quoted; }

        public override string Value { get { return v ?? ""; } set { v = value; quoted = true; } }
        internal override bool IsNull { get { return v is null; } }
        internal override void SetLeaf(string value, bool quoted) { v = value; this.quoted = quoted; }
        internal override void Write(StringBuilder sb) { if (v is null) sb.Append("null"); else if (quoted) Quote(sb, v); else sb.Append(v); }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < list.Count ? list[index] : base[index]; }
            set { if (index >= 0 && index < list.Count) list[index] = Norm(value); else Add(value); }
        }
        public override int Count { get { return list.Count; } }
        public override void Add(string key, JSONNode item) { list.Add(Norm(item)); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); list[i].Write(sb); }
            sb.Append(']');
        }
    }

    public class JSONClass : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();

        int Find(string key) { return items.FindIndex(p => p.Key == key); }

        public override JSONNode this[string key]
        {
            get { int i = Find(key); return i < 0 ? base[key] : items[i].Value; }
            set { Add(key, value); }
        }
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < items.Count ? items[index].Value : base[index]; }
            set
            {
                if (index >= 0 && index < items.Count) items[index] = new KeyValuePair<string, JSONNode>(items[index].Key, Norm(value));
                else Add(value);
            }
        }
        public override int Count { get { return items.Count; } }

        public override void Add(string key, JSONNode item)
        {
            var p = new KeyValuePair<string, JSONNode>(key ?? Guid.NewGuid().ToString(), Norm(item));
            int i = Find(p.Key);
            if (i < 0) items.Add(p); else items[i] = p;
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                Quote(sb, items[i].Key);
                sb.Append(':');
                items[i].Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    // Placeholder for a missing node: compares == null until something is set on it, then attaches to its parent.
    class JSONLazy : JSONNode
    {
        readonly JSONNode parent;
        readonly string key;
        internal JSONNode real;

        internal JSONLazy(JSONNode parent, string key) { this.parent = parent; this.key = key; }

        JSONNode Make(JSONNode n)
        {
            if (real is null) { real = n; if (parent is not null) parent.Add(key, n); }
            return real;
        }

        public override JSONNode this[string k]
        {
            get { return real is null ? base[k] : real[k]; }
            set { (real ?? Make(new JSONClass()))[k] = value; }
        }
        public override JSONNode this[int index]
        {
            get { return real is null ? base[index] : real[index]; }
            set { (real ?? Make(new JSONArray()))[index] = value; }
        }
        public override int Count { get { return real is null ? 0 : real.Count; } }
        public override string Value
        {
            get { return real is null ? "" : real.Value; }
            set { if (real is null) Make(new JSONData(value)); else real.Value = value; }
        }
        public override JSONArray AsArray { get { return real is null ? (JSONArray)Make(new JSONArray()) : real.AsArray; } }
        internal override bool IsNull { get { return real is null || real.IsNull; } }

        public override void Add(string k, JSONNode item) { (real ?? Make(k is null ? new JSONArray() : new JSONClass())).Add(k, item); }

        internal override void SetLeaf(string v, bool quoted) { if (real is null) Make(new JSONData(v, quoted)); else real.SetLeaf(v, quoted); }
        internal override void Write(StringBuilder sb) { real?.Write(sb); }
    }

    public static class JSON
    {
        // Blank input gives a detached placeholder (== null); malformed input throws FormatException.
        public static JSONNode Parse(string s)
        {
            int i = 0;
            if (s is null || Skip(s, ref i) == s.Length) return new JSONLazy(null, null);
            var n = Read(s, ref i);
            if (Skip(s, ref i) < s.Length) throw Err(i);
            return n;
        }

        static int Skip(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; return i; }
        static FormatException Err(int i) { return new FormatException("Invalid JSON at position " + i); }
        static char Next(string s, ref int i) { if (Skip(s, ref i) >= s.Length) throw Err(i); return s[i++]; }

        static JSONNode Read(string s, ref int i)
        {
            char c = Next(s, ref i);
            if (c == '"') return new JSONData(Str(s, ref i));
            if (c == '{' || c == '[')
            {
                bool obj = c == '{';
                JSONNode n = obj ? new JSONClass() : new JSONArray();
                if (Skip(s, ref i) < s.Length && s[i] == (obj ? '}' : ']')) { i++; return n; }
                while (true)
                {
                    if (obj)
                    {
                        if (Next(s, ref i) != '"') throw Err(i - 1);
                        string k = Str(s, ref i);
                        if (Next(s, ref i) != ':') throw Err(i - 1);
                        n[k] = Read(s, ref i);
                    }
                    else n.Add(Read(s, ref i));
                    c = Next(s, ref i);
                    if (c == (obj ? '}' : ']')) return n;
                    if (c != ',') throw Err(i - 1);
                }
            }
            int start = --i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '+' || s[i] == '.')) i++;
            string t = s.Substring(start, i - start);
            double d;
            if (t == "true" || t == "false") return new JSONData(t, false);
            if (t == "null") return new JSONData(null, false);
            if (t.Length > 0 && (char.IsDigit(t[0]) || t[0] == '-') && double.TryParse(t, NumberStyles.Float, JSONNode.Inv, out d)) return new JSONData(t, false);
            // Any other bare word throws here; SimpleJSON's parser instead keeps an unknown bare
            // word as a string value.
            throw Err(start);
        }

        static string Str(string s, ref int i)
        {
            var sb = new StringBuilder();
            while (true)
            {
                if (i >= s.Length) throw Err(i);
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (i >= s.Length) throw Err(i);
                c = s[i++];
                switch (c)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        int u;
                        if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, JSONNode.Inv, out u)) throw Err(i);
                        sb.Append((char)u);
                        i += 4;
                        break;
                    default: sb.Append(c); break;
                }
            }
        }
    }
}
