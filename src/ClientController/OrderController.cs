/*
 * Exposes Web API actions that carry orders between the online mobile shop and an offline store
 * system, mostly by passing their arguments to an IOrderServices instance and returning its
 * APIResult. RequestOfflineData, Confirm and ConfirmPreOrdering share one pipeline. Each looks up
 * the member, obtains a bill number (or takes the reservation id), and asks for a starting dish
 * id. It then converts the online order with OnlineModelConvertOffline into lists of dish rows and
 * memo rows, serializes both lists to JSON and sends them on. The payment actions first tidy the
 * table number and pay number on the attached order data, then hand the request to the service.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QRCoder;
using JalviNo.Dinner.MobileShop.ClientMiddleware.Common;
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.CallBack;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.SocketInterface;
using JalviNo.SocketBase;
using JalviNo.SocketClient.RequestMiddle;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalviNo.Dinner.MobileShop.ClientService.ClientController
{
    /// <summary>
    /// Derives from the Web API ApiController and also implements the two socket interfaces. Every
    /// public action answers with an APIResult, whose State flag marks success and whose Msg
    /// carries the failure text.
    /// </summary>
    public class OrderController : System.Web.Http.ApiController,ISocketOrder, ISocketServiceBase
    {
        /// <summary>
        /// Backend for order operations, used by every action except GetClientData.
        /// </summary>
        IOrderServices orderService = null;
        /// <summary>
        /// Used only by GetOrder, to resolve the member before querying the order.
        /// </summary>
        IMemberServices memberServices = null;
        public OrderController()
        {
            // Both services come from ServiceFactory in the constructor. Web API builds a
            // controller per request, so each request works with references obtained for that
            // instance.
            orderService = ServiceFactory.CreateService<IOrderServices>();
            memberServices = ServiceFactory.CreateService<IMemberServices>();
        }
        /// <summary>
        /// 测试接口使用
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        public APIResult GetClientData(string strParam)
        {
            // Echoes the parameter together with the server's current local time, so a caller can
            // check the round trip; no service is touched.
            return new APIResult { State = true, Data = "ServerDate:" + strParam + " and ClientDate:" + DateTime.Now.ToString() };
        }
        /// <summary>
        /// 查询线下订单数据
        /// </summary>
        /// <param name="siss_uuid"></param>
        /// <param name="billno"></param>
        /// <param name="sxid"></param>
        /// <param name="phoneno"></param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public APIResult GetOrder(string siss_uuid, string billno, string siss_tno, string kind, string sxid, string phoneno, bool isdiscount)
        {
            // The outer try turns any exception from the order query into the failure result at
            // the end, rather than letting it reach the caller.
            try
            {
                string message = "";
                APIResult memberData = new APIResult();
                MemberInfo mi = null;
                // The member lookup is best effort. A missing sxid, a failed lookup, empty data or
                // a deserialization error all leave mi null, and the order query still runs.
                try
                {
                    if (!string.IsNullOrEmpty(sxid))
                    {
                        // Looks the member up by sxid under the key name MemberNo. The returned
                        // data is read as a JSON array of members, and only the first entry is
                        // kept.
                        memberData = memberServices.GetMember(siss_uuid, sxid, "MemberNo");
                        if (memberData.State)
                        {
                            if (memberData.Data != null)
                            {
                                List<MemberInfo> MemberList = JsonConvert.DeserializeObject<List<MemberInfo>>(memberData.Data.ToStr());
                                if (MemberList.Count > 0)
                                {
                                    mi = MemberList.FirstOrDefault();
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                // With no member found, the order query receives an empty member string.
                string memberNo = mi == null ? "" : mi.ToStr();
                APIResult data = orderService.GetOrder(siss_uuid, billno, siss_tno, kind, memberNo, isdiscount);

                // The service result is nested whole inside Data, under an outer State of true.
                // The inner result's own State therefore travels inside Data.
                return new APIResult { State = true, Data = data, Msg = message };
            }
            catch (Exception)
            {
            }
            // Reached only when an exception was caught above.
            return new APIResult { State = false, Msg = "获取线下订单失败！" };
        }

        /// <summary>
        /// 请求线下数据
        /// </summary>
        /// <param name="order"></param>
        /// <param name="tableno"></param>
        /// <param name="sxid"></param>
        /// <param name="phoneno"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("GET","POST")]
        public APIResult RequestOfflineData(RequestBase<ScanCodeOrderMasterModel> param)
        {
            
            // Logs the incoming order data before any lookups, so the raw request is recorded even
            // when a later step fails.
            ClientLogger.Info(string.Format("DeviceRequestOfflineData Start{0}",param.Data.ToStr()));
            var order= param.Data;
            var sxid = param.sxid;
            var phoneno = param.phoneno;
            var tableno = param.siss_tno;
            string opId = "";
            APIResult memberData = null;
            // Member information is fetched only when a phone number is given, and opId is sent
            // empty.
            if (!string.IsNullOrEmpty(phoneno))
            {
                memberData = orderService.GetMemberInfo(sxid, phoneno, "", opId);
            }

            // Without member data the string is empty. JsonConvert returns null for empty input,
            // so the fallback below supplies a blank MemberInfo and the temporary-member check
            // later sees no flag.
            string vch_dcz = memberData != null && memberData.Data != null ? memberData.Data.ToString() : "";
            var memberInfo = JsonConvert.DeserializeObject<MemberInfo>(vch_dcz);
            if (memberInfo == null)
            {
                memberInfo = new MemberInfo();
            }
            //到线下去获取可用的开单号与菜品编号
            APIResult apiRequestBillNo = orderService.GetBillNo(tableno, "0");
            // A null or failed bill-number response stops the request before any dish rows are
            // built.
            if (apiRequestBillNo == null || !apiRequestBillNo.State)
            {
                return new APIResult { State = false, Msg = "获取线下开单号失败" };
            }

            // This bill number keys every dish and memo row, and it also serves as the fallback
            // pay number further down.
            string billno = apiRequestBillNo.Data.ToString();
            //到线下获取菜品编号开始址
            List<cybr_u_tmp_orderdish> dishList = new List< cybr_u_tmp_orderdish >();
            List<cybr_u_orderdish_memo> memoList = new List<cybr_u_orderdish_memo>();

            // The id returned here becomes the id of the first converted dish; the conversion then
            // counts up from it.
            APIResult intIdResult = orderService.GetOrderIntId(billno, tableno);
            if (intIdResult == null || !intIdResult.State)
            {
                return new APIResult { State = false, Msg = "获取线下菜品IntId失败" };
            }
            //线上转线下相关类
            int int_id = Convert.ToInt32(intIdResult.Data.ToString());
            // Fills dishList and memoList in place; both lists are empty before this call.
            OnlineModelConvertOffline(order, tableno, billno, int_id, dishList, memoList);


            // The offline side receives the rows as two JSON array strings, not as objects.
            string basicDishData = JsonConvert.SerializeObject(dishList);
            string basicMemoData = JsonConvert.SerializeObject(memoList);
            //将需要送的会员信息转换成JSON字符串

            string member_info = memberData!=null&&memberData.Data!=null? memberData.Data.ToStr():"";
            // A temporary member, flagged "1", is sent with an empty member string, so the offline
            // side gets no member details for that customer.
            if (memberInfo.IsTempMember=="1"){//临时会员
                member_info = "";
            }

            // operId is taken from the order body (param.Data), not from the request wrapper.
            APIResult result = orderService.RequestOfflineDataV2(param.siss_uuid, basicDishData, basicMemoData, member_info, "", param.Data.operId);
            if (result == null)
            {
                return new APIResult { State = false, Msg = "请求线下数据失败" };
            }
            // A failed call passes the service's own message through unchanged.
            if (!result.State)
            {
                return new APIResult { State = false, Msg = result.Msg };
            }
             
            if(result.Data!=null)
            {
                // The result data is read as a JSON array of order detail rows. Only the first
                // row's payno is checked and filled in.
                List<ReturnOrderDetailInfo> orderDatas = JsonConvert.DeserializeObject<List<ReturnOrderDetailInfo>>(result.Data.ToStr());
                if (orderDatas.Count > 0)
                {
                    // Without a pay number on the first row, one is requested. A null response
                    // aborts the request, and a response with no data falls back to the bill
                    // number.
                    if (string.IsNullOrEmpty(orderDatas.First().payno))
                    {
                        MobileCofingContext.Current.WriteLog("获取线下PayNo");
                        APIResult payNoResult = orderService.GetPayNo("0");
                        if (payNoResult == null)
                        {
                            MobileCofingContext.Current.WriteLog("获取线下支付号失败！");
                            
                            return new APIResult { State = false, Msg = "获取线下支付号失败" };
                        }
                        if (payNoResult.Data != null)
                        {
                            orderDatas.First().payno = payNoResult.Data.ToStr();
                        }
                        else
                        {
                            orderDatas.First().payno = billno;
                        }
                        
                        MobileCofingContext.Current.WriteLog("PayNo:"+orderDatas.First().payno);
                    }

                    // 处理可用券金额 兼容
                    MobileCofingContext.Current.WriteLog("处理可用券金额兼容");
                    // Rows lacking ticket_amt get the string form of num_amt. Every returned row
                    // therefore carries a ticket amount once this has run.
                    orderDatas.ForEach(de => { if (de.ticket_amt == null) { de.ticket_amt = de.num_amt.ToString(); } });
                    MobileCofingContext.Current.WriteLog("处理可用券金额兼容结束");
                }
                

                // An empty array still returns success, with an empty list as data.
                return new APIResult { State = true, Data = orderDatas };
            }
            // Reached when the service succeeded but returned no data.
            return new APIResult { State = false, Msg = "请求线下数据失败" };

        }


        /// <summary>
        /// 线上订单数据转线下订单数据
        /// </summary>
        /// <param name="order"></param>
        /// <param name="tableno"></param>
        /// <param name="billno"></param>
        /// <param name="int_id"></param>
        /// <param name="list"></param>
        /// <param name="memos"></param>
        private static void OnlineModelConvertOffline(ScanCodeOrderMasterModel order, string tableno, string billno
            , int int_id, List<cybr_u_tmp_orderdish> list, List<cybr_u_orderdish_memo> memos)
        {
            // An order-level memo becomes one memo row with id 0, type "3" and int_pm_id 1. It is
            // added before any memos that belong to dishes.
            if(!string.IsNullOrEmpty(order.memo))
            {
                memos.Add(new cybr_u_orderdish_memo() { id = 0, billno = billno, tableno = tableno, type = "3", num = 1, int_pm_id = 1, hand = "N", weigh = "N", no = "", print_memo = order.memo, price = 0, qtyflag="N" });
            }
            //菜品循环将数据存入线下临时表与备注表
            order.Details.ForEach(item =>
            {
                // Items whose item number is Dis0005 are skipped entirely. They produce no dish
                // row, take no id and add no memos.
                if (item.itemno == "Dis0005") return;

                // Defaults special to "N", and this writes back into the order item itself.
                if (string.IsNullOrEmpty(item.special)) item.special = "N";
                // A missing or zero original price falls back to the sale price, so price_org
                // equals price for such items. This also changes the order item.
                if (item.saleprice_org == null || item.saleprice_org == 0)
                {
                    item.saleprice_org = item.saleprice;
                }
                cybr_u_tmp_orderdish modelDish = new cybr_u_tmp_orderdish();
                // Each dish takes the current id, and the counter then advances. int_id is
                // captured by the lambda, so the increment carries over between items: a start of
                // 5 gives ids 5, 6 and 7 to three kept items.
                modelDish.id = int_id;
                int_id++;
                modelDish.billno = billno;
                modelDish.tableno = tableno;
                modelDish.dishno = item.itemno;
                modelDish.spec = item.item_spec;
                modelDish.ordishno = item.ordishno;
                modelDish.ordishspec = item.ordishspec;
                // A missing quantity counts as 1, and missing prices count as 0.
                modelDish.num = item.ordernum??1;
                modelDish.price = item.saleprice??0;
                modelDish.price_org = item.saleprice_org ?? 0;
                // For suit items, amt_change is add_suit times the quantity, so add_suit 3 with
                // num 2 gives 6. All other items get 0.
                modelDish.amt_change = item.suitflag == "Y" ? (item.add_suit ?? 0) * modelDish.num : 0;
                modelDish.change_dish = "";
                modelDish.suitflag = item.suitflag;
                // Suit flag defaults to "N" when the item gives none.
                if (string.IsNullOrEmpty(modelDish.suitflag)) modelDish.suitflag = "N";
                modelDish.suitno = item.suitno;
                modelDish.special = item.special;
                modelDish.seatflag = "N";
                modelDish.dishflag = "N";
                modelDish.weigh = "N";
                modelDish.operdate = DateTime.Now;
                // Every dish row starts at discount 100, with the server's local time as its
                // operation date.
                modelDish.discount = 100;
                modelDish.hangUp = item.hangUp;
                modelDish.memo = item.memo;
                // Collects the per-unit add-on price from the item's behaviors; it is multiplied
                // by quantity when amt_add is set.
                decimal adj_add = 0;//附加金额
                //菜品备注分解开始
                //更改为JSON格式存储菜品行为
                try
                {
                    // Behaviors come in two formats. One is a JSON array of DishBehavior objects.
                    // The other is a string of entries separated by '|', each holding fields
                    // separated by '^'.
                    if (!string.IsNullOrEmpty(item.behaviors))
                    {
                        //新格式
                        if (item.behaviors.Trim().StartsWith("["))
                        {
                            List<DishBehavior> blist = JsonConvert.DeserializeObject<List<DishBehavior>>(item.behaviors);

                            string memoStr = "";
                            foreach (var ii in blist)
                            {
                                // int_pm_id is the behavior's 1-based position in the list, so the
                                // first behavior gets 1.
                                int intlid = blist.IndexOf(ii) + 1;
                                // Rows flagged "B" take the dish quantity as num and add their
                                // price once per unit. Other rows take their own Count and add
                                // price times Count per unit.
                                if (ii.QtyFlag == "B") // 偏份
                                {
                                    memos.Add(new cybr_u_orderdish_memo()
                                    {
                                        billno = billno,
                                        tableno = tableno,
                                        id = modelDish.id,
                                        int_pm_id = intlid,
                                        type = "1",
                                        no = ii.BehaviorNo,
                                        print_memo = ii.BehaviorName,
                                        num = item.ordernum??1,
                                        price = ii.AddPrice??0,
                                        qtyflag = ii.QtyFlag,
                                         hand="N",
                                        weigh="N"

                                    });
                                    adj_add += (ii.AddPrice??0);
                                }
                                else
                                {
                                    memos.Add(new cybr_u_orderdish_memo()
                                    {
                                        billno = billno,
                                        tableno = tableno,
                                        id = modelDish.id,
                                        int_pm_id = intlid,
                                        type = "1",
                                        no = ii.BehaviorNo,
                                        print_memo = ii.BehaviorName,
                                        num = ii.Count,
                                        price = ii.AddPrice??0,
                                        qtyflag = ii.QtyFlag,
                                         hand="N",
                                        weigh="N"

                                    });
                                    // Worked example: an add price of 2 with Count 3 adds 6 per
                                    // unit. With dish num 2, that behavior contributes 12 to
                                    // amt_add.
                                    adj_add += ((ii.AddPrice??0) * ii.Count);
                                }


                                // Every behavior name is appended with a trailing ';' to build the
                                // printed memo, for example "Spicy;No onion;".
                                memoStr += ii.BehaviorName + ";";
                            }
                            modelDish.vch_print_memo = memoStr;

                        }
                        else
                        {
                            //旧格式
                            List<string> behaviorList = item.behaviors.Split('|').ToList();

                            string memoStr = "";
                            // intlid counts every entry, including skipped malformed ones, so
                            // int_pm_id values can have gaps.
                            int intlid = 0;
                            foreach (var behavior in behaviorList)
                            {
                                intlid++;
                                string[] itemArr = behavior.Split('^');
                                // Only entries with exactly five fields are used: number, name,
                                // count, price and flag, in that order. Any other entry is skipped
                                // without a log.
                                if (itemArr.Length == 5)
                                {
                                    // A non-numeric count makes int.Parse throw. The catch below
                                    // then ends processing of this item's remaining behaviors,
                                    // while the memo rows already added stay in the list.
                                    int numBeh = int.Parse(itemArr[2]);
                                    decimal priceBeh = 0;
                                    // An unparseable price stays 0 instead of failing the entry.
                                    decimal.TryParse(itemArr[3], out priceBeh);
                                    if (itemArr[4] == "B") // 偏份
                                    {
                                        memos.Add(new cybr_u_orderdish_memo()
                                        {
                                            billno = billno,
                                            tableno = tableno,
                                            id = modelDish.id,
                                            int_pm_id = intlid,
                                            type = "1",
                                            no = itemArr[0],
                                            print_memo = itemArr[1],
                                            num = item.ordernum??1,
                                            price = priceBeh,
                                            qtyflag = itemArr[4],
                                            hand = "N",
                                            weigh = "N"

                                        });
                                        // "B" entries add their price once per unit, whatever
                                        // their own count field says.
                                        adj_add += priceBeh;
                                        memoStr += itemArr[1] + ";";
                                    }
                                    else
                                    {
                                        memos.Add(new cybr_u_orderdish_memo()
                                        {
                                            billno = billno,
                                            tableno = tableno,
                                            id = modelDish.id,
                                            int_pm_id = intlid,
                                            type = "1",
                                            no = itemArr[0],
                                            print_memo = itemArr[1],
                                            num = numBeh,
                                            price = priceBeh,
                                            qtyflag = itemArr[4],
                                            hand = "N",
                                            weigh = "N"
                                        });
                                        // Other entries add price times their own count per unit,
                                        // so price 1.5 with count 2 adds 3.
                                        adj_add += priceBeh * numBeh;
                                        memoStr += itemArr[1] + ";";
                                    }
                                }
                            }


                            // In this format, only the entries actually used contribute a name to
                            // the printed memo.
                            modelDish.vch_print_memo = memoStr;
                        }
                            
                        
                    }
                }
                catch (Exception)
                {
                    // Parse errors are logged and swallowed, and the dish row is still added with
                    // whatever adj_add had reached.
                    MobileCofingContext.Current.WriteLog("item.behaviors Parse Error"+item.behaviors);
                }

                // amt_add is the per-unit add-on times quantity, plus amt_change. For example,
                // adj_add 6, num 2 and amt_change 6 give 18.
                modelDish.amt_add = adj_add * modelDish.num+modelDish.amt_change;
                // The dish row goes into the list after its memo rows, whatever happened while
                // parsing.
                list.Add(modelDish);
            });

        }


        [System.Web.Http.AcceptVerbs("GET", "POST")]
        public APIResult GetSaleInformation(string billno,string tableno, string cardno) {

            // Passes the bill number, table number and card number straight to the service and
            // returns its result as is.
            return this.orderService.GetSaleInformation(billno,tableno,cardno);

        }




        /// <summary>
        /// 确认下单
        /// </summary>
        /// <param name="order"></param>
        /// <param name="tableno"></param>
        /// <param name="sxid"></param>
        /// <param name="phoneno"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("GET", "POST")]
        public APIResult Confirm(RequestBase<ScanCodeOrderMasterModel> param)
        {
            // Logs the whole request wrapper, not only the order data.
            ClientLogger.Info(string.Format("Confirm 下单数据{0}", param.ToStr()));
  
            var order = param.Data;
            var sxid = param.sxid;
            var phoneno = param.phoneno;
            var tableno = param.siss_tno;
            string opId = "";
            // Appears only in the success log line.
            string num = "1";
            //产生订单号
            if (string.IsNullOrEmpty(order.UID)) order.UID = Guid.NewGuid().ToString();


            string memberId = "";
            MemberInfo memberInfo = null;
            // Here the member lookup depends on sxid being present, not on the phone number as in
            // RequestOfflineData.
            if (!string.IsNullOrEmpty(sxid))
            {
                APIResult memberData = orderService.GetMemberInfo(sxid, phoneno, "", opId);
                //查询用户信息开始
                memberInfo = JsonConvert.DeserializeObject<MemberInfo>(memberData != null && memberData.Data != null ? memberData.Data.ToString() : "");

            }
            if(memberInfo==null)
            {
                memberInfo = new MemberInfo();
            }

            //到线下去获取可用的开单号与菜品编号
            APIResult apiRequestBillNo = orderService.GetBillNo(tableno, "1");
            // The "1" passed here differs from the "0" passed in RequestOfflineData; a failure
            // stops the order before any conversion.
            if (apiRequestBillNo == null || !apiRequestBillNo.State)
            {
                return new APIResult { State = false, Msg = "获取线下开单号失败" };
            }

            string billno = apiRequestBillNo.Data.ToString();
            //到线下获取菜品编号开始址
            APIResult intIdResult = orderService.GetOrderIntId(billno, tableno);
            if (intIdResult == null || !intIdResult.State)
            {
                return new APIResult { State = false, Msg = "获取线下菜品IntId失败" };
            }
            // The starting dish id is parsed from the response text, so a non-numeric value makes
            // Convert.ToInt32 throw.
            int int_id = Convert.ToInt32(intIdResult.Data.ToString());
            List<cybr_u_tmp_orderdish> dishList = new List<cybr_u_tmp_orderdish>();
            List<cybr_u_orderdish_memo> memoList = new List<cybr_u_orderdish_memo>();
   
            //线上转线下相关类
            OnlineModelConvertOffline(order, tableno,  billno, int_id, dishList, memoList);


            string basicDishData = JsonConvert.SerializeObject(dishList);
            string basicMemoData = JsonConvert.SerializeObject(memoList);
            
            // An order with no operator number is sent under the default "0000".
            if(string.IsNullOrEmpty( order.empno))
            {
                order.empno = "0000"; // 默认操作员
            }

            // The head count defaults to 1 when absent. UID is either the client's own value or
            // the GUID generated above.
            APIResult result = orderService.Confirm(param.siss_uuid, basicDishData, basicMemoData, order.personnum.GetValueOrDefault(1), order.empno, order.UID, order.operId);
            // The outcome is only logged; the service result is returned to the caller unchanged
            // either way.
            if (!result.State)
            {
                ClientLogger.Info(string.Format("Confirm 下单失败{0}_{1}_{2}_{3}:{4}", sxid, memberId, tableno, billno, result.Msg));
            }
            else
            {
                ClientLogger.Info(string.Format("Confirm 下单成功{0}_{1}_{2}_{3}:{4}", sxid, memberId, tableno, billno, num));
            }
            return result;

        }


        /// <summary>
        /// 确定预订单
        /// </summary>
        /// <param name="order"></param>
        /// <param name="tableno"></param>
        /// <param name="sxid"></param>
        /// <param name="phoneno"></param>
        /// <param name="reserveId"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("GET", "POST")]
        public APIResult ConfirmPreOrdering(RequestBase<ScanCodeOrderMasterModel> param)
        {
            var order = param.Data;
            var sxid = param.sxid;
            var phoneno = param.phoneno;
            var tableno = param.siss_tno;
            // The reservation id takes the place of a newly requested bill number.
            var reserveId = param.reserveId;
            string memberId = "", msgId = "";
            //产生订单号
            if (string.IsNullOrEmpty(order.UID)) order.UID = Guid.NewGuid().ToString();

            APIResult memberData = null;
            if (!string.IsNullOrEmpty(phoneno))
            {
                // The member lookup runs only with a phone number, and msgId is sent empty.
                memberData = orderService.GetMemberInfo(sxid, phoneno, "", msgId);
            }
            
            MemberInfo memberInfo = JsonConvert.DeserializeObject<MemberInfo>(memberData != null && memberData.Data != null ? memberData.Data.ToString() : "");
            if (memberInfo == null)
            {
                memberInfo = new MemberInfo();
            }
            
            // No bill-number request is made here. The reservation id keys every dish and memo
            // row.
            string billno = reserveId;
            //到线下获取菜品编号开始址
            APIResult intIdResult = orderService.GetOrderIntId(billno, tableno);
            // Dish ids are still allocated against the reservation id, the same way Confirm
            // allocates them against a new bill.
            if (intIdResult == null || !intIdResult.State)
            {
                return new APIResult { State = false, Msg = "获取线下菜品IntId失败" };
            }
            int int_id = Convert.ToInt32(intIdResult.Data.ToString());
            List<cybr_u_tmp_orderdish> dishList = new List<cybr_u_tmp_orderdish>();
            List<cybr_u_orderdish_memo> memoList = new List<cybr_u_orderdish_memo>();

            //线上转线下相关类
            OnlineModelConvertOffline(order, tableno, billno, int_id, dishList, memoList);


            string basicDishData = JsonConvert.SerializeObject(dishList);
            string basicMemoData = JsonConvert.SerializeObject(memoList);

            if (string.IsNullOrEmpty(order.empno))
            {
                order.empno = "0000"; // 默认操作员
            }

            // Uses the same Confirm service call as Confirm, with the reservation id already built
            // into the rows.
            APIResult result = orderService.Confirm(param.siss_uuid, basicDishData, basicMemoData, order.personnum.GetValueOrDefault(1), order.empno, order.UID, order.operId);
            if (!result.State)
            {
                // Only failures are logged, and they go through MobileCofingContext rather than
                // ClientLogger.
                MobileCofingContext.Current.WriteLog(string.Format("Confirm 下单失败{0}_{1}_{2}_{3}:{4}", msgId, memberId, tableno, billno, result.Msg));
            }


            return result;
 
        }

        [System.Web.Http.AcceptVerbs("GET", "POST")]
        public APIResult MemberPay(MemberPayRequest request)
        {

            // Forwards every field of the request, including the attached order data, to the
            // service's member payment in a fixed order.
            return orderService.MemberPay(request.sxid, request.phoneno, request.afterpay, request.amount,request.ticketno,request.ticketamt,request.num_buyprice,request.sk,request.intducid,request.intducamt,request.intductype,request.intducnum, request.memberno, request.operId, request.miandanAmount, request.voucherTicketNo, request.voucherTicketAmount, request.Data, request.miandanReason);
             
        }

        [System.Web.Http.HttpPost]
        public APIResult CachePayOrder(PayInfo request)
        {
            // When order data is present, a missing table number is filled from tno, and double
            // quotes are stripped from payno, so "\"P01\"" becomes P01.
            if (request.Data != null)
            {
                if (string.IsNullOrEmpty(request.Data.tableno))
                    request.Data.tableno = request.tno;

                request.Data.payno = request.Data.payno.Replace("\"", "");
                
            }
            // Caches the payment details and the normalized order through the service.
            return orderService.CachePayOrder(request.sxid, request.phoneno, request.afterpay,  request.ticketno, request.ticketamt, request.num_buyprice, request.sk, request.intducid, request.intducamt, request.intductype, request.intducnum, request.operId, request.Data);

        }

        [System.Web.Http.HttpPost]
        public APIResult PayOrder(PayInfo payRequest)
        {
            // Applies the same table-number and pay-number normalization as CachePayOrder before
            // the callback.
            if (payRequest.Data != null)
            {
                if (string.IsNullOrEmpty(payRequest.Data.tableno))
                    payRequest.Data.tableno = payRequest.tno;

                payRequest.Data.payno = payRequest.Data.payno.Replace("\"", "");

            }

            // Reports the completed payment, including waiver and voucher amounts, to the
            // service's pay callback.
            return orderService.PayCallback(payRequest.sxid, payRequest.phoneno, payRequest.payCode, payRequest.total_cost, payRequest.mlje, payRequest.pay_way, payRequest.afterpay, payRequest.operId, payRequest.miandanAmount, payRequest.voucherTicketNo, payRequest.voucherTicketAmount,payRequest.otherPayInfo,payRequest.Data, payRequest.miandanReason);
        }

        /// <summary>
        /// PC退菜
        /// </summary>
        /// <param name="tableNo"></param>
        /// <param name="dishNo"></param>
        /// <param name="num"></param>
        /// <param name="reason"></param>
        /// <param name="operId"></param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public APIResult ReturnOrderDish(string uuid, string operId, string tableNo, string dishIntId, string dishNo, decimal orderQty, int returnQty, string reason)
        {
            // Convert.ToInt32 rounds the ordered quantity to the nearest whole number, with ties
            // going to even: 2.5 gives 2 and 3.5 gives 4.
            int intOrderQty = Convert.ToInt32( orderQty);
            return orderService.ReturnDish(uuid, operId, tableNo, dishIntId, dishNo, intOrderQty, returnQty, reason); 
        }

        /// <summary>
        /// PC赠送菜
        /// </summary>
        /// <param name="tableNo"></param>
        /// <param name="dishNo"></param>
        /// <param name="num"></param>
        /// <param name="reason"></param>
        /// <param name="operId"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("GET", "POST")]
        public APIResult PresentDish(string uuid, string tableNo, string dishIntId, string dishNo, string presentFlag, string memo, string operId)
        {
            // Passes all arguments to the service in the order received.
            return orderService.PresentDish(  uuid,  tableNo,  dishIntId,  dishNo,  presentFlag,  memo,  operId);
        }
     
        

        /// <summary>
        /// PC沽清
        /// </summary>
        /// <param name="tableNo"></param>
        /// <param name="dishNo"></param>
        /// <param name="num"></param>
        /// <param name="reason"></param>
        /// <param name="operId"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("GET", "POST")]
        public APIResult DishMakeOut(string uuid, string tableNo, string dishNo, string dishIntId, string operId)
        {
            // Note that the dish number comes before the dish id here, unlike the other dish
            // actions.
            return orderService.DishMakeOut(uuid, tableNo, dishNo, dishIntId, operId);
        }

        /// <summary>
        /// PC换菜
        /// </summary>
        /// <param name="tableNo"></param>
        /// <param name="dishNo"></param>
        /// <param name="num"></param>
        /// <param name="reason"></param>
        /// <param name="operId"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("GET", "POST")]
        public APIResult ChangeDish(string uuid, string originalTableNo, string newTableNo, string dishIntId, string dishNo, string num, string operId)
        {
            // Passes the original and new table numbers along with the dish to the service.
            return orderService.ChangeDish(  uuid,  originalTableNo,  newTableNo,  dishIntId,  dishNo,  num,  operId);
        }

        /// <summary>
        /// 自助计算打印二维码信息接口
        /// </summary>
        /// <param name="billno"></param>
        /// <param name="tableno"></param>
        /// <param name="operId"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("GET", "POST")]
        public APIResult PreCheckOutPrint(string billno, string tableno, string operId)
        {
            // Returns the service's result for the given bill and table unchanged.
            return orderService.PreCheckOutPrint(billno, tableno, operId);
        }

    }

}
