// Stands in for MiniJSON: decodes JSON text, by System.Text.Json, into Hashtable (objects),
// ArrayList (arrays), string, double, bool and null; text that is not JSON gives null.
using System;
using System.Collections;
using System.Text.Json;

public static class MiniJSON
{
	public static object jsonDecode(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Value(doc.RootElement);
		}
		catch (Exception e) when (e is JsonException || e is ArgumentNullException)
		{
			return null;
		}
	}

	private static object Value(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable h = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) h[p.Name] = Value(p.Value);
				return h;
			case JsonValueKind.Array:
				ArrayList a = new ArrayList();
				foreach (JsonElement i in e.EnumerateArray()) a.Add(Value(i));
				return a;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
