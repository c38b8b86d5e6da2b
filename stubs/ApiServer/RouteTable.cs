// Stand-in for SELRELIA's REST backend: the route table, routes.tsv, that make_routes.py writes from
// the Library's endpoints.
using System.Text.RegularExpressions;

namespace ApiServer
{
    /// <summary>
    /// One row of routes.tsv: the Library method, its verb and path, the type it sends and the type
    /// it reads ("-" for none), and the model whose collection it works on.
    /// </summary>
    public sealed record Route(string Method, string Verb, string Path, string Sends, string Reads, string Model)
    {
        /// <summary>The method's own name, without its endpoint.</summary>
        public string Name => Method[(Method.IndexOf('.') + 1)..];
    }

    /// <summary>
    /// Finds the rows a request matches: same verb, same segments, where a {name} in the path takes
    /// the text of its place (and ?Name={name} the query's Name). Literal segments come before
    /// parameters, as in ASP.NET's routing.
    /// </summary>
    public sealed class RouteTable
    {
        private readonly List<(Route Route, Regex Pattern, string Rank, string Template)> _rows = new();

        public RouteTable(string file)
        {
            foreach (var line in File.ReadLines(file).Where(line => !line.StartsWith('#')))
            {
                var cells = line.Split('\t');
                var route = new Route(cells[0], cells[1], cells[2], cells[3], cells[4], cells[5]);
                var segments = route.Path.Split('?')[0].TrimEnd('/').Split('/');
                var pattern = string.Join("/", segments.Select(segment =>
                    Regex.Replace(Regex.Escape(segment).Replace(@"\{", "{"), @"\{(\w+)}", "(?<$1>[^/]*)")));
                var rank = string.Concat(segments.Select(segment => !segment.Contains('{') ? '0' : segment.StartsWith('{') && segment.EndsWith('}') ? '2' : '1'));
                _rows.Add((route, new Regex("^" + pattern + "$", RegexOptions.IgnoreCase), rank, pattern.ToLowerInvariant()));
            }
        }

        /// <summary>
        /// The rows that answer the request with the values of their parameters, the best first;
        /// rows of the same path come together.
        /// </summary>
        public List<(Route Route, Dictionary<string, string> Values)> Match(HttpRequest request)
        {
            var path = request.Path.Value.TrimEnd('/');
            return _rows.Where(row => row.Route.Verb == request.Method)
                .Select(row => (row.Route, row.Rank, row.Template, Found: row.Pattern.Match(path)))
                .Where(row => row.Found.Success)
                .OrderBy(row => row.Rank, StringComparer.Ordinal)
                .ThenBy(row => row.Template)
                .Select(row => (row.Route, Values(row.Route, row.Found, request)))
                .ToList();
        }

        private static Dictionary<string, string> Values(Route route, Match found, HttpRequest request)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var group in found.Groups.Values.Where(group => !int.TryParse(group.Name, out _)))
            {
                values[group.Name] = Uri.UnescapeDataString(group.Value);
            }
            foreach (Match query in Regex.Matches(route.Path, @"[?&](\w+)=\{(\w+)}"))
            {
                values[query.Groups[2].Value] = request.Query[query.Groups[1].Value];
            }
            return values;
        }
    }
}
