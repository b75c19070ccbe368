// Stand-in for the lab's server: starts the replacement backend (BackendApp) until stopped.
// Start: dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080
namespace Backend
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            BackendApp.Create(args).Run();
        }
    }
}
