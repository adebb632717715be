/*
 * Web API endpoints for dine-in tables: opening, modifying, changing, merging and cancelling
 * tables, urging and calling dishes, and listing a table's dishes. Each forwards to
 * IDinnerTableService from ServiceFactory. OpenTable and ModifyTable fill extra service arguments
 * with fixed values, and GetClientData reports success without calling the service.
 */
using System.Web.Http;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.SocketInterface;
using JalviNo.Dinner.MobileShop.ClientService;
using JalviNo.SocketBase;

namespace JalviNo.Dinner.MobileShop.NetworkMiddleware.Model
{
    public class TableController : ApiController, ISocketTable, ISocketServiceBase
    {
        private IDinnerTableService dinnerTableService = null;
        public TableController()
        {
            // dinnerTableService is null if InitService has not registered IDinnerTableService.
            dinnerTableService = ServiceFactory.CreateService<IDinnerTableService>();
        }

        public APIResult GetClientData(string strParam)
        {
            // Returns State true whatever strParam holds. This method has no verb attribute, so
            // Web API's name convention makes it a GET action because of its Get prefix.
            return new APIResult() { State = true };
        }

        [HttpGet]
        public APIResult OpenTable(string uuid, string billno, string tableNo, int personNum, string remark, string operId)
        {
            // The trailing false is a fixed flag, sent for every table opened through this
            // endpoint.
            return dinnerTableService.OpenTable(uuid, billno, tableNo, personNum, remark, operId, false);
        }

        [HttpGet]
        public APIResult ModifyTable(string uuid, string tableNo, int personNum, string remark, string operId)
        {
            // Three service arguments are always sent as empty strings, and remark moves to the
            // last position of the service call.
            return dinnerTableService.ModifyOpenedTable(uuid, tableNo, personNum, "", operId, "", "", remark);
        }

        [HttpGet]
        public APIResult ChangeTable(string uuid, string tableNo, string targetTableNo, string operId)
        {
            return dinnerTableService.ChangeTable(uuid, tableNo, targetTableNo, operId);
        }

        [HttpGet]
        public APIResult MergeTable(string uuid, string mainTableNo, string subTableNo, string operId)
        {
            return dinnerTableService.MergeTable(uuid, mainTableNo, subTableNo, operId);
        }

        [HttpGet]
        public APIResult UrgeDishes(string uuid, string tableNo, string operId)
        {
            return dinnerTableService.UrgeDishes(uuid, tableNo, operId);
        }

        [HttpGet]
        public APIResult CallAllDishes(string uuid, string tableNo)
        {
            return dinnerTableService.CallAllDishes(uuid, tableNo);
        }

        [HttpGet]
        public APIResult CancelTable(string uuid, string tableNo, string billno, string operId)
        {
            // tableNo comes before billno here, in the order CancelOpenedTable takes them.
            return dinnerTableService.CancelOpenedTable(uuid, tableNo, billno, operId);
        }

        [HttpGet]
        public APIResult GetTableDishs(string uuid, string tableNo, bool isAfter)
        {
            return dinnerTableService.GetTableDishs(uuid, tableNo, isAfter);
        }

        [HttpGet]
        public APIResult CallDish(string uuid, string tableNo, string dishInitId, string dishNo, string operId)
        {
            return dinnerTableService.CallDish(uuid, tableNo, dishInitId, dishNo, operId);
        }

        /// <summary>
        /// This method has no verb attribute either, so like GetClientData it becomes a GET action
        /// through its Get name prefix.
        /// </summary>
        public APIResult GetTableReadyDishs(string uuid, string tableNo, bool isAfter)
        {
            return dinnerTableService.GetTableReadyDishs(uuid, tableNo, isAfter);
        }
    }
}
