extern alias CampClubApi;
extern alias DirectionsApi;
using Microsoft.AspNetCore.Builder;
using System;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelbeNor.Tests
{
    /// <summary>
    /// One test: a fresh club server (from its seed), a fresh device (local files in a new folder, network on,
    /// no location) and the app started by the Host, driven with the Host's commands.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        static WebApplication s_directions;

        readonly WebApplication _club;
        readonly string _home;

        protected readonly Host.Phone Phone = new Host.Phone();

        protected PhoneTest()
        {
            // HOME and XDG_DATA_HOME are process-wide, so every test rewrites them for all code in
            // the process; this is why the assembly turns off parallel tests.
            _home = Directory.CreateTempSubdirectory("melbenor-").FullName;
            Environment.SetEnvironmentVariable("HOME", _home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_home, ".local", "share"));
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            Geolocation.Current = null;

            // Port 0 lets the system pick a free port. The real address is known only after
            // StartAsync, so the URL is published after the start.
            _club = CampClubApi::CampClubApi.CampClubServer.Create("http://127.0.0.1:0");
            _club.StartAsync().Wait();
            Environment.SetEnvironmentVariable("CAMPCLUB_API_URL", _club.Urls.First() + "/api/mobile/");

            // The directions server is started once and shared by every test; only the club server
            // is rebuilt from its seed each time.
            if (s_directions == null)
            {
                s_directions = DirectionsApi::DirectionsApi.DirectionsServer.Create("http://127.0.0.1:0");
                s_directions.StartAsync().Wait();
            }
            Environment.SetEnvironmentVariable("DIRECTIONS_API_URL", s_directions.Urls.First() + "/maps/api/directions/json");
        }

        /// <summary>Starts the app; the first screen.</summary>
        protected string Start(bool tablet = false) => Phone.Start(tablet);

        /// <summary>Runs each command in turn; the screen after the last.</summary>
        protected string Do(params string[] commands)
        {
            string screen = null;
            foreach (var command in commands)
            {
                screen = Phone.Do(command);
            }
            return screen;
        }

        /// <summary>The page the flyout's detail shows.</summary>
        protected Page CurrentPage => ((NavigationPage)((FlyoutPage)Phone.App.MainPage).Detail).CurrentPage;

        /// <summary>Logs in from the flyout's My Account; the screen after the login.</summary>
        protected string LogIn(string email = "dan.reyes@example.com", string password = "Campfire1!") =>
            Do("menu My Account", "type txtEmail " + email, "type txtPassword " + password, "tap Login");

        public void Dispose()
        {
            // The shared directions server is left running here.
            _club.StopAsync().Wait();
            Directory.Delete(_home, true);
        }
    }
}
