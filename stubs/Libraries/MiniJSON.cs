// Stand-in for MiniJSON (as DRAVATRO.MiniJSON.Json), on System.Text.Json: objects become Dictionary<string, object>, arrays List<object>, numbers long or double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace DRAVATRO.MiniJSON
{
	public static class Json
	{
		/// <summary>Parses JSON into Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double, string, bool or null; null when the text is not JSON.</summary>
		public static object Deserialize(string i_Json)
		{
			if (i_Json == null)
				return null;
			try
			{
				using JsonDocument doc = JsonDocument.Parse(i_Json);
				return ToObject(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement i_Element)
		{
			switch (i_Element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty property in i_Element.EnumerateObject())
						dict[property.Name] = ToObject(property.Value);
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in i_Element.EnumerateArray())
						list.Add(ToObject(item));
					return list;
				case JsonValueKind.String: return i_Element.GetString();
				case JsonValueKind.Number: return i_Element.TryGetInt64(out long value) ? (object)value : i_Element.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		/// <summary>Writes dictionaries, lists, strings, numbers, bools and null as JSON; any other value as its string.</summary>
		public static string Serialize(object i_Value)
		{
			MemoryStream stream = new MemoryStream();
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(writer, i_Value);
			return System.Text.Encoding.UTF8.GetString(stream.ToArray());
		}

		static void Write(Utf8JsonWriter i_Writer, object i_Value)
		{
			switch (i_Value)
			{
				case null: i_Writer.WriteNullValue(); break;
				case string text: i_Writer.WriteStringValue(text); break;
				case bool flag: i_Writer.WriteBooleanValue(flag); break;
				case char letter: i_Writer.WriteStringValue(letter.ToString()); break;
				case float single: i_Writer.WriteRawValue(single.ToString("R", CultureInfo.InvariantCulture), true); break;
				case double number: i_Writer.WriteRawValue(number.ToString("R", CultureInfo.InvariantCulture), true); break;
				// ulong and decimal values fall to the default case and are written as quoted
				// strings, unlike MiniJSON, which writes them as numbers.
				case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _:
					i_Writer.WriteNumberValue(Convert.ToInt64(i_Value)); break;
				case IDictionary dict:
					i_Writer.WriteStartObject();
					foreach (DictionaryEntry entry in dict)
					{
						i_Writer.WritePropertyName(entry.Key.ToString());
						Write(i_Writer, entry.Value);
					}
					i_Writer.WriteEndObject();
					break;
				case IEnumerable list:
					i_Writer.WriteStartArray();
					foreach (object item in list)
						Write(i_Writer, item);
					i_Writer.WriteEndArray();
					break;
				default: i_Writer.WriteStringValue(i_Value.ToString()); break;
			}
		}
	}
}
