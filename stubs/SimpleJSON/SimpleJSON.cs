// Stand-in for the SimpleJSON library: JSON nodes (JSONNode, JSONClass, JSONArray, JSONData) that parse and write JSON for real, System.Text.Json underneath.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON {
	public static class JSON {
		static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		// Text that does not start an object or array is no JSON document: null, as SimpleJSON gives. Broken JSON throws.
		public static JSONNode Parse(string text) {
			if (text == null) return null;
			string t = text.TrimStart();
			if (t.Length == 0 || (t[0] != '{' && t[0] != '[')) return null;
			using (JsonDocument doc = JsonDocument.Parse(text, options))
				return From(doc.RootElement);
		}

		static JSONNode From(JsonElement e) {
			switch (e.ValueKind) {
				case JsonValueKind.Object:
					var obj = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject()) obj.Add(p.Name, From(p.Value));
					return obj;
				case JsonValueKind.Array:
					var arr = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray()) arr.Add(From(item));
					return arr;
				case JsonValueKind.String: return new JSONData(e.GetString());
				case JsonValueKind.Number: return new JSONData(e.GetRawText(), JSONData.Kind.Number);
				case JsonValueKind.True: return new JSONData(true);
				case JsonValueKind.False: return new JSONData(false);
				default: return new JSONData(null, JSONData.Kind.Null);
			}
		}

		internal static string Write(JSONNode node) {
			using (var stream = new MemoryStream()) {
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					node.WriteTo(writer);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}
	}

	public class JSONNode {
		public virtual JSONNode this[string key] { get { return null; } set { } }
		public virtual JSONNode this[int index] { get { return null; } set { } }
		public virtual string Value { get { return string.Empty; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public virtual void Add(string key, JSONNode item) { }
		public virtual void Add(JSONNode item) { Add(null, item); }
		public virtual JSONNode Remove(string key) { return null; }
		public virtual JSONNode Remove(int index) { return null; }
		public virtual JSONNode Remove(JSONNode node) { return node; }

		public virtual int AsInt {
			get {
				string v = Value;
				if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
				// SimpleJSON's AsInt gives 0 for any text that int.TryParse rejects. Here a
				// decimal text is cut toward zero when it fits an int: "2.9" gives 2, while "3e9"
				// gives 0.
				if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && d >= int.MinValue && d <= int.MaxValue) return (int)d;
				return 0;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		public virtual float AsFloat {
			get { return (float)AsDouble; }
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}
		public virtual double AsDouble {
			get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0.0; }
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}
		public virtual bool AsBool {
			get {
				string v = Value;
				if (bool.TryParse(v, out bool b)) return b;
				return !string.IsNullOrEmpty(v);
			}
			set { Value = value ? "true" : "false"; }
		}
		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		internal virtual void WriteTo(Utf8JsonWriter writer) { writer.WriteNullValue(); }
		public override string ToString() { return JSON.Write(this); }

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

		// A missing member is a placeholder that equals null, as in SimpleJSON.
		public static bool operator ==(JSONNode a, object b) {
			if (b == null && a is JSONLazyCreator) return true;
			if (a is null && b is JSONLazyCreator) return true;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class JSONArray : JSONNode, IEnumerable<JSONNode> {
		readonly List<JSONNode> list = new List<JSONNode>();

		public override JSONNode this[int index] {
			get { return index < 0 || index >= list.Count ? new JSONLazyCreator(this) : list[index]; }
			set {
				if (index < 0 || index >= list.Count) list.Add(value);
				else list[index] = value;
			}
		}
		public override JSONNode this[string key] { get { return new JSONLazyCreator(this); } set { list.Add(value); } }
		public override int Count { get { return list.Count; } }
		/// <summary>
		/// This stub returns a copy, so the array may change while it is enumerated. SimpleJSON
		/// walks its list itself, so changing the array inside the loop throws there.
		/// </summary>
		public override IEnumerable<JSONNode> Childs { get { return list.ToArray(); } }

		public override void Add(string key, JSONNode item) { list.Add(item); }
		public override JSONNode Remove(int index) {
			if (index < 0 || index >= list.Count) return null;
			JSONNode n = list[index];
			list.RemoveAt(index);
			return n;
		}
		public override JSONNode Remove(JSONNode node) { list.Remove(node); return node; }

		public IEnumerator<JSONNode> GetEnumerator() { return Childs.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		internal override void WriteTo(Utf8JsonWriter writer) {
			writer.WriteStartArray();
			foreach (JSONNode n in list) Write(writer, n);
			writer.WriteEndArray();
		}
		internal static void Write(Utf8JsonWriter writer, JSONNode n) {
			if (n is null) writer.WriteNullValue();
			else n.WriteTo(writer);
		}
	}

	public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>> {
		readonly List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();

		int IndexOf(string key) { return members.FindIndex(m => m.Key == key); }

		public override JSONNode this[string key] {
			get { int i = IndexOf(key); return i < 0 ? new JSONLazyCreator(this, key) : members[i].Value; }
			set { Add(key, value); }
		}
		public override JSONNode this[int index] {
			get { return index < 0 || index >= members.Count ? null : members[index].Value; }
			set { if (index >= 0 && index < members.Count) members[index] = new KeyValuePair<string, JSONNode>(members[index].Key, value); }
		}
		public override int Count { get { return members.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return members.Select(m => m.Value).ToArray(); } }

		public override void Add(string key, JSONNode item) {
			// A null key gets a fresh random key, as in SimpleJSON. SimpleJSON also gives an empty
			// key a random one, but this stub keeps the empty key as it is, so a second Add with
			// an empty key overwrites the first.
			if (key == null) key = Guid.NewGuid().ToString();
			int i = IndexOf(key);
			if (i < 0) members.Add(new KeyValuePair<string, JSONNode>(key, item));
			else members[i] = new KeyValuePair<string, JSONNode>(key, item);
		}
		public override JSONNode Remove(string key) {
			int i = IndexOf(key);
			if (i < 0) return null;
			JSONNode n = members[i].Value;
			members.RemoveAt(i);
			return n;
		}
		public override JSONNode Remove(int index) {
			if (index < 0 || index >= members.Count) return null;
			JSONNode n = members[index].Value;
			members.RemoveAt(index);
			return n;
		}
		public override JSONNode Remove(JSONNode node) {
			int i = members.FindIndex(m => ReferenceEquals(m.Value, node));
			if (i >= 0) members.RemoveAt(i);
			return node;
		}

		/// <summary>
		/// This stub enumerates a copy, so members may be added or removed inside the loop.
		/// SimpleJSON enumerates its dictionary directly, where that throws.
		/// </summary>
		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() { return members.ToList().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		internal override void WriteTo(Utf8JsonWriter writer) {
			writer.WriteStartObject();
			foreach (KeyValuePair<string, JSONNode> m in members) {
				writer.WritePropertyName(m.Key);
				JSONArray.Write(writer, m.Value);
			}
			writer.WriteEndObject();
		}
	}

	public class JSONData : JSONNode {
		internal enum Kind { String, Number, Bool, Null }
		string data;
		Kind kind;

		internal JSONData(string raw, Kind kind) { data = raw; this.kind = kind; }
		public JSONData(string value) { data = value; kind = value == null ? Kind.Null : Kind.String; }
		public JSONData(int value) { AsInt = value; }
		public JSONData(float value) { AsFloat = value; }
		public JSONData(double value) { AsDouble = value; }
		public JSONData(bool value) { AsBool = value; }

		public override string Value { get { return kind == Kind.Null ? null : data; } set { data = value; kind = value == null ? Kind.Null : Kind.String; } }
		public override int AsInt { get { return base.AsInt; } set { data = value.ToString(CultureInfo.InvariantCulture); kind = Kind.Number; } }
		public override float AsFloat { get { return base.AsFloat; } set { data = value.ToString("R", CultureInfo.InvariantCulture); kind = Kind.Number; } }
		public override double AsDouble { get { return base.AsDouble; } set { data = value.ToString("R", CultureInfo.InvariantCulture); kind = Kind.Number; } }
		public override bool AsBool { get { return base.AsBool; } set { data = value ? "true" : "false"; kind = Kind.Bool; } }

		/// <summary>
		/// Numbers are written bare and booleans as true or false. SimpleJSON's ToString quotes
		/// every value as a string, so a node set with AsInt = 5 writes 5 here but "5" there.
		/// </summary>
		internal override void WriteTo(Utf8JsonWriter writer) {
			switch (kind) {
				case Kind.Number:
					if (double.TryParse(data, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && !double.IsNaN(d) && !double.IsInfinity(d)) writer.WriteRawValue(data);
					else writer.WriteStringValue(data);
					break;
				case Kind.Bool: writer.WriteBooleanValue(data == "true"); break;
				case Kind.Null: writer.WriteNullValue(); break;
				default: writer.WriteStringValue(data); break;
			}
		}
	}

	// A missing member: equals null, reads as empty, and becomes a real member of its parent when something is set on it.
	internal class JSONLazyCreator : JSONNode {
		JSONNode parent;
		readonly string key;

		public JSONLazyCreator(JSONNode parent, string key = null) { this.parent = parent; this.key = key; }

		void Set(JSONNode node) {
			if (parent == null) return;
			parent.Add(key, node);
			parent = null;
		}

		public override JSONNode this[string key] {
			get { return new JSONLazyCreator(this, key); }
			set { var obj = new JSONClass(); obj.Add(key, value); Set(obj); }
		}
		public override JSONNode this[int index] {
			get { return new JSONLazyCreator(this); }
			set { var arr = new JSONArray(); arr.Add(value); Set(arr); }
		}
		public override void Add(string key, JSONNode item) {
			if (key == null) { var arr = new JSONArray(); arr.Add(item); Set(arr); }
			else { var obj = new JSONClass(); obj.Add(key, item); Set(obj); }
		}
		public override string Value { get { return string.Empty; } set { Set(new JSONData(value)); } }
		public override int AsInt { get { return 0; } set { Set(new JSONData(value)); } }
		public override float AsFloat { get { return 0f; } set { Set(new JSONData(value)); } }
		public override double AsDouble { get { return 0.0; } set { Set(new JSONData(value)); } }
		public override bool AsBool { get { return false; } set { Set(new JSONData(value)); } }
		public override JSONArray AsArray { get { var arr = new JSONArray(); Set(arr); return arr; } }
		public override JSONClass AsObject { get { var obj = new JSONClass(); Set(obj); return obj; } }

		public override string ToString() { return string.Empty; }
	}
}
