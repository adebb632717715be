/*
 * Web API endpoints for discounts, voucher checks and clearing discounts, each a one-line
 * pass-through to IDisCountsService, which is resolved from ServiceFactory at construction. Every
 * action accepts both GET and POST. Because all parameters are simple types, Web API binds them
 * from the query string by default for either verb, and the service's APIResult is returned
 * unchanged.
 */
using System.Web.Http;
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.SocketInterface;
using JalviNo.SocketBase;

namespace JalviNo.Dinner.MobileShop.ClientService.ClientController
{
    public class DisCountsController : ApiController, IDisCounts, ISocketServiceBase
    {
        private IDisCountsService _disCountsService = null;

        /// <summary>
        /// The field is null if ServiceFactory.InitService has not registered IDisCountsService, so
        /// registration must come first.
        /// </summary>
        public DisCountsController()
        {
            _disCountsService = ServiceFactory.CreateService<IDisCountsService>();
        }

        [AcceptVerbs("GET", "POST")]
        public APIResult Project(string uuid, string billno, string tableno, string projectno, string as_reason, string operId, string memberno)
        {
            // Arguments are forwarded in the same order with no checks here, so all validation and
            // limits are handled by the service.
            return _disCountsService.Project(uuid, billno, tableno, projectno, as_reason, operId, memberno);
        }

        [AcceptVerbs("GET", "POST")]
        public APIResult Whole(string uuid, string billno, string tableno, decimal int_discount, string as_reason, string operId, string memberno)
        {
            return _disCountsService.Whole(uuid, billno, tableno, int_discount, as_reason, operId, memberno);
        }

        [AcceptVerbs("GET", "POST")]
        public APIResult CheckLimit(string uuid, decimal num_discount, string operId)
        {
            // num_discount and operId are passed through as-is, and the limit check itself is done
            // by the service.
            return _disCountsService.CheckLimit(uuid, num_discount, operId);
        }

        /// <summary>
        /// 检查代金券
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="costAmount"></param>
        /// <param name="ticketNo"></param>
        /// <returns></returns>
        [AcceptVerbs("GET", "POST")]
        public APIResult CheckVoucher(string uuid, decimal costAmount, string ticketNo)
        {
            return _disCountsService.CheckVoucher(uuid, costAmount, ticketNo);
        }

        /// <summary>
        /// 清除折扣
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="tableno"></param>
        /// <param name="kind">0 单菜 1 整单</param>
        /// <param name="operId"></param>
        /// <returns></returns>
        [AcceptVerbs("GET", "POST")]
        public APIResult ClearDisCounts(string uuid, string tableno, string kind, string operId)
        {
            // kind stays a string here, and only the service interprets its value.
            return _disCountsService.ClearDisCounts(uuid, tableno, kind, operId);
        }
    }
}
