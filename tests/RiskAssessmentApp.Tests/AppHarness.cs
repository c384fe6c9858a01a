// The phone as the tests use it: the RiskApi stand-in on a loopback port, the app's data in a
// temporary folder, and the app started from its launcher activity on the Android stand-in.
using System;
using System.IO;
using System.Linq;
using AndroidHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using RiskApi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RiskAssessmentApp.Tests
{
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppHarness> { }

    public class AppHarness
    {
        readonly WebApplication service;
        readonly string dataFolder;

        public RiskApiState Service => service.Services.GetRequiredService<RiskApiState>();

        public AppHarness()
        {
            var home = Directory.CreateTempSubdirectory("riskapp").FullName;
            dataFolder = Path.Combine(home, "data");
            Directory.CreateDirectory(dataFolder);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
            Environment.SetEnvironmentVariable("Logging__LogLevel__Default", "Warning");
            service = RiskApiServer.Create("http://127.0.0.1:0");
            service.StartAsync().Wait();
            Environment.SetEnvironmentVariable("RISKAPI_URL", service.Urls.First() + "/riskapi/");
        }

        /// <summary>A phone whose app holds no data, online, with the service's data as shipped (settings changed as asked).</summary>
        public Screen Start(Action<AppSettings> settings = null)
        {
            var shipped = RiskApiState.Load(Path.Combine(AppContext.BaseDirectory, "riskapi-data.json"));
            Service.Users = shipped.Users;
            Service.Settings = shipped.Settings;
            Service.Templates = shipped.Templates;
            Service.Submissions.Clear();
            Service.Images.Clear();
            settings?.Invoke(Service.Settings);
            Environment.SetEnvironmentVariable("RISKAPP_NETWORK_ACCESS", "Internet");
            Environment.SetEnvironmentVariable("RISKAPP_MEDIA_FILE", null);
            App.Database.DropDataBase().Wait();
            File.Delete(Path.Combine(dataFolder, "PropertyStore.forms"));
            return Screen.Start();
        }

        /// <summary>Starts the app and signs jsmith in with a new PIN: the dashboard shows.</summary>
        public Screen SignIn(Action<AppSettings> settings = null) => SignIn(Start(settings));

        /// <summary>Signs jsmith in on a started app with a new PIN.</summary>
        public static Screen SignIn(Screen screen)
        {
            screen.Type("Username", "jsmith", pressReturn: true);
            screen.Type("txtPassword", "Passw0rd!");
            screen.Tap("NEXT");
            screen.Type("Answer", "Riverside");
            screen.Tap("Next");
            EnterPin(screen, "1234");
            Assert.DoesNotContain("(app error", screen.Text());
            return screen;
        }

        /// <summary>From the dashboard through step 1 of a new assessment, every required field but the title filled as asked.</summary>
        public static void FillDetails(Screen screen, string title = "Forklift loading")
        {
            screen.Tap("Create a new Risk Assessment");
            screen.Tap("Create a Risk Assessment");
            screen.Tap("Calender.png");
            screen.SetDate(null, new DateTime(2026, 5, 4));
            screen.Type("location", "Depot");
            screen.Type("assessmentTitle", title);
            screen.Type("assessmentDescription", "Loading bay");
            screen.Tap("Next");
        }

        public static void EnterPin(Screen screen, string pin)
        {
            for (int i = 0; i < pin.Length; i++)
                screen.Type("Pin" + (i + 1), pin[i].ToString());
            screen.Tap("LOG IN");
        }
    }
}
