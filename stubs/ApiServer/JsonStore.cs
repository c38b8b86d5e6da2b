// Stand-in for SELRELIA's REST backend: the in-memory store, one collection of JSON objects per model.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace ApiServer
{
    /// <summary>
    /// Holds the objects of each model (a PelleZo type, by name) as JSON, as the program sent them.
    /// An object's key is its model's key (Model.Key); saving an object whose key is stored
    /// replaces it.
    /// </summary>
    public class JsonStore
    {
        internal static readonly JsonSerializerOptions Json = new()
        {
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        private readonly Dictionary<string, List<JsonObject>> _collections = new(StringComparer.OrdinalIgnoreCase);
        private readonly object _lock = new();

        /// <summary>The stored objects of the model T, as T (the login user: List&lt;PelleZo.User&gt;()).</summary>
        public List<T> List<T>()
        {
            return Find(typeof(T).Name, _ => true).Select(item => item.Deserialize<T>(Json)).ToList();
        }

        /// <summary>The names of the models that have stored objects.</summary>
        public List<string> ModelNames()
        {
            lock (_lock)
            {
                return _collections.Where(pair => pair.Value.Count > 0).Select(pair => pair.Key).ToList();
            }
        }

        /// <summary>
        /// Stores a copy of the item under its model, replacing the one with the same key. An empty
        /// key of the model's own gets a new value first: a Guid for a text key, else the next number.
        /// </summary>
        public JsonObject Save(string modelName, JsonObject item)
        {
            var model = Model.Of(modelName);
            lock (_lock)
            {
                var items = Collection(model.Name);
                if (model.Generated is string keyName && Model.IsEmpty(item[keyName]))
                {
                    item[keyName] = model.Type.GetProperty(keyName)?.PropertyType == typeof(string)
                        ? Guid.NewGuid().ToString()
                        : items.Select(stored => long.TryParse(Model.Text(stored[keyName]), out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
                }
                var index = items.FindIndex(stored => model.SameKey(stored, item));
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
        /// Copies of the model's objects that match, and of the models that are kinds of it and
        /// keyed alike (custom and official articles are articles).
        /// </summary>
        public List<JsonObject> Find(string modelName, Func<JsonObject, bool> match)
        {
            var model = Model.Of(modelName);
            lock (_lock)
            {
                return _collections.Where(pair => model.Includes(Model.Of(pair.Key)))
                    .SelectMany(pair => pair.Value.Select(item => pair.Key == model.Name ? item.DeepClone().AsObject() : model.Shape(item)))
                    .Where(match)
                    .ToList();
            }
        }

        /// <summary>Removes the model's objects that match; returns how many there were.</summary>
        public int Remove(string modelName, Func<JsonObject, bool> match)
        {
            var model = Model.Of(modelName);
            lock (_lock)
            {
                return _collections.Where(pair => model.Includes(Model.Of(pair.Key))).Sum(pair => pair.Value.RemoveAll(item => match(item)));
            }
        }

        /// <summary>Stores every object of the start data file: {"Model": [objects], ...}.</summary>
        public void Load(string file)
        {
            foreach (var (modelName, items) in JsonNode.Parse(File.ReadAllText(file)).AsObject())
            {
                foreach (var item in items.AsArray())
                {
                    Save(modelName, item.AsObject());
                }
            }
        }

        private List<JsonObject> Collection(string modelName)
        {
            if (!_collections.TryGetValue(modelName, out var items))
            {
                items = new List<JsonObject>();
                _collections[modelName] = items;
            }
            return items;
        }
    }
}
