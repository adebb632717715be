/*
 * Registers devices, logs operators in, and tells a client which base-data pages to download.
 * CheckDownloadList compares the client's version with data_version. When they differ, it lists
 * every page of every DownloadBaseData source.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace JalviNo.Dinner.MobileShop.ClientService.Services
{
    /// <summary>
    /// 系统操作：设备注册、操作员登录、基础资料下载清单
    /// </summary>
    public class SystemOperServices : BusinessService, ISystemOperServices
    {
        public APIResult Regist(Request<DefaultRequest> data)
        {
            if (string.IsNullOrEmpty(data.DeviceId)) return Fail("设备号不能为空");
            return Run("设备注册", db =>
            {
                // Upserts by deviceid, so registering again renames the device and refreshes
                // registdate.
                db.Execute("INSERT INTO device VALUES (@p0, @p1, now()) ON CONFLICT (deviceid) DO UPDATE SET devicename=@p1, registdate=now()",
                    data.DeviceId, data.DeviceName);
                return Ok();
            });
        }

        public APIResult Login(Request<DefaultRequest> data)
        {
            return Run("登录", db =>
            {
                // Data.Content must be JSON with id and pwd properties. The returned row includes
                // discount_limit, the same column CheckLimit tests.
                JObject login = JObject.Parse(data.Data.Content);
                Dictionary<string, object> oper = db.Row("SELECT operid, opername, discount_limit FROM operator WHERE operid=@p0 AND pwd=@p1",
                    (string)login["id"], (string)login["pwd"]);
                return oper == null ? Fail("工号或密码错误") : Ok(oper);
            });
        }

        public APIResult CheckDownloadList(Request<DefaultRequest> data)
        {
            return Run("获取下载清单", db =>
            {
                string version = (string)db.Scalar("SELECT version FROM data_version");
                List<string> list = new List<string>();
                // A matching version returns an empty list. Code always carries the server's
                // version.
                if (data.Version != version)
                {
                    foreach (KeyValuePair<string, string> type in DownloadBaseData.Sources)
                    {
                        // Wraps the Sources fragment, ORDER BY included, in a subquery only to
                        // count its rows.
                        long count = (long)db.Scalar("SELECT count(*) FROM (SELECT 1 FROM " + type.Value + ") s");
                        // Page 1 is always listed, even for an empty table. With 450 rows and a
                        // PageSize of 200, the entries are Tables|1, Tables|2 and Tables|3,
                        // because page 4 would start at row 600.
                        for (int page = 1; page == 1 || (page - 1) * DownloadBaseData.PageSize < count; page++)
                        {
                            list.Add(type.Key + "|" + page);
                        }
                    }
                }
                return new APIResult { State = true, Code = version, Data = list };
            });
        }
    }
}
