// Stand-in for the game's back-end server: starts the in-memory server (see ServerApp.cs).
// dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
namespace StubServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServerApp.Build(args).Run();
        }
    }
}
