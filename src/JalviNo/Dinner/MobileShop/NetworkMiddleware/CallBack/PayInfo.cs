/*
 * PayInfo gathers every field of an online payment in one object, and MemberPayRequest adds the
 * member number and amount for member payments. The parameter lists of
 * IOrderServices.CachePayOrder, PayCallback and MemberPay are drawn from these same properties, so
 * such an object can be unpacked into those calls field by field.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;

namespace JalviNo.Dinner.MobileShop.NetworkMiddleware.CallBack
{
    /// <summary>
    /// 线上支付信息
    /// </summary>
    public class PayInfo
    {
        public string tno { get; set; }
        public string sxid { get; set; }
        public string phoneno { get; set; }
        public bool afterpay { get; set; }
        public string payCode { get; set; }
        public decimal total_cost { get; set; }
        public decimal mlje { get; set; }
        public string pay_way { get; set; }
        public string ticketno { get; set; }
        public decimal ticketamt { get; set; }
        public decimal num_buyprice { get; set; }
        public string sk { get; set; }
        public string intducid { get; set; }
        public decimal intducamt { get; set; }
        public string intductype { get; set; }
        public decimal intducnum { get; set; }
        public string operId { get; set; }
        public decimal miandanAmount { get; set; }
        public string miandanReason { get; set; }
        public string voucherTicketNo { get; set; }
        public decimal voucherTicketAmount { get; set; }
        public string otherPayInfo { get; set; }
        /// <summary>
        /// Carries one priced line from the offline calculation, with its bill, table and pay
        /// numbers next to the dish and amounts.
        /// </summary>
        public ReturnOrderDetailInfo Data { get; set; }
    }

    /// <summary>
    /// 会员支付请求
    /// </summary>
    public class MemberPayRequest : PayInfo
    {
        /// <summary>
        /// Together with the inherited PayInfo properties, these two cover every parameter of
        /// IOrderServices.MemberPay.
        /// </summary>
        public decimal amount { get; set; }
        public string memberno { get; set; }
    }
}
