/*
 * Web API GET endpoints for queue numbers: listing the queue, taking, calling, passing and
 * printing a number, and opening a table for a queued number. Each forwards its query parameters
 * to IQueuingNumServices from ServiceFactory and returns its APIResult as is.
 */
using System.Web.Http;
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.SocketInterface;
using JalviNo.SocketBase;

namespace JalviNo.Dinner.MobileShop.ClientService.ClientController
{
    public class QueuingNumController : ApiController, IQueuingNum, ISocketServiceBase
    {
        private IQueuingNumServices reservationServices = null;
        public QueuingNumController()
        {
            // The field is null if ServiceFactory.InitService has not registered
            // IQueuingNumServices.
            reservationServices = ServiceFactory.CreateService<IQueuingNumServices>();
        }


        [HttpGet]
        public APIResult QuerQueuingList(string uuid,string tableType)
        {
            return reservationServices.QuerQueuingList(uuid, tableType);
        }

        [HttpGet]
        public APIResult TakeQueuing(string uuid, string phone, string memberNo,string presonNum)
        {
            // presonNum arrives as a string here but as an int in OpernTableToQueuing, and this
            // class parses neither.
            return reservationServices.TakeQueuing(uuid, phone, memberNo, presonNum);
        }

        [HttpGet]
        public APIResult CallQueuing(string uuid, string tableType, string cellNo)
        {
            return reservationServices.CallQueuing(uuid, tableType, cellNo);
        }

        [HttpGet]
        public APIResult OpernTableToQueuing(string uuid, string cellNo, string tableNo, int presonNum, string operId)
        {
            return reservationServices.OpernTableToQueuing(uuid, cellNo, tableNo, presonNum, operId);
        }

        [HttpGet]
        public APIResult PassQueuing(string uuid,string cellNo)
        {
            return reservationServices.PassQueuing(uuid,cellNo);
        }

        [HttpGet]
        public APIResult PrintNo(string quequeno)
        {
            // Unlike the other actions, it takes no uuid, only the queue number.
            return reservationServices.PrintNo( quequeno);
        }

    }
}
