using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace LitJson
{
	public delegate object ImporterFunc(JsonData input);

	public delegate JsonData ExporterFunc(object obj);

	/// <summary>A field or property that is written to and read from JSON.</summary>
	public struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool IsField;
		public Type Type;
		public JsonConverterAttribute Converter;
	}

	/// <summary>The JSON members of a type, by their JSON key.</summary>
	public struct ObjectMetadata
	{
		public IDictionary<string, PropertyMetadata> Properties;
	}

	/// <summary>Text to JsonData and back, objects to and from JSON (through the Extension conversions), custom importers
	/// and exporters, and the members a type shows to JSON: its public fields and readable properties without [JsonIgnore],
	/// named by [JsonKey], those of its base classes too when it is marked [InheritProperties].</summary>
	public static class JsonMapper
	{
		/// <summary>
		/// Each cache lives for the whole process and is never cleared. All three are static, so
		/// every access takes a lock.
		/// </summary>
		private static readonly Dictionary<Type, ObjectMetadata> objectMetadata = new Dictionary<Type, ObjectMetadata>();
		private static readonly Dictionary<(Type, Type), ImporterFunc> importers = new Dictionary<(Type, Type), ImporterFunc>();
		private static readonly Dictionary<Type, ExporterFunc> exporters = new Dictionary<Type, ExporterFunc>();

		public static string ToJson(object obj) => obj.ToJsonData().ToJson();

		public static JsonData ToObject(string json) => new Reader(json).ReadDocument();

		public static T ToObject<T>(string json) => ToObject(json).ToObject<T>();

		/// <summary>Reads the JSON onto an existing object: its members that the JSON names are replaced or merged.</summary>
		public static object ToObject(string json, object instance) => ToObject(json).ToObject(instance);

		/// <summary>An importer from a JSON primitive held as TJson (bool, int, uint, long, double or string) to TValue.</summary>
		public static void RegisterImporter<TJson, TValue>(Func<TJson, TValue> importer)
		{
			lock (importers)
			{
				// data.Value is unboxed to TJson, so TJson must be the exact type held: an Int
				// value given to a long importer throws InvalidCastException.
				importers[(typeof(TJson), typeof(TValue))] = data => importer((TJson)data.Value);
			}
		}

		public static void RegisterExporter<T>(Func<T, JsonData> exporter)
		{
			lock (exporters)
			{
				exporters[typeof(T)] = obj => exporter((T)obj);
			}
		}

		public static ImporterFunc GetImporter(Type jsonType, Type valueType)
		{
			lock (importers)
			{
				// null when no importer is registered for the pair.
				return importers.TryGetValue((jsonType, valueType), out var importer) ? importer : null;
			}
		}

		public static ExporterFunc GetExporter(Type valueType)
		{
			lock (exporters)
			{
				return exporters.TryGetValue(valueType, out var exporter) ? exporter : null;
			}
		}

		public static ObjectMetadata GetObjectMetadata(Type type)
		{
			lock (objectMetadata)
			{
				if (objectMetadata.TryGetValue(type, out var cached)) return cached;

				var flags = BindingFlags.Public | BindingFlags.Instance;
				// The attribute is also looked up on base classes, so marking a base class pulls
				// inherited members into every subclass.
				if (!type.IsDefined(typeof(InheritPropertiesAttribute), true)) flags |= BindingFlags.DeclaredOnly;

				var properties = new Dictionary<string, PropertyMetadata>();
				foreach (var field in type.GetFields(flags))
				{
					Add(properties, field, true, field.FieldType);
				}
				// Fields are added before properties, and a later entry with the same key wins, so
				// a property replaces a field with the same JSON key.
				foreach (var property in type.GetProperties(flags))
				{
					// Write-only properties and indexers are skipped; read-only properties are
					// included.
					if (property.CanRead && property.GetIndexParameters().Length == 0)
					{
						Add(properties, property, false, property.PropertyType);
					}
				}

				var metadata = new ObjectMetadata { Properties = properties };
				objectMetadata[type] = metadata;
				return metadata;
			}
		}

		private static void Add(Dictionary<string, PropertyMetadata> properties, MemberInfo member, bool isField, Type type)
		{
			if (member.IsDefined(typeof(JsonIgnoreAttribute), true)) return;
			// Keys are case-sensitive: the [JsonKey] name, or else the member name.
			var key = member.GetCustomAttribute<JsonKeyAttribute>(true)?.Name ?? member.Name;
			properties[key] = new PropertyMetadata
			{
				Info = member,
				IsField = isField,
				Type = type,
				Converter = member.GetCustomAttribute<JsonConverterAttribute>(true)
			};
		}

		/// <summary>A JSON text reader (RFC 8259); an error is a JsonException.</summary>
		private sealed class Reader
		{
			private readonly string text;
			private int position;

			public Reader(string text)
			{
				this.text = text ?? throw new ArgumentNullException(nameof(text));
			}

			public JsonData ReadDocument()
			{
				var data = ReadValue();
				SkipWhitespace();
				// Anything but whitespace after the value is an error, e.g. "1 2".
				if (position < text.Length) throw Error("Unexpected text after the JSON value");
				return data;
			}

			private JsonData ReadValue()
			{
				SkipWhitespace();
				// Empty or whitespace-only text is an error.
				if (position >= text.Length) throw Error("Unexpected end of the JSON text");
				switch (text[position])
				{
					case '{': return ReadObject();
					case '[': return ReadArray();
					case '"': return new JsonData(ReadString());
					case 't': Expect("true"); return new JsonData(true);
					case 'f': Expect("false"); return new JsonData(false);
					case 'n': Expect("null"); return new JsonData();
					// Any other character is tried as a number, and an unknown one is reported
					// there.
					default: return ReadNumber();
				}
			}

			private JsonData ReadObject()
			{
				var data = JsonData.CreateDictionary();
				position++;
				SkipWhitespace();
				if (Peek() == '}') { position++; return data; }
				while (true)
				{
					SkipWhitespace();
					// After a ',' a name must follow, so a trailing comma such as {"a":1,} fails
					// here.
					if (Peek() != '"') throw Error("Expected a property name");
					var key = ReadString();
					SkipWhitespace();
					if (Peek() != ':') throw Error("Expected ':'");
					position++;
					// A duplicate key keeps its first position and takes the last value.
					data[key] = ReadValue();
					SkipWhitespace();
					var next = Peek();
					// The separator is consumed before it is checked.
					position++;
					if (next == '}') return data;
					if (next != ',') throw Error("Expected ',' or '}'");
				}
			}

			private JsonData ReadArray()
			{
				var data = JsonData.CreateList();
				position++;
				SkipWhitespace();
				if (Peek() == ']') { position++; return data; }
				while (true)
				{
					// [1,] fails: ReadValue meets ']' and the number reader reports an unexpected
					// character.
					data.Add(ReadValue());
					SkipWhitespace();
					var next = Peek();
					position++;
					if (next == ']') return data;
					if (next != ',') throw Error("Expected ',' or ']'");
				}
			}

			private string ReadString()
			{
				position++;
				var builder = new StringBuilder();
				while (true)
				{
					if (position >= text.Length) throw Error("Unterminated string");
					var c = text[position++];
					if (c == '"') return builder.ToString();
					if (c != '\\') { builder.Append(c); continue; }
					if (position >= text.Length) throw Error("Unterminated string");
					var escaped = text[position++];
					switch (escaped)
					{
						case '"': case '\\': case '/': builder.Append(escaped); break;
						case 'b': builder.Append('\b'); break;
						case 'f': builder.Append('\f'); break;
						case 'n': builder.Append('\n'); break;
						case 'r': builder.Append('\r'); break;
						case 't': builder.Append('\t'); break;
						case 'u':
							// The four hex digits give one UTF-16 unit; a surrogate pair takes two
							// escapes.
							if (position + 4 > text.Length ||
							    !int.TryParse(text.Substring(position, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var code))
								throw Error("Bad \\u escape");
							builder.Append((char)code);
							position += 4;
							break;
						default: throw Error("Bad escape '\\" + escaped + "'");
					}
				}
			}

			private JsonData ReadNumber()
			{
				var start = position;
				while (position < text.Length && "+-0123456789.eE".IndexOf(text[position]) >= 0) position++;
				var token = text.Substring(start, position - start);
				if (token.Length == 0) throw Error("Unexpected character '" + text[start] + "'");
				var invariant = CultureInfo.InvariantCulture;
				// An integer takes the smallest fitting type: Int when it fits; Uint for a
				// positive value up to uint.MaxValue, e.g. 3000000000; otherwise Long, e.g.
				// -3000000000. Beyond long range it is read as a double.
				if (token.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(token, NumberStyles.AllowLeadingSign, invariant, out var integer))
				{
					if (integer >= int.MinValue && integer <= int.MaxValue) return new JsonData((int)integer);
					if (integer > 0 && integer <= uint.MaxValue) return new JsonData((uint)integer);
					return new JsonData(integer);
				}
				if (double.TryParse(token, NumberStyles.Float, invariant, out var number)) return new JsonData(number);
				throw Error("Bad number '" + token + "'");
			}

			private void Expect(string literal)
			{
				// The literal must match exactly, so "tru" fails.
				if (string.CompareOrdinal(text, position, literal, 0, literal.Length) != 0) throw Error("Expected '" + literal + "'");
				position += literal.Length;
			}

			private char Peek()
			{
				if (position >= text.Length) throw Error("Unexpected end of the JSON text");
				return text[position];
			}

			private void SkipWhitespace()
			{
				while (position < text.Length && char.IsWhiteSpace(text[position])) position++;
			}

			/// <summary>
			/// position is the offset where the problem was found.
			/// </summary>
			private JsonException Error(string message) => new JsonException(message + " at " + position);
		}
	}
}
