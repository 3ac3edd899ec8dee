// Stands in for the game-server client's JSON helper: it hands on to Newtonsoft.Json (public fields
// and properties; enums as numbers or names).
using System;
using Newtonsoft.Json;

public static class MirrorsJson
{
	public static string SerializeObject(object value)
	{
		return JsonConvert.SerializeObject(value);
	}

	public static T DeserializeObject<T>(string json)
	{
		return JsonConvert.DeserializeObject<T>(json);
	}

	public static object DeserializeObject(string json, Type type)
	{
		return JsonConvert.DeserializeObject(json, type);
	}
}
