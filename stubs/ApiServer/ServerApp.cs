// Stand-in for SELRELIA's REST backend: the routes of the in-memory JSON store.
using System.Text.Json.Nodes;

namespace ApiServer
{
    /// <summary>
    /// Builds the stand-in server. Every route under /api/{area}/... goes to one JsonStore keyed by
    /// the area; any bearer token is accepted, since nothing here checks it. The address comes from
    /// --urls.
    /// </summary>
    public static class ServerApp
    {
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ApplicationName = typeof(ServerApp).Assembly.GetName().Name
            });
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();
            var store = new JsonStore();

            app.MapGet("/api/{area}/{**rest}", (string area, string rest) =>
            {
                return Json(store.Get(area, Segments(rest)));
            });

            app.MapPost("/api/{area}/{**rest}", async (string area, HttpRequest request) =>
            {
                return await Save(store, area, request);
            });

            app.MapPut("/api/{area}/{**rest}", async (string area, HttpRequest request) =>
            {
                return await Save(store, area, request);
            });

            app.MapDelete("/api/{area}/{**rest}", async (string area, string rest, HttpRequest request) =>
            {
                var body = await ReadBody(request) as JsonObject;
                if (store.Delete(area, body, Segments(rest)))
                {
                    return Results.Ok();
                }
                return Results.Text($"The stand-in holds nothing to delete at {request.Path}", statusCode: 404);
            });

            app.MapFallback((HttpRequest request) =>
                Results.Text($"The stand-in has no route for {request.Method} {request.Path}", statusCode: 404));

            return app;
        }

        private static async Task<IResult> Save(JsonStore store, string area, HttpRequest request)
        {
            if (await ReadBody(request) is not JsonObject item)
            {
                return Results.Text($"The stand-in stores only a JSON object, not the body sent to {request.Path}", statusCode: 400);
            }
            return Json(store.Save(area, item));
        }

        private static async Task<JsonNode> ReadBody(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            var text = await reader.ReadToEndAsync();
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            try
            {
                return JsonNode.Parse(text);
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }

        private static string[] Segments(string rest)
        {
            return (rest ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
        }

        // The stored JSON goes back as it came, property names unchanged.
        private static IResult Json(JsonNode node)
        {
            return Results.Content(node.ToJsonString(), "application/json");
        }
    }
}
