/*
 * Shared base of the database tests. The static constructor registers the service assembly once,
 * and each test instance reloads the database from db/schema.sql and stubs/pos-data.sql. Row, Dish
 * and OrderOf build queries and order requests, while Confirm and Bill go through OrderController.
 * Parallel runs are turned off because every test reloads the same database.
 */
using JalviNo.Dinner.MobileShop.ClientService;
using JalviNo.Dinner.MobileShop.ClientService.ClientController;
using JalviNo.Dinner.MobileShop.ClientService.Services;
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using JalviNo.SocketClient.RequestMiddle;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClientService.Tests
{
    /// <summary>
    /// 每个测试前：注册业务服务（同 Program），重建数据库并载入示例餐厅
    /// </summary>
    public abstract class TestBase
    {
        protected readonly ConfigController config = new ConfigController();
        protected readonly TableController table = new TableController();
        protected readonly OrderController order = new OrderController();

        /// <summary>
        /// Runs once, before the first instance is created, so services are registered before any
        /// controller call in a test.
        /// </summary>
        static TestBase()
        {
            ClientContext.ServiceAssembly = ClientServiceHandler.GetExecuteAssembly();
            ServiceFactory.InitService();
        }

        protected TestBase()
        {
            // Walks up from the output folder until db/schema.sql is found; TrimEnd('/') makes
            // GetDirectoryName return the parent rather than the same folder when the path ends in
            // a slash.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "db/schema.sql"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            using (DbHelper db = new DbHelper())
            {
                // Schema and sample data run as one batch and are committed, so each test starts
                // from the same rows.
                db.Execute(File.ReadAllText(Path.Combine(dir, "db/schema.sql")) + File.ReadAllText(Path.Combine(dir, "stubs/pos-data.sql")));
                db.Commit();
            }
        }

        protected static Dictionary<string, object> Row(string sql, params object[] args)
        {
            // Each query opens its own DbHelper; the first argument is referred to as @p0, and a
            // query with no row gives null.
            using (DbHelper db = new DbHelper()) return db.Row(sql, args);
        }

        protected static ScanCodeOrderDetailModel Dish(string itemno, decimal num, decimal price, string behaviors = null, string hangUp = "N")
        {
            return new ScanCodeOrderDetailModel { itemno = itemno, item_spec = "", ordernum = num, saleprice = price, behaviors = behaviors, hangUp = hangUp };
        }

        protected static RequestBase<ScanCodeOrderMasterModel> OrderOf(string tableno, string uid, params ScanCodeOrderDetailModel[] details)
        {
            // Every order is sent from device pad1 by operator 0001 for 2 persons; an empty
            // tableno leaves siss_tno empty, as a pre-order needs.
            ScanCodeOrderMasterModel data = new ScanCodeOrderMasterModel { UID = uid, personnum = 2, operId = "0001", Details = details.ToList() };
            return new RequestBase<ScanCodeOrderMasterModel> { siss_uuid = "pad1", siss_tno = tableno, Data = data };
        }

        /// <summary>
        /// 经 OrderController.Confirm 下单：D001 x2、D004 x1，共 61
        /// </summary>
        protected APIResult Confirm(string tableno, string uid = "u1")
        {
            return order.Confirm(OrderOf(tableno, uid, Dish("D001", 2, 28), Dish("D004", 1, 5)));
        }

        /// <summary>
        /// 经 OrderController.GetOrder 取餐台账单汇总
        /// </summary>
        protected Dictionary<string, object> Bill(string tableno, bool isdiscount = false, string sxid = "")
        {
            // GetOrder's Data holds a second APIResult, and that one carries the bill dictionary.
            APIResult result = (APIResult)order.GetOrder("pad1", "", tableno, "0", sxid, "", isdiscount).Data;
            Assert.True(result.State, result.Msg);
            return (Dictionary<string, object>)result.Data;
        }
    }
}
