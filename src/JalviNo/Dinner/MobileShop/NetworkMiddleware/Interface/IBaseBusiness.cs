/*
 * Defines the business contracts the client service exposes. Every service interface extends the
 * empty IBaseBusiness, and every method returns an APIResult, so callers read State, Msg and Data
 * the same way whatever the operation. System and download calls take a device Request envelope.
 * The table, order, member, discount, warning and queue calls take plain arguments, most of them
 * with a uuid first. DinnerTableService implements IDinnerTableService on top of BusinessService.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware.CallBack;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;

namespace JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface
{
    /// <summary>
    /// 业务服务标记接口，ServiceFactory 按它注册服务
    /// </summary>
    public interface IBaseBusiness
    {
    }

    /// <summary>
    /// 系统操作（设备注册、登录、下载清单）
    /// </summary>
    public interface ISystemOperServices : IBaseBusiness
    {
        /// <summary>
        /// All three take the same envelope: Request carries the device id, name, version and a
        /// page index, and DefaultRequest wraps one Content string whose layout the implementation
        /// decides.
        /// </summary>
        APIResult Regist(Request<DefaultRequest> data);
        APIResult Login(Request<DefaultRequest> data);
        APIResult CheckDownloadList(Request<DefaultRequest> data);
    }

    /// <summary>
    /// 基础资料下载
    /// </summary>
    public interface IDownloadBaseData : IBaseBusiness
    {
        /// <summary>
        /// Every download call has the same signature, taking Request&lt;DefaultRequest&gt; and
        /// returning APIResult, so a caller can drive them all the same way and read each list from
        /// Data.
        /// </summary>
        APIResult GetTables(Request<DefaultRequest> data);
        APIResult GetDishs(Request<DefaultRequest> data);
        APIResult GetSuits(Request<DefaultRequest> data);
        APIResult GetPayConfig(Request<DefaultRequest> data);
        APIResult GetTeaFee(Request<DefaultRequest> data);
        APIResult GetPublicBehaviors(Request<DefaultRequest> data);
        APIResult GetTableType(Request<DefaultRequest> data);
        APIResult GetShiBie(Request<DefaultRequest> data);
        APIResult GetMaterialSeries(Request<DefaultRequest> data);
        APIResult GetPaihaoTypes(Request<DefaultRequest> data);
        APIResult GetPermission(Request<DefaultRequest> data);
    }

    /// <summary>
    /// 餐台服务
    /// </summary>
    public interface IDinnerTableService : IBaseBusiness
    {
        /// <summary>
        /// DinnerTableService implements these. OpenTable needs a free table and creates or takes
        /// over an open bill for it. The other calls first resolve tableNo to that table's open
        /// bill and fail with a message when the table is not open.
        /// </summary>
        APIResult OpenTable(string uuid, string billno, string tableNo, int personNum, string remark, string operId, bool isPreOrder);
        APIResult ModifyOpenedTable(string uuid, string tableNo, int personNum, string waiter, string operId, string seatNo, string memberNo, string remark);
        APIResult ChangeTable(string uuid, string tableNo, string targetTableNo, string operId);
        APIResult MergeTable(string uuid, string mainTableNo, string subTableNo, string operId);
        APIResult UrgeDishes(string uuid, string tableNo, string operId);
        APIResult CallAllDishes(string uuid, string tableNo);
        /// <summary>
        /// dishInitId is the line id within the bill and is parsed with int.Parse in
        /// DinnerTableService, so a non-numeric value throws inside the transaction and comes back
        /// as a failed result.
        /// </summary>
        APIResult CallDish(string uuid, string tableNo, string dishInitId, string dishNo, string operId);
        APIResult CancelOpenedTable(string uuid, string tableNo, string billno, string operId);
        /// <summary>
        /// Both return the bill's lines with a computed amount per line; the ready variant keeps
        /// only lines still hung up with hangup 'Y'.
        /// </summary>
        APIResult GetTableDishs(string uuid, string tableNo, bool isAfter);
        APIResult GetTableReadyDishs(string uuid, string tableNo, bool isAfter);
    }

    /// <summary>
    /// 点菜、账单与支付服务
    /// </summary>
    public interface IOrderServices : IBaseBusiness
    {
        /// <summary>
        /// Several order calls name the bill both by billno and by tableno, and payment calls pass
        /// the priced line as ReturnOrderDetailInfo.
        /// </summary>
        APIResult GetMemberInfo(string sxid, string phoneno, string cardno, string operId);
        APIResult GetBillNo(string tableno, string kind);
        APIResult GetOrderIntId(string billno, string tableno);
        APIResult RequestOfflineDataV2(string uuid, string dishData, string memoData, string memberInfo, string extend, string operId);
        APIResult GetPayNo(string kind);
        APIResult Confirm(string uuid, string dishData, string memoData, int personnum, string empno, string orderUid, string operId);
        APIResult GetOrder(string uuid, string billno, string tableno, string kind, string memberInfo, bool isdiscount);
        APIResult GetSaleInformation(string billno, string tableno, string cardno);
        APIResult ReturnDish(string uuid, string operId, string tableNo, string dishIntId, string dishNo, int orderQty, int returnQty, string reason);
        APIResult PresentDish(string uuid, string tableNo, string dishIntId, string dishNo, string presentFlag, string memo, string operId);
        APIResult DishMakeOut(string uuid, string tableNo, string dishNo, string dishIntId, string operId);
        APIResult ChangeDish(string uuid, string originalTableNo, string newTableNo, string dishIntId, string dishNo, string num, string operId);
        /// <summary>
        /// Every parameter here matches a MemberPayRequest property of the same name, apart from
        /// the casing of operId.
        /// </summary>
        APIResult MemberPay(string sxid, string phoneno, bool afterpay, decimal amount, string ticketno, decimal ticketamt, decimal num_buyprice, string sk, string intducid, decimal intducamt, string intductype, decimal intducnum, string memberno, string operId, decimal miandanAmount, string voucherTicketNo, decimal voucherTicketAmount, ReturnOrderDetailInfo data, string miandanReason);
        /// <summary>
        /// Takes a subset of the PayInfo fields: no pay code, totals, pay way, free-of-charge or
        /// voucher values.
        /// </summary>
        APIResult CachePayOrder(string sxid, string phoneno, bool afterpay, string ticketno, decimal ticketamt, decimal num_buyprice, string sk, string intducid, decimal intducamt, string intductype, decimal intducnum, string operId, ReturnOrderDetailInfo data);
        /// <summary>
        /// Takes the PayInfo fields that describe a finished online payment, including payCode,
        /// total_cost, mlje, pay_way and otherPayInfo, plus the free-of-charge and voucher values.
        /// </summary>
        APIResult PayCallback(string sxid, string phoneno, string payCode, decimal total_cost, decimal mlje, string pay_way, bool afterpay, string operId, decimal miandanAmount, string voucherTicketNo, decimal voucherTicketAmount, string otherPayInfo, ReturnOrderDetailInfo data, string miandanReason);
        APIResult PreCheckOutPrint(string billno, string tableno, string operId);
    }

    /// <summary>
    /// 会员服务
    /// </summary>
    public interface IMemberServices : IBaseBusiness
    {
        APIResult GetMember(string uuid, string value, string field);
    }

    /// <summary>
    /// 折扣与代金券服务
    /// </summary>
    public interface IDisCountsService : IBaseBusiness
    {
        /// <summary>
        /// Project and Whole both name the bill by billno and tableno and pass a reason, operId and
        /// memberno. Project identifies its discount by a number, while Whole passes int_discount
        /// as a decimal.
        /// </summary>
        APIResult Project(string uuid, string billno, string tableno, string projectno, string as_reason, string operId, string memberno);
        APIResult Whole(string uuid, string billno, string tableno, decimal int_discount, string as_reason, string operId, string memberno);
        APIResult CheckLimit(string uuid, decimal num_discount, string operId);
        APIResult CheckVoucher(string uuid, decimal costAmount, string ticketNo);
        APIResult ClearDisCounts(string uuid, string tableno, string kind, string operId);
    }

    /// <summary>
    /// 菜品超量提示服务
    /// </summary>
    public interface IDishWarnService : IBaseBusiness
    {
        /// <summary>
        /// beginDate and endDate are passed as plain strings, so their format is set between caller
        /// and implementation; the two counts are integers.
        /// </summary>
        APIResult AddWarn(string uuid, string dishNo, string dishSpec, string beginDate, string endDate, int num_warn, int num_warn_inform, string operId);
        APIResult Cancel(string uuid, string dishNo, string dishSpec, string operId);
        APIResult Query(string uuid);
    }

    /// <summary>
    /// 排队叫号服务
    /// </summary>
    public interface IQueuingNumServices : IBaseBusiness
    {
        /// <summary>
        /// presonNum is a string here but an int in OpernTableToQueuing. CallQueuing,
        /// OpernTableToQueuing and PassQueuing take cellNo, while PrintNo takes a queue number
        /// instead.
        /// </summary>
        APIResult TakeQueuing(string uuid, string phone, string memberNo, string presonNum);
        APIResult QuerQueuingList(string uuid, string tableType);
        APIResult CallQueuing(string uuid, string tableType, string cellNo);
        APIResult OpernTableToQueuing(string uuid, string cellNo, string tableNo, int presonNum, string operId);
        APIResult PassQueuing(string uuid, string cellNo);
        APIResult PrintNo(string quequeno);
    }
}
