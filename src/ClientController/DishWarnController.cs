/*
 * Web API endpoints to add, cancel and list dish quantity warnings. Each one forwards its
 * arguments unchanged to IDishWarnService, resolved from ServiceFactory, and returns that
 * service's APIResult; every action accepts GET and POST.
 */
using System.Web.Http;
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.SocketInterface;
using JalviNo.SocketBase;

namespace JalviNo.Dinner.MobileShop.ClientService.ClientController
{
    /// <summary>
    /// 菜品超量提示
    /// </summary>
    public class DishWarnController : ApiController, ISocketDishWarn, ISocketServiceBase
    {
        private IDishWarnService dishWarnService = null;
        
        public DishWarnController()
        {
            // Resolved once per controller instance; the field is null if InitService did not
            // register the interface.
            dishWarnService = ServiceFactory.CreateService<IDishWarnService>();
        }

        [AcceptVerbs("GET", "POST")]
        public APIResult AddWarn(string uuid, string dishNo, string dishSpec, string beginDate, string endDate, int num_warn,int num_warn_inform,string operId)
        {
            // Dates are passed as strings and counts as ints, with no parsing or range checks
            // here.
            return dishWarnService.AddWarn(uuid,dishNo,dishSpec,beginDate, endDate, num_warn,num_warn_inform,operId);
        }

        [AcceptVerbs("GET", "POST")]
        public APIResult Cancel(string uuid, string dishNo, string dishSpec, string operId)
        {
            return dishWarnService.Cancel(uuid, dishNo, dishSpec, operId);
        }

        [AcceptVerbs("GET", "POST")]
        public APIResult Query(string uuid)
        {
            return dishWarnService.Query(uuid);
        }
    }
}
