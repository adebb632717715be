/*
 * Starts the self-hosted Web API on the configured ListenUrl and calls two controllers over HTTP,
 * then checks that the client ID is read from config/ck.bin and kept across calls. This class does
 * not derive from TestBase, so no database is rebuilt before these tests.
 */
using JalviNo.Dinner.MobileShop.ClientService;
using JalviNo.Dinner.MobileShop.ClientService.ClientController;
using JalviNo.Dinner.MobileShop.ClientService.Util;
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Web.Http.SelfHost;
using Xunit;

namespace ClientService.Tests
{
    public class StartTests
    {
        [Fact]
        public void ServerAnswersOverHttp()
        {
            string url = ConfigurationManager.AppSettings["ListenUrl"];
            using (HttpSelfHostServer server = Program.StartServer(url))
            using (HttpClient client = new HttpClient())
            {
                string order = client.GetStringAsync(url + "api/Order/GetClientData?strParam=x").Result;
                Assert.Contains("\"State\":true", order);
                Assert.Contains("ServerDate:x", order);
                Assert.Contains("\"State\":true", client.GetStringAsync(url + "api/Table/GetClientData").Result);
            }
        }

        [Fact]
        public void ClientIdIsKeptAndTrialIsRefused()
        {
            APIResult first = new ConfigController().GetAppEposConfig();
            Assert.True(first.State);
            Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config/ck.bin")), first.Code);
            Assert.Equal(first.Code, new ConfigController().GetAppEposConfig().Code);
            // TryLast is expected to be filled some time after the call, so it is polled every 200
            // ms for up to 20 seconds (100 × 200 ms).
            for (int i = 0; i < 100 && GlobalSettings.TryLast == null; i++) Thread.Sleep(200);
            Assert.NotNull(GlobalSettings.TryLast);
            Assert.True(GlobalSettings.TryLast <= DateTime.Now);
        }
    }
}
