using System.Linq;
using System.Threading.Tasks;
using Backend;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace IPatient.Tests
{
    /// <summary>
    /// App tests share static state (App.BackendUrl, Root, the container), so they run in this one
    /// collection, alone.
    /// </summary>
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection
    {
    }

    /// <summary>
    /// The replacement backend (stubs/Backend), started in this process on a free loopback port
    /// with fresh data from its data.json; App.BackendUrl points at it.
    /// </summary>
    public class BackendFixture : IAsyncLifetime
    {
        public WebApplication Server { get; private set; }
        public string Url { get; private set; }
        public Store Store => Server.Services.GetRequiredService<Store>();

        public async Task InitializeAsync()
        {
            Server = BackendApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await Server.StartAsync();
            Url = Server.Urls.First().TrimEnd('/') + "/";
            App.BackendUrl = Url;
        }

        public async Task DisposeAsync()
        {
            await Server.StopAsync();
            await Server.DisposeAsync();
        }

        /// <summary>
        /// The OTP the server last sent to a mobile, as the user would read it from the SMS.
        /// </summary>
        public int Otp(string mobile)
        {
            lock (Store)
            {
                return Store.Otps[mobile];
            }
        }
    }
}
