using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace WelmeLin.Utils
{
    public static class JsonParser
    {
        /// <summary>
        /// The value of the first property with that key, searched through the whole document; null when
        /// the key is missing or the text is not JSON.
        /// </summary>
        public static string ParseValue(string json, string key)
        {
            JToken root;

            try
            {
                root = JToken.Parse(json ?? string.Empty);
            }
            catch (JsonReaderException)
            {
                return null;
            }

            var property = (root as JContainer)?.DescendantsAndSelf().OfType<JProperty>().FirstOrDefault(p => p.Name == key);

            if (property == null || property.Value.Type == JTokenType.Null)
            {
                return null;
            }

            return property.Value is JValue value ? System.Convert.ToString(value.Value, System.Globalization.CultureInfo.InvariantCulture) : property.Value.ToString(Formatting.None);
        }
    }
}
