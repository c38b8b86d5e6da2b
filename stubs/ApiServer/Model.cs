// Stand-in for SELRELIA's REST backend: what the store knows of a model, read from its PelleZo type.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ApiServer
{
    /// <summary>
    /// A model of the store: its PelleZo type (by name; PelleZo.ApiResponse first) and its key.
    /// The key is Id + the type's name (IdClinic of Clinic), else Id, else the Id… property whose
    /// name ends the type's (IdArticle of CustomArticle; not where it joins two models, as
    /// Employee_Clinic does, or holds nothing but ids, as DefaultPrivilege); a model without one
    /// is named by its Id… properties together (a contract by IdEmployee and IdClinic, settings by
    /// IdClinic), and a log, or a model without any, gets a number of the stand-in's own
    /// (IdMessageLog). A model whose name ends with
    /// another's and that is keyed alike is a kind of it (CustomArticle and OfficialArticle of
    /// Article): reads of the other list it too.
    /// </summary>
    public sealed class Model
    {
        private static readonly ConcurrentDictionary<string, Model> Known = new(StringComparer.OrdinalIgnoreCase);
        private static readonly Type[] Types = typeof(PelleZo.User).Assembly.GetTypes()
            .Concat(typeof(CalculationsService.CalculationsManager).Assembly.GetTypes())
            .OrderBy(type => type.Namespace == "PelleZo.ApiResponse" ? 0 : type.Namespace == "PelleZo" ? 1 : 2)
            .ToArray();

        private Model(string name)
        {
            Name = name;
            Type = Types.FirstOrDefault(type => type.Name == name && type.IsClass) ?? typeof(object);
            Properties = Type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            var ids = Properties.Where(p => p.Name.StartsWith("Id")).ToList();
            var own = ids.FirstOrDefault(p => p.Name.Equals("Id" + name.Replace("_", ""), StringComparison.OrdinalIgnoreCase))
                ?? ids.FirstOrDefault(p => p.Name == "Id")
                ?? ids.FirstOrDefault(p => p.Name.Length > 2 && name.EndsWith(p.Name[2..]) && NamesItself(name, p.Name[2..]) && ids.Count < Properties.Length);
            var together = ids.Where(p => Nullable.GetUnderlyingType(p.PropertyType) == null).Select(p => p.Name).ToArray();
            Generated = own?.Name ?? (together.Length == 0 || name.EndsWith("Log") ? "Id" + name.Replace("_", "") : null);
            Key = Generated != null ? new[] { Generated } : together;
        }

        /// <summary>
        /// Whether the end of the name names the model itself (Availability), or a model it is a kind
        /// of (CustomArticle: an Article), rather than one of two models it joins (Employee_Clinic,
        /// EmployeePrivilege).
        /// </summary>
        private static bool NamesItself(string name, string end)
        {
            var before = name[..^end.Length];
            return !Types.Any(type => type.Name == end) || (!before.Contains('_') && !Types.Any(type => type.Name == before));
        }

        public string Name { get; }
        public Type Type { get; }
        public PropertyInfo[] Properties { get; }
        /// <summary>The key's properties.</summary>
        public string[] Key { get; }
        /// <summary>The key the store gives an object that comes without one; null for a key of several.</summary>
        public string Generated { get; }

        public static Model Of(string name) => Known.GetOrAdd(name.Replace("?", ""), n => new Model(n));

        /// <summary>The property of this model (or of the stored object) that the name names, in any case.</summary>
        public string Property(string name, JsonObject item = null)
        {
            return Properties.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.Name
                ?? item?.Select(pair => pair.Key).FirstOrDefault(key => key.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Whether the objects of the other model are objects of this one: itself, or a kind of it keyed alike.</summary>
        public bool Includes(Model other)
        {
            return other == this || (other.Name.EndsWith(Name) && Generated != null && other.Key.SequenceEqual(Key));
        }

        /// <summary>
        /// An object of a kind of this model in this model's shape: without the values its properties
        /// cannot hold (a text where a number or date is, null where a value must be).
        /// </summary>
        public JsonObject Shape(JsonObject item)
        {
            var shaped = new JsonObject();
            foreach (var (name, value) in item)
            {
                var property = Properties.FirstOrDefault(p => p.Name == name)?.PropertyType;
                var type = property == null ? null : Nullable.GetUnderlyingType(property) ?? property;
                var text = value?.GetValueKind() == JsonValueKind.String ? Text(value) : null;
                var fits = value == null ? property?.IsValueType != true || type != property
                    : text == null || (type == typeof(DateTime) ? Date(value) != null
                        : (type?.IsPrimitive != true && type != typeof(decimal)) || decimal.TryParse(text, out _));
                if (fits)
                {
                    shaped[name] = value?.DeepClone();
                }
            }
            return shaped;
        }

        public bool SameKey(JsonObject stored, JsonObject item)
        {
            return Key.Length > 0 && Key.All(key => !IsEmpty(item[key]) && Equal(stored[key], Text(item[key])));
        }

        /// <summary>The first date of the model that is not its entry or modification date.</summary>
        public string DateProperty()
        {
            return Properties.FirstOrDefault(p => (p.PropertyType == typeof(DateTime) || p.PropertyType == typeof(DateTime?))
                && p.Name != "EntryDate" && !p.Name.StartsWith("Modif"))?.Name;
        }

        public static string Text(JsonNode value)
        {
            if (value is not JsonValue plain)
            {
                return null;
            }
            return plain.TryGetValue<string>(out var text) ? text : plain.ToJsonString().Trim('"');
        }

        public static bool Equal(JsonNode value, string text)
        {
            return string.Equals(Text(value), text, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>No value given: null, "", 0, false, an empty Guid or the first date there is.</summary>
        public static bool IsEmpty(JsonNode value)
        {
            return Text(value) is null or "" or "0" or "false" or "00000000-0000-0000-0000-000000000000" || Date(value) == DateTime.MinValue;
        }

        public static DateTime? Date(JsonNode value)
        {
            return Text(value) is string text && text.Length >= 10 && char.IsDigit(text[0]) && text[4] == '-' && DateTime.TryParse(text, out var date) ? date : null;
        }
    }
}
