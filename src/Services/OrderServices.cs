/*
 * Handles ordering and payment for tables. It issues bill, line and payment numbers, validates and
 * stores ordered dishes, returns, presents and moves lines, takes member and external payments,
 * and prints a pre-checkout slip. Most methods run inside Run and use base helpers such as
 * OpenBill, TableBill, Summary and NewNo. Line edits go through OnLine, which finds a line on the
 * table's open bill. Payments go through UseVoucher and Pay, and CachePayOrder stores ticket and
 * points details that PayCallback later consumes by payment number.
 */
using JalviNo.Dinner.MobileShop.ClientService.Util;
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.CallBack;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace JalviNo.Dinner.MobileShop.ClientService.Services
{
    /// <summary>
    /// 点菜、账单与支付服务
    /// </summary>
    public class OrderServices : BusinessService, IOrderServices
    {
        /// <summary>
        /// 复制明细（或其备注）到另一账单，{1} 为追加替换的列
        /// </summary>
        private const string CopySql = "INSERT INTO {0} SELECT (jsonb_populate_record(NULL::{0}, to_jsonb(o) || "
            + "jsonb_build_object('billno', @p2, 'tableno', @p3, 'id', @p4{1}))).* FROM {0} o WHERE billno=@p0 AND id=@p1";

        public APIResult GetMemberInfo(string sxid, string phoneno, string cardno, string operId)
        {
            return Run("查询会员", db =>
            {
                // sxid is used instead of cardno whenever it is non-empty.
                MemberInfo member = FindMember(db, string.IsNullOrEmpty(sxid) ? cardno : sxid, phoneno);
                return member == null ? Fail("会员不存在") : Ok(JsonConvert.SerializeObject(member));
            });
        }

        public APIResult GetBillNo(string tableno, string kind)
        {
            return Run("获取开单号", db =>
            {
                // The table must exist. If the table already has a bill, that bill number is
                // returned instead of a new one.
                if (db.Scalar("SELECT state FROM dinner_table WHERE tableno=@p0", tableno) == null) return Fail("餐台不存在");
                string billno = TableBill(db, tableno);
                if (billno != null) return Ok(billno);
                billno = NewNo(db, "", "billno_seq");
                // Kind 1 opens the table at once with one person. Any other kind only draws a
                // number from billno_seq and leaves the table as it was.
                return kind == "1" ? OpenTableBill(db, billno, tableno, 1, null, null) : Ok(billno);
            });
        }

        public APIResult GetOrderIntId(string billno, string tableno)
        {
            return Run("获取菜品序号", db => Ok(NextLineId(db, billno)));
        }

        /// <summary>
        /// 菜品须存在且未沽清；规格为空取 ''
        /// </summary>
        private static string CheckDishes(DbHelper db, List<cybr_u_tmp_orderdish> lines)
        {
            // Stops at the first bad line and returns its message. An empty list returns null.
            foreach (cybr_u_tmp_orderdish line in lines)
            {
                // The '' is written back into the line object itself, so later inserts of the same
                // objects (as in Confirm) store '' rather than null.
                line.spec = line.spec ?? "";
                Dictionary<string, object> dish = db.Row("SELECT dishname, soldout FROM dish WHERE dishno=@p0 AND spec=@p1", line.dishno, line.spec);
                if (dish == null) return "菜品不存在：" + line.dishno;
                if ((string)dish["soldout"] == "Y") return "菜品已沽清：" + dish["dishname"];
            }
            return null;
        }

        public APIResult RequestOfflineDataV2(string uuid, string dishData, string memoData, string memberInfo, string extend, string operId)
        {
            return Run("线下计价", db =>
            {
                List<cybr_u_tmp_orderdish> lines = JsonConvert.DeserializeObject<List<cybr_u_tmp_orderdish>>(dishData);
                string error = CheckDishes(db, lines);
                if (error != null) return Fail(error);
                decimal discount = MemberDiscount(memberInfo);
                // Prices the lines without writing anything. If LineAmount gives 88 and the member
                // discount is 90, num_amt is 88 × 90 / 100 = 79.20.
                return Ok(JsonConvert.SerializeObject(lines.Select(l => new ReturnOrderDetailInfo
                {
                    billno = l.billno,
                    tableno = l.tableno,
                    id = l.id,
                    dishno = l.dishno,
                    spec = l.spec,
                    num = l.num,
                    price = l.price,
                    num_amt = Math.Round(LineAmount(l.price, l.num, l.amt_add, l.discount, "N") * discount / 100, 2)
                })));
            });
        }

        public APIResult GetPayNo(string kind)
        {
            return Run("获取支付号", db => Ok(NewNo(db, "P", "payno_seq")));
        }

        public APIResult Confirm(string uuid, string dishData, string memoData, int personnum, string empno, string orderUid, string operId)
        {
            return Run("下单", db =>
            {
                List<cybr_u_tmp_orderdish> lines = JsonConvert.DeserializeObject<List<cybr_u_tmp_orderdish>>(dishData);
                if (lines == null || lines.Count == 0) return Fail("没有点菜明细");
                // The bill and table numbers come from the first line only.
                string billno = lines[0].billno;
                // Repeat submissions are detected by orderUid. If lines with that uid already
                // exist, the bill number is returned without inserting again.
                if ((long)db.Scalar("SELECT count(*) FROM cybr_u_tmp_orderdish WHERE uid=@p0", orderUid) > 0) return Ok(billno);
                // Dishes are checked before the bill row is written, so a rejected order creates
                // no bill in this call.
                string error = CheckDishes(db, lines);
                if (error != null) return Fail(error);
                // Creates an open (O) bill, or updates personnum if the bill exists and is still
                // O. An existing bill in any other state matches no row, so zero affected rows is
                // reported as settled.
                if (db.Execute("INSERT INTO bill (billno, tableno, state, personnum, operid, opendate) VALUES (@p0, @p1, 'O', @p2, @p3, now()) "
                    + "ON CONFLICT (billno) DO UPDATE SET personnum=@p2 WHERE bill.state='O'", billno, lines[0].tableno, personnum, operId) == 0) return Fail("账单已结");
                // Each line is stored with orderUid in its uid column, which the repeat check
                // above reads.
                foreach (cybr_u_tmp_orderdish line in lines) db.Insert("cybr_u_tmp_orderdish", line, "uid", orderUid);
                foreach (cybr_u_orderdish_memo memo in JsonConvert.DeserializeObject<List<cybr_u_orderdish_memo>>(memoData)) db.Insert("cybr_u_orderdish_memo", memo);
                return Ok(billno);
            });
        }

        public APIResult GetOrder(string uuid, string billno, string tableno, string kind, string memberInfo, bool isdiscount)
        {
            return Run("获取账单", db =>
            {
                // An empty billno falls back to the table's bill. The member discount is applied
                // only when isdiscount is true; otherwise 100 is passed.
                Dictionary<string, object> bill = Summary(db, string.IsNullOrEmpty(billno) ? TableBill(db, tableno) : billno, isdiscount ? MemberDiscount(memberInfo) : 100);
                return bill == null ? Fail("账单不存在") : Ok(bill);
            });
        }

        public APIResult GetSaleInformation(string billno, string tableno, string cardno)
        {
            return Run("获取销售信息", db =>
            {
                Dictionary<string, object> bill = Summary(db, string.IsNullOrEmpty(billno) ? TableBill(db, tableno) : billno);
                if (bill == null) return Fail("账单不存在");
                // cardno is passed to FindMember as both the card and the phone. With no cardno,
                // member is null.
                return Ok(new { bill = bill, member = string.IsNullOrEmpty(cardno) ? null : FindMember(db, cardno, cardno) });
            });
        }

        /// <summary>
        /// 在餐台未结账单的一行明细上执行
        /// </summary>
        private static APIResult OnLine(string name, string tableNo, string dishIntId, string dishNo, Func<DbHelper, Dictionary<string, object>, APIResult> work)
        {
            return Run(name, db =>
            {
                // The join to dinner_table limits the lookup to the bill currently on the table
                // with state 1. dishIntId must be an integer string, since int.Parse throws
                // otherwise.
                Dictionary<string, object> line = db.Row("SELECT o.billno, o.id, o.num FROM cybr_u_tmp_orderdish o JOIN dinner_table t ON t.billno=o.billno AND t.state='1' "
                    + "WHERE t.tableno=@p0 AND o.id=@p1 AND o.dishno=@p2", tableNo, int.Parse(dishIntId), dishNo);
                return line == null ? Fail("餐台上没有该菜品") : work(db, line);
            });
        }

        public APIResult ReturnDish(string uuid, string operId, string tableNo, string dishIntId, string dishNo, int orderQty, int returnQty, string reason)
        {
            return OnLine("退菜", tableNo, dishIntId, dishNo, (db, line) =>
            {
                // The quantity must be from 1 up to the line's current num. Returning 2 of 3
                // leaves num at 1 and adds 2 to returnnum. reason replaces any earlier
                // returnreason.
                if (returnQty < 1 || returnQty > (decimal)line["num"]) return Fail("退菜数量不正确");
                db.Execute("UPDATE cybr_u_tmp_orderdish SET num=num-@p2, returnnum=returnnum+@p2, returnreason=@p3 WHERE billno=@p0 AND id=@p1",
                    line["billno"], line["id"], (decimal)returnQty, reason);
                return Ok();
            });
        }

        public APIResult PresentDish(string uuid, string tableNo, string dishIntId, string dishNo, string presentFlag, string memo, string operId)
        {
            return OnLine("赠菜", tableNo, dishIntId, dishNo, (db, line) =>
            {
                db.Execute("UPDATE cybr_u_tmp_orderdish SET presentflag=@p2, presentmemo=@p3 WHERE billno=@p0 AND id=@p1", line["billno"], line["id"], presentFlag, memo);
                return Ok();
            });
        }

        public APIResult DishMakeOut(string uuid, string tableNo, string dishNo, string dishIntId, string operId)
        {
            // Matches on dishno only, so every spec of the dish is marked sold out, and
            // CheckDishes then rejects it.
            return Run("沽清", db => db.Execute("UPDATE dish SET soldout='Y' WHERE dishno=@p0", dishNo) == 0 ? Fail("菜品不存在") : Ok());
        }

        public APIResult ChangeDish(string uuid, string originalTableNo, string newTableNo, string dishIntId, string dishNo, string num, string operId)
        {
            return OnLine("转菜", originalTableNo, dishIntId, dishNo, (db, line) =>
            {
                string target = TableBill(db, newTableNo);
                if (target == null) return Fail("目标餐台未开台");
                decimal count = decimal.Parse(num);
                // num must parse as a decimal from 1 up to the line's current num.
                if (count < 1 || count > (decimal)line["num"]) return Fail("转菜数量不正确");
                // The new line id comes from the target bill, and it is read before any row is
                // moved.
                int id = NextLineId(db, target);
                // Moving the whole quantity re-keys the line and its memos onto the target bill
                // and table.
                if (count == (decimal)line["num"])
                {
                    db.Execute("UPDATE cybr_u_tmp_orderdish SET billno=@p2, tableno=@p3, id=@p4 WHERE billno=@p0 AND id=@p1; "
                        + "UPDATE cybr_u_orderdish_memo SET billno=@p2, tableno=@p3, id=@p4 WHERE billno=@p0 AND id=@p1", line["billno"], line["id"], target, newTableNo, id);
                }
                else
                {
                    // A partial move copies the line through CopySql with num replaced by the
                    // moved count, copies its memos unchanged, then lowers the source num. Moving
                    // 2 of 5 leaves 3 on the source and a new line of 2 on the target. CopySql
                    // turns the row into jsonb, overrides billno, tableno and id, and rebuilds a
                    // row of the same table with jsonb_populate_record.
                    db.Execute(string.Format(CopySql, "cybr_u_tmp_orderdish", ", 'num', @p5") + "; " + string.Format(CopySql, "cybr_u_orderdish_memo", "")
                        + "; UPDATE cybr_u_tmp_orderdish SET num=num-@p5 WHERE billno=@p0 AND id=@p1", line["billno"], line["id"], target, newTableNo, id, count);
                }
                return Ok();
            });
        }

        /// <summary>
        /// 代金券：没有券号即通过；有则须存在且未用，并标为已用
        /// </summary>
        private static bool UseVoucher(DbHelper db, string ticketNo)
        {
            // The conditional update checks and marks in one statement, so an unknown or already
            // used ticket updates no row and returns false. An empty ticket number never touches
            // the voucher table.
            return string.IsNullOrEmpty(ticketNo) || db.Execute("UPDATE voucher SET used='Y' WHERE ticketno=@p0 AND used='N'", ticketNo) > 0;
        }

        /// <summary>
        /// 付款行：每三项为 付款方式、金额、备注，金额大于 0 才写
        /// </summary>
        private static void Pay(DbHelper db, string payno, string billno, string operId, params object[] parts)
        {
            // Walks the arguments three at a time, so their count must be a multiple of three.
            // Each amount must be a boxed decimal for the cast, and an amount of zero or less
            // writes no row.
            for (int i = 0; i < parts.Length; i += 3)
            {
                if ((decimal)parts[i + 1] > 0)
                {
                    db.Execute("INSERT INTO payment VALUES (@p0, @p1, @p2, @p3, @p4, @p5, now())", payno, billno, parts[i], parts[i + 1], parts[i + 2], operId);
                }
            }
        }

        public APIResult MemberPay(string sxid, string phoneno, bool afterpay, decimal amount, string ticketno, decimal ticketamt, decimal num_buyprice, string sk, string intducid, decimal intducamt, string intductype, decimal intducnum, string memberno, string operId, decimal miandanAmount, string voucherTicketNo, decimal voucherTicketAmount, ReturnOrderDetailInfo data, string miandanReason)
        {
            return Run("会员支付", db =>
            {
                // memberno is used instead of sxid for the member lookup whenever it is non-empty.
                MemberInfo member = FindMember(db, string.IsNullOrEmpty(memberno) ? sxid : memberno, phoneno);
                if (member == null) return Fail("会员不存在");
                string billno = OpenBill(db, data.billno, data.tableno);
                if (billno == null) return Fail("账单不存在或已结");
                // Balance and points are checked before any write, so the voucher is marked used
                // only after both checks pass.
                if (amount > member.Balance) return Fail("会员余额不足");
                if (intducnum > member.Points) return Fail("会员积分不足");
                if (!UseVoucher(db, voucherTicketNo)) return Fail("代金券不存在或已使用");
                db.Execute("UPDATE member SET balance=balance-@p1, points=points-@p2 WHERE memberno=@p0", member.MemberNo, amount, intducnum);
                // A payno sent by the client is kept; otherwise a new number with prefix P is
                // drawn.
                string payno = string.IsNullOrEmpty(data.payno) ? NewNo(db, "P", "payno_seq") : data.payno;
                // Writes one payment row for each kind with a positive amount: member balance,
                // ticket, points, voucher, and FREE with miandanReason as its memo.
                Pay(db, payno, billno, operId, "MEMBER", amount, null, "TICKET", ticketamt, ticketno, "POINTS", intducamt, null,
                    "VOUCHER", voucherTicketAmount, voucherTicketNo, "FREE", miandanAmount, miandanReason);
                if (afterpay) CheckOut(db, billno, payno);
                // The returned balance and points are computed from the values read before the
                // update.
                return Ok(new { balance = member.Balance - amount, points = member.Points - intducnum });
            });
        }

        public APIResult CachePayOrder(string sxid, string phoneno, bool afterpay, string ticketno, decimal ticketamt, decimal num_buyprice, string sk, string intducid, decimal intducamt, string intductype, decimal intducnum, string operId, ReturnOrderDetailInfo data)
        {
            // A payno is required because the cache is keyed by it, and PayCallback finds the
            // entry by the same number.
            if (data == null || string.IsNullOrEmpty(data.payno)) return Fail("支付号不能为空");
            return Run("缓存支付", db =>
            {
                // PayCallback deserialises this content into PayInfo and reads these same property
                // names back.
                string content = JsonConvert.SerializeObject(new { sxid, phoneno, ticketno, ticketamt, intducamt, intducnum });
                db.Execute("INSERT INTO pay_cache VALUES (@p0, @p1, @p2, @p3, now()) ON CONFLICT (payno) DO UPDATE SET billno=@p1, tableno=@p2, content=@p3, cachedate=now()",
                    data.payno, data.billno, data.tableno, content);
                return Ok(data.payno);
            });
        }

        public APIResult PayCallback(string sxid, string phoneno, string payCode, decimal total_cost, decimal mlje, string pay_way, bool afterpay, string operId, decimal miandanAmount, string voucherTicketNo, decimal voucherTicketAmount, string otherPayInfo, ReturnOrderDetailInfo data, string miandanReason)
        {
            return Run("支付回调", db =>
            {
                string billno = OpenBill(db, data.billno, data.tableno);
                if (billno == null) return Fail("账单不存在或已结");
                if (!UseVoucher(db, voucherTicketNo)) return Fail("代金券不存在或已使用");
                string payno = string.IsNullOrEmpty(data.payno) ? NewNo(db, "P", "payno_seq") : data.payno;
                // The external payment is recorded under pay_way with payCode as its memo. Rows
                // for rounding (mlje), free and voucher amounts are added when positive.
                Pay(db, payno, billno, operId, pay_way, total_cost, payCode, "ROUND", mlje, null, "FREE", miandanAmount, miandanReason,
                    "VOUCHER", voucherTicketAmount, voucherTicketNo);
                // DELETE ... RETURNING reads the cached entry and removes it in one statement. A
                // repeat call with the same payno finds no entry and adds no ticket or points
                // rows.
                string content = (string)db.Scalar("DELETE FROM pay_cache WHERE payno=@p0 RETURNING content", payno);
                if (content != null)
                {
                    PayInfo cached = JsonConvert.DeserializeObject<PayInfo>(content);
                    Pay(db, payno, billno, operId, "TICKET", cached.ticketamt, cached.ticketno, "POINTS", cached.intducamt, null);
                    MemberInfo member = FindMember(db, cached.sxid, cached.phoneno);
                    // A cached payment only deducts points, and only when the member is found; the
                    // member balance is not touched here.
                    if (member != null) db.Execute("UPDATE member SET points=points-@p1 WHERE memberno=@p0", member.MemberNo, cached.intducnum);
                }
                if (afterpay) CheckOut(db, billno, payno);
                return Ok(Summary(db, billno));
            });
        }

        public APIResult PreCheckOutPrint(string billno, string tableno, string operId)
        {
            return Run("预结单打印", db =>
            {
                string no = OpenBill(db, billno, tableno);
                if (no == null) return Fail("账单不存在或已结");
                Dictionary<string, object> bill = Summary(db, no);
                // The QR text is the server root with any trailing slash removed, then /pay, then
                // query parameters for the client id and bill number.
                string qrcode = GlobalSettings.getServerRoot().TrimEnd('/') + "/pay?clientid=" + GlobalSettings.GetClientID() + "&billno=" + no;
                StringBuilder slip = new StringBuilder();
                slip.AppendLine("餐台：" + bill["tableno"] + "  账单：" + no);
                foreach (Dictionary<string, object> line in (List<Dictionary<string, object>>)bill["dishes"])
                {
                    // Quantity prints with up to two decimals (2.50 shows as 2.5), and amount
                    // always with two.
                    slip.AppendLine(string.Format("{0} x{1:0.##}  {2:0.00}", line["dishname"], line["num"], line["amount"]));
                }
                slip.AppendLine("合计：" + bill["total"] + "  应付：" + bill["due"]);
                string image;
                // The QR bitmap is saved as PNG and stored base64-encoded in print_task next to
                // the slip text. The bitmap and the stream are both disposed.
                using (Bitmap bitmap = QRCodeUtil.GetQRCode(qrcode))
                using (MemoryStream stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Png);
                    image = Convert.ToBase64String(stream.ToArray());
                }
                db.Execute("INSERT INTO print_task (content, image, createdate) VALUES (@p0, @p1, now())", slip.ToString(), image);
                return Ok(new { billno = no, tableno = bill["tableno"], due = bill["due"], qrcode });
            });
        }
    }
}
