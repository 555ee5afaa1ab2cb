// Stand-in for MiniJSON (the small public-domain JSON helper the game ships as `MiniJSON.Json`).
// Written from the game's callers: objects come back as Dictionary<string, object>, arrays as
// List<object>, whole numbers as long, other numbers as double, true/false as bool, null as null.
// Text that is not JSON gives null. The reading and writing are done by System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		private static readonly JsonDocumentOptions s_ReadOptions = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip,
			MaxDepth = 256,
		};

		private static readonly JsonWriterOptions s_WriteOptions = new JsonWriterOptions
		{
			// 日本語はそのまま書く (\uXXXX にしない)
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			SkipValidation = true,
		};

		/// <summary>
		/// JSON テキストを Dictionary / List / long / double / bool / string / null にする。
		/// JSON でないテキストや null は null を返す。
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(EscapeRawControls(json), s_ReadOptions))
				{
					return ToObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		/// <summary>MiniJSON は文字列中の生の改行なども受け付けるので、System.Text.Json 用に \uXXXX へ直す。</summary>
		private static string EscapeRawControls(string json)
		{
			StringBuilder sb = null;
			bool inString = false;
			for (int i = 0; i < json.Length; i++)
			{
				char c = json[i];
				if (inString && c == '\\' && i + 1 < json.Length) { sb?.Append(c).Append(json[i + 1]); i++; continue; }
				if (c == '"') inString = !inString;
				if (inString && c < ' ')
				{
					if (sb == null) sb = new StringBuilder(json, 0, i, json.Length + 16);
					sb.Append("\\u").Append(((int)c).ToString("x4"));
					continue;
				}
				sb?.Append(c);
			}
			return sb == null ? json : sb.ToString();
		}

		/// <summary>
		/// Deserialize の結果を T として返す。型が違えば default(T)。
		/// (呼び出し側は T = Dictionary&lt;string, object&gt; で使う)
		/// </summary>
		public static T Deserialize<T>(string json)
		{
			object obj = Deserialize(json);
			return obj is T t ? t : default(T);
		}

		private static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					// 同じキーが二度あれば後のものが勝つ
					dict[p.Name] = ToObject(p.Value);
				}
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>(e.GetArrayLength());
				foreach (JsonElement item in e.EnumerateArray())
				{
					list.Add(ToObject(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				string raw = e.GetRawText();
				long l;
				if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l))
				{
					return l;
				}
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		/// <summary>
		/// 値を JSON テキストにする。IDictionary はオブジェクト(キーは文字列にする)、
		/// 文字列以外の IEnumerable は配列、数値・bool・null はそのまま、
		/// それ以外(enum など)は ToString() の文字列になる。
		/// </summary>
		public static string Serialize(object obj)
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, s_WriteOptions))
				{
					WriteValue(writer, obj, 0);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static void WriteValue(Utf8JsonWriter w, object value, int depth)
		{
			if (depth > 256)
			{
				throw new InvalidOperationException("MiniJSON.Json.Serialize: nesting too deep (a cycle?)");
			}
			switch (value)
			{
			case null:
				w.WriteNullValue();
				return;
			case string s:
				w.WriteStringValue(s);
				return;
			case char c:
				w.WriteStringValue(c.ToString());
				return;
			case bool b:
				w.WriteBooleanValue(b);
				return;
			case int i: w.WriteNumberValue(i); return;
			case long l: w.WriteNumberValue(l); return;
			case short sh: w.WriteNumberValue(sh); return;
			case sbyte sb: w.WriteNumberValue(sb); return;
			case byte by: w.WriteNumberValue(by); return;
			case ushort us: w.WriteNumberValue(us); return;
			case uint ui: w.WriteNumberValue(ui); return;
			case ulong ul: w.WriteNumberValue(ul); return;
			case decimal m: w.WriteNumberValue(m); return;
			case float f:
				if (float.IsNaN(f) || float.IsInfinity(f)) { w.WriteNullValue(); } else { w.WriteNumberValue(f); }
				return;
			case double d:
				if (double.IsNaN(d) || double.IsInfinity(d)) { w.WriteNullValue(); } else { w.WriteNumberValue(d); }
				return;
			case IDictionary dict:
				w.WriteStartObject();
				foreach (DictionaryEntry entry in dict)
				{
					w.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture) ?? string.Empty);
					WriteValue(w, entry.Value, depth + 1);
				}
				w.WriteEndObject();
				return;
			case IEnumerable seq:
				w.WriteStartArray();
				foreach (object item in seq)
				{
					WriteValue(w, item, depth + 1);
				}
				w.WriteEndArray();
				return;
			default:
				w.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
				return;
			}
		}
	}
}
