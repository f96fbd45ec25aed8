// Stand-in for the SimpleJSON plugin (its older API: JSONClass, JSONArray, JSONData). Parses and
// writes real JSON; values are written as strings; a missing key reads as empty and never throws.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[string key] { get { return new JSONLazy(); } set { } }
		public virtual JSONNode this[int index] { get { return new JSONLazy(); } set { } }
		public virtual int Count { get { return 0; } }
		public virtual string Value { get { return ""; } set { } }
		public virtual void Add(string key, JSONNode item) { }
		public void Add(JSONNode item) { Add("", item); }
		public virtual IEnumerable<JSONNode> Children { get { yield break; } }

		/// <summary>
		/// A value that is not a whole number falls back through AsFloat and is truncated, so "3.7"
		/// gives 3 here, where SimpleJSON gives 0.
		/// </summary>
		public int AsInt { get { int r; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : (int)AsFloat; } }
		public float AsFloat { get { float r; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : 0f; } }
		/// <summary>
		/// A value that is not "true" or "false" reads as true when it is non-empty and not "0", so
		/// "0" gives false here. SimpleJSON gives true for any non-empty value.
		/// </summary>
		public bool AsBool { get { bool r; return bool.TryParse(Value, out r) ? r : !string.IsNullOrEmpty(Value) && Value != "0"; } }

		public static implicit operator string(JSONNode n) { return n is JSONLazy || ReferenceEquals(n, null) ? null : n.Value; }
		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static bool operator ==(JSONNode a, object b) { return b == null ? ReferenceEquals(a, null) || a is JSONLazy : ReferenceEquals(a, b); }
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object o) { return this == o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static string Quote(string s)
		{
			var sb = new StringBuilder("\"");
			foreach (char c in s ?? "")
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default: if (c < ' ') sb.Append("\\u" + ((int)c).ToString("x4")); else sb.Append(c); break;
				}
			return sb.Append('"').ToString();
		}
	}

	/// <summary>
	/// Assigning into this empty node is discarded, so node["a"]["b"] = x on a missing "a" stores
	/// nothing. SimpleJSON's lazy node would add "a" to its parent instead.
	/// </summary>
	class JSONLazy : JSONNode { public override string ToString() { return ""; } }

	public class JSONData : JSONNode
	{
		string value;
		public JSONData(string v) { value = v ?? ""; }
		public JSONData(int v) { value = v.ToString(CultureInfo.InvariantCulture); }
		public JSONData(float v) { value = v.ToString(CultureInfo.InvariantCulture); }
		public JSONData(bool v) { value = v ? "true" : "false"; }
		public override string Value { get { return value; } set { this.value = value; } }
		public override string ToString() { return Quote(value); }
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> items = new List<JSONNode>();
		public override JSONNode this[int i] { get { return i >= 0 && i < items.Count ? items[i] : new JSONLazy(); } set { if (i >= 0 && i < items.Count) items[i] = value; else items.Add(value); } }
		public override JSONNode this[string key] { get { return new JSONLazy(); } set { items.Add(value); } }
		public override int Count { get { return items.Count; } }
		/// <summary>The key is ignored; the item is appended.</summary>
		public override void Add(string key, JSONNode item) { items.Add(item); }
		public override IEnumerable<JSONNode> Children { get { return items; } }
		public override string ToString() { return "[" + string.Join(",", items.Select(i => i.ToString())) + "]"; }
	}

	public class JSONClass : JSONNode
	{
		readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();
		public override JSONNode this[string key]
		{
			get { foreach (var kv in items) if (kv.Key == key) return kv.Value; return new JSONLazy(); }
			set { Add(key, value); }
		}
		/// <summary>
		/// An index assignment is ignored even when the index is in range, whereas SimpleJSON
		/// replaces the value at that position.
		/// </summary>
		public override JSONNode this[int i] { get { return i >= 0 && i < items.Count ? items[i].Value : new JSONLazy(); } set { } }
		public override int Count { get { return items.Count; } }
		public override void Add(string key, JSONNode item)
		{
			int i = items.FindIndex(kv => kv.Key == key);
			if (i >= 0) items[i] = new KeyValuePair<string, JSONNode>(key, item);
			else items.Add(new KeyValuePair<string, JSONNode>(key, item));
		}
		public override IEnumerable<JSONNode> Children { get { return items.Select(kv => kv.Value); } }
		public override string ToString() { return "{" + string.Join(",", items.Select(kv => Quote(kv.Key) + ":" + kv.Value.ToString())) + "}"; }
	}

	public static class JSON
	{
		/// <summary>Null, empty or broken input gives an empty node.</summary>
		public static JSONNode Parse(string text)
		{
			if (string.IsNullOrEmpty(text)) return new JSONLazy();
			try
			{
				int i = 0;
				var n = Read(text, ref i);
				return n ?? new JSONLazy();
			}
			catch (FormatException) { return new JSONLazy(); }
		}

		static void Skip(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

		static JSONNode Read(string s, ref int i)
		{
			Skip(s, ref i);
			if (i >= s.Length) throw new FormatException();
			char c = s[i];
			if (c == '{')
			{
				var o = new JSONClass(); i++; Skip(s, ref i);
				if (i < s.Length && s[i] == '}') { i++; return o; }
				while (true)
				{
					Skip(s, ref i);
					string key = ReadString(s, ref i);
					Skip(s, ref i);
					if (i >= s.Length || s[i] != ':') throw new FormatException();
					i++;
					o.Add(key, Read(s, ref i));
					Skip(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					if (i < s.Length && s[i] == '}') { i++; return o; }
					throw new FormatException();
				}
			}
			if (c == '[')
			{
				var a = new JSONArray(); i++; Skip(s, ref i);
				if (i < s.Length && s[i] == ']') { i++; return a; }
				while (true)
				{
					a.Add("", Read(s, ref i));
					Skip(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					if (i < s.Length && s[i] == ']') { i++; return a; }
					throw new FormatException();
				}
			}
			if (c == '"') return new JSONData(ReadString(s, ref i));
			int start = i;
			while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
			string lit = s.Substring(start, i - start);
			if (lit.Length == 0) throw new FormatException();
			return lit == "null" ? new JSONLazy() : new JSONData(lit);
		}

		static string ReadString(string s, ref int i)
		{
			if (i >= s.Length || s[i] != '"') throw new FormatException();
			var sb = new StringBuilder();
			for (i++; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '"') { i++; return sb.ToString(); }
				if (c != '\\') { sb.Append(c); continue; }
				if (++i >= s.Length) break;
				switch (s[i])
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u': sb.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16)); i += 4; break;
					default: sb.Append(s[i]); break;
				}
			}
			throw new FormatException();
		}
	}
}
