// Stand-in for SELRELIA's REST backend: answers each request by its row of the route table, with
// the general rules below, or with a computed answer (Computed.cs, Gateways.cs, ReportRenderer.cs,
// Files.cs) where the method needs one.
using System.Text.Json.Nodes;

namespace ApiServer
{
    /// <summary>A request as the route table reads it.</summary>
    public sealed record Call(Route Route, Dictionary<string, string> Values, JsonNode Body, HttpRequest Request, JsonStore Store)
    {
        public Model Model => Model.Of(Route.Model);

        public string Value(string name) => Values.TryGetValue(name, out var value) ? value : null;
    }

    /// <summary>
    /// The general rules. A read answers the objects of its model that the parameters name: a
    /// parameter names a key or reference of the model (idClinic: IdClinic; id: the key), and a list
    /// parameter the model lacks goes through the model that joins the two (employees of a clinic
    /// through Employee_Clinic); a POST query filters by its request's values and date range. A
    /// write stores the model it sends, or the models its request holds, and answers what it reads.
    /// A delete removes by the body's key, or by what the body or the parameters name.
    /// </summary>
    public sealed class Backend
    {
        private readonly JsonStore _store;
        private readonly RouteTable _routes;
        private readonly Files _files = new();

        public Backend(JsonStore store, RouteTable routes)
        {
            _store = store;
            _routes = routes;
        }

        public async Task<IResult> Answer(HttpRequest request)
        {
            var matches = _routes.Match(request);
            if (matches.Count == 0)
            {
                return Results.Text($"The stand-in has no route for {request.Method} {request.Path}", statusCode: 404);
            }
            var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
            var body = form == null ? await ReadBody(request) : null;
            // Two methods of one path that send different models: the one whose model has the body's properties.
            var (route, values) = matches.TakeWhile(match => match.Route.Path == matches[0].Route.Path)
                .OrderByDescending(match => body is JsonObject item ? item.Count(pair => Model.Of(match.Route.Sends).Property(pair.Key) != null) : 0)
                .First();
            var call = new Call(route, values, body, request, _store);
            return form != null ? await _files.Upload(call, form)
                : route.Reads == "file" ? ReportRenderer.Render(call)
                : Gateways.Answer(call) ?? Computed.Answer(call) ?? General(call);
        }

        /// <summary>The files that uploads answer a url of.</summary>
        public IResult Download(string id) => _files.Download(id);

        private static IResult General(Call call)
        {
            var route = call.Route;
            if (route.Verb == "DELETE" || route.Name.StartsWith("Delete"))
            {
                return Delete(call);
            }
            if (route.Verb == "GET" || (route.Reads.StartsWith("List<") && IsRequest(route.Sends)))
            {
                return Read(call);
            }
            return Write(call);
        }

        private static IResult Read(Call call)
        {
            var reads = call.Route.Reads;
            var list = reads.StartsWith("List<") || reads.StartsWith("PagedResponse<");
            if (reads == "-")
            {
                return Results.Ok();
            }
            var found = call.Store.Find(call.Model.Name, Matching(call, list));
            if (list)
            {
                return reads.StartsWith("List<") ? Json(new JsonArray(found.ToArray())) : Page(call, found);
            }
            if (reads == "byte[]")
            {
                return Json(found.LastOrDefault() is JsonObject item ? Files.Bytes(call.Model, item) : null);
            }
            return found.LastOrDefault() is JsonObject one ? Json(one) : NotFound(call);
        }

        private static IResult Write(Call call)
        {
            var stored = new List<(Model Model, JsonObject Item)>();
            if (!IsRequest(call.Route.Sends))
            {
                // The ids of the path are the object's (UpdateInvoice/{idInvoiceStatus}).
                foreach (var item in Objects(call.Body))
                {
                    foreach (var (name, value) in call.Values.Where(pair => call.Model.Property(pair.Key) != null && pair.Key.StartsWith("id", StringComparison.OrdinalIgnoreCase)))
                    {
                        item[call.Model.Property(name)] = value;
                    }
                    stored.Add((call.Model, call.Store.Save(call.Model.Name, item)));
                }
            }
            else if (call.Body is JsonObject request)
            {
                // A request that holds models (a booking and a reminder, a treatment and its lines)
                // stores them; a list of lines to delete is removed.
                foreach (var (name, value) in request.ToList())
                {
                    var type = Model.Of(call.Route.Sends).Type.GetProperty(name)?.PropertyType;
                    var model = type == null ? null : Model.Of((type.IsGenericType ? type.GetGenericArguments()[0] : type).Name);
                    if (model == null || model.Type == typeof(object) || IsRequest(model.Name))
                    {
                        continue;
                    }
                    foreach (var item in Objects(value))
                    {
                        if (name.Contains("Delete"))
                        {
                            call.Store.Remove(model.Name, stored => model.SameKey(stored, item));
                        }
                        else
                        {
                            stored.Add((model, call.Store.Save(model.Name, item)));
                        }
                    }
                }
            }
            return Reply(call, stored);
        }

        private static IResult Delete(Call call)
        {
            var model = call.Model;
            var request = IsRequest(call.Route.Sends);
            // The model sent, or the objects of the model a request holds (Invoice, TreatmentLines);
            // else what the parameters or the request's values name, as a query would list them.
            var named = request
                ? (call.Body as JsonObject ?? new JsonObject()).Where(pair => pair.Key.StartsWith(model.Name, StringComparison.OrdinalIgnoreCase)).SelectMany(pair => Objects(pair.Value)).ToList()
                : Objects(call.Body).ToList();
            Func<JsonObject, bool> match = named.Count > 0 ? stored => named.Any(item => model.SameKey(stored, item))
                : request ? Matching(call, list: false, required: true) : _ => false;
            var removed = call.Store.Find(model.Name, match);
            if (call.Store.Remove(model.Name, match) == 0)
            {
                return Results.Text($"The stand-in holds nothing to delete at {call.Request.Path}", statusCode: 404);
            }
            return Reply(call, removed.Select(item => (model, item)).ToList());
        }

        /// <summary>
        /// What a write or delete answers: nothing; true; the key of what it stored (a text or a
        /// number); the object it stored; or the stored object of the model it reads that the body
        /// names (the invoice of a booking, the person of a payment).
        /// </summary>
        private static IResult Reply(Call call, List<(Model Model, JsonObject Item)> stored)
        {
            var reads = call.Route.Reads;
            var first = stored.FirstOrDefault();
            switch (reads)
            {
                case "-":
                    return Results.Ok();
                case "bool" or "Boolean":
                    return Json(true);
                case "int" or "string":
                    return first.Item == null ? NotFound(call) : Json(first.Model.Key.Select(key => first.Item[key]?.DeepClone()).FirstOrDefault());
            }
            var model = Model.Of(Element(reads));
            var own = stored.Where(pair => pair.Model == model).Select(pair => pair.Item).ToList();
            if (reads.StartsWith("List<"))
            {
                return Json(new JsonArray(own.Select(item => item.DeepClone()).ToArray()));
            }
            var holders = Objects(call.Body).Concat(Objects(call.Body).SelectMany(item => item.Select(pair => pair.Value).OfType<JsonObject>()))
                .Where(holder => model.Key.All(key => !Model.IsEmpty(holder[key])))
                .ToList();
            var named = holders.Count > 0
                ? holders.Select(holder => call.Store.Find(model.Name, stored => model.SameKey(stored, holder)).LastOrDefault()).FirstOrDefault(found => found != null)
                : own.FirstOrDefault() ?? first.Item;
            return named == null ? NotFound(call, model) : Json(named);
        }

        /// <summary>
        /// Whether a stored object is one the call names: equal in each key or reference (Id…) of its
        /// model that a parameter (or a value of the request a POST query sends, or of an object in
        /// it) names; on a date range (From/To, DateFrom/DateTo) the model's date lies in it.
        /// </summary>
        internal static Func<JsonObject, bool> Matching(Call call, bool list, bool required = false)
        {
            var model = call.Model;
            var values = call.Values.Where(pair => pair.Value != null).Select(pair => (Name: pair.Key, Value: (JsonNode)JsonValue.Create(pair.Value)))
                .Concat(Flat(call.Body as JsonObject).Where(pair => Model.Date(pair.Value) == null))
                .Where(pair => pair.Name.Contains("id", StringComparison.OrdinalIgnoreCase) && !Model.IsEmpty(pair.Value))
                .ToList();
            var tests = new List<Func<JsonObject, bool>>();
            foreach (var (name, value) in values)
            {
                var text = Model.Text(value);
                var property = name.Equals("id", StringComparison.OrdinalIgnoreCase) && model.Key.Length == 1 ? model.Key[0] : model.Property(name);
                if (property != null && !(list && model.Key.SequenceEqual(new[] { property })))
                {
                    tests.Add(item => !item.ContainsKey(property) || Model.Equal(item[property], text));
                }
                else if (property == null && list && Joined(call.Store, model, name, text) is HashSet<string> keys)
                {
                    tests.Add(item => keys.Contains(Model.Text(item[model.Key[0]]) ?? ""));
                }
            }
            var dates = Flat(call.Body as JsonObject).Where(pair => Model.Date(pair.Value) is DateTime date && date != DateTime.MinValue).ToList();
            var from = dates.FirstOrDefault(pair => pair.Name.EndsWith("From", StringComparison.OrdinalIgnoreCase)).Value;
            var to = dates.FirstOrDefault(pair => pair.Name.EndsWith("To", StringComparison.OrdinalIgnoreCase)).Value;
            if (from != null && to != null && model.DateProperty() is string dateProperty)
            {
                tests.Add(item => Model.Date(item[dateProperty]) is DateTime date && date.Date >= Model.Date(from).Value.Date && date.Date <= Model.Date(to).Value.Date);
            }
            if (required && tests.Count == 0)
            {
                return _ => false;
            }
            return item => tests.All(test => test(item));
        }

        /// <summary>
        /// The keys of the model's objects that a model joining it to another (Employee_Clinic for
        /// Employee) links to the value of the other's key; null when no stored model joins them.
        /// </summary>
        private static HashSet<string> Joined(JsonStore store, Model model, string name, string text)
        {
            var join = store.ModelNames().Select(Model.Of).FirstOrDefault(join => model.Key.Length == 1
                && join.Name.Split('_').Contains(model.Name) && join.Property(name) != null && join.Property(model.Key[0]) != null);
            if (join == null)
            {
                return null;
            }
            var property = join.Property(name);
            return store.Find(join.Name, item => Model.Equal(item[property], text)).Select(item => Model.Text(item[model.Key[0]]) ?? "").ToHashSet();
        }

        /// <summary>The values of a request and of the objects in it, by name.</summary>
        private static IEnumerable<(string Name, JsonNode Value)> Flat(JsonObject request)
        {
            return request == null ? Enumerable.Empty<(string, JsonNode)>()
                : request.Where(pair => pair.Value is JsonValue).Select(pair => (pair.Key, pair.Value))
                    .Concat(request.Select(pair => pair.Value).OfType<JsonObject>().SelectMany(inner => inner.Where(pair => pair.Value is JsonValue && pair.Key.StartsWith("Id")).Select(pair => (pair.Key, pair.Value))));
        }

        /// <summary>A page of people (PagedResponse): those that hold the search text, by page and page size.</summary>
        private static IResult Page(Call call, List<JsonObject> found)
        {
            var search = call.Value("search") ?? "";
            var page = int.TryParse(call.Value("page"), out var p) && p > 0 ? p : 1;
            var size = int.TryParse(call.Value("pageSize"), out var s) && s > 0 ? s : 10;
            var hits = found.Where(item => item.Any(pair => Model.Text(pair.Value)?.Contains(search, StringComparison.OrdinalIgnoreCase) == true)).ToList();
            return Json(new JsonObject
            {
                ["PageSize"] = size,
                ["Page"] = page,
                ["Total"] = hits.Count,
                ["Items"] = new JsonArray(hits.Skip((page - 1) * size).Take(size).ToArray()),
            });
        }

        /// <summary>Whether the type is a request (PelleZo.ApiRequest) rather than a model, or nothing.</summary>
        internal static bool IsRequest(string typeName)
        {
            var type = Model.Of(Element(typeName)).Type;
            return type == typeof(object) || type.Namespace == "PelleZo.ApiRequest" || type.Namespace == "CalculationsService.CalcModel";
        }

        internal static string Element(string typeName) => typeName.StartsWith("List<") ? typeName[5..^1] : typeName;

        internal static IEnumerable<JsonObject> Objects(JsonNode node)
        {
            return node is JsonArray array ? array.OfType<JsonObject>() : node is JsonObject item ? new[] { item } : Enumerable.Empty<JsonObject>();
        }

        internal static IResult NotFound(Call call, Model model = null)
        {
            return Results.Text($"The stand-in holds no {(model ?? call.Model).Name} for {call.Request.Path}", statusCode: 404);
        }

        // Stored JSON goes back as it came, property names unchanged.
        internal static IResult Json(JsonNode node)
        {
            return Results.Content(node?.ToJsonString(JsonStore.Json) ?? "null", "application/json");
        }

        private static async Task<JsonNode> ReadBody(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            var text = await reader.ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }
    }
}
