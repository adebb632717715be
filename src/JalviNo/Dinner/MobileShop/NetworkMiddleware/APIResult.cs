/*
 * APIResult is the common answer of every business call: State tells success, Msg carries the
 * failure text, Data the payload and Code a result code. BusinessService.Ok and Fail build the two
 * shapes. The delegate lets callers get ClientInfo on demand.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;

namespace JalviNo.Dinner.MobileShop.NetworkMiddleware
{
    /// <summary>
    /// 接口返回结果
    /// </summary>
    public class APIResult
    {
        public bool State { get; set; }
        public string Code { get; set; }
        public object Data { get; set; }
        public string Msg { get; set; }
    }

    /// <summary>
    /// 获取客户端信息（加密锁号、产品信息）
    /// </summary>
    public delegate ClientInfo GetClientIDHandler();
}
