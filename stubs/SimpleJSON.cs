// Stand-in for the SimpleJSON library (no registry serves it): the members this project calls; the parsing
// is handed to System.Text.Json.
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		readonly JsonElement? element;

		internal JSONNode(JsonElement? element)
		{
			this.element = element;
		}

		JsonValueKind Kind => element?.ValueKind ?? JsonValueKind.Undefined;

		public int Count => Kind == JsonValueKind.Array ? element.Value.GetArrayLength()
			: Kind == JsonValueKind.Object ? element.Value.EnumerateObject().Count() : 0;

		public JSONNode this[int aIndex] => new JSONNode(aIndex >= 0 && aIndex < (Kind == JsonValueKind.Array ? Count : 0) ? element.Value[aIndex] : null);

		public JSONNode this[string aKey] => new JSONNode(Kind == JsonValueKind.Object && element.Value.TryGetProperty(aKey, out JsonElement v) ? v : null);

		// A number or a numeric string; 0 when missing.
		public int AsInt
		{
			get
			{
				double.TryParse((string)this, NumberStyles.Float, CultureInfo.InvariantCulture, out double d);
				return (int)d;
			}
		}

		// The text of a string, the JSON of anything else; null when missing.
		public static implicit operator string(JSONNode d)
		{
			if (d == null || d.Kind == JsonValueKind.Undefined || d.Kind == JsonValueKind.Null)
				return null;
			return d.Kind == JsonValueKind.String ? d.element.Value.GetString() : d.element.Value.GetRawText();
		}
	}

	public static class JSON
	{
		// Null for text that is not JSON.
		public static JSONNode Parse(string aJSON)
		{
			try
			{
				return new JSONNode(JsonDocument.Parse(aJSON).RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}
}
