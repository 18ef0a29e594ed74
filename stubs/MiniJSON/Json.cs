// Stand-in for the MiniJSON parser (Deserialize, Serialize, ToObject, ToObjectArray); parsing is handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static readonly JsonSerializerOptions StrOpt = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Dictionary<string,object>, List<object>, string, long (integers), double, bool or null; null on bad text.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try {
				using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
					return FromElement(doc.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object FromElement(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var d = new Dictionary<string, object>();
				foreach (var p in e.EnumerateObject()) d[p.Name] = FromElement(p.Value);
				return d;
			case JsonValueKind.Array:
				var l = new List<object>();
				foreach (var v in e.EnumerateArray()) l.Add(FromElement(v));
				return l;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			var sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object v)
		{
			switch (v) {
			case null: sb.Append("null"); return;
			case string s: sb.Append(JsonSerializer.Serialize(s, StrOpt)); return;
			case char c: sb.Append(JsonSerializer.Serialize(c.ToString(), StrOpt)); return;
			case bool b: sb.Append(b ? "true" : "false"); return;
			// An enum is written as its number here, while MiniJSON writes a value of a type it
			// doesn't handle as the string its ToString() gives, so an enum comes out as its name.
			case Enum en: sb.Append(Convert.ToInt64(en, Inv).ToString(Inv)); return;
			case float f: sb.Append(f.ToString("R", Inv)); return;
			case double dbl: sb.Append(dbl.ToString("R", Inv)); return;
			case IConvertible num when v.GetType().IsPrimitive || v is decimal: sb.Append(num.ToString(Inv)); return;
			case IDictionary dict:
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry kv in dict) {
					if (!first) sb.Append(',');
					first = false;
					Write(sb, Convert.ToString(kv.Key, Inv));
					sb.Append(':');
					Write(sb, kv.Value);
				}
				sb.Append('}');
				return;
			case IEnumerable list:
				sb.Append('[');
				bool firstItem = true;
				foreach (var item in list) {
					if (!firstItem) sb.Append(',');
					firstItem = false;
					Write(sb, item);
				}
				sb.Append(']');
				return;
			}
			// a plain object: its public fields and read/write properties
			sb.Append('{');
			// A plain object becomes a JSON object of its members here, while MiniJSON writes it
			// as the quoted string its ToString() gives.
			bool firstMember = true;
			foreach (var m in Members(v.GetType()).Values) {
				if (!firstMember) sb.Append(',');
				firstMember = false;
				Write(sb, m.Name);
				sb.Append(':');
				Write(sb, m.Get(v));
			}
			sb.Append('}');
		}

		// Fills target's members by name from a Dictionary node; absent keys and values that don't fit keep the old value.
		public static void ToObject(object target, object node)
		{
			var d = node as IDictionary<string, object>;
			if (target == null || d == null) return;
			var members = Members(target.GetType());
			foreach (var kv in d) {
				if (!members.TryGetValue(kv.Key, out Member m)) continue;
				object old = kv.Value is IDictionary<string, object> ? m.Get(target) : null;	// filled in place when it is an object
				if (TryConvert(m.Type, kv.Value, old, out object val)) m.Set(target, val);
			}
		}

		// T is an array type (or a List<T>): a new one made from a list node; null when the node is no list.
		public static T ToObjectArray<T>(object node)
		{
			if (!(node is IList)) return default(T);
			return TryConvert(typeof(T), node, null, out object r) ? (T)r : default(T);
		}

		static bool TryConvert(Type t, object v, object old, out object r)
		{
			r = null;
			Type under = Nullable.GetUnderlyingType(t);
			if (v == null) return !t.IsValueType || under != null;
			if (under != null) t = under;
			if (t == typeof(object) || t.IsInstanceOfType(v) && !(v is IList) && !(v is IDictionary)) { r = v; return true; }
			bool scalar = !(v is IList) && !(v is IDictionary);
			try {
				if (t == typeof(string)) {
					if (!scalar) return false;
					r = v is double dv ? dv.ToString("R", Inv) : Convert.ToString(v, Inv);
					return true;
				}
				if (t.IsEnum) {
					if (v is string es) r = Enum.Parse(t, es, true);
					else if (scalar) r = Enum.ToObject(t, Convert.ToInt64(v, Inv));
					return r != null;
				}
				if (t == typeof(bool)) {
					if (v is string bs) r = bs == "1" || (bs != "0" && bool.Parse(bs));
					else if (scalar) r = Convert.ToDouble(v, Inv) != 0;
					return r != null;
				}
				if (t.IsPrimitive || t == typeof(decimal)) {
					if (!scalar) return false;
					if (v is bool bb) v = bb ? 1 : 0;
					r = Convert.ChangeType(v, t, Inv);
					return true;
				}
			} catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) {
				return false;
			}
			if (t.IsArray) {
				if (!(v is IList src)) return false;
				Type et = t.GetElementType();
				Array arr = Array.CreateInstance(et, src.Count);
				for (int i = 0; i < src.Count; i++)
					if (TryConvert(et, src[i], null, out object e)) arr.SetValue(e, i);
				r = arr;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				if (!(v is IList src)) return false;
				Type et = t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(t);
				foreach (var item in src) list.Add(TryConvert(et, item, null, out object e) ? e : (et.IsValueType ? Activator.CreateInstance(et) : null));
				r = list;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
				if (!(v is IDictionary<string, object> src)) return false;
				Type[] ga = t.GetGenericArguments();
				var dict = (IDictionary)Activator.CreateInstance(t);
				foreach (var kv in src)
					if (TryConvert(ga[0], kv.Key, null, out object k) && k != null && TryConvert(ga[1], kv.Value, null, out object e)) dict[k] = e;
				r = dict;
				return true;
			}
			if (v is IDictionary<string, object> && (t.IsClass || t.IsValueType) && !t.IsAbstract && t != typeof(string)) {
				object target = old ?? Create(t);
				ToObject(target, v);
				r = target;
				return true;
			}
			return false;
		}

		static object Create(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			try {
				return Activator.CreateInstance(t, true);
			} catch (MissingMethodException) {
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		// Public instance fields and read/write properties of a type, by name (cached; safe on worker threads).
		sealed class Member
		{
			public string Name;
			public Type Type;
			public Func<object, object> Get;
			public Action<object, object> Set;
		}

		static readonly ConcurrentDictionary<Type, Dictionary<string, Member>> Cache = new ConcurrentDictionary<Type, Dictionary<string, Member>>();

		static Dictionary<string, Member> Members(Type t)
		{
			return Cache.GetOrAdd(t, type => {
				var map = new Dictionary<string, Member>();
				foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
					if (f.IsInitOnly || map.ContainsKey(f.Name)) continue;
					var fi = f;
					map[f.Name] = new Member { Name = f.Name, Type = f.FieldType, Get = fi.GetValue, Set = fi.SetValue };
				}
				foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
					if (p.GetIndexParameters().Length > 0 || p.GetSetMethod() == null || p.GetGetMethod() == null || map.ContainsKey(p.Name)) continue;
					var pi = p;
					map[p.Name] = new Member { Name = p.Name, Type = p.PropertyType, Get = pi.GetValue, Set = pi.SetValue };
				}
				return map;
			});
		}
	}
}
