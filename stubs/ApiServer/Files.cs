// Stand-in for SELRELIA's REST backend: the files it is sent, kept in memory.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace ApiServer
{
    /// <summary>
    /// Multipart uploads. A document's file is stored with its document (FileBytes); a file for the
    /// online booking or for download is kept under a new id, and the answer is the url the
    /// stand-in serves it at (/files/{id}/{name}).
    /// </summary>
    public sealed class Files
    {
        private readonly ConcurrentDictionary<string, (string Name, byte[] Bytes)> _files = new();

        public async Task<IResult> Upload(Call call, IFormCollection form)
        {
            if (form.Files["file"] is not IFormFile file)
            {
                return Results.Text($"The stand-in takes at {call.Request.Path} a form with a file part", statusCode: 400);
            }
            using var stream = new MemoryStream();
            await file.CopyToAsync(stream);
            var bytes = stream.ToArray();
            if (call.Route.Reads == "url")
            {
                var id = Guid.NewGuid().ToString("N");
                _files[id] = (file.FileName, bytes);
                var url = $"{call.Request.Scheme}://{call.Request.Host}/files/{id}/{Uri.EscapeDataString(file.FileName)}";
                return Backend.Json(new JsonObject { ["url"] = url });
            }
            var document = JsonNode.Parse(form["documentJson"] is { Count: > 0 } json ? json.ToString() : "{}").AsObject();
            document["FileBytes"] = Convert.ToBase64String(bytes);
            document["FileSizeKB"] = (bytes.Length + 1023) / 1024;
            document["FileName"] ??= file.FileName;
            return Backend.Json(call.Store.Save(call.Model.Name, document));
        }

        public IResult Download(string id)
        {
            return _files.TryGetValue(id, out var file) ? Results.File(file.Bytes, "application/octet-stream", file.Name) : Results.NotFound();
        }

        /// <summary>
        /// The bytes a stored object holds (a document's file, a profile image) as the client reads a
        /// byte[]: a base64 JSON text; null when it holds none.
        /// </summary>
        public static JsonNode Bytes(Model model, JsonObject item)
        {
            var name = model.Properties.FirstOrDefault(p => p.PropertyType == typeof(byte[]))?.Name;
            return ((name == null ? null : item[name]) ?? item.FirstOrDefault(pair => pair.Key.EndsWith("Base64")).Value)?.DeepClone();
        }
    }
}
