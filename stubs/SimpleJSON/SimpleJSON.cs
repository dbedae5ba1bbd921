// Stands in for SimpleJSON: JSON.Parse, JSONNode and JSONArray over System.Text.Json.
using System.Collections;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return new JSONNode(JsonSerializer.Deserialize<JsonElement>(aJSON));
		}
	}

	public class JSONNode
	{
		protected JsonElement element;

		public JSONNode(JsonElement element)
		{
			this.element = element;
		}

		// A missing key gives an empty node, which reads as a null string.
		public JSONNode this[string aKey]
		{
			get
			{
				JsonElement child;
				if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(aKey, out child))
				{
					child = default(JsonElement);
				}
				return new JSONNode(child);
			}
		}

		public JSONArray AsArray
		{
			// A node that is not an array still gives an array here, one that enumerates nothing,
			// whereas SimpleJSON's AsArray gives null for it.
			get { return new JSONArray(element); }
		}

		public static implicit operator string(JSONNode d)
		{
			switch (d.element.ValueKind)
			{
				case JsonValueKind.String: return d.element.GetString();
				case JsonValueKind.Undefined:
				case JsonValueKind.Null: return null;
				default: return d.element.GetRawText();
			}
		}
	}

	public class JSONArray : JSONNode, IEnumerable
	{
		public JSONArray(JsonElement element) : base(element)
		{
		}

		public IEnumerator GetEnumerator()
		{
			if (element.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement item in element.EnumerateArray())
				{
					yield return new JSONNode(item);
				}
			}
		}
	}
}
