using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
	/// <summary>A JSON value: null, a boolean, a number (int, uint, long or double), a string, an array or an object whose
	/// keys keep the order they were added in.</summary>
	public class JsonData : IJsonWrapper
	{
		private JsonType type;
		private object value;
		private List<JsonData> list;
		/// <summary>
		/// keys keeps insertion order and members holds the values; both exist only for Object, and
		/// list only for Array.
		/// </summary>
		private List<string> keys;
		private Dictionary<string, JsonData> members;

		public JsonData() { }

		/// <summary>Wraps a primitive (an enum as its name); anything else is an ArgumentException.</summary>
		public JsonData(object obj)
		{
			switch (obj)
			{
				case null: break;
				case bool b: Set(JsonType.Boolean, b); break;
				case int i: Set(JsonType.Int, i); break;
				case uint u: Set(JsonType.Uint, u); break;
				case long l: Set(JsonType.Long, l); break;
				case double d: Set(JsonType.Double, d); break;
				case float f: Set(JsonType.Double, (double)f); break;
				case decimal m: Set(JsonType.Double, (double)m); break;
				// Smaller integer types widen to Int.
				case short or ushort or byte or sbyte: Set(JsonType.Int, Convert.ToInt32(obj)); break;
				// A ulong above long.MaxValue becomes a Double and may lose precision, e.g.
				// ulong.MaxValue.
				case ulong ul: if (ul <= long.MaxValue) Set(JsonType.Long, (long)ul); else Set(JsonType.Double, (double)ul); break;
				case string s: Set(JsonType.String, s); break;
				case char c: Set(JsonType.String, c.ToString()); break;
				case Enum e: Set(JsonType.String, e.ToString()); break;
				default: throw new ArgumentException("Unable to wrap the given object with JsonData");
			}
		}

		public static JsonData CreateList()
		{
			var data = new JsonData();
			data.SetJsonType(JsonType.Array);
			return data;
		}

		public static JsonData CreateDictionary()
		{
			var data = new JsonData();
			data.SetJsonType(JsonType.Object);
			return data;
		}

		/// <summary>
		/// Primitives and None count as 0.
		/// </summary>
		public int Count => type == JsonType.Array ? list.Count : type == JsonType.Object ? keys.Count : 0;

		/// <summary>
		/// Reading Keys on None leaves it None; on a primitive or array it throws.
		/// </summary>
		public ICollection<string> Keys => type == JsonType.None ? (ICollection<string>)Array.Empty<string>() : EnsureObject().keys.AsReadOnly();

		public bool ContainsKey(string key) => type == JsonType.Object && members.ContainsKey(key);

		public JsonData this[int index]
		{
			// On an object the index counts keys in insertion order.
			get => type == JsonType.Object ? members[keys[index]] : EnsureList().list[index];
			set
			{
				if (type == JsonType.Object) members[keys[index]] = value;
				else EnsureList().list[index] = value;
			}
		}

		public JsonData this[string key]
		{
			// Reading a key from None turns this into an empty object first, so the lookup then
			// throws KeyNotFoundException.
			get => EnsureObject().members[key];
			set
			{
				EnsureObject();
				// A key set again keeps its first position and only its value is replaced.
				if (!members.ContainsKey(key)) keys.Add(key);
				members[key] = value;
			}
		}

		public int Add(object item)
		{
			// A non-JsonData item is wrapped; null becomes a None item that writes as null.
			EnsureList().list.Add(item as JsonData ?? new JsonData(item));
			return list.Count - 1;
		}

		public JsonType GetJsonType() => type;

		public void SetJsonType(JsonType newType)
		{
			// Setting the same type keeps the contents; any other type discards them and starts
			// from a zero or empty default.
			if (type == newType) return;
			type = newType;
			list = null;
			keys = null;
			members = null;
			switch (newType)
			{
				case JsonType.Array: list = new List<JsonData>(); value = null; break;
				case JsonType.Object: keys = new List<string>(); members = new Dictionary<string, JsonData>(); value = null; break;
				case JsonType.Boolean: value = false; break;
				case JsonType.Int: value = 0; break;
				case JsonType.Uint: value = 0u; break;
				case JsonType.Long: value = 0L; break;
				case JsonType.Double: value = 0d; break;
				case JsonType.String: value = string.Empty; break;
				default: value = null; break;
			}
		}

		/// <summary>The .NET type the value is held as: what an importer converts from.</summary>
		public Type GetDotNetType()
		{
			switch (type)
			{
				case JsonType.Array: return typeof(IList);
				case JsonType.Object: return typeof(IDictionary);
				case JsonType.None: return typeof(object);
				default: return value.GetType();
			}
		}

		/// <summary>The primitive held (null for none, an array or an object).</summary>
		public object Value => value;

		public JsonData Copy()
		{
			var copy = new JsonData();
			copy.SetJsonType(type);
			// The primitive is shared; arrays and objects are copied deeply, and a null child
			// stays null.
			copy.value = value;
			if (type == JsonType.Array) foreach (var item in list) copy.list.Add(item?.Copy());
			if (type == JsonType.Object) foreach (var key in keys) copy[key] = members[key]?.Copy();
			return copy;
		}

		public IEnumerator GetEnumerator()
		{
			if (type == JsonType.Array) return list.GetEnumerator();
			if (type == JsonType.Object) return EnumerateMembers().GetEnumerator();
			return Array.Empty<JsonData>().GetEnumerator();
		}

		private IEnumerable<JsonData> EnumerateMembers()
		{
			foreach (var key in keys) yield return members[key];
		}

		/// <summary>
		/// These casts throw InvalidCastException for arrays, objects and None; Convert can also
		/// overflow, e.g. a Long above int.MaxValue cast to int.
		/// </summary>
		public static explicit operator bool(JsonData data) => Convert.ToBoolean(data.Primitive(), CultureInfo.InvariantCulture);
		public static explicit operator double(JsonData data) => Convert.ToDouble(data.Primitive(), CultureInfo.InvariantCulture);
		public static explicit operator int(JsonData data) => Convert.ToInt32(data.Primitive(), CultureInfo.InvariantCulture);
		public static explicit operator uint(JsonData data) => Convert.ToUInt32(data.Primitive(), CultureInfo.InvariantCulture);
		public static explicit operator long(JsonData data) => Convert.ToInt64(data.Primitive(), CultureInfo.InvariantCulture);
		/// <summary>
		/// Only the string cast gives null, for a null reference or None.
		/// </summary>
		public static explicit operator string(JsonData data) =>
			data == null || data.type == JsonType.None ? null : Convert.ToString(data.Primitive(), CultureInfo.InvariantCulture);

		public string ToJson()
		{
			var builder = new StringBuilder();
			Write(builder);
			return builder.ToString();
		}

		public override string ToString() => ToJson();

		private void Write(StringBuilder builder)
		{
			switch (type)
			{
				case JsonType.None: builder.Append("null"); break;
				case JsonType.Boolean: builder.Append((bool)value ? "true" : "false"); break;
				case JsonType.String: WriteString(builder, (string)value); break;
				case JsonType.Double:
					var number = ((double)value).ToString("R", CultureInfo.InvariantCulture);
					builder.Append(number);
					if (number.IndexOfAny(new[] { '.', 'E', 'e', 'N', 'I' }) < 0) builder.Append(".0");
					break;
				case JsonType.Array:
					builder.Append('[');
					for (int i = 0; i < list.Count; i++)
					{
						if (i > 0) builder.Append(',');
						if (list[i] == null) builder.Append("null"); else list[i].Write(builder);
					}
					builder.Append(']');
					break;
				case JsonType.Object:
					builder.Append('{');
					for (int i = 0; i < keys.Count; i++)
					{
						if (i > 0) builder.Append(',');
						WriteString(builder, keys[i]);
						builder.Append(':');
						if (members[keys[i]] == null) builder.Append("null"); else members[keys[i]].Write(builder);
					}
					builder.Append('}');
					break;
				// Int, Uint and Long are written in invariant culture.
				default: builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); break;
			}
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
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					default:
						if (c < ' ') builder.Append("\\u").Append(((int)c).ToString("x4"));
						else builder.Append(c);
						break;
				}
			}
			builder.Append('"');
		}

		private void Set(JsonType newType, object newValue)
		{
			type = newType;
			value = newValue;
		}

		private object Primitive()
		{
			// None counts as no primitive here, unlike the string cast.
			if (type == JsonType.Array || type == JsonType.Object || type == JsonType.None)
				throw new InvalidCastException("Instance of JsonData doesn't hold a primitive value");
			return value;
		}

		private JsonData EnsureList()
		{
			if (type == JsonType.None) SetJsonType(JsonType.Array);
			if (type != JsonType.Array) throw new InvalidOperationException("Instance of JsonData is not a list");
			return this;
		}

		private JsonData EnsureObject()
		{
			if (type == JsonType.None) SetJsonType(JsonType.Object);
			if (type != JsonType.Object) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
			return this;
		}
	}
}
