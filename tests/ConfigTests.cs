/*
 * Checks device registration, operator login and data download through ConfigController, against
 * the sample restaurant that TestBase reloads before each test. Rows turns a successful result
 * into its list of rows and fails the test otherwise. The download tests first ask which pages are
 * due for a version, then fetch each named page and expect rows back.
 */
using JalviNo.Dinner.MobileShop.ClientService.Util;
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using System.Collections.Generic;
using Xunit;

namespace ClientService.Tests
{
    public class ConfigTests : TestBase
    {
        /// <summary>
        /// Passing result.Msg as the assertion message makes a failed call show the service's own
        /// reason instead of a bare false.
        /// </summary>
        private static List<Dictionary<string, object>> Rows(APIResult result)
        {
            Assert.True(result.State, result.Msg);
            return (List<Dictionary<string, object>>)result.Data;
        }

        [Fact]
        public void RegistThenLogin()
        {
            APIResult regist = config.Regist("pad1", "Pad");
            Assert.True(regist.State);
            Assert.Equal(GlobalSettings.GetClientID(), regist.Code);
            Assert.Equal("Pad", Row("SELECT devicename FROM device WHERE deviceid='pad1'")["devicename"]);

            APIResult login = config.Login("pad1", "0001", "123");
            Dictionary<string, object> oper = (Dictionary<string, object>)login.Data;
            Assert.Equal("张经理", oper["opername"]);
            Assert.False(oper.ContainsKey("pwd"));
            APIResult bad = config.Login("pad1", "0001", "bad");
            Assert.False(bad.State);
            Assert.Equal("工号或密码错误", bad.Msg);
        }

        [Fact]
        public void DownloadListPagesAreServed()
        {
            APIResult current = config.CheckDownloadList("pad1", "1");
            Assert.Equal("1", current.Code);
            // Version "1" is answered with Code "1" and no pages, while "0" below lists all 11
            // pages.
            Assert.Empty((List<string>)current.Data);

            List<string> pages = (List<string>)config.CheckDownloadList("pad1", "0").Data;
            Assert.Equal(11, pages.Count);
            foreach (string page in pages)
            {
                Assert.NotEmpty(Rows(config.DownloadData("pad1", page)));
            }
        }

        [Fact]
        public void DownloadDataPages()
        {
            // The part after | picks a page: page 2 of the sample dishes is empty, and a
            // non-numeric part still starts at D001.
            Assert.Equal(5, Rows(config.DownloadData("pad1", "Dishinfos")).Count);
            Assert.Empty(Rows(config.DownloadData("pad1", "Dishinfos|2")));
            Assert.Equal("D001", Rows(config.DownloadData("pad1", "Dishinfos|x"))[0]["dishno"]);
            Assert.Equal(6, Rows(config.DownloadData("pad1", "Tables")).Count);
        }
    }
}
