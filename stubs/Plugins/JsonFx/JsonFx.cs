// Stand-in for JsonFx.Json (JSON reader/writer): hands the work on to Newtonsoft.Json, mapping as JsonFx
// does: public fields and properties, enums by name or number, unknown members ignored, nulls leave the
// member as it is. Where the target type is open (object, Hashtable, IDictionary), a JSON object becomes
// a Dictionary<string, object> (a Hashtable when asked for), an array an object[], a whole number an int
// (a long when too big) and any other number a double.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	public class JsonReader
	{
		private readonly string m_input;

		public JsonReader(string input)
		{
			m_input = input;
		}

		public T Deserialize<T>()
		{
			return Deserialize<T>(m_input);
		}

		public object Deserialize()
		{
			return Deserialize(m_input);
		}

		public static T Deserialize<T>(string value)
		{
			return (T)Deserialize(value, typeof(T));
		}

		public static object Deserialize(string value)
		{
			return Deserialize(value, typeof(object));
		}

		public static object Deserialize(string value, Type type)
		{
			if (string.IsNullOrEmpty(value) || value.Trim().Length == 0)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (OpenValueConverter.IsOpen(type))
			{
				JToken token;
				using (JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(value)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					token = JToken.Load(reader);
				}
				return OpenValueConverter.ToOpen(token, type);
			}
			return JsonConvert.DeserializeObject(value, type, Settings.Reader);
		}
	}

	public class JsonWriter
	{
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value, Settings.Writer);
		}
	}

	internal static class Settings
	{
		public static readonly JsonSerializerSettings Reader = new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore,
			DateParseHandling = DateParseHandling.None,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			Converters = new List<JsonConverter> { new OpenValueConverter() },
		};

		public static readonly JsonSerializerSettings Writer = new JsonSerializerSettings
		{
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			Converters = new List<JsonConverter> { new StringEnumConverter() },
		};
	}

	/// <summary>Reads JSON into open types (object, Hashtable, IDictionary) as plain .NET values.</summary>
	internal class OpenValueConverter : JsonConverter
	{
		public static bool IsOpen(Type type)
		{
			return type == typeof(object) || type == typeof(Hashtable) || type == typeof(IDictionary)
				|| type == typeof(Dictionary<string, object>) || type == typeof(IDictionary<string, object>);
		}

		public override bool CanConvert(Type objectType)
		{
			return IsOpen(objectType);
		}

		public override bool CanWrite { get { return false; } }

		public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return ToOpen(JToken.Load(reader), objectType);
		}

		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public static object ToOpen(JToken token, Type type)
		{
			object value = ToPlain(token);
			if (type == typeof(Hashtable) || type == typeof(IDictionary))
			{
				Dictionary<string, object> dict = value as Dictionary<string, object>;
				if (dict == null)
				{
					return null;
				}
				Hashtable table = new Hashtable();
				foreach (KeyValuePair<string, object> pair in dict)
				{
					table[pair.Key] = pair.Value;
				}
				return table;
			}
			if (type != typeof(object) && !(value is Dictionary<string, object>))
			{
				return null;
			}
			return value;
		}

		private static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JProperty prop in ((JObject)token).Properties())
					{
						dict[prop.Name] = ToPlain(prop.Value);
					}
					return dict;
				case JTokenType.Array:
					JArray array = (JArray)token;
					object[] items = new object[array.Count];
					for (int i = 0; i < items.Length; ++i)
					{
						items[i] = ToPlain(array[i]);
					}
					return items;
				case JTokenType.Integer:
					object raw = ((JValue)token).Value;
					if (raw is System.Numerics.BigInteger)
					{
						return (double)(System.Numerics.BigInteger)raw;
					}
					long l = Convert.ToInt64(raw);
					if (l >= int.MinValue && l <= int.MaxValue)
					{
						return (int)l;
					}
					return l;
				case JTokenType.Float:
					return Convert.ToDouble(((JValue)token).Value);
				case JTokenType.Boolean:
					return (bool)((JValue)token).Value;
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value is string ? (string)((JValue)token).Value : token.ToString();
			}
		}
	}
}
