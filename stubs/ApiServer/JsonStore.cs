// Stand-in for SELRELIA's REST backend: the in-memory store of JSON objects, one list per area.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ApiServer
{
    /// <summary>
    /// Holds the JSON objects posted to each area (/api/persons/... → "persons"). An object's key is
    /// its Id property named after the area (IdPerson in persons), else its first Id… property.
    /// </summary>
    public class JsonStore
    {
        private readonly Dictionary<string, List<JsonObject>> _areas = new(StringComparer.OrdinalIgnoreCase);
        private readonly object _lock = new();

        /// <summary>
        /// Stores a copy of the item, replacing the one with the same key. An empty key gets a new
        /// value first: a Guid for a text key, the next number for a numeric one.
        /// </summary>
        public JsonObject Save(string area, JsonObject item)
        {
            lock (_lock)
            {
                var items = Area(area);
                var keyName = KeyName(area, item);
                if (keyName != null && IsEmpty(item[keyName]))
                {
                    item[keyName] = item[keyName] is JsonValue number && number.GetValueKind() == JsonValueKind.Number
                        ? NextNumber(items, keyName)
                        : Guid.NewGuid().ToString();
                }
                var key = KeyOf(area, item);
                var index = key == null ? -1 : items.FindIndex(stored => KeyOf(area, stored) == key);
                var copy = item.DeepClone().AsObject();
                if (index >= 0)
                {
                    items[index] = copy;
                }
                else
                {
                    items.Add(copy);
                }
                return item;
            }
        }

        /// <summary>
        /// The stored object whose key equals one of the segments, else all the area's objects.
        /// </summary>
        public JsonNode Get(string area, IEnumerable<string> segments)
        {
            lock (_lock)
            {
                var items = Area(area);
                foreach (var segment in segments)
                {
                    var found = items.FirstOrDefault(stored => KeyOf(area, stored) == segment);
                    if (found != null)
                    {
                        return found.DeepClone();
                    }
                }
                return new JsonArray(items.Select(stored => stored.DeepClone()).ToArray());
            }
        }

        /// <summary>
        /// Removes the object with the body's key, or else with a key equal to one of the segments.
        /// Returns false when nothing was stored under it.
        /// </summary>
        public bool Delete(string area, JsonObject body, IEnumerable<string> segments)
        {
            lock (_lock)
            {
                var items = Area(area);
                var keys = body != null && KeyOf(area, body) is string bodyKey
                    ? new[] { bodyKey }
                    : segments.ToArray();
                return items.RemoveAll(stored => keys.Contains(KeyOf(area, stored))) > 0;
            }
        }

        private List<JsonObject> Area(string area)
        {
            if (!_areas.TryGetValue(area, out var items))
            {
                items = new List<JsonObject>();
                _areas[area] = items;
            }
            return items;
        }

        private static string KeyName(string area, JsonObject item)
        {
            var names = item.Select(property => property.Key).ToList();
            var singular = area.EndsWith("s", StringComparison.OrdinalIgnoreCase) ? area[..^1] : area;
            return names.FirstOrDefault(name => string.Equals(name, "Id" + area, StringComparison.OrdinalIgnoreCase))
                ?? names.FirstOrDefault(name => string.Equals(name, "Id" + singular, StringComparison.OrdinalIgnoreCase))
                ?? names.FirstOrDefault(name => name.StartsWith("Id", StringComparison.Ordinal));
        }

        private static string KeyOf(string area, JsonObject item)
        {
            var keyName = KeyName(area, item);
            return keyName == null || IsEmpty(item[keyName]) ? null : Text(item[keyName]);
        }

        private static bool IsEmpty(JsonNode value)
        {
            var text = Text(value);
            return string.IsNullOrEmpty(text) || text == "0" || text == Guid.Empty.ToString();
        }

        private static string Text(JsonNode value)
        {
            if (value is not JsonValue plain)
            {
                return null;
            }
            return plain.GetValueKind() == JsonValueKind.String ? plain.GetValue<string>() : plain.ToJsonString();
        }

        private static long NextNumber(List<JsonObject> items, string keyName)
        {
            var numbers = items.Select(stored => long.TryParse(Text(stored[keyName]), out var n) ? n : 0);
            return numbers.DefaultIfEmpty(0).Max() + 1;
        }
    }
}
