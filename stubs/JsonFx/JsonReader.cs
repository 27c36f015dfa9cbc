// Stand-in for JsonFx.Json (JsonReader): hands the text on to Newtonsoft.Json, filling public fields and converting numbers given as text or with a fraction into integer fields as JsonFx did.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		static JsonSerializerSettings _settings = new JsonSerializerSettings { Converters = { new IntegerConverter() } };

		public static T Deserialize<T>(string value)
		{
			return (T)Deserialize(value, typeof(T));
		}

		public static object Deserialize(string value, Type type)
		{
			return JsonConvert.DeserializeObject(value, type, _settings);
		}

		class IntegerConverter : JsonConverter
		{
			public override bool CanWrite { get { return false; } }

			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(int) || objectType == typeof(long);
			}

			public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				return Convert.ChangeType(reader.Value, objectType, CultureInfo.InvariantCulture);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}
