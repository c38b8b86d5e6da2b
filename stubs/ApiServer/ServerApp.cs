// Stand-in for SELRELIA's REST backend: the server, its route table and its store with the start data.
namespace ApiServer
{
    /// <summary>
    /// Builds the stand-in server. Every request under /api/ is answered by the row of the route
    /// table (routes.tsv) it matches; the store starts with the start data (StartData.json), both
    /// read from beside the program. The store is a service of the app (JsonStore). Any bearer
    /// token is accepted, since nothing here checks it. The address comes from --urls.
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
            var store = new JsonStore();
            store.Load(Path.Combine(AppContext.BaseDirectory, "StartData.json"));
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            var backend = new Backend(store, new RouteTable(Path.Combine(AppContext.BaseDirectory, "routes.tsv")));

            app.Map("/api/{**rest}", backend.Answer);
            // The sign-in stand-in signs in the start data's login user.
            B2CSignIn.Map(app, () => store.List<PelleZo.User>().First() is var user ? (user.Id, user.Username, user.IdClinic, user.IdCompany) : default);
            app.MapGet("/files/{id}/{**name}", (string id) => backend.Download(id));
            app.MapFallback((HttpRequest request) =>
                Results.Text($"The stand-in has no route for {request.Method} {request.Path}", statusCode: 404));

            return app;
        }
    }
}
