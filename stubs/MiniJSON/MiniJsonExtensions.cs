// Stand-in for MiniJSON's string extension dictionaryFromJson: parses with System.Text.Json into plain objects.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

/// <summary>
/// JSON text to plain objects: objects as Dictionary&lt;string, object&gt;, arrays as
/// List&lt;object&gt;, integral numbers as long, other numbers as double, strings, bools and null.
/// </summary>
public static class MiniJsonExtensions
{
    /// <summary>The JSON object in the text, or null when the text is not a valid JSON object.</summary>
    public static Dictionary<string, object> dictionaryFromJson(this string json)
    {
        if (json == null) return null;
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return ToObject(document.RootElement) as Dictionary<string, object>;
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object ToObject(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    // A repeated key keeps its last value.
                    dictionary[property.Name] = ToObject(property.Value);
                }
                return dictionary;
            case JsonValueKind.Array:
                List<object> list = new List<object>();
                foreach (JsonElement item in element.EnumerateArray()) list.Add(ToObject(item));
                return list;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                string raw = element.GetRawText();
                long integral;
                if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out integral))
                {
                    return integral;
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
}
