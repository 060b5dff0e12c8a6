// Stands in for MiniJSON (Json.Deserialize / Json.Serialize), handing on to System.Text.Json.
// Objects come back as Dictionary<string, object>, arrays as List<object>, integers as long,
// other numbers as double, true/false as bool; invalid JSON gives null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON {
	public static class Json {

		public static object Deserialize(string json) {
			if (json == null) {
				return null;
			}
			try {
				using (JsonDocument document = JsonDocument.Parse(json)) {
					return ToObject(document.RootElement);
				}
			} catch (JsonException) {
				return null;
			}
		}

		static object ToObject(JsonElement element) {
			switch (element.ValueKind) {
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject()) {
						dict[property.Name] = ToObject(property.Value);
					}
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray()) {
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long integer;
					if (element.TryGetInt64(out integer)) {
						return integer;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string Serialize(object obj) {
			using (MemoryStream stream = new MemoryStream()) {
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) {
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter writer, object value) {
			if (value == null) {
				writer.WriteNullValue();
			} else if (value is string || value is char) {
				writer.WriteStringValue(value.ToString());
			} else if (value is bool) {
				writer.WriteBooleanValue((bool)value);
			} else if (value is IDictionary) {
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value) {
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			} else if (value is IList) {
				writer.WriteStartArray();
				foreach (object item in (IList)value) {
					Write(writer, item);
				}
				writer.WriteEndArray();
			} else if (value is float) {
				// A NaN or infinite float or double makes WriteNumberValue throw an
				// ArgumentException, while MiniJSON writes its ToString("R") text into the output.
				writer.WriteNumberValue((float)value);
			} else if (value is double) {
				writer.WriteNumberValue((double)value);
			} else if (value is decimal) {
				writer.WriteNumberValue((decimal)value);
			} else if (value is ulong) {
				writer.WriteNumberValue((ulong)value);
			} else if (value is int || value is uint || value is long || value is short || value is ushort || value is byte || value is sbyte) {
				writer.WriteNumberValue(Convert.ToInt64(value));
			} else {
				// Anything else (enums included) is written as its ToString() text, as MiniJSON does.
				writer.WriteStringValue(value.ToString());
			}
		}
	}
}
