// Stand-in for SELRELIA's REST backend (ServiceUrl): an in-memory JSON store, not the real service.
// Start: dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5000
ApiServer.ServerApp.Build(args).Run();
