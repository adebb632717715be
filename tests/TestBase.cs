using JalviNo.Dinner.MobileShop.ClientService;
using JalviNo.Dinner.MobileShop.ClientService.Services;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClientService.Tests
{
    /// <summary>
    /// 每个测试前：注册业务服务（同 Program），重建数据库并载入示例餐厅
    /// </summary>
    public abstract class TestBase
    {
        protected TestBase()
        {
            ClientContext.ServiceAssembly = ClientServiceHandler.GetExecuteAssembly();
            ServiceFactory.InitService();
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "db/schema.sql"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            using (DbHelper db = new DbHelper())
            {
                db.Execute(File.ReadAllText(Path.Combine(dir, "db/schema.sql")) + File.ReadAllText(Path.Combine(dir, "stubs/pos-data.sql")));
                db.Commit();
            }
        }

        protected static Dictionary<string, object> Row(string sql, params object[] args)
        {
            using (DbHelper db = new DbHelper()) return db.Row(sql, args);
        }
    }
}
